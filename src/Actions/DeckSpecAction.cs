/*
 * Runs the deck-specification command. It reads the deck catalogue from Profiles.json beside the
 * plugin assembly, collects the document's floor types, and passes both, with the document, to the
 * DeckView through Prism region navigation. The main window is then shown modally. Only when it
 * reports IsOk does the code read the DeckViewModel back from the region's active view and apply
 * the choice. A chosen floor type gets the deck profile, its compound structure and a drafting
 * view; with no floor chosen, only the profile family is loaded.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using NorsaTra.FloorGenerator.Plugin.Models;
using NorsaTra.FloorGenerator.Plugin.Util;
using NorsaTra.FloorGenerator.Plugin.Views;
using Autodesk.Revit.UI;
using Prism.Regions;
using Autodesk.Revit.DB;
using NorsaTra.FloorGenerator.Plugin.ViewModels;
using Autodesk.Revit.Exceptions;
using Newtonsoft.Json;
using Exception = System.Exception;

namespace NorsaTra.FloorGenerator.Plugin.Actions
{
    /// <summary>
    /// The same region manager both navigates the view in and, after the dialog closes, reads back
    /// its active view, so the choice the user made is found there.
    /// </summary>
    internal class DeckSpecAction : IAction
    {
        private readonly IWindow _mainWindow;
        private readonly IRegionManager _regionManager;

        public DeckSpecAction(IWindow mainWindow, IRegionManager regionManager)
        {
            _mainWindow = mainWindow ?? throw new ArgumentNullException(nameof(mainWindow));
            _regionManager = regionManager ?? throw new ArgumentNullException(nameof(regionManager));
        }

        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements, params object[] args)
        {
            try
            {
                var uiApplication = commandData.Application;
                var doc = uiApplication.ActiveUIDocument.Document;

                using (var file = File.OpenText(Path.Combine(App.AssemblyDirectory, "Profiles.json")))
                {
                    var serializer = new JsonSerializer();
                    // Newtonsoft builds each Deck through its parameterized constructor, matching
                    // JSON property names to constructor parameter names, since Deck's properties
                    // have no public setters.
                    var deckList = (System.Collections.Generic.List<Deck>)serializer.Deserialize(file, typeof(System.Collections.Generic.List<Deck>));

                    var col = new RevitCollectors(doc);
                    var floorList = col.GetFloorTypes();

                    // These three entries are all the data the DeckView receives; navigation runs
                    // before ShowDialog, which blocks until the window closes.
                    var navigationParameters = new NavigationParameters
                    {
                        {
                            CommonNames.RevitDecksNavigation, deckList
                        },
                        {
                            CommonNames.RevitFloorNavigation, floorList
                        },
                        {
                            CommonNames.RevitDocumentNavigation, doc
                        }
                    };

                    _regionManager.RequestNavigate("ContentRegion", "DeckView", navigationParameters);
                }

                // show the window
                var mw = (System.Windows.Window) _mainWindow;
                // Setting the Win32 owner to the host process's main window keeps the WPF dialog
                // above Revit's window while it is open.
                new System.Windows.Interop.WindowInteropHelper(mw).Owner = Process.GetCurrentProcess().MainWindowHandle;
                mw.ShowDialog();

                // IsOk is read only after ShowDialog returns; when it is false nothing is written
                // to the document.
                if (_mainWindow.IsOk)
                {
                    if (_regionManager.Regions["ContentRegion"].ActiveViews.FirstOrDefault() is DeckView view)
                    {
                        if (view.DataContext is DeckViewModel model)
                        {
                            if (model.SelectedFloor != null)
                            {
                                // Load Floor
                                model.SelectedFloor.LoadIntoModel(doc, model.SelectedDeck);
                                // The drafting view is copied only on this path; the profile-only
                                // branch below leaves the document without it.
                                model.SelectedDeck.LoadDraftingView(uiApplication.Application, doc);
                                // FloorType is get-only, so LoadIntoModel cannot change it: null
                                // means a new type was created by duplication ("loaded"),
                                // otherwise the existing type was edited ("updated").
                                var type = model.SelectedFloor.FloorType == null ? "loaded" : "updated";

                                new TaskDialog("NorsaTra")
                                {
                                    MainInstruction = "Success",
                                    MainContent = $"Floor Profile '{model.SelectedDeck.ProfileName}' loaded successfully\r\n" +
                                                  $"Floor Type '{model.SelectedFloor.Name}' {type} successfully\r\n"
                                }.Show();
                            }
                            else
                            {
                                // Throws when the deck has no selected profile; that message then
                                // reaches the user through the general catch below.
                                model.SelectedDeck.LoadIntoModel(doc);
                                new TaskDialog("NorsaTra")
                                {
                                    MainInstruction = "Success",
                                    MainContent = $"Floor Profile '{model.SelectedDeck.ProfileName}' loaded successfully"
                                }.Show();
                            }
                        }
                    }
                }
            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException)
            {
                return Result.Cancelled;
            }
            catch (System.Exception ex)
            {
                // Any other failure is shown with its stack trace, and the method then falls
                // through to return Succeeded.
                new TaskDialog("NorsaTra")
                {
                    MainInstruction = "Error",
                    MainContent = ex.Message + "\r\n" + ex.StackTrace
                }.Show();
            }

            return Result.Succeeded;
        }
    }
}
