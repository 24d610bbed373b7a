// Stand-in for the maker's BLSoft library (Utilities): where the program keeps its shared files.
using System;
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
	}
}
