/*
 * Checks the deck and floor type models against in-memory Revit documents. Decks reads the
 * Profiles.json beside the assembly, Floor builds a document holding one type with given layers
 * and shell counts, and Describe flattens a type's layers into strings so each test compares the
 * whole layer stack in one assertion. The tests cover profile selection, loading the deck family
 * and its drafting view, creating a new floor type, rewriting an existing one, and rejecting an
 * invalid layer stack.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Newtonsoft.Json;
using NorsaTra.FloorGenerator.Plugin.Models;
using NorsaTra.FloorGenerator.Plugin.Util;
using Xunit;
using static Autodesk.Revit.DB.MaterialFunctionAssignment;

namespace NorsaTra.FloorGenerator.Plugin.Tests;

public class ModelTests
{
    /// <summary>
    /// Widths expected for the standalone B-36 deck layer and for the flat panel layer; they are
    /// compared as Describe's width text, so they must match it exactly.
    /// </summary>
    private const double DeckThickness = 0.164042;
    private const double FlatThickness = 0.0328084;

    /// <summary>The decks of the shipped Profiles.json, read as DeckSpecAction reads them.</summary>
    internal static List<Deck> Decks() =>
        JsonConvert.DeserializeObject<List<Deck>>(File.ReadAllText(Path.Combine(App.AssemblyDirectory, "Profiles.json")));

    /// <summary>
    /// Takes the first deck that offers the profile and selects it on that deck; First throws if no
    /// deck lists the profile.
    /// </summary>
    private static Deck DeckWith(string profile)
    {
        var deck = Decks().First(d => d.AvailableProfiles.Contains(profile));
        deck.SetSelectedProfile(profile);
        return deck;
    }

    /// <summary>
    /// Describe never reads the material, so each layer gets the invalid element id.
    /// </summary>
    private static CompoundStructureLayer Layer(double width, MaterialFunctionAssignment function = Structure) =>
        new(width, function, ElementId.InvalidElementId);

    /// <summary>A model document holding one floor type of these layers and shell counts.</summary>
    internal static FloorType Floor(int top, int bottom, params CompoundStructureLayer[] layers)
    {
        // top sets the exterior shell count and bottom the interior one, and the type is always
        // named 'Generic' in a fresh document.
        var structure = CompoundStructure.CreateSimpleCompoundStructure(layers);
        structure.SetNumberOfShellLayers(ShellLayerType.Exterior, top);
        structure.SetNumberOfShellLayers(ShellLayerType.Interior, bottom);
        return new FloorType(new Document(new Autodesk.Revit.ApplicationServices.Application(), "model.rvt"), "Generic", structure);
    }

    /// <summary>
    /// Deck layers read as embedding type, profile element name and width, e.g. 'Embedded ASC_FP-12
    /// Deck Profile 0'; any other layer as function and width, e.g. 'Structure 0.5'.
    /// </summary>
    private static string[] Describe(FloorType type) =>
        type.GetCompoundStructure().GetLayers()
            .Select(l => l.Function == StructuralDeck
                ? $"{l.DeckEmbeddingType} {type.Document.GetElement(l.DeckProfileId).Name} {l.Width}"
                : $"{l.Function} {l.Width}")
            .ToArray();

    [Fact]
    public void DeckProfileAloneIsLoadedOnceAProfileIsSelected()
    {
        var doc = Floor(0, 0, Layer(0.5)).Document;
        var deck = Decks()[1];
        // Decks() deserializes afresh, so this deck has no profile selected and loading must fail
        // with this message.
        Assert.Equal("No selected profile to load", Assert.Throws<Exception>(() => deck.LoadIntoModel(doc)).Message);

        deck.SetSelectedProfile("22");
        Assert.Equal("ASC_B-36 Deck Profile", doc.GetElement(deck.LoadIntoModel(doc)).Name);
    }

    [Fact]
    public void NewFloorTypeGetsAStructureAndAnEmbeddedDeckWithItsParameters()
    {
        var doc = Floor(0, 0, Layer(0.5)).Document;
        var deck = DeckWith("22");
        deck.SetFinishes("G90", "Primed", "Painted White");

        new FloorTypeEx("Deck Floor", 0.5).LoadIntoModel(doc, deck);

        var type = new RevitCollectors(doc).GetFloorTypes().Single(f => f.Name == "Deck Floor").FloorType;
        Assert.Equal(new[] { "Structure 0.5", "Embedded ASC_B-36 Deck Profile 0" }, Describe(type));
        Assert.Equal(new[] { "B-36", "22", "G90", "Primed", "Painted White" },
            new[] { "ASC Profile Name", "ASC Deck Gauge", "ASC Deck Galvanizing", "ASC Deck Finish Top", "ASC Deck Finish Bottom" }
                .Select(n => type.LookupParameter(n).AsString()));
    }

    /// <summary>
    /// A 0.1 structure leaves the deck standalone at its own width, 0.0 drops the structure layer,
    /// and 0.5 embeds the deck; the 20/20 profile embeds FP-12 and adds a flat panel layer.
    /// </summary>
    [Theory]
    [InlineData("22", 0.1, new[] { "Structure 0.1", "Standalone ASC_B-36 Deck Profile 0.164042" })]
    [InlineData("22", 0.0, new[] { "Standalone ASC_B-36 Deck Profile 0.164042" })]
    [InlineData("20/20", 0.5, new[] { "Structure 0.5", "Embedded ASC_FP-12 Deck Profile 0", "Standalone ASC_Flat Panel-Deck Profile 0.0328084" })]
    public void NewFloorTypeDeckStandsAloneWhenThinAndGetsAFlatLayerForXYProfiles(string profile, double thickness, string[] expected)
    {
        var doc = Floor(0, 0, Layer(0.5)).Document;

        new FloorTypeEx("Deck Floor", thickness).LoadIntoModel(doc, DeckWith(profile));

        // Index 1 is expected to be the new type, after the 'Generic' type the document was built
        // with.
        Assert.Equal(expected, Describe(new RevitCollectors(doc).GetFloorTypes()[1].FloorType));
    }

    [Fact]
    public void ExistingFloorTypeDeckIsReplacedInsideItsShells()
    {
        var type = Floor(1, 1, Layer(0.05, Finish1), Layer(0.5), Layer(0, StructuralDeck), Layer(0.05, Finish1));
        var floor = new FloorTypeEx(type);
        Assert.True(floor.IsSteelDeck());

        floor.LoadIntoModel(type.Document, DeckWith("20/20"));

        // The old deck layer becomes the embedded FP-12 deck plus its flat panel, between the same
        // two finish shells.
        Assert.Equal(new[] { "Finish1 0.05", "Structure 0.5", "Embedded ASC_FP-12 Deck Profile 0",
            $"Standalone ASC_Flat Panel-Deck Profile {FlatThickness}", "Finish1 0.05" }, Describe(type));
        var structure = type.GetCompoundStructure();
        Assert.Equal((1, 1), (structure.GetNumberOfShellLayers(ShellLayerType.Exterior), structure.GetNumberOfShellLayers(ShellLayerType.Interior)));
        Assert.Equal("FP-12", type.LookupParameter("ASC Profile Name").AsString());
    }

    [Fact]
    public void ExistingFloorTypeOfShellsOnlyGetsAStandaloneDeck()
    {
        var type = Floor(1, 1, Layer(0.05, Finish1), Layer(0.05, Finish1));

        new FloorTypeEx(type).LoadIntoModel(type.Document, DeckWith("22"));

        Assert.Equal(new[] { "Finish1 0.05", $"Standalone ASC_B-36 Deck Profile {DeckThickness}", "Finish1 0.05" }, Describe(type));
    }

    [Fact]
    public void InvalidLayersAreReportedByRowAndLeaveTheTypeAsItWas()
    {
        // With no shells set, the error names row 2, the finish layer, and the layers read
        // afterwards show the type unchanged.
        var type = Floor(0, 0, Layer(0.5), Layer(0.05, Finish1));

        var error = Assert.Throws<Exception>(() => new FloorTypeEx(type).LoadIntoModel(type.Document, DeckWith("22")));

        Assert.Contains("Row 2: ", error.Message);
        Assert.Equal(new[] { "Structure 0.5", "Finish1 0.05" }, Describe(type));
    }

    [Fact]
    public void DraftingViewIsCopiedUnderAFreeName()
    {
        var doc = Floor(0, 0, Layer(0.5)).Document;
        new ViewFamilyType(doc, "Drafting", ViewFamily.Drafting);
        var deck = Decks()[1];
        // Each pass builds a new source document holding the deck's drafting view with one
        // categorised and one uncategorised element; the second copy is named 'B-36 Detail (1)',
        // and only 'Line' is copied.
        for (var i = 0; i < 2; i++)
        {
            var source = new Document(doc.Application, Path.Combine(App.AssemblyDirectory, "Profiles", "ASC Steeldeck.rvt"));
            var view = new ViewDrafting(source, deck.DraftingView);
            new Element(source, "Line", Category.GetCategory(source, BuiltInCategory.OST_DetailComponents), view.Id);
            new Element(source, "Uncategorised", null, view.Id);

            deck.LoadDraftingView(doc.Application, doc);
        }

        var views = new FilteredElementCollector(doc).OfClass(typeof(ViewDrafting)).ToList();
        Assert.Equal(new[] { "B-36 Detail", "B-36 Detail (1)" }, views.Select(v => v.Name));
        Assert.Equal(new[] { "Line" }, new FilteredElementCollector(doc, views[1].Id).Select(e => e.Name));
    }

    [Fact]
    public void FamilyAlreadyLoadedGivesTheTypeNamedAfterTheProfile()
    {
        var doc = Floor(0, 0, Layer(0.5)).Document;
        // A family already in the document is used; of its types, the expected 'b-36' shows B-36
        // matched regardless of letter case.
        new Family(doc, "ASC_B-36 Deck Profile", "A-36", "b-36", "C-36");

        Assert.Equal("b-36", doc.GetElement(DeckWith("22").LoadIntoModel(doc)).Name);
    }

    [Fact]
    public void DeckRulesForProfilesAndFinishes()
    {
        var decks = Decks();
        var deck = decks[1];
        deck.SetSelectedProfile("22");
        // A blank profile clears the selection; one the deck doesn't offer throws
        // ArgumentException.
        deck.SetSelectedProfile(" ");
        Assert.Null(deck.SelectedProfile);
        Assert.Throws<ArgumentException>(() => deck.SetSelectedProfile("99"));

        // These two decks are expected to turn a null galvanizing into an empty string and both
        // finishes into 'NA'.
        foreach (var plain in new[] { decks[0], decks[2] })
        {
            plain.SetFinishes(null, "Primed", "Primed");
            Assert.Equal(("", "NA", "NA"), (plain.Galvanization, plain.FinishTop, plain.FinishBottom));
        }
    }
}
