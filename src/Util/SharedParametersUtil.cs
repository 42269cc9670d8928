using System.IO;
using Autodesk.Revit.DB;

namespace NorsaTra.FloorGenerator.Plugin.Util
{
    internal static class SharedParametersUtil
    {
        /// <summary>
        /// Makes SharedParameters.txt next to the add-in the shared parameter file and binds each of
        /// its parameters that the document lacks to floor types.
        /// </summary>
        public static void LoadSharedParameters(Document doc)
        {
            var application = doc.Application;
            application.SharedParametersFilename = Path.Combine(App.AssemblyDirectory, "SharedParameters.txt");

            var categories = new CategorySet();
            categories.Insert(Category.GetCategory(doc, BuiltInCategory.OST_Floors));

            foreach (var group in application.OpenSharedParameterFile().Groups)
            {
                foreach (var definition in group.Definitions)
                {
                    if (!doc.ParameterBindings.Contains(definition))
                    {
                        doc.ParameterBindings.Insert(definition, new TypeBinding(categories));
                    }
                }
            }
        }
    }
}
