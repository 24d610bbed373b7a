// Stand-in for the maker's update service (BLSoft CheckForUpdates): the published version of each product,
// its release notes and installer, read from Updates.xml in the program's common folder
// (<Updates><Product name="ElectionsPlayer" version="8.3.1.0" releaseNotes="url" installer="url"/></Updates>).
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace BLSoft
{
	public static class CheckForUpdates
	{
		public static bool IsUpToDate(string strProduct, string strVersion)
		{
			string strCurrent = GetCurrentVersion(strProduct);
			return !string.IsNullOrEmpty(strCurrent) && Version.Parse(strCurrent) <= Version.Parse(strVersion);
		}
		public static string GetCurrentVersion(string strProduct) { return getProductValue(strProduct, "version"); }
		public static string GetReleaseNotesURL(string strProduct) { return getProductValue(strProduct, "releaseNotes"); }
		public static string GetInstallerURL(string strProduct) { return getProductValue(strProduct, "installer"); }

		private static string getProductValue(string strProduct, string strName)
		{
			string strFile = Path.Combine(Utilities.BaseCommonAppPath(), "Updates.xml");
			if (!File.Exists(strFile))
				return string.Empty;
			XElement xProduct = XDocument.Load(strFile).Root.Elements("Product").FirstOrDefault(x => (string)x.Attribute("name") == strProduct);
			return (string)xProduct?.Attribute(strName) ?? string.Empty;
		}
	}
}
