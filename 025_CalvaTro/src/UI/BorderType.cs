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
        Error
    }
}
