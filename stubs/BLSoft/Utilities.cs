// Stand-in for the maker's BLSoft library (Utilities): where the program keeps its shared files, and opening pages.
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace BLSoft
{
	public static class Utilities
	{
		/// <summary>The program's folder for all users (settings, layouts, lists), made when missing</summary>
		public static string BaseCommonAppPath()
		{
			string strPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), Application.CompanyName, Application.ProductName);
			Directory.CreateDirectory(strPath);
			return strPath;
		}

		/// <summary>Opens a document or web page with the program the system has for it (xdg-open on Linux)</summary>
		public static void StartProcess(string strTarget, bool bWait)
		{
			Process procStarted = Environment.OSVersion.Platform == PlatformID.Unix
				? Process.Start(new ProcessStartInfo("xdg-open", "\"" + strTarget + "\"") { UseShellExecute = false })
				: Process.Start(strTarget);
			if (bWait && procStarted != null)
				procStarted.WaitForExit();
		}
		public static void StartProcessSupport() { StartProcess("https://vendor.example/support", false); }
		public static void StartProcessContactUs() { StartProcess("https://vendor.example/contact", false); }
	}
}
