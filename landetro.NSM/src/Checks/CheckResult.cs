using System;
using System.Collections.Generic;
using System.Globalization;
using landetro.NSM.Properties;

namespace landetro.NSM.Checks
{
    /// <summary>
    /// What a check's runner gets: the computer and the check's properties.
    /// </summary>
    public interface ICheckRunArguments
    {
        Guid ComputerId { get; }
        AllProperties AllProperties { get; }
    }

    public class CheckRunArguments : ICheckRunArguments
    {
        public Guid ComputerId { get; set; }
        public AllProperties AllProperties { get; set; }
    }

    /// <summary>
    /// The result of one run of a check on one computer: success and end message, errors met on
    /// the way, the run's messages and the browse columns (values the check measured). A test run's
    /// messages and end message also go to ApplicationServices' messages, which the page shows.
    /// </summary>
    [Serializable]
    public class CheckResult
    {
        private readonly List<string> messages = new List<string>();
        private readonly Dictionary<string, object> browseColumns = new Dictionary<string, object>();

        public CheckResult(AllProperties allProperties, Guid computerId, int runNr, bool isTest)
        {
            AllProperties = allProperties;
            ComputerId = computerId;
            RunNr = runNr;
            IsTest = isTest;
            Date = DateTime.Now;
        }

        public AllProperties AllProperties { get; private set; }
        public Guid ComputerId { get; private set; }
        public int RunNr { get; private set; }
        public bool IsTest { get; private set; }
        public DateTime Date { get; private set; }

        public bool Success { get; private set; }
        public string EndMessage { get; private set; }
        public bool ErrorOcurred { get; private set; }
        public string ErrorMessage { get; private set; }

        public string[] Messages
        {
            get { lock (messages) return messages.ToArray(); }
        }

        public Dictionary<string, object> BrowseColumns
        {
            get { return browseColumns; }
        }

        public void AddMessage(string message)
        {
            lock (messages)
                messages.Add(message);
        }

        /// <summary>
        /// A message the user sees while testing the check.
        /// </summary>
        public void RaiseMessage(string message)
        {
            AddMessage(message);
            ApplicationServices.Instance.RaiseNewMessage(message);
        }

        public void SetErrorOcurred(string message)
        {
            ErrorOcurred = true;
            ErrorMessage = message;
            AddMessage(message);
        }

        public void SetEndMessage(bool success, string message)
        {
            Success = success;
            EndMessage = message;
            string text = string.Format(Ex.Translate(success ? "Check succeeded: {0}" : "Check failed: {0}"), message);
            if (IsTest)
                RaiseMessage(text);
            else
                AddMessage(text);
        }

        public void AddBrowseColumn(string name, object value)
        {
            browseColumns[name] = value;
        }

        /// <summary>
        /// The value the script of a Linux check printed under the key, as T; the default when it
        /// printed none.
        /// </summary>
        public void AddBrowseColumn<T>(string name, string key, T defaultValue, Dictionary<string, string> fields)
        {
            string text;
            T value = defaultValue;
            if (fields.TryGetValue(key, out text))
            {
                try
                {
                    value = (T)Convert.ChangeType(text.Trim(), typeof(T), CultureInfo.InvariantCulture);
                }
                catch (Exception ex)
                {
                    NSMLog.LogExceptionAsWarning(ex);
                }
            }
            AddBrowseColumn(name, value);
        }
    }
}
