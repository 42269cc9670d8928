/*
 * Builds a Prism DryIoc container that supplies the add-in's main window, action, navigable deck
 * view and confirmation dialog, and adds a ribbon button that runs FloorGenCommand. Init
 * constructs the bootstrapper, calls Run, which registers types and then creates the shell, and
 * only after that calls InitializeRibbon.
 */
using NorsaTra.FloorGenerator.Plugin.Actions;
using NorsaTra.FloorGenerator.Plugin.RevitCommands;
using NorsaTra.FloorGenerator.Plugin.ViewModels;
using NorsaTra.FloorGenerator.Plugin.Views;

using Autodesk.Revit.UI;

using MahApps.Metro.IconPacks;

using Microsoft.Win32;

using Prism.DryIoc;
using Prism.Ioc;

using System;
using System.Reflection;
using System.Windows;
using System.Windows.Media.Imaging;

namespace NorsaTra.FloorGenerator.Plugin
{
    public partial class App : PrismBootstrapper
    {
        public App()
        {
            // Creating these throwaway instances makes the runtime load the assemblies that define
            // them. The results are discarded.
            _ = new PackIconPicolIcons().CaptureMouse();
            _ = new MicronsExtension().ToString();
            _ = new MaterialExtension().ToString();
        }
        protected override DependencyObject CreateShell()
        {
            // The cast relies on the IWindow registration being a Window subclass, which
            // MainWindow is.
            return (Window)Container.Resolve<IWindow>();
        }
        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // One MainWindow is shared by the shell, DeckSpecAction and DeckViewModel.
            containerRegistry.RegisterSingleton<IWindow, MainWindow>();
            // A transient registration, so each resolve yields a new DeckSpecAction.
            containerRegistry.Register<IAction, DeckSpecAction>();
            containerRegistry.RegisterForNavigation<DeckView, DeckViewModel>();
            containerRegistry.RegisterDialog<ConfirmationDialog, ConfirmationDialogViewModel>();
            // Dialogs opened through the dialog service are hosted in DialogWindow.
            containerRegistry.RegisterDialogWindow<DialogWindow>();
        }
        protected override void OnInitialized()
        {
        }

        public void InitializeRibbon(UIControlledApplication application)
        {
            // create the panel
            RibbonPanel panel = application.CreateRibbonPanel("Contoso");

            var asm = Assembly.GetExecutingAssembly();
            // The button is bound to FloorGenCommand by its full type name inside this assembly's
            // file.
            var bt = new PushButtonData("cmdFloorGen", "Floor", asm.Location, typeof(FloorGenCommand).FullName);

            var pb = panel.AddItem(bt) as PushButton;
            // If AddItem does not return a PushButton, the tooltip and icon are skipped.
            if (pb != null)
            {
                pb.ToolTip = "Create custom floor profile";

                // The pack URI names this assembly to find the Images/Floor.png resource compiled
                // into it.
                var uri = new Uri($"pack://application:,,,/{asm.FullName};component/Images/Floor.png");
                pb.LargeImage = pb.Image = BitmapFrame.Create(uri);
            }
        }

        public static string AssemblyDirectory
        {
            get
            {
                // CodeBase is a file URI whose path is escaped, so "%20" must be unescaped back to
                // a space before taking the directory.
                var codeBase = Assembly.GetExecutingAssembly().CodeBase;
                var uri = new UriBuilder(codeBase);
                var path = Uri.UnescapeDataString(uri.Path);
                return System.IO.Path.GetDirectoryName(path);
            }
        }
    }
}
