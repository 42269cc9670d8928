/*
 * Holds one steel-deck product from the profile catalogue, plus the user's choices for it, and
 * loads what it needs into a Revit document. The constructor fixes the catalogue data.
 * SetSelectedProfile and SetFinishes record the choices, and the profile is checked against
 * AvailableProfiles. LoadIntoModel and LoadFlatFamily both go through Load, which pulls a family
 * file from the Profiles folder beside the assembly and picks one of its types. LoadDraftingView
 * opens a separate project file from that folder, copies a named drafting view's contents into a
 * new view, and closes the file again once it is open.
 */
using System;
using System.IO;
using System.Linq;
using NorsaTra.FloorGenerator.Plugin.Util;
using Autodesk.Revit.DB;
using Autodesk.Revit.ApplicationServices;

namespace NorsaTra.FloorGenerator.Plugin.Models
{
    internal class Deck
    {
        private const string FlatProfile = "ASC_Flat Panel-Deck Profile.rfa";

        public Deck(string deckType, string family, string profileName, string fileName, string[] availableProfiles,
            string[] galvanizationValues, string[] topFinishValues, string[] bottomFinishValues, string draftingView)
        {
            DeckType = deckType;
            Family = family;
            ProfileName = profileName;
            FileName = fileName;
            AvailableProfiles = availableProfiles;
            GalvanizationValues = galvanizationValues;
            TopFinishValues = topFinishValues;
            BottomFinishValues = bottomFinishValues;
            DraftingView = draftingView;
        }

        public string DeckType { get; }
        public string Family { get; }
        public string ProfileName { get; }
        public string FileName { get; }
        public string[] GalvanizationValues { get; }
        public string[] TopFinishValues { get; }
        public string[] BottomFinishValues { get; }
        public string[] AvailableProfiles { get; }
        /// <summary>
        /// A null or empty array counts as no top-finish options, which also keeps FinishTop at its
        /// "NA" default in SetFinishes.
        /// </summary>
        public bool IsFinishTop => TopFinishValues is { Length: > 0 };

        public bool IsFinishBottom => BottomFinishValues is { Length: > 0 };

        public string SelectedProfile { get; private set; }
        public string Galvanization { get; private set; }
        public string FinishTop { get; private set; } = "NA";
        public string FinishBottom { get; private set; } = "NA";
        public string DraftingView { get; }

        /// <summary>
        /// Blank input clears the selection instead of failing; any other value must match an
        /// AvailableProfiles entry exactly (ordinal, case-sensitive) or an ArgumentException is
        /// thrown.
        /// </summary>
        public void SetSelectedProfile(string profile)
        {
            if (string.IsNullOrWhiteSpace(profile))
            {
                SelectedProfile = null;
                return;
            }

            if (!AvailableProfiles.Contains(profile))
            {
                throw new ArgumentException(profile + " is not an allowable value");
            }

            SelectedProfile = profile;
        }

        /// <summary>
        /// A null galvanization becomes an empty string. Finish values are stored only when the
        /// catalogue offers options for that face, so for a deck with empty TopFinishValues,
        /// FinishTop stays "NA" whatever is passed.
        /// </summary>
        public void SetFinishes(string galvanization, string finishTop, string finishBottom)
        {
            Galvanization = galvanization ?? string.Empty;

            if (IsFinishTop)
            {
                FinishTop = finishTop;
            }

            if (IsFinishBottom)
            {
                FinishBottom = finishBottom;
            }
        }

        public ElementId LoadIntoModel(Document doc)
        {
            // FloorTypeEx.LoadIntoModel calls this first, so a missing profile stops it before any
            // floor type is touched.
            if (string.IsNullOrWhiteSpace(SelectedProfile))
            {
                throw new Exception("No selected profile to load");
            }

            // The family file comes from FileName; SelectedProfile only gates this call and feeds
            // IsFlatProfile and the gauge parameter.
            return Load(doc, FileName);
        }

        public bool IsFlatProfile()
        {
            // A profile counts as flat when its name contains a slash, e.g. "X/Y" gives true; no
            // selection gives false.
            return SelectedProfile?.Contains("/") ?? false;
        }

        public ElementId LoadFlatFamily(Document doc)
        {
            return Load(doc, FlatProfile);
        }

        public void LoadDraftingView(Autodesk.Revit.ApplicationServices.Application application, Document doc)
        {
            var docPath = Path.Combine(App.AssemblyDirectory, "Profiles", "ASC Steeldeck.rvt");
            if (!File.Exists(docPath))
            {
                throw new FileNotFoundException($"Deck view can't be found at path {docPath}");
            }

            Document docToCopy = null;

            try
            {
                docToCopy = application.OpenDocumentFile(docPath);

                // When the named view is absent from the source file, no view is created and no
                // error is raised.
                var viewDrafting = new RevitCollectors(docToCopy).GetDraftingView(DraftingView);
                if (viewDrafting != null)
                {
                    // From the elements owned by the source view, the inverted filter on
                    // InvalidElementId keeps only those that have a category.
                    var elementsToCopy = new FilteredElementCollector(docToCopy, viewDrafting.Id)
                        .WherePasses(new ElementCategoryFilter(ElementId.InvalidElementId, true))
                        .ToElementIds();

                    // First throws if the target document has no drafting view family type.
                    var viewFamilyType = new FilteredElementCollector(doc).OfClass(typeof(ViewFamilyType)).Cast<ViewFamilyType>()
                        .First(vft => vft.ViewFamily == ViewFamily.Drafting);

                    var newDraftingView = ViewDrafting.Create(doc, viewFamilyType.Id);

                    // Drafting view names must be unique in the document, so an existing name gets
                    // a numbered suffix.
                    newDraftingView.Name = GetUniqueName(doc, DraftingView);

                    ElementTransformUtils.CopyElements(viewDrafting, elementsToCopy, newDraftingView, Transform.Identity,
                        new CopyPasteOptions());
                }
            }
            finally
            {
                // Closed without saving, so the source project file is left unchanged; the null
                // check covers OpenDocumentFile failing.
                docToCopy?.Close(false);
            }
        }


        private ElementId Load(Document doc, string familyName)
        {
            var profileFilePath = Path.Combine(App.AssemblyDirectory, "Profiles", familyName);
            if (!File.Exists(profileFilePath))
            {
                throw new FileNotFoundException($"Profile can't be found at path {profileFilePath}");
            }

            // When the family is already in the document, LoadFamily can leave deckFamily null, so
            // the code falls back to finding it by the file name without extension.
            doc.LoadFamily(profileFilePath, new ReloadFamilyLoadOptions(), out var deckFamily);

            deckFamily ??= new RevitCollectors(doc).GetProfileFamily(Path.GetFileNameWithoutExtension(familyName));
            if (deckFamily == null)
            {
                throw new Exception("Error loading family");
            }

            var profileTypeIds = deckFamily.GetFamilySymbolIds();
            // First throws on a family with no types. With exactly one type, that type is
            // returned. With several, the type whose name equals ProfileName ignoring case wins,
            // and otherwise the first is used; e.g. types "A" and "B" with ProfileName "b" return
            // B's id.
            var profileType = profileTypeIds.First();

            if (profileTypeIds.Count != 1)
            {
                foreach (var profileTypeId in profileTypeIds)
                {
                    var curProfile = doc.GetElement(profileTypeId);
                    var name = curProfile.get_Parameter(BuiltInParameter.SYMBOL_NAME_PARAM).AsString();

                    if (string.Equals(name, ProfileName, StringComparison.InvariantCultureIgnoreCase))
                    {
                        return profileTypeId;
                    }
                }
            }

            return profileType;
        }

        /// <summary>
        /// Tries baseName, then "baseName (1)", "baseName (2)" and so on until no drafting view has
        /// that name; with "Deck" and "Deck (1)" taken, the result is "Deck (2)".
        /// </summary>
        private static string GetUniqueName(Document doc, string baseName)
        {
            var collectors = new RevitCollectors(doc);
            var existingView = collectors.GetDraftingView(baseName);
            if (existingView == null)
            {
                return baseName;
            }

            int existingNameCount = 0;
            string newName;
            do
            {
                newName = $"{baseName} ({++existingNameCount})";
                existingView = collectors.GetDraftingView(newName);
            } while (existingView != null);

            return newName;
        }
    }
}
