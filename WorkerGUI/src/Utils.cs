/*
 * Reads a Windows service's configuration and process status from the service control manager
 * through advapi32, and formats byte counts. QueryService opens the manager and the service, runs
 * a query delegate on the service handle and closes both handles on every path. Both public
 * queries allocate an unmanaged buffer, fill it and marshal it into the layouts declared here.
 * SizeSuffix scales a count by 1024 per unit.
 */
namespace WorkerGUI
{
	using System;
	using System.ComponentModel;
	using System.Globalization;
	using System.Runtime.InteropServices;
	using System.ServiceProcess;

	/// <summary>
	/// The values equal the Win32 start type codes, so dwStartType marshals straight into this
	/// enum.
	/// </summary>
	public enum ServiceBootFlag : uint
	{
		BootStart = 0,
		SystemStart = 1,
		AutoStart = 2,
		DemandStart = 3,
		Disabled = 4
	}

	/// <summary>
	/// Its string fields are pointers into the same native buffer. Marshalling copies them into
	/// managed strings, so the result stays valid after the buffer is freed.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	public class QUERY_SERVICE_CONFIG
	{
		public uint dwServiceType;
		public ServiceBootFlag dwStartType;
		public uint dwErrorControl;
		public string lpBinaryPathName;
		public string lpLoadOrderGroup;
		public uint dwTagId;
		public string lpDependencies;
		public string lpServiceStartName;
		public string lpDisplayName;
	}

	/// <summary>
	/// Nine 4-byte fields, 36 bytes in all; Marshal.SizeOf of this struct is the buffer size passed
	/// to QueryServiceStatusEx.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct SERVICE_STATUS_PROCESS
	{
		public uint dwServiceType;
		public uint dwCurrentState;
		public uint dwControlsAccepted;
		public uint dwWin32ExitCode;
		public uint dwServiceSpecificExitCode;
		public uint dwCheckPoint;
		public uint dwWaitHint;
		public int dwProcessId;
		public uint dwServiceFlags;
	}

	public static class Utils
	{
		const uint SC_MANAGER_CONNECT = 0x0001;
		const uint SERVICE_QUERY_CONFIG = 0x0001;
		const uint SERVICE_QUERY_STATUS = 0x0004;
		/// <summary>
		/// The info level that makes QueryServiceStatusEx fill a SERVICE_STATUS_PROCESS.
		/// </summary>
		const int SC_STATUS_PROCESS_INFO = 0;
		const int ERROR_INSUFFICIENT_BUFFER = 122;

		/// <summary>
		/// The table runs up to exabytes; long.MaxValue is about 8 EB, so the loop never needs a
		/// larger unit.
		/// </summary>
		static readonly string[] SizeSuffixes = { "bytes", "KB", "MB", "GB", "TB", "PB", "EB" };

		[DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		static extern IntPtr OpenSCManager(string machineName, string databaseName, uint dwAccess);

		[DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		static extern IntPtr OpenService(IntPtr hSCManager, string lpServiceName, uint dwDesiredAccess);

		[DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		static extern bool QueryServiceConfig(IntPtr hService, IntPtr lpServiceConfig, int cbBufSize, out int pcbBytesNeeded);

		[DllImport("advapi32.dll", SetLastError = true)]
		static extern bool QueryServiceStatusEx(IntPtr hService, int infoLevel, IntPtr lpBuffer, int cbBufSize, out int pcbBytesNeeded);

		[DllImport("advapi32.dll", SetLastError = true)]
		static extern bool CloseServiceHandle(IntPtr hSCObject);

		public static QUERY_SERVICE_CONFIG GetServiceConfig(ServiceController serviceController)
		{
			return QueryService(serviceController.ServiceName, SERVICE_QUERY_CONFIG, service =>
			{
				int needed;
				// The first call passes no buffer and is expected to fail with
				// ERROR_INSUFFICIENT_BUFFER while reporting the size it needs; any other error
				// throws. GetLastWin32Error works here because the import sets SetLastError.
				if(!QueryServiceConfig(service, IntPtr.Zero, 0, out needed) && Marshal.GetLastWin32Error() != ERROR_INSUFFICIENT_BUFFER)
				{
					// The parameterless Win32Exception takes the last Win32 error code and its
					// message.
					throw new Win32Exception();
				}

				// The size reported by the first call covers the structure plus the strings it
				// points to.
				IntPtr buffer = Marshal.AllocHGlobal(needed);
				try
				{
					if(!QueryServiceConfig(service, buffer, needed, out needed))
					{
						throw new Win32Exception();
					}
					// The structure is marshalled before the finally block frees the buffer it
					// reads from.
					return Marshal.PtrToStructure<QUERY_SERVICE_CONFIG>(buffer);
				}
				finally
				{
					Marshal.FreeHGlobal(buffer);
				}
			});
		}

		public static SERVICE_STATUS_PROCESS GetServiceStatusProcess(string serviceName)
		{
			return QueryService(serviceName, SERVICE_QUERY_STATUS, service =>
			{
				// The structure has a fixed size, so one call with an exactly sized buffer is
				// enough.
				int size = Marshal.SizeOf<SERVICE_STATUS_PROCESS>();
				IntPtr buffer = Marshal.AllocHGlobal(size);
				try
				{
					int needed;
					if(!QueryServiceStatusEx(service, SC_STATUS_PROCESS_INFO, buffer, size, out needed))
					{
						throw new Win32Exception();
					}
					return Marshal.PtrToStructure<SERVICE_STATUS_PROCESS>(buffer);
				}
				finally
				{
					Marshal.FreeHGlobal(buffer);
				}
			});
		}

		/// <summary>
		/// Opens the service with the given access, hands its handle on and closes both handles.
		/// </summary>
		static T QueryService<T>(string serviceName, uint access, Func<IntPtr, T> query)
		{
			// Null machine and database names select the local machine's active service database.
			IntPtr manager = OpenSCManager(null, null, SC_MANAGER_CONNECT);
			if(manager == IntPtr.Zero)
			{
				throw new Win32Exception();
			}

			try
			{
				IntPtr service = OpenService(manager, serviceName, access);
				if(service == IntPtr.Zero)
				{
					throw new Win32Exception();
				}

				try
				{
					return query(service);
				}
				finally
				{
					// The service handle is closed in the inner finally, before the manager
					// handle.
					CloseServiceHandle(service);
				}
			}
			finally
			{
				CloseServiceHandle(manager);
			}
		}

		/// <summary>
		/// A byte count in the largest unit that keeps it at 1 or more, e.g. "1.5 MB".
		/// </summary>
		public static string SizeSuffix(long value, int decimalPlaces)
		{
			// A negative value is formatted as a minus sign followed by the text of its magnitude.
			if(value < 0)
			{
				return "-" + SizeSuffix(-value, decimalPlaces);
			}

			int unit = 0;
			decimal size = value;
			// For example, 1572864 becomes 1536 KB and then 1.5 MB. With decimalPlaces 2 the
			// result is "1.50 MB", and 1023 stays "1023.00 bytes".
			while(size >= 1024 && unit < SizeSuffixes.Length - 1)
			{
				size /= 1024;
				unit++;
			}

			// The current culture chooses the decimal separator, and "F" plus the count fixes the
			// number of digits after it.
			return size.ToString("F" + decimalPlaces, CultureInfo.CurrentCulture) + " " + SizeSuffixes[unit];
		}
	}
}
