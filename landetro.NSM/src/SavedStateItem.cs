/*
 * Holds a value together with an IPersistentState instance, as one saved-state entry.
 */
using System;

namespace landetro.NSM
{
	/// <summary>
	/// Convenience class
	/// </summary>
	[Serializable()]
	public class SavedStateItem
	{
		public object Value { get; set; }
		public landetro.NSM.Interfaces.IPersistentState PersistentStateInstance { get; set; }
	}
}
