using System;
using System.Collections.Generic;
using System.Threading;



namespace CheckAdmin
{
	/// <summary>
	/// This holds AccountSnapshot entries sorted by their own comparison, with at most one entry
	/// per comparison key, behind a ReaderWriterLock.
	/// </summary>
	public class Shelf
	{
		/// <summary>
		/// This is the timeout in milliseconds for every lock acquire: 10 * 60 * 1000 = 600000,
		/// which is 10 minutes.
		/// </summary>
		private const int LOCK_TIMEOUT = 10 * 60 * 1000; // 10 min

		private ReaderWriterLock	shelfLock;
		private List<AccountSnapshot> items;

		/// <summary>
		/// Constructor
		/// </summary>
		public Shelf() 
		{
			shelfLock	= new ReaderWriterLock();
			items		= new List<AccountSnapshot>();
		}

		/// <summary>
		/// Adds the snapshot
		/// </summary>
		/// 
		public bool AddSnapshot(AccountSnapshot _snapshot)
		{
			int index = -1;

			try
			{
				shelfLock.AcquireWriterLock(LOCK_TIMEOUT);

				// Check pre-existence
				if (items.BinarySearch(_snapshot) >= 0)
				{
					LANDETROLog.LogInfo("Snapshot already exists in shelf {0}, {1}", 
						_snapshot.MachineName, _snapshot.TimeStamp);
				}
				else
				{
					items.Add(_snapshot);

					// BinarySearch needs the list kept in sorted order, so every insertion is
					// followed by a sort.
					items.Sort();

					index = items.Count;
				}
			}
			catch (Exception e)
			{
				LANDETROLog.LogError("ERROR: unexpected error adding snapshot, error: {0}", e.Message);
			}

			// The lock is released outside the try so that it is let go even after an exception;
			// the check covers a failed acquire, where no lock is held.
			if (shelfLock.IsWriterLockHeld) shelfLock.ReleaseWriterLock();

			// The timestamp getters take their own reader lock, so they are called only after the
			// writer lock has been released.
			LANDETROLog.LogInfo("Snapshot has now {0} entries, newest ts {1}, oldest {2}", 
				index, GetNewestTimestamp(), GetOldestTimestamp());

			return true;
		}

		/// <summary>
		/// Removes the snapshots that are older than hours 
		/// </summary>
		/// 
		public bool RemoveSnapshotsOlderThanHours(int _numberOfHours)
		{
			shelfLock.AcquireWriterLock(LOCK_TIMEOUT);

			try
			{
				DateTime now = DateTime.Now;
				List<AccountSnapshot> newList = new List<AccountSnapshot>();

				// Run the list
				for (int index = 0; index < items.Count; index++)
				{
					// Only snapshots younger than the limit are kept. Example: with 2 hours, an
					// entry 2.5 hours old is dropped and one 1.5 hours old is kept.
					if ( (now - items[index].TimeStamp).TotalHours < _numberOfHours) 
					{
						newList.Add(items[index]);
					}
				}

				items.Clear();

				for (int index = 0; index < newList.Count; index++)
				{
					items.Add(newList[index]);
				}

				items.Sort();
			}
			catch (Exception e)
			{
				LANDETROLog.LogError("ERROR: unexpected error removing snapshot older than hours {0}, error: {1}", 
					_numberOfHours, e.Message);
			}

			if (shelfLock.IsWriterLockHeld) shelfLock.ReleaseWriterLock();

			return true;
		}

		/// <summary>
		/// Removes the snapshots that are older than
		/// </summary>
		/// 
		public bool RemoveSnapshotsOlderThan(TimeSpan _interval)
		{
			shelfLock.AcquireWriterLock(LOCK_TIMEOUT);

			try
			{
				DateTime now = DateTime.Now;
				List<AccountSnapshot> newList = new List<AccountSnapshot>();

				// Run the list
				for (int index = 0; index < items.Count; index++)
				{
					if ( (now - items[index].TimeStamp) < _interval) 
					{
						newList.Add(items[index]);
					}
				}

				items.Clear();

				for (int index = 0; index < newList.Count; index++)
				{
					items.Add(newList[index]);
				}

				items.Sort();
			}
			catch (Exception e)
			{
				LANDETROLog.LogError("ERROR: unexpected error removing snapshot older than {0}, error: {1}", 
					_interval.ToString(), e.Message);
			}

			if (shelfLock.IsWriterLockHeld) shelfLock.ReleaseWriterLock();

			return true;
		}

		/// <summary>
		/// Removes the snapshot at selected point of time, based on snapshot time-stamp
		/// </summary>
		/// 
		public bool RemoveSnapshotAt(DateTime _itemTimestamp)
		{
			try
			{
				shelfLock.AcquireWriterLock(LOCK_TIMEOUT);

				// A probe snapshot built from the timestamp alone is enough here, because
				// BinarySearch matches on AccountSnapshot's comparison.
				int index = items.BinarySearch(new AccountSnapshot(_itemTimestamp));

				if (index >= 0) items.RemoveAt(index);
			}
			catch (Exception e)
			{
				LANDETROLog.LogError("ERROR: unexpected error removing snapshot at {0}, error: {1}", 
					_itemTimestamp.ToString("G"), e.Message);
			}

			if (shelfLock.IsWriterLockHeld) shelfLock.ReleaseWriterLock();

			return true;
		}

		/// <summary>
		/// Gets the snapshot matching time
		/// Could return NULL if none found and list is empty
		/// </summary>
		/// 
		public AccountSnapshot GetSnapshotMatchingTime(DateTime _when)
		{
			AccountSnapshot snapshot = null;
			int indexFound = 0;

			try
			{
				shelfLock.AcquireReaderLock(LOCK_TIMEOUT);

				if (this.items.Count != 0) 
				{
					// Search a point in time
					indexFound = this.items.BinarySearch(new AccountSnapshot(_when));

					// If missing, bring the value back		
					if (indexFound < 0) 
					{
						// A miss returns the bitwise complement of the insertion point; ~ recovers
						// the index of the first entry that sorts after _when. Example:
						// BinarySearch returns -3, so ~(-3) = 2.
						indexFound = ~indexFound;
					}

					// Check if at end
					if (indexFound == this.items.Count) 
					{
						snapshot = items[items.Count-1];
					}
					else
					{
						snapshot = items[indexFound];
					}
				}
			}
			catch (Exception e)
			{
				LANDETROLog.LogError("ERROR: unexpected error getting snapshot matching time {0}, error: {1}, index {2}, count {3}", 
					_when.ToString("G"), e.Message, indexFound, items.Count);
			}

			if (shelfLock.IsReaderLockHeld) shelfLock.ReleaseReaderLock();

			LANDETROLog.LogInfo("Returning snapshot for {0}", snapshot != null ? snapshot.TimeStamp.ToString("G") : "NULL");

			return snapshot;
		}

		/// <summary>
		/// Clears this instance.
		/// </summary>
		/// 
		public void Clear()
		{
			try
			{
				shelfLock.AcquireWriterLock(LOCK_TIMEOUT);
			
				items.Clear();
			}
			catch (Exception e)
			{
				LANDETROLog.LogError("ERROR: unexpected error clearing the shelf, error:{0}", e.Message);
			}

			if (shelfLock.IsWriterLockHeld) shelfLock.ReleaseWriterLock();
		}

		/// <summary>
		/// Gets the oldest time stamp.
		/// </summary>
		/// <returns>The oldest time stamp.</returns>
		/// 
		public DateTime GetOldestTimestamp()
		{
			// On an empty shelf, 1 Jan 1980 is returned in place of a timestamp.
			DateTime when = new DateTime(1980, 01, 01);

			shelfLock.AcquireReaderLock(LOCK_TIMEOUT);

			// The newest and oldest getters treat index 0 as newest and the last index as oldest,
			// so they depend on AccountSnapshot's comparison sorting newer snapshots first.
			if (this.items.Count > 0) when = items[items.Count-1].TimeStamp;

			if (shelfLock.IsReaderLockHeld) shelfLock.ReleaseReaderLock();

			return when;
		}

		/// <summary>
		/// Gets the newest timestamp.
		/// </summary>
		/// <remarks>The newest timestamp.</remarks>
		/// 
		public DateTime GetNewestTimestamp()
		{
			DateTime when = new DateTime(1980, 01, 01);

			shelfLock.AcquireReaderLock(LOCK_TIMEOUT);

			if (this.items.Count > 0) when = items[0].TimeStamp;

			if (shelfLock.IsReaderLockHeld) shelfLock.ReleaseReaderLock();

			return when;
		}

		/// <summary>
		/// Gets the newest snapshot.
		/// </summary>
		/// <returns>The newest snapshot.</returns>
		/// 
		public AccountSnapshot GetNewestSnapshot()
		{
			AccountSnapshot snapshot = null;

			shelfLock.AcquireReaderLock(LOCK_TIMEOUT);

			if (this.items.Count == 0) 
			{
				if (shelfLock.IsReaderLockHeld) shelfLock.ReleaseReaderLock();

				return null;
			}

			snapshot = items[0];

			if (shelfLock.IsReaderLockHeld) shelfLock.ReleaseReaderLock();

			return snapshot;
		}

		/// <summary>
		/// Gets the oldest snapshot, for the use in the time interval
		/// </summary>
		/// 
		public AccountSnapshot GetOldestSnapshot()
		{
			AccountSnapshot snapshot = null;

			shelfLock.AcquireReaderLock(LOCK_TIMEOUT);

			if (this.items.Count > 0) snapshot = items[items.Count-1];

			if (shelfLock.IsReaderLockHeld) shelfLock.ReleaseReaderLock();

			return snapshot;
		}

		/// <summary>
		/// Count this instance.
		/// </summary>
		/// <value>The count.</value>
		/// 
		public int Count { get{ return items.Count; }}
	}
}
