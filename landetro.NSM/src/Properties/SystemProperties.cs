/*
 * Holds two helpers for property models. FolderAllProperties decides whether a folder sits at the
 * root, and AllPropertiesChangedEventArgs carries the AllProperties item an event refers to.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Runtime.Serialization;
using landetro.NSM.Attributes;
using landetro.NSM.Checks;
using landetro.NSM.Enum;
using landetro.NSM.Engine;


namespace landetro.NSM.Properties
{
    [Serializable]
    [CT("Folder properties")]
    [DataContract]
    public class FolderAllProperties : AllProperties
    {
        /// <summary>
        /// null - Existing folder
        /// true - New & Root Folder
        /// false - Existing folder
        /// </summary>
        public Nullable<bool> IsNewAndRootFolder { get; set; }

        /// <summary>
        /// A non-null IsNewAndRootFolder decides the answer directly. When it is null, the result
        /// is true only if PropertiesRoot.Instance.Children holds an item with the same Id, found
        /// by a linear scan on every read.
        /// </summary>
        public bool IsRootFolder
        {
            get
            {
                if(IsNewAndRootFolder.HasValue)
                {
                    return IsNewAndRootFolder.Value;
                }
                else
                {
                    var folderInRoot = PropertiesRoot.Instance.Children.FirstOrDefault(p => p.Id == this.Id);

                    return (null != folderInRoot);
                }
            }
        }
    }

    public class AllPropertiesChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Model can only be assigned here, because its setter is private.
        /// </summary>
        public AllPropertiesChangedEventArgs(AllProperties item)
        {
            Model = item;
        }

        public AllProperties Model { get; private set; }
    }
}
