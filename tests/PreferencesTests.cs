/*
 * Checks that preferences written to the settings XML read back into the same Globals values, and
 * that reading keeps any value the file omits or cannot parse. It also checks that the news-source
 * list round-trips and that the Preferences dialog writes what was typed once OK is clicked. The
 * constructor first saves the preferences in force to before.xml in a fresh temporary folder, then
 * points both Globals file paths into that folder, so the tests write only there. Dispose reads
 * that snapshot back, restores the original paths and deletes the folder. The snapshot must be
 * written before the paths are redirected, and read back before they are restored.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using Telerik.WinControls.UI;
using Xunit;

namespace ElectionsPlayer.Tests
{
	/// <summary>
	/// The settings file, the news-source file and the Preferences dialog, on files of a temporary folder.
	/// The preferences in force before each test are put back after it.
	/// </summary>
	[Collection("Database")]
	public class PreferencesTests : IDisposable
	{
		/// <summary>
		/// A new folder name for each instance; xUnit builds a new instance for every test, so no
		/// two tests share files. The N format gives 32 hex digits without dashes.
		/// </summary>
		private readonly string m_strFolder = Path.Combine(Path.GetTempPath(), "EPPrefsTests" + Guid.NewGuid().ToString("N"));
		/// <summary>
		/// Captured as the object is built, before the constructor redirects Globals, so Dispose
		/// can point Globals back at these paths.
		/// </summary>
		private readonly string m_strSettingsFile = Globals.SettingsFile;
		private readonly string m_strNewsFile = Globals.NewsSourceInfoFile;

		public PreferencesTests()
		{
			Directory.CreateDirectory(m_strFolder);
			// SettingsFile is switched to the snapshot file only long enough to write the current
			// preferences there.
			Globals.SettingsFile = Path.Combine(m_strFolder, "before.xml");
			Globals.WritePreferences();
			Globals.SettingsFile = Path.Combine(m_strFolder, "settings.xml");
			Globals.NewsSourceInfoFile = Path.Combine(m_strFolder, "news.xml");
		}

		public void Dispose()
		{
			// Reads the snapshot while SettingsFile still points at it, which undoes whatever the
			// test changed. Only then is the real path put back, so the real settings file is
			// neither read nor written here.
			Globals.SettingsFile = Path.Combine(m_strFolder, "before.xml");
			Globals.ReadPreferences();
			Globals.SettingsFile = m_strSettingsFile;
			Globals.NewsSourceInfoFile = m_strNewsFile;
			// The recursive delete removes before.xml, settings.xml and news.xml together.
			Directory.Delete(m_strFolder, true);
		}

		[Fact]
		public void WrittenPreferences_AreReadBack()
		{
			// Sets a string, an int, a bool, an enum, a double and two object-valued preferences,
			// so each kind of value is written and parsed back.
			Globals.IPCmdServer = "10.1.2.3";
			Globals.ChameleonPort3 = 8123;
			Globals.UseChameleonServer3 = true;
			Globals.OutTypePreview = WebOutputType.Output2;
			Globals.Rdn2Timer = 2.5;
			Globals.ScnResultsSortType = new ResultsSortTypeInfo { Name = "LastnameAsc" };
			Globals.TckTimerInfo = new TimerInfo(TimerType.CountupTimer) { StartAt = DateTime.MinValue.AddSeconds(30), UseEndTime = true,
				EndAt = DateTime.MinValue.AddMinutes(2), ResetTrigger = TimerInfo.TriggerType.OnOffAir };
			Globals.WritePreferences();

			// Every value is blanked before reading, so each assertion can pass only if
			// ReadPreferences set it from the file.
			Globals.IPCmdServer = "";
			Globals.ChameleonPort3 = 0;
			Globals.UseChameleonServer3 = false;
			Globals.OutTypePreview = WebOutputType.None;
			Globals.Rdn2Timer = 0;
			Globals.ScnResultsSortType = null;
			Globals.TckTimerInfo = null;
			Globals.ReadPreferences();

			Assert.Equal("10.1.2.3", Globals.IPCmdServer);
			Assert.Equal(8123, Globals.ChameleonPort3);
			Assert.True(Globals.UseChameleonServer3);
			Assert.Equal(WebOutputType.Output2, Globals.OutTypePreview);
			Assert.Equal(2.5, Globals.Rdn2Timer);
			Assert.Equal("LastnameAsc", Globals.ScnResultsSortType.Name);
			Assert.Equal(TimerType.CountupTimer, Globals.TckTimerInfo.Type);
			Assert.True(Globals.TckTimerInfo.HasValidEndAtTime());
			Assert.Equal(TimerInfo.TriggerType.OnOffAir, Globals.TckTimerInfo.ResetTrigger);
		}

		[Fact]
		public void ReadPreferences_KeepsWhatTheFileLacksOrSpoils()
		{
			// DebugLog is a valid bool, IPCmdPort holds 'nine', which is not an integer, and
			// IPCmdDelimiter is absent. The expected result is DebugLog true, IPCmdPort still 9100
			// and the delimiter still ';'.
			File.WriteAllText(Globals.SettingsFile, "<Preferences><DebugLog>true</DebugLog><IPCmdPort>nine</IPCmdPort></Preferences>");
			Globals.DebugLog = false;
			Globals.IPCmdPort = 9100;
			Globals.IPCmdDelimiter = ";";
			Globals.ReadPreferences();

			Assert.True(Globals.DebugLog);
			Assert.Equal(9100, Globals.IPCmdPort);
			Assert.Equal(";", Globals.IPCmdDelimiter);
		}

		[Fact]
		public void NewsSourceList_RoundTrips()
		{
			List<NewsSourceInfo> lstSources = new List<NewsSourceInfo>
			{
				new NewsSourceInfo { Enabled = true, URL = "http://127.0.0.1:8099/news.xml", Type = NewsRssContentType.Title },
				new NewsSourceInfo { URL = "http://127.0.0.1:8099/breaking.xml", IsBreakingNews = true }
			};
			// The second source sets only URL and IsBreakingNews; the test expects it to come back
			// with Enabled false and Type Story.
			Globals.SaveNewsSourceList(Globals.NewsSourceInfoFile, lstSources);

			List<NewsSourceInfo> lstRead = Globals.LoadNewsSourceList(Globals.NewsSourceInfoFile);
			Assert.Equal(lstSources.Select(s => s.URL), lstRead.Select(s => s.URL));
			Assert.Equal(new[] { true, false }, lstRead.Select(s => s.Enabled));
			Assert.Equal(new[] { "Title", "Story" }, lstRead.Select(s => s.Type.ToString()));
			Assert.Equal(new[] { false, true }, lstRead.Select(s => s.IsBreakingNews));
		}

		[Fact]
		public void FormPrefs_SavesWhatWasTyped()
		{
			// The checkbox is set to the opposite of this value, so the saved DebugLog differs
			// from the old one whatever it was.
			bool bDebugLog = Globals.DebugLog;
			using (FormPrefs frm = new FormPrefs())
			{
				// Show raises the form's Load event, so the controls are filled before the test
				// types over them.
				frm.Show();
				find<RadTextBox>(frm, "TbxIPCmdServer").Text = "10.0.0.7";
				find<RadTextBox>(frm, "TbxFlowUserid").Text = "operator";
				find<RadSpinEditor>(frm, "UpdChameleonPort2").Value = 8124;
				find<RadCheckBox>(frm, "ChkDebugLog").Checked = !bDebugLog;
				RadDropDownList cboPreview = find<RadDropDownList>(frm, "CboOutTypePreview");
				cboPreview.SelectedIndex = cboPreview.Items.IndexOf("Output3");
				// Clicking OK is expected to close the dialog with DialogResult.OK and to write
				// both the settings file and the news-source file. The checks below read the XML
				// directly rather than through ReadPreferences.
				find<RadButton>(frm, "BtnOK").PerformClick();
				Assert.Equal(DialogResult.OK, frm.DialogResult);
			}

			// Each preference is an element under the root, named after the preference, holding
			// its text form: the port as '8124', the bool as 'True' or 'False'.
			XElement xPrefs = XDocument.Load(Globals.SettingsFile).Root;
			Assert.Equal("10.0.0.7", xPrefs.Element("IPCmdServer").Value);
			Assert.Equal("operator", xPrefs.Element("FlowUserid").Value);
			Assert.Equal("8124", xPrefs.Element("ChameleonPort2").Value);
			Assert.Equal((!bDebugLog).ToString(), xPrefs.Element("DebugLog").Value);
			Assert.Equal("Output3", xPrefs.Element("OutTypePreview").Value);
			Assert.True(File.Exists(Globals.NewsSourceInfoFile));
		}

		private static T find<T>(Form frm, string strName) where T : Control
		{
			// Controls.Find with true searches nested containers too. Single throws if the name
			// matches no control or more than one, so a renamed control fails the test at once.
			return (T)frm.Controls.Find(strName, true).Single();
		}
	}
}
