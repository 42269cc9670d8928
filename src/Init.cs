/*
 * Entry point the host calls at startup: it creates and runs the App bootstrapper, keeps it in a
 * static field so Container exposes its DI container to other code, then adds the ribbon button.
 * An exception in any of these steps is reported in a task dialog with messages and stack traces,
 * and startup returns Failed.
 */
using Autodesk.Revit.UI;

using Prism.Ioc;

using System.Text;
using System;

namespace NorsaTra.FloorGenerator.Plugin
{
    public class Init : IExternalApplication
    {
        private static App _bs;

        /// <summary>
        /// _bs stays null until OnStartup has created App, so reading Container earlier throws.
        /// </summary>
        public static IContainerProvider Container => _bs.Container;

        public Result OnStartup(UIControlledApplication application)
        {
            try
            {
                _bs = new App();
                _bs.Run();
                _bs.InitializeRibbon(application);
            }
            catch (Exception e)
            {
                var sb = new StringBuilder();
                sb.Append($"{e.Message}\r\n{e.StackTrace}\r\n");
                // Only one level of inner exception is included in the report.
                if (e.InnerException != null)
                {
                    sb.Append($"{e.InnerException.Message}\r\n{e.InnerException.StackTrace}\r\n");
                }

                // The version goes into the footer link's subject, and the escaped report text
                // into its body.
                var ver = GetType().Assembly.GetName().Version.ToString();

                var t = new TaskDialog("Contoso")
                {
                    MainInstruction = "Error Initializing Contoso",
                    MainContent = sb.ToString(),
                    FooterText = $"<a href=\"mailto:developer@company.example?subject=Contoso_FloorGen_{ver}&body={Uri.EscapeDataString(sb.ToString())}\">" +
                    $"Click here to send details to Developer</a>"
                };
                t.Show();

                return Result.Failed;
            }

            return Result.Succeeded;
        }
        public Result OnShutdown(UIControlledApplication application)
        {
            return Result.Succeeded;
        }
    }
}
