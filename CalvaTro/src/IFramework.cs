using System;

using CalvaTro.UI;

namespace CalvaTro
{
	/// <summary>
	/// Interface for the interaction between page parts and the main form.
	/// A reference to an instance of a IFramework implementing type is delivered in the constructor
	/// when a page part is loaded.
	/// </summary>
	public interface IFramework
	{
		#region Accessor functions

		/// <summary>
		/// Returns the ServicesManager instance currently being used by the framework.
		/// </summary>
        ServicesManager ServicesManager { get; }

        #endregion

        #region Methods

        /// <summary>
		/// Returns a reference to the page part with the specified id.
        /// This method will search in both the plugin list and in the core list of pages.
		/// </summary>
		/// <param name="id">Text identification string for the page part.</param>
		/// <returns>Found page or null if no page with such id exists.</returns>
		PageControl GetPagePart(string id);

        /// <summary>
        /// Send a request to another page part. The recipient can in some cases also be the framework
        /// main form.
        /// </summary>
        /// <param name="senderId">Text identification string for the calling page.</param>
        /// <param name="recipientId">Text identification string for the target page.</param>
        /// <param name="method">The name of the method to call on the target page.</param>
        /// <param name="bringToFront">Indicates if the target page part should be brought to the front if its already loaded.</param>
        /// <param name="list">A list of objects to be sent as parameters to the method.</param>
        /// <returns>An Exception object if there was an error processing the request, otherwise some other object 
        /// returned by the target method.</returns>
        object SendRequest(string senderId, string recipientId, string method, bool bringToFront, params object[] list);

        /// <summary>
        /// Send a request to another page part. The recipient can in some cases also be the framework
        /// main form.
        /// </summary>
        /// <param name="senderId">Text identification string for the calling page.</param>
        /// <param name="recipientId">Text identification string for the target page.</param>
        /// <param name="method">The name of the method to call on the target page.</param>
        /// <param name="bringToFront">Indicates if the target page part should be brought to the front if its already loaded.</param>
        /// <param name="loadPlugin">Indicates if the receiving plugin should be loaded if its not active.</param>
        /// <param name="list">A list of objects to be sent as parameters to the method.</param>
        /// <returns>An Exception object if there was an error processing the request, otherwise some other object 
        /// returned by the target method.</returns>
        object SendRequest(string senderId, string recipientId, string method, bool bringToFront, bool loadPlugin, params object[] list);

        /// <summary>
        /// Broadcasts a request to all page parts. Useful for instance when a product wants to share some information with 
        /// a commercial or logic that is run in parallel, without having to be the active plugin.
        /// </summary>
        /// <param name="senderId">Text identification string for the calling page.</param>
        /// <param name="method">The name of the method to call on the target pages.</param>
        /// <param name="list">A list of objects to be sent as parameters to the method.</param>
        void BroadcastRequest(string senderId, string method, params object[] list);

        /// <summary>
		/// Sets the status bar text and progress.
		/// </summary>
		/// <param name="text">The text to set. If the value null is returned,
		/// the text won't be changed.</param>
		/// <param name="progress">The value to set the progress bar to. Use value
		/// -1 to hide the progress bar.</param>
        /// <param name="marquee">True will set the progress bar to marquee style.</param>
        void SetStatusBar(string text, int progress, bool marquee);

		/// <summary>
		/// Sets the text of the status bar and indicates what section 
		/// of the text the text should be located in, 1 = first part of 
		/// the text, 2 = second part of the text.
		/// </summary>
		/// <param name="text"> The text to set.</param>
		/// <param name="section">Unsigned byte telling which section of the bar
		/// that should be used. (Only 1 and 2 considered valid values.)</param>
		void SetStatusBarEx(string text, byte section);
		
        /// <summary>
        /// Shows the bottom note bar (error/information bar) on the form with the provided 
        /// text and icon.
        /// </summary>
        /// <param name="text">The text to set.</param>
        /// <param name="type">The type of icon to display.</param>
        /// <param name="handler">A delegate. The responsible of implementing this method can use it
        /// as a call back called when the button is clicked. (optional)</param>
		void ShowBottomNoteBar(string text, BottomNoteType type,EventHandler handler);

		/// <summary>
		/// Hides the bottom note bar (a error/information bar)
		/// </summary>
		void HideBottomNoteBar();

		/// <summary>
		/// Returns information about the bottom note bar on the form.
		/// </summary>
		/// <param name="Visible"> Pass value true to not get a specific value. 
		/// out bool is a boolean that tells whether the bar is visible or not.</param>
		/// <param name="Text">The text to be set. If the value null is returned,
		/// the text won't be changed.</param>
		/// <param name="Type">Pass value null here to not get a specific value. 
		/// out BottomNoteType is a value describing what kind/type/icon of information bar to display.</param>
		void GetBottomNoteBarInfo(out bool Visible, out string Text, out BottomNoteType Type);

		/// <summary>
		/// Saves an object value to the shared object table given a specified key value.
		/// <br /><br /><b>NOTE<b>: When changing an object in the hashtable you must not forget
		/// to submit the whole object, otherwise the hashtable will not call its set method. In the 
		/// case that the current key value doesn't exist in the table, it will automatically be added
		/// to the hashtable. The new object values are saved in the hashtable.
		/// </summary>
		/// <param name="key">Specifies a key for the saved value.</param>
		/// <param name="value">The value to be saved.</param>
		void SetSharedObject(string key, object value);

		/// <summary>
		/// Gets an object value from the shared object table given a specified key value.
		/// </summary>
		/// <param name="key">Specifies the requested value's key.</param>
		/// <returns>The value connected to the key.</returns>
		object GetSharedObject(string key);

        /// <summary>
        /// Sets the state of the main menu item to either Enabled or Disabled and either
        /// visible or not visible.
        /// </summary>
        /// <param name="id">The id for the menu item.</param>
        /// <param name="enabled">True if the menu item should be enabled.</param>
        /// <param name="visible">True if the menu item should be visible.</param>
		void SetMenuItemState(string id, bool enabled, bool visible);

        /// <summary>
        /// Sets the state of the save image button to either Enabled or Disabled.
        /// </summary>
        /// <param name="visible">True if the image save button should be enabled.</param>
        void SetStatusBarSaveImage(bool visible);

        /// <summary>
        /// Refreshes the title text of the application's main form.
        /// </summary>
        void RefreshMainFormTitle();

        #endregion
    }
}
