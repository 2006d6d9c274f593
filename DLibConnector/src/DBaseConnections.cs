using System;
using System.Collections.Generic;
using System.Linq;
using selmcrmi.DbConnections;
using DLibCommon;
using MiscUtils;
using System.Windows.Forms;
using GarreNo;

namespace DLibConnector
{
	public static class DBaseConnections
	{
		static DBaseConnections()
		{
			ActiveConnId = MainFileStorage.Id;
		}

		public static Guid ActiveConnId { get; set; }

		public static List<string> GetExistingDbs(string path, string name)
		{
			List<string> matchingDbs = new List<string>();
			List<string> dbs = DLibAPI.DBaseEnum(path);
			foreach (string db in dbs)
			{
				// Matches the exact name or the name followed by '#', such as "esmstg#2", whose
				// number part is parsed later.
				if (db == name || db.StartsWith(name + "#"))
				{
					matchingDbs.Add(db);
				}
			}
			return matchingDbs;
		}

		public static long GetDbNumber(string dbName)
		{
			// Names with no '#' give -1, so callers treat an unnumbered database as number -1.
			if (dbName.Contains("#"))
			{
				// Parses with int, so a suffix outside int range, or one that is not all digits,
				// throws; the result is then widened to long.
				return int.Parse(dbName.Substring(dbName.IndexOf("#") + 1));
			}
			return -1;
		}

		public static string GetDbName(string dbName)
		{
			if (dbName.Contains("#"))
			{
                return dbName.Substring(0, dbName.IndexOf("#"));
			}
			return dbName;
		}

		/// <summary>
		/// An empty list returns long.MaxValue, and an unnumbered name lowers the result to -1.
		/// </summary>
		public static long GetSmallestDbNumber(List<string> dbs)
		{
			long number = long.MaxValue;
			foreach (string db in dbs)
			{
				if (GetDbNumber(db) < number)
				{
					number = GetDbNumber(db);
				}
			}
			return number;
		}

		/// <summary>
		/// Starts at -1, so an empty list, or a list with only unnumbered names, returns -1; for
		/// "esmstg#3" and "esmstg#7" it returns 7.
		/// </summary>
		public static long GetBiggestDbNumber(List<string> dbs)
		{
			long number = -1;
			long dbNumber;
			foreach (string db in dbs)
			{
				dbNumber = GetDbNumber(db);
				if (dbNumber > number)
				{
					number = dbNumber;
				}
			}
			return number;
		}

		/// <summary>
		/// This is the storage placed on the root folder.
		/// Used to connect to DLib and to save or open elements not associated
		/// with a project like Logs, WorkFLows and Auxiliary Tables
        /// 
		/// The storage is done by directly invoking the dbconnection
        /// and retrieving the connection info.
		/// </summary>
		public static DbConnInfo MainFileStorage
		{
			get
			{
				DbConnInfo storage = null;
                try
                {
                    storage = DbConnsMgr.MainDLibDb;
                    //Setting default path esmstg
                    if (string.IsNullOrEmpty(storage.Path))
                    {
                        storage.Path = DLibAPI.Server.DBaseGetDefaultPath();
                        storage.DbName = "esmstg";
                        MainFileStorage = storage;
                    }
                    //Checking if the path esmstg is already correctly formated
                    if (CfgConnector.Nvps.Database.RotationEnabled)
                    {
                        string name = GetDbName(storage.DbName);
                        List<string> dbs = GetExistingDbs(storage.Path, name);
                        long number = GetBiggestDbNumber(dbs);
                        if (number >= 0)
                        {
                            name += string.Format("#{0}", number);
                        }

                        // The names are compared case-insensitively, so the setter only runs when
                        // the name really changes.
                        if (string.Compare(name, storage.DbName, true) != 0)
                        {
                            storage.DbName = name;
                            MainFileStorage = storage;
                        }
                    }
                }
                catch (Exception ex)
                {
                    LANDETROLog.LogException(ex);
                }

				return storage;
			}
			set { DbConnsMgr.MainDLibDb = value; }
		}
	}
}
