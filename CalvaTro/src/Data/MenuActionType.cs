namespace CalvaTro.Data
{
	/// <summary>
	/// Types of actions on clicking a menu link (button).
	/// </summary>
	enum MenuActionType
	{
		/// <summary>
		/// None is 0, the default value; the others follow as 1 to 4.
		/// </summary>
		None = 0,
		Select,
		Call,
		Execute,
		Exit
	};
}
