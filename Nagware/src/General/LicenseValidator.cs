/*
 * Wraps a native license checker. The constructor resets a marshalled result struct to pessimistic
 * defaults, then passes the key and the struct by reference to the native ProcessDataEx. The
 * read-only properties then expose the struct's fields. Because a thrown exception is swallowed, a
 * failed native call leaves the defaults in place, so the object reads as an invalid, expired
 * evaluation with -1 counts. InitializeEx is meant to run after construction, since it depends on
 * IsValid and EvaluationDays as filled by that call.
 */
using System.Runtime.InteropServices;
namespace General
{
    public class LicenseValidator
	{
#region "DLL IMPORT"
		[DllImport("plmodlop.dll")]
		static private unsafe extern int ProcessDataEx(
			[MarshalAs( UnmanagedType.LPStr )]
			string p_strSerial,
			ref ExData exData
			);

		[DllImport("plmodlop.dll")]
		static private unsafe extern int ProcessDataExOld(
			[MarshalAs( UnmanagedType.LPStr )]
			string p_strSerial,
			ref ExData exData
			);

		[DllImport("plmodlop.dll")]
		public static unsafe extern int Initialize(
			[MarshalAs( UnmanagedType.I4 )]
			int dwevalperiod);

		[DllImport("plmodlop.dll")]
		public static unsafe extern void Uninitialize(int p_handle);
#endregion "DLL IMPORT"

		/// <summary>
		/// Filled once per instance by ValidateLicense; every property reads from this copy rather
		/// than calling the native library again.
		/// </summary>
		private ExData exData;

		public int InitializeEx()
		{
			// only valid keys can be initialized
			// should only be called once at the start of the application
			if ( IsValid )
				return Initialize( EvaluationDays );
			else
				return 0;
		}
		//data structure returned by the license key checker
		private struct ExData
		{
			/// <summary>
			/// Field order and types form the layout the native code writes through the reference,
			/// so reordering or retyping a field changes what each property reads. Each bool
			/// marshals as a 4-byte Win32 BOOL by default.
			/// </summary>
			public bool IsValid;
			public bool IsExpired;
			public bool IsEvaluation;
			public bool IsUnlimited;
			public bool IsForReseller;
			public int EvaluationDays;
			public int ComputersAllowed;
			public int ServersAllowed;
			public int WorkstationsAllowed;
			public int DaysPassed;
			public bool HasConnector;
			public bool HasNFR;
			public bool Is82Key;
		};

		public LicenseValidator( string key )
		{
			ValidateLicense( key );
		}
		private void InitializeResult()
		{
			exData = new ExData();

			exData.IsValid = false;
			exData.IsExpired = true;
			exData.IsEvaluation = true;
			exData.IsUnlimited = false;
			exData.IsForReseller = false;
			exData.EvaluationDays = -1;
			exData.ComputersAllowed = -1;
			exData.ServersAllowed = -1;
			exData.WorkstationsAllowed = -1;
			exData.DaysPassed = -1;
			exData.HasConnector = false;
			exData.HasNFR = false;
			exData.Is82Key = false;
		}
		private void ValidateLicense( string key )
		{
			InitializeResult();
			try
			{
				// The int result is not read; the outcome arrives only through the fields written
				// into exData.
				ProcessDataEx( key, ref exData );
			}
			catch{}
		}

		public int EvaluationDays
		{
			get
			{
				return exData.EvaluationDays;
			}
		}
		public bool IsExpired
		{
			get
			{
				return exData.IsExpired;
			}
		}
		public bool IsValid
		{
			get
			{
				return exData.IsValid;
			}
		}
		public bool IsEvaluation
		{
			get
			{
				return exData.IsEvaluation;
			}
		}
		public bool IsUnlimited
		{
			get
			{
				return exData.IsUnlimited;
			}
		}
		public int ComputersAllowed
		{
			get
			{
				// Summed from workstations and servers, so 10 + 2 gives 12; with the untouched
				// defaults it gives -1 + -1 = -2.
				return exData.WorkstationsAllowed + exData.ServersAllowed;
			}
		}

		public int WorkstationsAllowed
		{
			get
			{
				return exData.WorkstationsAllowed;
			}
		}
		public int ServersAllowed
		{
			get
			{
				return exData.ServersAllowed;
			}
		}
		public int DaysPassed
		{
			get
			{
				return exData.DaysPassed;
			}
		}
		public bool HasConnector
		{
			get
			{
				return exData.HasConnector;
			}
		}
		public bool HasW3CLogs
		{
			get
			{
				return true;
			}
		}

		public bool HasSyslog
		{
			get
			{
				return true;
			}
		}

		public bool HasSQLAudit
		{
			get
			{
				return true;
			}
		}

		public bool HasSNMPTraps
		{
			get
			{
				return true;
			}
		}

		public bool HasReportPack
		{
			get
			{
				return true;
			}
		}

		public bool HasPCI
		{
			get
			{
				return true;
			}
		}
		public bool HasNFR
		{
			get
			{
				return exData.HasNFR;
			}
		}
		public bool IsForReseller
		{
			get
			{
				return exData.IsForReseller;
			}
		}

		public bool Is82Key
		{
			get
			{
				return exData.Is82Key;
			}
		}
	}
}
