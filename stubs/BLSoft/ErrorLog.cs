// Stand-in for the maker's BLSoft library (ErrorLog): writes a plain daily log file
// beside the program (Logs/<product>_yyyyMMdd.log), filtered by type.
using System;
using System.Diagnostics;
using System.IO;

namespace BLSoft
{
	[Flags]
	public enum ErrorLogType
	{
		None = 0,
		Error = 1,
		Warning = 2,
		Info = 4,
		Status = 8,
		Debug = 16,
		Command = 32
	}

	public static class ErrorLog
	{
		#region Properties
		public static bool LogFileUsePID { get; set; }
		public static bool LogTimeShowMilliseconds { get; set; }
		public static string CurrentLogFile
		{
			get
			{
				string strName = Process.GetCurrentProcess().ProcessName;
				if (LogFileUsePID)
					strName += "_" + Process.GetCurrentProcess().Id;
				return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Logs", strName + "_" + DateTime.Now.ToString("yyyyMMdd") + ".log");
			}
		}
		#endregion

		#region Methods
		public static void SetLogFilter(ErrorLogType eFilter) { ms_eFilter = eFilter | ErrorLogType.Warning | ErrorLogType.Info | ErrorLogType.Status; }
		public static void Log(string strMsg) { write(ErrorLogType.Info, strMsg); }
		public static void LogError(string strMsg) { write(ErrorLogType.Error, strMsg); }
		public static void LogWarning(string strMsg) { write(ErrorLogType.Warning, strMsg); }
		public static void LogDebug(string strMsg) { write(ErrorLogType.Debug, strMsg); }
		public static void ShowCurrentLogInDefaultEditor()
		{
			try { Utilities.StartProcess(CurrentLogFile, false); }
			catch (Exception exc) { LogError("ErrorLog: unable to open log. Reason: " + exc.Message); }
		}
		public static void ClearCurrentLog()
		{
			lock (ms_objLock)
			{
				if (File.Exists(CurrentLogFile))
					File.WriteAllText(CurrentLogFile, string.Empty);
			}
		}
		#endregion

		#region Internals
		private static ErrorLogType ms_eFilter = ErrorLogType.Error | ErrorLogType.Warning | ErrorLogType.Info | ErrorLogType.Status | ErrorLogType.Command;
		private static readonly object ms_objLock = new object();

		private static void write(ErrorLogType eType, string strMsg)
		{
			if ((ms_eFilter & eType) == 0)
				return;
			string strTime = DateTime.Now.ToString(LogTimeShowMilliseconds ? "HH:mm:ss.fff" : "HH:mm:ss");
			try
			{
				lock (ms_objLock)
				{
					string strFile = CurrentLogFile;
					Directory.CreateDirectory(Path.GetDirectoryName(strFile));
					File.AppendAllText(strFile, string.Format("{0} [{1}] {2}{3}", strTime, eType, strMsg, Environment.NewLine));
				}
			}
			catch (IOException) { }
		}
		#endregion
	}
}
