using System.Collections.Generic;
using System.Linq;
using NorsaTra.FloorGenerator.Plugin.Models;
using NorsaTra.FloorGenerator.Plugin.Util;
using Prism.Commands;
using Prism.Regions;
using Prism.Services.Dialogs;
using Tortuga.Anchor.Modeling;

namespace NorsaTra.FloorGenerator.Plugin.ViewModels
{
    /// <summary>
    /// The deck dialog: the chosen deck with its profile and finishes, and optionally a new or an
    /// existing floor type.
    /// </summary>
    internal class DeckViewModel : ModelBase, INavigationAware
    {
        private readonly IWindow _window;
        private readonly IDialogService _dialogService;

        public DeckViewModel(IWindow window, IDialogService dialogService)
        {
            _window = window;
            _dialogService = dialogService;
            OkCommand = new DelegateCommand(Ok);
            CancelCommand = new DelegateCommand(Cancel);
        }

        public DelegateCommand OkCommand { get; }
        public DelegateCommand CancelCommand { get; }

        public List<Deck> Decks
        {
            get => Get<List<Deck>>();
            set => Set(value);
        }

        public Deck SelectedDeck
        {
            get => Get<Deck>();
            set => Set(value);
        }

        public string Profile
        {
            get => Get<string>();
            set => Set(value);
        }

        public string Galvanization
        {
            get => Get<string>();
            set => Set(value);
        }

        public string FinishTop
        {
            get => Get<string>();
            set => Set(value);
        }

        public string FinishBottom
        {
            get => Get<string>();
            set => Set(value);
        }

        public bool IsFloor
        {
            get => Get<bool>();
            set => Set(value);
        }

        public bool IsNewType
        {
            get => GetDefault(true);
            set => Set(value);
        }

        public string NewTypeName
        {
            get => Get<string>();
            set => Set(value);
        }

        /// <summary>
        /// In millimetres; the model works in feet.
        /// </summary>
        public double NewTypeThickness
        {
            get => Get<double>();
            set => Set(value);
        }

        public List<FloorTypeEx> FloorTypes
        {
            get => Get<List<FloorTypeEx>>();
            set => Set(value);
        }

        public FloorTypeEx ExistingFloorType
        {
            get => Get<FloorTypeEx>();
            set => Set(value);
        }

        /// <summary>
        /// Null unless a floor is wanted; else the new type to create or the existing one to update.
        /// </summary>
        public FloorTypeEx SelectedFloor =>
            !IsFloor ? null : IsNewType ? new FloorTypeEx(NewTypeName, NewTypeThickness / 304.8) : ExistingFloorType;

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            Decks = navigationContext.Parameters.GetValue<List<Deck>>(CommonNames.RevitDecksNavigation);
            FloorTypes = navigationContext.Parameters.GetValue<List<FloorTypeEx>>(CommonNames.RevitFloorNavigation);
            SelectedDeck = Decks?.FirstOrDefault();
        }

        private void Ok()
        {
            SelectedDeck.SetSelectedProfile(Profile);
            SelectedDeck.SetFinishes(Galvanization, FinishTop, FinishBottom);

            var floor = SelectedFloor;
            // Replacing a deck is confirmed first; any answer but OK leaves the dialog open.
            if (floor != null && floor.IsSteelDeck())
            {
                var confirmed = false;
                _dialogService.ShowDialog("ConfirmationDialog",
                    new DialogParameters { { "message", $"Floor type '{floor.Name}' already has a deck. Replace it?" } },
                    r => confirmed = r.Result == ButtonResult.OK);
                if (!confirmed)
                {
                    return;
                }
            }

            // Hide, not Close: MainWindow's Closing clears IsOk.
            _window.IsOk = true;
            _window.Hide();
        }

        private void Cancel()
        {
            _window.IsOk = false;
            _window.Hide();
        }
    }
}
