/*
 * Drives DeckViewModel and ConfirmationDialogViewModel through their commands. Window records IsOk
 * and whether Hide was called, and Dialogs records the 'message' parameter and answers at once
 * with a preset button. Each test starts from a model navigated to with the shipped decks and one
 * 'Generic' floor type that already holds a structural deck layer.
 */
using System;
using Autodesk.Revit.DB;
using NorsaTra.FloorGenerator.Plugin.Util;
using NorsaTra.FloorGenerator.Plugin.ViewModels;
using Prism.Regions;
using Prism.Services.Dialogs;
using Xunit;

namespace NorsaTra.FloorGenerator.Plugin.Tests;

public class ViewModelTests
{
    private class Window : IWindow
    {
        public bool IsOk { get; set; }
        public bool Hidden { get; private set; }
        public void Hide() => Hidden = true;
        public void Show() { }
        public bool? ShowDialog() => null;
    }

    private class Dialogs : IDialogService
    {
        public ButtonResult Answer { get; set; }
        public string Message { get; private set; }

        /// <summary>
        /// The callback runs before ShowDialog returns, so whatever the view model does with the
        /// answer is done by the time OkCommand.Execute returns.
        /// </summary>
        public void ShowDialog(string name, IDialogParameters parameters, Action<IDialogResult> callback)
        {
            Message = parameters.GetValue<string>("message");
            callback(new DialogResult(Answer));
        }
    }

    private readonly Window _window = new();
    private readonly Dialogs _dialogs = new();
    private readonly DeckViewModel _model;

    public ViewModelTests()
    {
        // The zero-width structural deck layer gives 'Generic' an existing deck, which is what the
        // replace question in the existing-type test is about.
        var type = ModelTests.Floor(0, 0, new CompoundStructureLayer(0.5, MaterialFunctionAssignment.Structure, ElementId.InvalidElementId),
            new CompoundStructureLayer(0, MaterialFunctionAssignment.StructuralDeck, ElementId.InvalidElementId));
        _model = new DeckViewModel(_window, _dialogs);
        _model.OnNavigatedTo(new NavigationContext
        {
            Parameters = new NavigationParameters
            {
                { CommonNames.RevitDecksNavigation, ModelTests.Decks() },
                { CommonNames.RevitFloorNavigation, new RevitCollectors(type.Document).GetFloorTypes() }
            }
        });
    }

    [Fact]
    public void OkForANewTypeAppliesTheChoiceAndEndsWithIsOk()
    {
        Assert.Same(_model.Decks[0], _model.SelectedDeck);
        _model.SelectedDeck = _model.Decks[1];
        (_model.Profile, _model.Galvanization, _model.FinishTop, _model.FinishBottom) = ("22", "G90", "Primed", "Painted White");
        (_model.IsFloor, _model.NewTypeName, _model.NewTypeThickness) = (true, "Deck Floor", 152.4);

        // The 152.4 entered is expected to come out as a thickness of 0.5, with FloorType null for
        // the new type.
        _model.OkCommand.Execute(null);

        Assert.True(_window.IsOk && _window.Hidden);
        Assert.Equal(("Deck Floor", 0.5, null), (_model.SelectedFloor.Name, _model.SelectedFloor.Thickness, _model.SelectedFloor.FloorType));
        var deck = _model.SelectedDeck;
        Assert.Equal(("22", "G90", "Primed", "Painted White"), (deck.SelectedProfile, deck.Galvanization, deck.FinishTop, deck.FinishBottom));
    }

    [Fact]
    public void OkForAnExistingTypeWithADeckAsksFirstAndCancelClearsIsOk()
    {
        Assert.Null(_model.SelectedFloor);
        (_model.Profile, _model.IsFloor, _model.IsNewType, _model.ExistingFloorType) = ("20/20", true, false, _model.FloorTypes[0]);

        // Cancel leaves the window shown with IsOk false; answering OK to the same question then
        // hides it and selects the existing type itself.
        _dialogs.Answer = ButtonResult.Cancel;
        _model.OkCommand.Execute(null);
        Assert.Equal("Floor type 'Generic' already has a deck. Replace it?", _dialogs.Message);
        Assert.False(_window.IsOk || _window.Hidden);

        _dialogs.Answer = ButtonResult.OK;
        _model.OkCommand.Execute(null);
        Assert.True(_window.IsOk && _window.Hidden);
        Assert.Same(_model.FloorTypes[0], _model.SelectedFloor);

        // CancelCommand clears IsOk even after a successful OK.
        _model.CancelCommand.Execute(null);
        Assert.False(_window.IsOk);
    }

    [Theory]
    [InlineData("True", ButtonResult.OK)]
    [InlineData("false", ButtonResult.Cancel)]
    [InlineData("maybe", ButtonResult.None)]
    public void ConfirmationDialogAnswersByItsCommandParameter(string parameter, ButtonResult expected)
    {
        // 'True' and lower-case 'false' are both understood; any other parameter closes with
        // ButtonResult.None.
        var dialog = new ConfirmationDialogViewModel();
        IDialogResult result = null;
        dialog.RequestClose += r => result = r;

        dialog.CloseDialogCommand.Execute(parameter);

        Assert.Equal(expected, result.Result);
    }
}
