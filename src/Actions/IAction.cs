/*
 * Common contract for plugin actions, taking Revit's external-command arguments plus extra args.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace NorsaTra.FloorGenerator.Plugin.Actions
{
    public interface IAction
    {
        Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements, params object[] args);
    }
}
