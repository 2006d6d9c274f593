namespace CalvaTro
{
    /// <summary>
    /// Defines the various types (icons) for the bottom bar.
    /// </summary>
    public enum BottomNoteType
    {
        /// <summary>
        /// Values run 0 to 6 in this order; inserting a member renumbers the ones after it.
        /// </summary>
        Error = 0,
        Warning,
        Information,
        Help,
        /// <summary>
        /// No icon.
        /// </summary>
        None,
        /// <summary>
        /// An error on a coloured band.
        /// </summary>
        ErrorBand,
        /// <summary>
        /// Information on a coloured band.
        /// </summary>
        InformationBand
    }
}
