namespace CalvaTro
{
	/// <summary>
	/// Interface for applications that require initialization code upon startup.
	/// </summary>
	public interface IAppInitializer
	{
        /// <summary>
        /// This method is called when the application has been successfully logged in,
        /// and is expected to run some kind of application initialization.
        /// </summary>
        /// <param name="framework">Reference to the application framework.</param>
        /// <returns>True if initialization was successful.</returns>
        bool RunInitialization(IFramework framework);
	}
}
