namespace CalvaTro.UI
{
	/// <summary>
	/// Represents the type of the border used to surround validateable controls on screen.
	/// </summary>
    public enum BorderType
    {
        /// <summary>
        /// A simple 1px border.
        /// </summary>
        Simple,
        /// <summary>
        /// A 1px border with a small check mark in upper right corner.
        /// </summary>
        Valid,
        /// <summary>
        /// A 1px border with a small exclamation mark in upper right corner.
        /// </summary>
        Error,
        /// <summary>
        /// No border.
        /// </summary>
        None,
        /// <summary>
        /// The plain 1px border.
        /// </summary>
        Standard,
        /// <summary>
        /// A border with a red band down the left side.
        /// </summary>
        ErrorBand,
        /// <summary>
        /// A border with a blue band down the left side.
        /// </summary>
        InfoBand
    }
}
