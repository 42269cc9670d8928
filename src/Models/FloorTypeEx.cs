/*
 * Wraps a floor type choice, which is either an existing Revit FloorType or a name and thickness
 * for a type still to be created, and writes a steel-deck layer into it. LoadIntoModel first loads
 * the deck's profile family through Deck. It then either duplicates a floor type and builds a
 * fresh compound structure, or edits the existing type's structure by replacing its deck layers.
 * Both paths add a second, flat deck layer when the deck's profile is flat, validate the structure
 * before applying it, and write the deck's choices into shared parameters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using NorsaTra.FloorGenerator.Plugin.Util;
using Autodesk.Revit.DB;

namespace NorsaTra.FloorGenerator.Plugin.Models
{
    internal class FloorTypeEx
    {
        /// <summary>
        /// Thickness given to a standalone deck layer, in Revit's internal length units.
        /// </summary>
        private const double DeckThickness = 0.164042;

        public FloorTypeEx(FloorType floorType)
        {
            FloorType = floorType;
            Name = FloorType.Name;
            // Thickness is the total width of all layers in the type's compound structure.
            Thickness = FloorType.GetCompoundStructure().GetWidth();
        }

        public FloorTypeEx(string name, double thickness)
        {
            FloorType = null;
            Name = name;
            Thickness = thickness;
        }

        public string Name { get; }
        public double Thickness { get; }

        public FloorType FloorType { get; }

        public void LoadIntoModel(Document doc, Deck deck)
        {
            // Loaded first because every deck layer built below needs this type id as its
            // DeckProfileId.
            var floorProfile = deck.LoadIntoModel(doc);

            if (FloorType == null)
            {
                var col = new RevitCollectors(doc);
                // The new type copies the first floor type the collector returns and takes this
                // object's Name; its structure is replaced below. If Duplicate does not yield a
                // FloorType, the method ends without further changes.
                var duplicatedType = col.GetFloorTypes().First().FloorType.Duplicate(Name);
                if (duplicatedType is FloorType newFloorType)
                {
                    var layers = new List<CompoundStructureLayer>();
                    var surfaceThickness = 0.0;
                    var deckEmbeddingType = StructDeckEmbeddingType.Embedded;
                    // With Thickness at or above DeckThickness, e.g. 0.5, there is a 0.5 structure
                    // layer and a zero-width embedded deck layer. With Thickness between zero and
                    // DeckThickness, e.g. 0.1, the 0.1 layer gets a standalone deck layer of
                    // DeckThickness. With zero or less, only the standalone deck layer is added.
                    if (Thickness > 0)
                    {
                        layers.Add(new CompoundStructureLayer(Thickness, MaterialFunctionAssignment.Structure,
                            ElementId.InvalidElementId));
                        if (Thickness < DeckThickness)
                        {
                            surfaceThickness = DeckThickness;
                            deckEmbeddingType = StructDeckEmbeddingType.Standalone;
                        }
                    }
                    else
                    {
                        surfaceThickness = DeckThickness;
                        deckEmbeddingType = StructDeckEmbeddingType.Standalone;
                    }

                    var surfaceFormLayer =
                        new CompoundStructureLayer(surfaceThickness, MaterialFunctionAssignment.StructuralDeck,
                            ElementId.InvalidElementId)
                        {
                            DeckEmbeddingType = deckEmbeddingType,
                            DeckProfileId = floorProfile
                        };

                    layers.Add(surfaceFormLayer);

                    if (deck.IsFlatProfile())
                    {
                        var flatLayer = AddFlatLayer(doc, deck);
                        layers.Add(flatLayer);
                    }

                    var compoundStructure = CompoundStructure.CreateSimpleCompoundStructure(layers);
                    compoundStructure.EndCap = EndCapCondition.EndCapWithoutExtension;
                    // IsValid reports errors keyed by layer index, which become the Row numbers in
                    // the exception text; the type is not changed when it fails.
                    if (!compoundStructure.IsValid(doc, out var errors, out _))
                    {
                        var errorMessage = new StringBuilder("Error while creating Floor:");
                        foreach (var keyValuePair in errors)
                        {
                            errorMessage.AppendLine(
                                $"Row {keyValuePair.Key}: {keyValuePair.Value}");
                        }

                        throw new Exception(errorMessage.ToString());
                    }

                    newFloorType.SetCompoundStructure(compoundStructure);
                    SetParameters(doc, newFloorType, deck);
                    return;
                }
            }
            else
            {
                var compoundStructure = FloorType.GetCompoundStructure();
                var layers = compoundStructure.GetLayers();

                // All existing deck layers are removed, so running this again on an updated type
                // leaves one deck layer (two for flat profiles) rather than adding more each time.
                var layersToRemove = layers.Where(x => x.Function == MaterialFunctionAssignment.StructuralDeck).ToArray();
                foreach (var layer in layersToRemove)
                {
                    layers.Remove(layer);
                }

                var topCount = compoundStructure.GetNumberOfShellLayers(ShellLayerType.Exterior);
                var bottomCount = compoundStructure.GetNumberOfShellLayers(ShellLayerType.Interior);
                var surfaceThickness = 0.0;
                var deckEmbeddingType = StructDeckEmbeddingType.Embedded;
                // With only shell layers left, the deck becomes a standalone layer of
                // DeckThickness; otherwise it is zero-width and embedded.
                if (layers.Count == (topCount + bottomCount))
                {
                    surfaceThickness = DeckThickness;
                    deckEmbeddingType = StructDeckEmbeddingType.Standalone;
                }

                var surfaceFormLayer =
                    new CompoundStructureLayer(surfaceThickness, MaterialFunctionAssignment.StructuralDeck,
                        ElementId.InvalidElementId)
                    {
                        DeckEmbeddingType = deckEmbeddingType,
                        DeckProfileId = floorProfile
                    };

                // Inserting at Count - bottomCount puts the deck just above the interior shell
                // layers; e.g. 3 layers with 1 bottom shell gives index 2, and a flat layer then
                // goes at 4 - 1 = 3, right after the deck.
                layers.Insert(layers.Count - bottomCount, surfaceFormLayer);

                if (deck.IsFlatProfile())
                {
                    var flat = AddFlatLayer(doc, deck);
                    layers.Insert(layers.Count - bottomCount, flat);
                }

                compoundStructure.SetLayers(layers);
                // The shell counts read before the edit are set again after SetLayers, so the
                // inserted layers stay outside both shell groups.
                compoundStructure.SetNumberOfShellLayers(ShellLayerType.Exterior, topCount);
                compoundStructure.SetNumberOfShellLayers(ShellLayerType.Interior, bottomCount);

                if (!compoundStructure.IsValid(doc, out var errors, out _))
                {
                    var errorMessage = new StringBuilder("Error while creating Floor:");
                    foreach (var keyValuePair in errors)
                    {
                        errorMessage.AppendLine(
                            $"Row {keyValuePair.Key}: {keyValuePair.Value}");
                    }

                    throw new Exception(errorMessage.ToString());
                }

                FloorType.SetCompoundStructure(compoundStructure);
                SetParameters(doc, FloorType, deck);
            }
        }

        /// <summary>
        /// True only for an existing type whose structure already has a structural-deck layer; a
        /// type not yet created is never a steel deck.
        /// </summary>
        public bool IsSteelDeck()
        {
            return FloorType != null &&
                   FloorType.GetCompoundStructure().GetLayers().Any(x => x.Function == MaterialFunctionAssignment.StructuralDeck);
        }

        /// <summary>
        /// Loads the flat family on each call and wraps its type in a standalone deck layer of
        /// fixed width.
        /// </summary>
        private static CompoundStructureLayer AddFlatLayer(Document doc, Deck deck)
        {
            var flatFamily = deck.LoadFlatFamily(doc);

            var flat = new CompoundStructureLayer(0.0328084, MaterialFunctionAssignment.StructuralDeck,
                ElementId.InvalidElementId)
            {
                DeckEmbeddingType = StructDeckEmbeddingType.Standalone,
                DeckProfileId = flatFamily
            };
            return flat;
        }

        /// <summary>
        /// Shared parameters are loaded first so the five ASC lookups can find them on the type;
        /// LookupParameter returns null for an absent parameter, so a missing one throws here.
        /// </summary>
        private static void SetParameters(Document doc, Element floorType, Deck deck)
        {
            SharedParametersUtil.LoadSharedParameters(doc);

            floorType.LookupParameter("ASC Profile Name").Set(deck.ProfileName);
            floorType.LookupParameter("ASC Deck Gauge").Set(deck.SelectedProfile);
            floorType.LookupParameter("ASC Deck Galvanizing").Set(deck.Galvanization);
            floorType.LookupParameter("ASC Deck Finish Top").Set(deck.FinishTop);
            floorType.LookupParameter("ASC Deck Finish Bottom").Set(deck.FinishBottom);
        }
    }
}
