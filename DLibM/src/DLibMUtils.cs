using System;
using CmdLineCommon;
using DLibCommon;
using DLibCommon.Interfaces;
using DLibConnector;

namespace DLibM
{
    /// <summary>
    /// What the importer needs beside the event database API: databases opened by path and name,
    /// and its progress lines.
    /// </summary>
    public static class DLibMUtils
    {
        /// <summary>
        /// Opens the database with its password (none: not encrypted); one that does not exist is
        /// created with the tables of the main database, unless mustExist. Throws when the
        /// database must exist and does not, or the password is wrong.
        /// </summary>
        public static void OpenDLibv2(string path, string name, string encryptionPassword, out IDBase dbase, bool mustExist)
        {
            if (mustExist && !DLibAPI.DBaseExists(path, name))
                throw new Exception(String.Format("The database {0} does not exist on path {1}.", name, path));
            dbase = DLibAPI.DBaseOpen(new DConnectionInfo()
            {
                Path = path,
                Name = name,
                EncryptionPassword = encryptionPassword,
                IsEncrypted = !string.IsNullOrEmpty(encryptionPassword)
            });
            if (dbase == null)
                throw new Exception(String.Format("Wrong password for the database {0} on path {1}.", name, path));
        }

        /// <summary>
        /// Prints a progress line (ProgressUtils, with /DisplayProgress): step finishedTasks of
        /// totalTasks, the percentage done and the operation.
        /// </summary>
        public static void DisplayProgressInfo(int totalTasks, int finishedTasks, int progressValue, string operation, string secondaryOperation)
        {
            ProgressUtils.ProgressInfo = new ProgressInfo()
            {
                TotalTasks = totalTasks,
                FinishedTasks = finishedTasks,
                ProgressValue = progressValue,
                Operation = operation,
                SecondaryOperation = secondaryOperation
            };
            ProgressUtils.DisplayProgress();
        }
    }
}
