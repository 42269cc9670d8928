// Revit's part, and no more: reads the add-in's manifest, starts the add-in as Revit does, then clicks
// its Floor button over a small model.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

internal static class Program
{
    [STAThread]
    private static void Main()
    {
        var folder = AppDomain.CurrentDomain.BaseDirectory;
        var addIn = XDocument.Load(Path.Combine(folder, "NorsaTra.FloorGenerator.Plugin.addin")).Root.Element("AddIn");
        var assembly = Assembly.LoadFrom(Path.Combine(folder, addIn.Element("Assembly").Value));
        var application = (IExternalApplication)Activator.CreateInstance(assembly.GetType(addIn.Element("FullClassName").Value));
        var ui = new UIControlledApplication();
        var started = application.OnStartup(ui);
        Console.WriteLine($"OnStartup: {started}");
        if (started != Result.Succeeded)
        {
            return;
        }

        var doc = new Document(new Autodesk.Revit.ApplicationServices.Application(), "Model.rvt");
        new FloorType(doc, "Generic 300mm", Structure(new CompoundStructureLayer(0.984, MaterialFunctionAssignment.Structure, null)));
        new FloorType(doc, "Composite Deck", Structure(new CompoundStructureLayer(0.5, MaterialFunctionAssignment.Structure, null),
            new CompoundStructureLayer(0, MaterialFunctionAssignment.StructuralDeck, null)));
        new ViewFamilyType(doc, "Drafting View", ViewFamily.Drafting);

        var button = ui.GetRibbonPanels().SelectMany(p => p.GetItems()).Single();
        var command = (IExternalCommand)Activator.CreateInstance(Assembly.LoadFrom(button.AssemblyName).GetType(button.ClassName));
        var message = "";
        var result = command.Execute(new ExternalCommandData { Application = new UIApplication(doc) }, ref message, new ElementSet());
        Console.WriteLine($"Floor: {result}");
    }

    private static CompoundStructure Structure(params CompoundStructureLayer[] layers) =>
        CompoundStructure.CreateSimpleCompoundStructure(layers);
}
