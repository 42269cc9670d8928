using System.Collections.Generic;
using System.Linq;
using NorsaTra.FloorGenerator.Plugin.Models;
using Autodesk.Revit.DB;

namespace NorsaTra.FloorGenerator.Plugin.Util
{
    /// <summary>
    /// Finds the floor types, drafting views and families of a document.
    /// </summary>
    internal class RevitCollectors
    {
        private readonly Document _doc;

        public RevitCollectors(Document doc)
        {
            _doc = doc;
        }

        public List<FloorTypeEx> GetFloorTypes()
        {
            return new FilteredElementCollector(_doc).OfClass(typeof(FloorType)).Cast<FloorType>()
                .Select(x => new FloorTypeEx(x)).ToList();
        }

        /// <summary>
        /// The drafting view of that name, or null.
        /// </summary>
        public ViewDrafting GetDraftingView(string name)
        {
            return new FilteredElementCollector(_doc).OfClass(typeof(ViewDrafting)).Cast<ViewDrafting>()
                .FirstOrDefault(x => x.Name == name);
        }

        /// <summary>
        /// The family of that name, or null.
        /// </summary>
        public Family GetProfileFamily(string name)
        {
            return new FilteredElementCollector(_doc).OfClass(typeof(Family)).Cast<Family>()
                .FirstOrDefault(x => x.Name == name);
        }
    }
}
