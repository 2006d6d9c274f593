using System;
using System.ComponentModel;
using landetro.NSM.Checks;

namespace landetro.NSM.Interfaces
{
    /// <summary>
    /// An object that other threads lock on while they change it.
    /// </summary>
    public interface ISyncronizable
    {
        object SyncRoot { get; }
    }

    public interface IIdentifiable
    {
        Guid Id { get; }
    }

    /// <summary>
    /// A node of the check tree: its parent is the object that holds it (a check's parent is the
    /// children collection of its folder, the collection's parent that folder).
    /// </summary>
    public interface IChild
    {
        object Parent { get; set; }
    }

    /// <summary>
    /// Gives its children itself as their parent again (after a load or a change of the list).
    /// </summary>
    public interface IParent
    {
        void Reparent();
    }

    /// <summary>
    /// A copy of the object's values that RestoreState puts back (the editors' Cancel).
    /// </summary>
    public interface IPersistentState
    {
        object SaveState();
        void RestoreState(object oldState);
    }

    /// <summary>
    /// Validation of the properties: IDataErrorInfo's message per property, NoError for the object
    /// with everything it holds.
    /// </summary>
    public interface IExDataErrorInfo : IDataErrorInfo
    {
        bool NoError { get; }
    }

    /// <summary>
    /// A warning about a property's value that does not make it invalid; null when there is none.
    /// </summary>
    public interface IExDataWarningInfo
    {
        string this[string columnName] { get; }
    }

    /// <summary>
    /// The lists of the check tree (NSMObservableCollection).
    /// </summary>
    public interface INSMCollection
    {
    }

    /// <summary>
    /// The properties of a check (not of a folder): they make the check that runs them.
    /// </summary>
    public interface ICheckAllProperties
    {
        Check CreateCheck(Guid computerID);
    }

    /// <summary>
    /// Property change notification that can also be raised from outside, and that a child passes
    /// on to the object holding it.
    /// </summary>
    public interface IExNotifyPropertyChanged : INotifyPropertyChanged
    {
        void RaisePropertyChanged(string propertyName);
        void RaiseAllPropertiesChanged();
        void ChildPropertyChanged(object child, string propertyName);
    }
}
