/*
 * Builds one tabbed dialog whose controls are bound by name to Globals preferences through
 * DlgLayout. Each page gets its own layout from the outer m_objLayout, and that outer layout later
 * saves them all and finds controls on any page by name. News sources are kept apart, in a grid
 * filled from their own file and written back to it. OK checks the IP server address before
 * anything is saved.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using Telerik.WinControls;
using Telerik.WinControls.UI;

namespace ElectionsPlayer
{
	/// <summary>
	/// File > Preferences: the database, Flow, outputs, data shown, operation, IP commands and news sources.
	/// OK copies them into Globals and saves the settings file and the news-source file.
	/// </summary>
	public class FormPrefs : RadForm
	{
		#region DATA MEMBERS
		private static readonly string[] SCENE_FORMATS = { "Chameleon", "XPression" };
		/// <summary>
		/// hotKeys also offers each of these with a Ctrl- prefix, giving ten choices such as
		/// Numpad+ and Ctrl-Numpad+.
		/// </summary>
		private static readonly string[] HOT_KEYS = { "Numpad+", "Numpad-", "Numpad*", "Numpad/", "Numpad." };

		private DlgLayout m_objLayout;
		#endregion

		#region CONTROLS
		private RadPageView TabsPrefs;
		private RadGridView DgvNewsSources;
		#endregion

		public FormPrefs()
		{
			InitializeComponent();
		}

		/// <summary>Set when the dialog opens at start because there is no settings file yet</summary>
		public bool Init { get; set; }

		#region Layout
		/// <summary>
		/// The tab control is sized from PagesHeight only after every page is filled, so any new
		/// page must be added above that step. Output 1's setting names carry no number suffix, and
		/// output 1 shows a label where the others have a Use box.
		/// </summary>
		private void InitializeComponent()
		{
			m_objLayout = new DlgLayout(this, 180);
			TabsPrefs = new RadPageView { Name = "TabsPrefs" };

			DlgLayout lay = m_objLayout.AddPage(TabsPrefs, "Database");
			lay.AddPref("MySQL server:", nameof(Globals.MySQLServer));
			lay.AddPref("Port:", nameof(Globals.MySQLPort));
			lay.AddPref("User:", nameof(Globals.MySQLUserid));
			lay.AddPref("Password:", nameof(Globals.MySQLPassword));
			lay.AddPref("Schema:", nameof(Globals.DatabaseName));
			lay.AddPref("Extra parameters:", nameof(Globals.MySQLParams));
			lay.AddPref("Timeout (seconds):", nameof(Globals.MySQLTimeout));

			lay = m_objLayout.AddPage(TabsPrefs, "Flow");
			lay.AddPref("Flow URL:", nameof(Globals.FlowURL));
			lay.AddPref("User:", nameof(Globals.FlowUserid));
			lay.AddPref("Password:", nameof(Globals.FlowPassword));
			lay.AddPref("API key:", nameof(Globals.FlowApiKey));

			lay = m_objLayout.AddPage(TabsPrefs, "Outputs");
			lay.AddPref("Scene format:", nameof(Globals.SceneFormat), SCENE_FORMATS);
			for (int n = 1; n <= 5; n++)
			{
				string strNum = n > 1 ? n.ToString() : "";
				Control ctlUse = n > 1 ? lay.Pref("UseChameleonServer" + strNum, "Use") : new RadLabel { Text = "(always used)" };
				lay.AddRow("Output " + n + " server, port:", lay.Pref("ChameleonServer" + strNum), lay.Pref("ChameleonPort" + strNum), ctlUse);
			}
			lay.AddPref("Preview output:", nameof(Globals.OutTypePreview));
			lay.AddRow("Live thumbnails output:", lay.Pref(nameof(Globals.OutTypeLiveThumbnail)), lay.Pref(nameof(Globals.EnableLiveThumbnails), "Enabled"));
			lay.AddPref("Live thumbnails folder:", nameof(Globals.LiveThumbFolder));
			lay.AddPref("Live thumbnails (minutes):", nameof(Globals.LiveThumbnailMins));

			lay = m_objLayout.AddPage(TabsPrefs, "Playout");
			for (int n = 1; n <= 4; n++)
				lay.AddRow("Rundown " + n + " output:", lay.Pref("OutTypeRundown" + n), lay.Pref("Rdn" + n + "CueBeforeTake", "Cue before take"));
			lay.AddPref("Scenes output:", nameof(Globals.OutTypeScene));
			lay.AddPref("Main background output:", nameof(Globals.OutTypeMainBkg));
			lay.AddPref("Tickers output:", nameof(Globals.OutTypeTicker));
			lay.AddPref("Take hot key:", nameof(Globals.PlaylistTakeHotKey), hotKeys());
			lay.AddPref("Clear hot key:", nameof(Globals.PlaylistHideHotKey), hotKeys());
			lay.AddPref("Cue hot key:", nameof(Globals.PlaylistCueHotKey), hotKeys());

			lay = m_objLayout.AddPage(TabsPrefs, "Data");
			lay.AddPref("Headshots folder:", nameof(Globals.HeadshotsFolder));
			lay.AddCheck(nameof(Globals.CacheHeadshots), "Cache headshots on access");
			lay.AddCheck(nameof(Globals.HeadshotsFromBlade), "Headshots from Flow (Blade)");
			lay.AddCheck(nameof(Globals.ContestNamesIDFirst), "Contest names with the ID first");
			lay.AddCheck(nameof(Globals.ContestHideCandsWithNoVotes), "Hide candidates without votes");
			lay.AddCheck(nameof(Globals.ContestHideCandsWithNoSeats), "Hide candidates without seats");
			lay.AddCheck(nameof(Globals.CandDisplayShowID), "Show candidates' IDs");
			lay.AddCheck(nameof(Globals.IncumbentFirstIfNoResults), "Incumbent first while there are no results");

			lay = m_objLayout.AddPage(TabsPrefs, "Operation");
			lay.AddCheck(nameof(Globals.DebugLog), "Debug log");
			lay.AddCheck(nameof(Globals.RdnShowInfoTab), "Rundown information tabs");
			lay.AddCheck(nameof(Globals.DDListsAllowKeyEntry), "Type into drop-down lists");
			lay.AddCheck(nameof(Globals.TimersAllowDecimals), "Timers in tenths of seconds");
			lay.AddCheck(nameof(Globals.ShowHotkeyLabels), "Show hot-key labels");

			lay = m_objLayout.AddPage(TabsPrefs, "IP Commands");
			lay.AddCheck(nameof(Globals.EnableIPCmds), "Take commands from the IP command server");
			lay.AddPref("Server (IP address):", nameof(Globals.IPCmdServer));
			lay.AddPref("Port:", nameof(Globals.IPCmdPort));
			lay.AddPref("Delimiter:", nameof(Globals.IPCmdDelimiter));
			lay.AddPref("Clear-all command:", nameof(Globals.IPCmdClearAll));
			lay.AddPref("Clear-preview command:", nameof(Globals.IPCmdPvwClear));

			lay = m_objLayout.AddPage(TabsPrefs, "News");
			lay.AddWide(makeNewsSourcesGrid());

			TabsPrefs.Size = new Size(640, m_objLayout.PagesHeight + 40);
			m_objLayout.AddWide(TabsPrefs);
			m_objLayout.Finish(this, "Preferences", TabsPrefs.Width + 2 * DlgLayout.MARGIN, BtnOK_Click);
		}

		private static string[] hotKeys()
		{
			return HOT_KEYS.Concat(HOT_KEYS.Select(strKey => "Ctrl-" + strKey)).ToArray();
		}

		/// <summary>The news sources of the news-source file, one a row; a row is added at the bottom</summary>
		private RadGridView makeNewsSourcesGrid()
		{
			DgvNewsSources = new RadGridView { Name = "DgvNewsSources", Size = new Size(610, 240) };
			string[] astrHeaders = { "On", "RSS URL", "Titles only", "Breaking" };
			int[] anWidths = { 40, 380, 80, 80 };
			for (int n = 0; n < astrHeaders.Length; n++)
			{
				// Only the URL column holds text; the other three columns are check boxes.
				GridViewColumn col = (n == 1) ? (GridViewColumn)new GridViewTextBoxColumn() : new GridViewCheckBoxColumn();
				col.HeaderText = astrHeaders[n];
				col.Width = anWidths[n];
				DgvNewsSources.Columns.Add(col);
			}

			foreach (NewsSourceInfo objSrc in Globals.LoadNewsSourceList(Globals.NewsSourceInfoFile))
			{
				GridViewDataRowInfo row = new GridViewDataRowInfo(DgvNewsSources.MasterView);
				row.Cells[0].Value = objSrc.Enabled;
				row.Cells[1].Value = objSrc.URL;
				// Titles only is checked for Title sources; getNewsSources maps an unchecked box
				// back to Story.
				row.Cells[2].Value = objSrc.Type == NewsRssContentType.Title;
				row.Cells[3].Value = objSrc.IsBreakingNews;
				DgvNewsSources.Rows.Add(row);
			}
			DgvNewsSources.AllowUserToAddRows = true;
			DgvNewsSources.AllowUserToDeleteRows = true;
			return DgvNewsSources;
		}
		#endregion

		#region Handlers
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			if (Init)
				Text = "Preferences - set up the database, Flow and outputs to start";
		}

		private void BtnOK_Click(object sender, EventArgs e)
		{
			IPAddress ipServer;
			// The controls are read directly, before SavePrefs, so an invalid address leaves
			// Globals and both files unchanged.
			if (((RadCheckBox)m_objLayout[nameof(Globals.EnableIPCmds)]).Checked &&
				!IPAddress.TryParse(m_objLayout[nameof(Globals.IPCmdServer)].Text.Trim(), out ipServer))
			{
				RadMessageBox.Show("The IP command server must be an IP address.", Text, MessageBoxButtons.OK, RadMessageIcon.Exclamation);
				return;
			}

			m_objLayout.SavePrefs();
			// This runs after SavePrefs, so it overrides the checkbox, and before
			// WritePreferences, so the file keeps the override.
			if (Globals.HeadshotsFromBlade)
				Globals.CacheHeadshots = false;
			Globals.WritePreferences();
			Globals.SaveNewsSourceList(Globals.NewsSourceInfoFile, getNewsSources());
			DialogResult = DialogResult.OK;
		}

		private List<NewsSourceInfo> getNewsSources()
		{
			// Commits a cell still being edited, so its value is included.
			DgvNewsSources.EndEdit();
			List<NewsSourceInfo> lstSources = new List<NewsSourceInfo>();
			foreach (GridViewRowInfo row in DgvNewsSources.Rows)
			{
				string strURL = Convert.ToString(row.Cells[1].Value).Trim();
				// Rows with a blank URL are dropped. ConvToBool turns empty check cells into
				// false.
				if (strURL.Length == 0)
					continue;
				lstSources.Add(new NewsSourceInfo
				{
					Enabled = Globals.ConvToBool(row.Cells[0].Value),
					URL = strURL,
					Type = Globals.ConvToBool(row.Cells[2].Value) ? NewsRssContentType.Title : NewsRssContentType.Story,
					IsBreakingNews = Globals.ConvToBool(row.Cells[3].Value)
				});
			}
			return lstSources;
		}
		#endregion
	}
}
