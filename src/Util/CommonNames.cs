namespace NorsaTra.FloorGenerator.Plugin.Util
{
    /// <summary>
    /// Keys of the navigation parameters that DeckSpecAction hands to the deck dialog.
    /// </summary>
    internal static class CommonNames
    {
        public const string RevitDecksNavigation = "RevitDecks";
        public const string RevitFloorNavigation = "RevitFloor";
        public const string RevitDocumentNavigation = "RevitDocument";
    }
}
