using System;
using System.Collections.Generic;
using System.Collections;

namespace EvtMgrs
{
    // represents information about an audit object
	public class ObjectInfo{
		/// <summary>
		/// For a 4656 event this and processID are parsed from hex.
		/// </summary>
		public int objectID;
		public int processID;
		public string objectName;
		public string clientUserName;
    }
	
	// class used to track open files and registry keys to know who is doing what
	public class ObjectMgr
	{
		// Map 1	
		// Key: computer name, Value: hashtable {
		//	 Key: objid, value: ObjectInfo
		// }
		protected Hashtable openObjects;
		public ObjectMgr(){
            openObjects = Hashtable.Synchronized(new Hashtable());
		}
		// clear information related to a given machine
		public void ResetHandlesForMachine(string _machine){
            lock (openObjects)
            {
                // see if we already have a machine in our list
                if (openObjects.ContainsKey(_machine))
                    openObjects.Remove(_machine);
            }
		}

		// manages most of processing of audit events
		// that have to do with tracking object states
		public ObjectInfo ProcessEvent(int _eventID, string _machine, string _relTags, string _osVersion){

            ObjectInfo objectInfo = null;

			string clientLogon="", clientDomain="", sObjID="";

            switch (_eventID)
            {
                // Startup of the audit subsystem
                // Reset object info
                case 512:
                // Audit startup means old handle ids no longer apply, so the machine's whole table
                // is dropped.
                case 4608:
					ResetHandlesForMachine(_machine);
                    break;

                // 2000, 2003 open
                case 560:
                    objectInfo = new ObjectInfo();
                    sObjID = GetTagFromExtTags(_relTags, 4);
                    // A failed parse leaves the object out of the table, yet objectInfo is still dropped
                    // by the final return null.
                    if (!Int32.TryParse(sObjID, out objectInfo.objectID))
                    {
                        LANDETROLog.LogError("Cannot parse {0} into an handle id", sObjID);
                    }
                    else
                    {
                        objectInfo.objectName = GetTagFromExtTags(_relTags, 3);
                        string sProcessId = GetTagFromExtTags(_relTags, 7);
                        if (!Int32.TryParse(sProcessId, out objectInfo.processID))
                        {
                            LANDETROLog.LogError("Cannot parse {0} into a pid", sProcessId);
                        }
                        else
                        {
                            // the client user tags are shifted by one on versions other than 2000
                            uint clientUserTag = 11;
                            // Only OS version 5.0 uses tag 11; any other value, including null,
                            // uses 12.
                            if (_osVersion != "5.0")
                                clientUserTag = 12;
                            uint primaryUserTag = clientUserTag - 3;

                            clientLogon = GetTagFromExtTags(_relTags, clientUserTag);
                            clientDomain = "";
                            // A one-character logon counts as missing and the primary user is used
                            // instead.
                            if (string.IsNullOrEmpty(clientLogon) || clientLogon.Length == 1)
                            {
                                // no client user, use the primary user
                                clientLogon = GetTagFromExtTags(_relTags, primaryUserTag) ?? "";
                                clientDomain = GetTagFromExtTags(_relTags, primaryUserTag + 1);
                            }
                            else
                                clientDomain = GetTagFromExtTags(_relTags, clientUserTag + 1);

                            if (!string.IsNullOrEmpty(clientDomain))
                                objectInfo.clientUserName = String.Format("{0}\\{1}", clientDomain.ToUpperInvariant(), clientLogon.ToUpperInvariant());
                            else
                                objectInfo.clientUserName = clientLogon.ToUpperInvariant();


                            AddObjectToMachine(objectInfo, _machine);
                        }
                    }
                    break;

                // 2008 open
                case 4656:
                    objectInfo = new ObjectInfo();
                    sObjID = GetTagFromExtTags(_relTags, 8);
                    // Strips a 0x prefix before hex parsing; a bare "0x" keeps it and fails the
                    // parse.
                    if (sObjID != null && sObjID.Length > 2 && sObjID[0] == '0' && sObjID[1] == 'x')
                        sObjID = sObjID.Substring(2);

                    if (!Int32.TryParse(sObjID, System.Globalization.NumberStyles.HexNumber, null, out objectInfo.objectID))
                    {
                        LANDETROLog.LogError("Cannot parse {0} into an handle id", GetTagFromExtTags(_relTags, 8));
                    }
                    else
                    {
                        objectInfo.objectName = GetTagFromExtTags(_relTags, 7);
                        sObjID = GetTagFromExtTags(_relTags, 14);
                        if (sObjID != null && sObjID.Length > 2 && sObjID[0] == '0' && sObjID[1] == 'x')
                            sObjID = sObjID.Substring(2);

                        if (!Int32.TryParse(sObjID, System.Globalization.NumberStyles.HexNumber, null, out objectInfo.processID))
                        {
                            LANDETROLog.LogError("Cannot parse {0} into a pid", GetTagFromExtTags(_relTags, 14));
                        }
                        else
                        {
                            objectInfo.clientUserName = GetTagFromExtTags(_relTags, 1);

                            AddObjectToMachine(objectInfo, _machine);
                        }
                    }
                    break;
                case 562:
                case 564:
                case 4658:
                case 4660:
                	int objId = 0;
                    // Close and delete events above 4000 put the handle id in tag 6, older ones in
                    // tag 2.
                    if (_eventID > 4000)
                        sObjID = GetTagFromExtTags(_relTags, 6);
                    else
                        sObjID = GetTagFromExtTags(_relTags, 2);

                    System.Globalization.NumberStyles numberStyle = System.Globalization.NumberStyles.Integer;
                    // Only a 0x prefix switches parsing to hex, otherwise decimal.
                    if (sObjID != null && sObjID.Length > 2 && sObjID[0] == '0' && sObjID[1] == 'x')
                    {
                        sObjID = sObjID.Substring(2);
                        numberStyle = System.Globalization.NumberStyles.HexNumber;
                    }
                    if (Int32.TryParse(sObjID, numberStyle, null, out objId))
                    {
                        objectInfo = RemoveObjectFromMachine(objId, _machine);
                        // Only delete events return the removed object; close events remove it and
                        // return null.
                        if (_eventID == 4660 || _eventID == 564)
                            return objectInfo;
                    }
                    else
                    {
                        LANDETROLog.LogError("ERROR: error parsing obj id for event 4664, {0}", sObjID);
                    }
                    break;
			}
			// Open and startup events always return null; tracked objects are returned only for
			// delete events.
			return null;
		}
		
		//retrieves the hashtable of objects that belong to a particular machine
		private Hashtable GetObjectListForMachine(string _machine)
		{
            lock (openObjects)
            {
                // see if we already have a machine in our list
                if (openObjects.ContainsKey(_machine))
                    return (Hashtable)openObjects[_machine];
            }
            return null;
		}
		//adds an object to an object list for a machine 
		private void AddObjectToMachine(ObjectInfo _objectInfo, string _machine){
			// Lookup and insert use separate locks, so two threads adding for a new machine can
			// each create a table and one table can replace the other.
			Hashtable list = GetObjectListForMachine(_machine);
			if(list == null){
				//back up check, the audit object is missing for that machine, need to initialize it 
				list = Hashtable.Synchronized(new Hashtable());
                lock (openObjects)
                    openObjects[_machine] = list;
			}
			list[_objectInfo.objectID] = _objectInfo;
		}
		//remove an object from an object list for a machine 
		private ObjectInfo RemoveObjectFromMachine(int _objectID, string _machine){
			ObjectInfo removedObject = null;
			Hashtable list = GetObjectListForMachine(_machine);
			LANDETROLog.LogInfo("Removing object {0} from machine {1}", _objectID, _machine);
			if(list!=null){
				if(list.ContainsKey(_objectID)){
					removedObject = (ObjectInfo) list[_objectID];
					list.Remove(_objectID);
					LANDETROLog.LogInfo("Object {0} found on machine {1}, object name {2}", _objectID, _machine, removedObject.objectName);
				}
				else
				{
					LANDETROLog.LogInfo("Object {0} NOT found on machine {1}", _objectID, _machine);
				}
			}
			return removedObject;
		}
		//extracts the value of a numbered tag delimited by %@NN@ and ~NN~%
		private string GetTagFromExtTags(string _tags, uint _tagNumber)
		{
			string tagValue = null;
			try
			{
				// Tag numbers above 30 yield null.
				if (string.IsNullOrEmpty(_tags) || _tagNumber > 30)
					return tagValue;

				// Tag 7 is framed as %@07@value~07~%.
				string startTag = string.Format("%@{0}@", _tagNumber.ToString("00"));
				int startIndex = _tags.IndexOf(startTag);
				if (startIndex >= 0)
				{
					string endTag = string.Format("~{0}~%", _tagNumber.ToString("00"));
					// Searches from the start of the string, so an end tag placed before the start
					// tag gives a negative length and throws, which is logged and returns null.
					int endIndex = _tags.IndexOf(endTag);
					if (endIndex > 0)
						tagValue = _tags.Substring(startIndex + startTag.Length, endIndex - startIndex - startTag.Length);
					else
					{
						LANDETROLog.LogWarning("Warning: ending of the tag {0} not found in {1}", endTag, _tags);
						// Without an end tag the rest of the string is returned.
						tagValue = _tags.Substring(startIndex + startTag.Length);
					}
				}
				else
				{
					LANDETROLog.LogWarning("Warning: cannot find tag {0} in {1}", startTag, _tags);
				}
			}
			catch (Exception ex)
			{
				LANDETROLog.LogError("ERROR: unexpected error getting tag {0} from {1} , error: {2}", _tagNumber, _tags, ex.Message);
			}
			return tagValue;
		}
	}
}
