namespace SelmInterface
{
    /// <summary>
    /// A plug-in of the processor service, and the service provider itself: Initialize receives a
    /// ConfigurationObject, in which the plug-in adds the names of the protocols it handles;
    /// ProcessData then receives the requests sent under those names.
    /// </summary>
    public interface IPluginInterface
    {
        string ImplementorName { get; }

        ulong Initialize(object initializeObject);

        ulong UnInitialize(object uninitializeObject);

        object ProcessData(string dataProtocol, object inputObject, bool expectResults, string senderName, bool sync);
    }
}
