using System;
using System.Collections.Generic;
using DLibCommon;
using DLibConnector;
using DBase = DLibCommon.Interfaces.IDBase;

namespace EvtMgrs
{
    /// <summary>
    /// The descriptions of any event database (DescriptionsMgr keeps the main database's), which
    /// can take in those of another database.
    /// </summary>
    public class DescriptionsMgrEx : DescriptionsMgr
    {
        public DescriptionsMgrEx(DConnectionInfo connInfo) : base(Open(connInfo))
        {
        }

        private static DBase Open(DConnectionInfo connInfo)
        {
            DBase dbase = DLibAPI.DBaseOpen(connInfo);
            if (dbase == null)
                throw new Exception(String.Format("Could not open the database {0} on path {1}.", connInfo.Name, connInfo.Path));
            return dbase;
        }

        /// <summary>
        /// Adds the descriptions of the other database that this one lacks (a description is the
        /// same when its event id, flags and source hash are) and stores them. The mapping takes
        /// each description id of the other database to the id of that description here: its own
        /// id, or the next free one when this database uses it for another description.
        /// </summary>
        public bool MergeWith(DescriptionsMgrEx other, out Dictionary<int, int> mapping)
        {
            mapping = new Dictionary<int, int>();
            foreach (DescriptionEntry entry in other.lstDescriptionsID.Values)
            {
                int id;
                if (!this.DoesDescriptionExist(entry.eventID, entry.flags, entry.sourceHash, out id))
                {
                    id = entry.descriptionID;
                    if (!this.AddDescription(ref id, entry.eventID, entry.flags, entry.osVersion, entry.sourceHash, entry.description, entry.template))
                        return false;
                }
                mapping[entry.descriptionID] = id;
            }
            return this.SynchronizeDescriptions();
        }
    }
}
