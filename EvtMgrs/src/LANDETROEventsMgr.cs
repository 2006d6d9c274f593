/*
 * Routes each event request, by its source name, to one of two handlers built in the constructor:
 * the LANguardMgr instance or the CheckEventMgr instance. Any other source gets a neutral result,
 * never null. AddReplacementString is static and builds one tagged item in the text format that
 * ExtTagsMgr parses back into values and ids.
 */
using System.Collections.Generic;
using System.Text;
using ODBCModuleWrapper;

namespace EvtMgrs
{
    /// <summary>
    /// Sends each request to the handler for its source name; other sources get an empty string or
    /// an empty list.
    /// </summary>
    public class LANDETROEventsMgr
    {
        /// <summary>
        /// Source names are matched exactly, case included, against the event source.
        /// </summary>
        protected const string LANGUARD_SOURCE_NAME = "LANDETRO LANguard";
        protected const string ESM_AUDIT_SOURCE_NAME = "LANDETRO EventsManager";
        /// <summary>
        /// Must stay the same as the separators in ExtTagsMgr, which parses the strings built here.
        /// </summary>
        protected const string ID_START_SEPARATOR = "%@";
        protected const string ID_END_SEPARATOR = "@";
        protected const string TAG_START_SEPARATOR = "~";
        protected const string TAG_END_SEPARATOR = "~%";

        protected LANguardMgr languardEventMgr = null;
        protected CheckEventMgr checkEventMgr = null;
        protected bool isIinitialized = false;
        
        /// <summary>
        /// Both handlers are created here, but the getters never call Initialize, so initializing
        /// the check-event handler is left to the caller.
        /// </summary>
        public LANDETROEventsMgr()
        {
            languardEventMgr = new LANguardMgr();
            checkEventMgr = new CheckEventMgr();
        }
        public void Initialize()
        {
            // Only the check-event manager needs initializing; a second call does nothing. The
            // flag itself is not locked.
            if (!isIinitialized)
            {
                checkEventMgr.Initialize();
                isIinitialized = true;
            }
        }

        public string GetComputer(string _source, string _eventDescription)
        {
            // The == comparison is ordinal, so a null or differently cased source matches neither
            // branch and falls through to "".
            if (_source == LANDETROEventsMgr.LANGUARD_SOURCE_NAME)
            {
                return languardEventMgr.GetComputer(_eventDescription);
            }
            else if (_source == LANDETROEventsMgr.ESM_AUDIT_SOURCE_NAME)
            {
                return checkEventMgr.GetComputer(_eventDescription);
            }
            return "";
        }

        public string GetDescription(int _eventID, string _source, int _categoryNumber)
        {
            if (_source == LANDETROEventsMgr.LANGUARD_SOURCE_NAME)
            {
                return languardEventMgr.GetDescription(_eventID, _categoryNumber);
            }
            else if (_source == LANDETROEventsMgr.ESM_AUDIT_SOURCE_NAME)
            {
                return checkEventMgr.GetDescription(_eventID, _categoryNumber);
            }
            return "";
        }

        /// <summary>
        /// _importantField goes to the chosen handler unchanged; for an unknown source it is left
        /// untouched and a new empty list is returned, not null.
        /// </summary>
        public List<string> GetExtendedTags(int _eventID, string _source, string _eventDescription, ref string _importantField)
        {
            if (_source == LANDETROEventsMgr.LANGUARD_SOURCE_NAME)
            {
                return languardEventMgr.GetExtendedTags(_eventID, _eventDescription, ref _importantField);
            }

            if (_source == LANDETROEventsMgr.ESM_AUDIT_SOURCE_NAME)
            {
                return checkEventMgr.GetExtendedTags(_eventID, _eventDescription, ref _importantField);
            }

            return new List<string>();
        }

        public string GetCategory(int _eventID, string _source, int _categoryNumber)
        {
            if (_source == LANDETROEventsMgr.LANGUARD_SOURCE_NAME)
            {
                return languardEventMgr.GetCategory(_eventID, _categoryNumber);
            }
            else if (_source == LANDETROEventsMgr.ESM_AUDIT_SOURCE_NAME)
            {
                return checkEventMgr.GetCategory(_eventID, _categoryNumber);
            }
            return "";
        }
        public static void AddReplacementString(StringBuilder _tagsRepository, string _replacementStringToAdd, string _tagID)
        {
            _tagsRepository.AppendFormat("{0}{1}{2}{3}{4}{5}{6}",
                ID_START_SEPARATOR, _tagID, ID_END_SEPARATOR, _replacementStringToAdd, TAG_START_SEPARATOR, _tagID, TAG_END_SEPARATOR);
        }

    }

}
