/*
 * Drives the running program from FormMainFixture as an operator would: clicks menu items, fills
 * in and confirms dialogs, answers message boxes, presses keys and sends IP commands over a
 * socket. Results are checked in the form's controls, the settings file, the error log, the render
 * log and the agent status table. ProgramDriver holds these helpers, and each touch of a control
 * goes through Ui so it runs on the form's UI thread. Each test class gets its own program through
 * its class fixture, so tests in a class share one program and leave it as they found it, e.g.
 * pressing F12 to clear the outputs or setting a timer back.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using BLSoft;
using MySql.Data.MySqlClient;
using Telerik.WinControls.UI;
using Xunit;

namespace ElectionsPlayer.Tests
{
	/// <summary>Drives the program (FormMainFixture) through its menus, dialogs and keys as an operator would</summary>
	public abstract class ProgramDriver
	{
		protected readonly FormMainFixture P;

		protected ProgramDriver(FormMainFixture objProgram)
		{
			P = objProgram;
			// Start-up that did not finish within the fixture's wait fails every test of the class
			// here.
			Assert.True(P.Ready, "start-up did not complete");
		}

		/// <summary>
		/// menu waits until the click's handler returns; click posts it with BeginInvoke, so a
		/// modal dialog the click opens does not block the test thread.
		/// </summary>
		protected void menu(string strMenu) { P.Ui(() => P.Field<RadMenuItem>(strMenu).PerformClick()); }
		/// <summary>Clicks without waiting, for the dialog it opens</summary>
		protected void click(string strMenu) { P.Form.BeginInvoke((Action)(() => P.Field<RadMenuItem>(strMenu).PerformClick())); }

		/// <summary>The open form of that type (and caption), once it shows</summary>
		protected T dialog<T>(string strText = null) where T : Form
		{
			T frm = null;
			// Polls up to 20 seconds for an open form of type T other than the main form and, when
			// strText is given, with that caption; the lambda stores the form it finds.
			Assert.True(waitFor(() => (frm = P.Ui(() => Application.OpenForms.OfType<T>().FirstOrDefault(f => f != P.Form && (strText == null || f.Text == strText)))) != null));
			return frm;
		}
		/// <summary>
		/// Controls.Find searches nested controls too; Single requires exactly one control of that
		/// name.
		/// </summary>
		protected static T find<T>(Form frm, string strName) where T : Control { return (T)frm.Controls.Find(strName, true).Single(); }
		/// <summary>Fills in the dialog of that type, then clicks its OK</summary>
		protected void ok<T>(Action<T> fnFill) where T : Form
		{
			T frm = dialog<T>();
			// Filling and the OK click run in one UI call, so no other UI work runs between them.
			P.Ui(() => { fnFill(frm); find<RadButton>(frm, "BtnOK").PerformClick(); });
		}

		/// <summary>The text of the message box of that caption, once it shows, which is then answered</summary>
		protected string message(string strCaption, DialogResult eAnswer)
		{
			Form frm = dialog<Form>(strCaption);
			// The message box text is read from a non-public field of the box's form by
			// reflection.
			string strText = P.Ui(() => (string)frm.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(frm));
			// Setting DialogResult on a modal form closes it with that answer.
			P.Ui(() => frm.DialogResult = eAnswer);
			return strText;
		}

		/// <summary>The lines of a log, read while the program may be writing it</summary>
		protected static string[] lines(string strFile)
		{
			// A log not yet written has no lines.
			if (!File.Exists(strFile))
				return new string[0];
			// FileShare.ReadWrite lets the file open while the program holds it for writing; empty
			// lines are dropped.
			using (StreamReader rdr = new StreamReader(new FileStream(strFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
				return rdr.ReadToEnd().Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
		}
		/// <summary>
		/// The render log's line count serves as a baseline for renderedSince and shown.
		/// </summary>
		protected static int rendered() { return lines(BLWebEngine.RenderLogFile).Length; }
		protected static string[] renderedSince(int nLines) { return lines(BLWebEngine.RenderLogFile).Skip(nLines).ToArray(); }
		/// <summary>Whether the render log shows the text (e.g. ":8000 ONLINE Elections/SeatCount") after its first nLines</summary>
		protected static bool shown(int nLines, string strText) { return waitFor(() => renderedSince(nLines).Any(l => l.Contains(strText))); }
		/// <summary>
		/// SpinUntil returns false when 20 seconds pass, so the asserts around it fail instead of
		/// hanging.
		/// </summary>
		protected static bool waitFor(Func<bool> fnDone) { return SpinWait.SpinUntil(fnDone, 20000); }

		/// <summary>A key pressed on the form</summary>
		protected void key(Keys eKey)
		{
			// Calls the form's protected OnKeyDown by reflection, as a key press would; callers
			// run it on the UI thread.
			typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(P.Form, new object[] { new KeyEventArgs(eKey) });
		}
		/// <summary>
		/// F1 selects the Rundown 1 tab (as the tab test shows for F1 to F6) before its Take button
		/// is clicked.
		/// </summary>
		protected void take() { P.Ui(() => { key(Keys.F1); P.Field<RadButton>("BtnPls1Take").PerformClick(); }); }
		protected string status(string strLabel) { return P.Ui(() => P.Field<RadLabelElement>(strLabel).Text); }

		/// <summary>The status text of the program's agent status record ("Offline: " first when not online); deletes it instead</summary>
		protected static string agentStatus(bool bDelete = false)
		{
			// Reads the table directly with its own connection, not through the program.
			using (MySqlConnection dbConn = new MySqlConnection($"Server={Globals.MySQLServer};Database={DatabaseFixture.DatabaseName};User ID=elections;Password=elections"))
			{
				dbConn.Open();
				// Deleting clears every row, so only the program can write the status again.
				string strSql = bDelete ? "DELETE FROM agent_status" : "SELECT IF(online, status, CONCAT('Offline: ', status)) FROM agent_status WHERE module = 'Elections'";
				return (string)new MySqlCommand(strSql, dbConn).ExecuteScalar();
			}
		}
	}

	[Collection("Database")]
	public class MenusTests : ProgramDriver, IClassFixture<FormMainFixture>
	{
		public MenusTests(FormMainFixture objProgram) : base(objProgram) { }

		[Fact]
		public void FilePreferences_SavesReappliesAndSignsInAgain()
		{
			// The sign-in line names the Flow URL as entered in the preferences, with its scheme.
			string strSignIn = "Signed in to Flow at http://" + P.Flow.Url;
			// Counted before saving, so saving must add exactly one sign-in.
			int nSignIns = lines(ErrorLog.CurrentLogFile).Count(l => l.Contains(strSignIn));
			click("MenuFilePrefs");
			ok<FormPrefs>(frm =>
			{
				find<RadTextBox>(frm, "TbxFlowURL").Text = "http://" + P.Flow.Url;
				RadDropDownList cbo = find<RadDropDownList>(frm, "CboPlaylistTakeHotKey");
				cbo.SelectedIndex = cbo.Items.IndexOf("Ctrl-Numpad+");
			});

			// The take label updates after the dialog closes, hence the wait.
			Assert.True(waitFor(() => P.Ui(() => P.Field<RadLabel>("LblPls1Take").Text) == "Ctrl-Numpad+"));
			Assert.Equal(nSignIns + 1, lines(ErrorLog.CurrentLogFile).Count(l => l.Contains(strSignIn)));
			// The chosen hot key is also written to the settings file.
			Assert.Contains("<PlaylistTakeHotKey>Ctrl-Numpad+<", File.ReadAllText(Globals.SettingsFile));
		}

		[Fact]
		public void FileTabsSetup_HidesAndShowsTabsAndTickerGroups()
		{
			Func<string[]> pages = () => P.Ui(() => P.Field<RadPageView>("TabsMain").TabPages.Cast<TabPage>().Select(pg => pg.Name).ToArray());
			Func<bool, bool> setup = bShow =>
			{
				click("MenuFileTabsSetup");
				// Rundown 4's tab and the ticker bug group are shown or hidden together.
				ok<FormTabs>(frm => find<RadCheckBox>(frm, "ChkTabRdn4Visible").Checked = find<RadCheckBox>(frm, "ChkTabTckBugVisible").Checked = bShow);
				Assert.True(waitFor(() => pages().Contains("TbpgRundown4") == bShow));
				return P.Ui(() =>
				{
					// The Tickers tab is selected before the group's visibility is read.
					P.Field<RadPageView>("TabsMain").SelectedPage = P.Field<RadPageViewPage>("TbpgTickers");
					return P.Field<RadGroupBox>("GrpTckBug").Visible;
				});
			};

			P.Ui(() => P.Form.ActiveControl = P.Field<RadTextBox>("TbxPls1Event"));   // the operator was working in a tab
			Assert.False(setup(false));
			// With Rundown 4 hidden, the other five tabs remain in their order.
			Assert.Equal(new[] { "TbpgRundown1", "TbpgRundown2", "TbpgRundown3", "TbpgScenes", "TbpgTickers" }, pages());
			Assert.True(setup(true));
		}

		[Fact]
		public void WebOutputs_ReconnectOneOrAll()
		{
			Func<string, string> reconnect = strMenu => { menu(strMenu); return status("StatusLblMsgs"); };

			Assert.Equal("Connected to Output2", reconnect("MenuWebReconnectOut2"));
			// Index 4 is Output5 and index 1 is Output2, so Output5 reuses Output2's engine; the
			// finally puts null back even if the assert fails.
			Globals.LstCGMgrs[4] = Globals.LstCGMgrs[1];   // the same engine as a fifth output
			try { Assert.Equal("Connected to Output5", reconnect("MenuWebReconnectOut5")); }
			finally { Globals.LstCGMgrs[4] = null; }
			Assert.Equal("All Outputs are connected", reconnect("MenuWebReconnectAll"));
		}

		[Fact]
		public void Headshots_FromBladeOrCachedAllOrOnAccess_Flushed()
		{
			// A cached headshot is stored under the headshots folder, then the database name, then
			// a PNG file per ID.
			string strFile = Path.Combine(Globals.HeadshotsFolder, DatabaseFixture.DatabaseName, "1.png");
			menu("MenuHSFromBlade");
			Assert.True(Globals.HeadshotsFromBlade);
			// Headshots from the blade disable caching all now and uncheck cache-on-access.
			Assert.False(P.Ui(() => P.Field<RadMenuItem>("MenuHSCacheAllNow").Enabled || P.Field<RadMenuItem>("MenuHSCacheOnAccess").IsChecked));
			// Clicked again to turn blade headshots off before choosing cache-on-access.
			menu("MenuHSFromBlade");
			menu("MenuHSCacheOnAccess");
			Assert.True(Globals.CacheHeadshots && !Globals.HeadshotsFromBlade);

			click("MenuHSCacheAllNow");
			FormHSCache frm = dialog<FormHSCache>();
			// The OK button reads Close once caching has finished.
			Assert.True(waitFor(() => P.Ui(() => find<RadButton>(frm, "BtnOK").Text == "Close")));
			Assert.StartsWith("Cached 1 headshots of 27 candidates", P.Ui(() => find<RadLabel>(frm, "LblHSCacheStatus").Text));
			ok<FormHSCache>(f => { });
			Assert.True(waitFor(() => P.Ui(() => !frm.Visible)));
			Assert.True(File.Exists(strFile));

			click("MenuHSFlush");
			// Flushing asks first (answered Yes), then confirms with a second box (answered OK).
			Assert.Equal("Flush all cached Headshots?", message("Flush Headshots Cache", DialogResult.Yes));
			Assert.Equal("Flushed all cached Headshots", message("Flush Headshots Cache", DialogResult.OK));
			Assert.False(File.Exists(strFile));

			int nRendered = rendered();
			// Taking the first item reads its headshot again, which cache-on-access stores; the
			// render log shows the cached file as choice1's media.
			P.Ui(() => P.Field<RadGridView>("DgvPls1Items").CurrentRow = P.Field<RadGridView>("DgvPls1Items").Rows[0]);
			take();
			Assert.True(shown(nRendered, "^choice1.media=" + strFile));
			Assert.True(File.Exists(strFile));
			// F12 clears all outputs so later tests start with nothing on air.
			P.Ui(() => key(Keys.F12));
		}

		[Fact]
		public void Help_OpensPagesAndTheLogWithTheSystemsOpenerChecksForUpdatesAndClearsTheLog()
		{
			string strOpened = Path.Combine(Path.GetTempPath(), "EPOpened" + Guid.NewGuid().ToString("N"));
			File.WriteAllText(strOpened + ".sh", $"echo \"$1\" >> {strOpened}\n");
			string strBrowser = Environment.GetEnvironmentVariable("BROWSER");
			Environment.SetEnvironmentVariable("BROWSER", "sh " + strOpened + ".sh");   // what xdg-open hands a page or file to without a desktop
			string strUpdates = Path.Combine(Utilities.BaseCommonAppPath(), "Updates.xml");
			AssemblyName objProgram = typeof(FormMain).Assembly.GetName();
			// One minor version above the running assembly's, so the update check finds a newer
			// release.
			string strNewer = new Version(objProgram.Version.Major, objProgram.Version.Minor + 1, 0).ToString();
			File.WriteAllText(strUpdates, $"<Updates><Product name=\"{objProgram.Name}\" version=\"{strNewer}\" releaseNotes=\"https://vendor.example/notes\" installer=\"https://vendor.example/setup.exe\"/></Updates>");
			try
			{
				click("MenuHelpCheckForUpdates");
				Assert.Equal($"Version {strNewer} is available for {objProgram.Name}.\n\nDownload it now?", message("Check for Updates", DialogResult.Yes));
				foreach (string strMenu in new[] { "MenuHelpNotes", "MenuHelpOnline", "MenuHelpSupport", "MenuHelpContact", "MenuHelpShowLogs" })
					click(strMenu);
				string[] astrTargets = { "https://vendor.example/setup.exe", "https://vendor.example/notes", "https://wiki.vendor.example/help/player",
					"https://vendor.example/support", "https://vendor.example/contact", ErrorLog.CurrentLogFile };
				// Waits until every page and the log file have reached the opener script; on
				// failure the message lists what did.
				Assert.True(waitFor(() => astrTargets.All(lines(strOpened).Contains)), string.Join(", ", lines(strOpened)));
				// Every click above leaves no other form open.
				Assert.True(P.Ui(() => P.Form.Visible && !Application.OpenForms.OfType<Form>().Any(f => f != P.Form)));
			}
			finally
			{
				File.Delete(strUpdates);
				File.Delete(strOpened);
				File.Delete(strOpened + ".sh");
				Environment.SetEnvironmentVariable("BROWSER", strBrowser);
			}

			click("MenuHelpAbout");
			// The About dialog shows the settings file's path in a label.
			ok<FormAbout>(frm => Assert.Contains(frm.Controls.OfType<RadLabel>(), l => l.Text == Globals.SettingsFile));

			menu("MenuHelpClearLogs");
			// Clearing the logs removes the earlier sign-in lines.
			Assert.DoesNotContain(lines(ErrorLog.CurrentLogFile), l => l.Contains("Signed in to Flow"));
		}

		[Fact]
		public void ClearAllOutputs_ButtonOrF12TakesAllOffAir_FKeysSelectTabs()
		{
			// Two ways to clear: F5 (which selects the Scenes tab, per the tab loop) then the
			// clear button, or F12 alone.
			foreach (Action clear in new Action[] { () => { key(Keys.F5); P.Field<RadButton>("BtnClearOutput").PerformClick(); }, () => key(Keys.F12) })
			{
				int nRendered = rendered();
				take();
				Assert.True(shown(nRendered, " 127.0.0.1:8000 ONLINE "));
				P.Ui(clear);
				Assert.True(shown(nRendered, " 127.0.0.1:8000 OFFLINE "));
			}
			string[] astrPages = { "TbpgRundown1", "TbpgRundown2", "TbpgRundown3", "TbpgRundown4", "TbpgScenes", "TbpgTickers" };
			// F1 plus n selects the tab at index n; counting down ends on F1, leaving Rundown 1
			// selected.
			for (int n = 5; n >= 0; n--)
				Assert.Equal(astrPages[n], P.Ui(() => { key(Keys.F1 + n); return P.Field<RadPageView>("TabsMain").SelectedPage.Name; }));
		}

		[Fact]
		public void IPCommands_DriveRundown1AndReconnectWhenLost()
		{
			// Port 0 gives a free port; the program connects to this listener as its IP command
			// server.
			TcpListener lsnServer = new TcpListener(IPAddress.Loopback, 0);
			lsnServer.Start();
			try
			{
				click("MenuFilePrefs");
				ok<FormPrefs>(frm =>
				{
					find<RadCheckBox>(frm, "ChkEnableIPCmds").Checked = true;
					find<RadTextBox>(frm, "TbxIPCmdServer").Text = "127.0.0.1";
					find<RadSpinEditor>(frm, "UpdIPCmdPort").Value = ((IPEndPoint)lsnServer.LocalEndpoint).Port;
				});
				// The program connects once the preferences are saved.
				Socket sock = accept(lsnServer);
				Func<string> ipStatus = () => P.Ui(() => P.Field<RadLabelElement>("StatusIPCmdServer").ToolTipText);
				Assert.True(waitFor(() => ipStatus() == "Connected"));

				// Each pair is a command and a render log line it must cause: angle brackets go to
				// air on port 8000, while the square-bracket command shows on 8001.
				foreach (string[] astrCmd in new[] { new[] { "<1:set 3>;[1]", ":8001 ONLINE Elections/RidingResults" }, new[] { "<1:set 5>;<1>", ":8000 ONLINE Elections/Results2Cand" },
					new[] { "</1>", ":8000 OFFLINE Elections/Results2Cand" }, new[] { "<1:4>", ":8000 ONLINE Elections/PartyStandings" },
					new[] { "clear-all", ":8000 OFFLINE Elections/PartyStandings" }, new[] { "clear-pvw", ":8001 OFFLINE Elections/" } })
				{
					int nRendered = rendered();
					sock.Send(Encoding.ASCII.GetBytes(astrCmd[0]));
					Assert.True(shown(nRendered, astrCmd[1]), astrCmd[0]);
					// Each command is echoed in the status bar with an "IPCmd: " prefix.
					Assert.Equal("IPCmd: " + astrCmd[0], status("StatusIPCmdServer"));
					Assert.Equal("IP Command successful", ipStatus());
				}

				// Closing the socket makes the program report Not Connected, and it then connects
				// again, accepted below.
				sock.Close();
				Assert.True(waitFor(() => ipStatus() == "Not Connected"));
				accept(lsnServer).Close();
			}
			finally { lsnServer.Stop(); }
		}

		private static Socket accept(TcpListener lsnServer)
		{
			// Fails after 20 seconds without a connection.
			var tskAccept = lsnServer.AcceptSocketAsync();
			Assert.True(tskAccept.Wait(20000));
			return tskAccept.Result;
		}

		/// <summary>
		/// Each case gives a command string, whether it is valid, and the Rundown 1 row it leaves
		/// selected, after "&lt;1:set 1&gt;" selects row 0. "set 3" selects row 2 and "skip 2"
		/// moves on to 4; "set 4" then "skip -3" gives 3 - 3 = 0; "set 5" then "skip 20" stops at
		/// row 5, the last; "skip" alone moves one row. Invalid commands leave row 0.
		/// </summary>
		[Theory]
		[InlineData("<1:set 3>;<1:skip 2>", true, 4)]
		[InlineData(" <1:set 4> ; <1:skip -3> ", true, 0)]
		[InlineData("<1:set 5>;<1:skip 20>", true, 5)]
		[InlineData("<1:skip>", true, 1)]
		[InlineData("<0>", false, 0)]
		[InlineData("<5:1>", false, 0)]
		[InlineData("<x>", false, 0)]
		[InlineData("<1:7>", false, 0)]
		[InlineData("<1:set 9>", false, 0)]
		[InlineData("<1:skip 0>", false, 0)]
		[InlineData("[1:skip]", false, 0)]
		[InlineData("<1", false, 0)]
		public void IPCommandGrammar_SelectionMovesOnlyOnValidCommands(string strCmd, bool bValid, int nRow)
		{
			// processIPCmds is private and is called by reflection; it returns whether the
			// commands were valid.
			MethodInfo miProcess = typeof(FormMain).GetMethod("processIPCmds", BindingFlags.NonPublic | BindingFlags.Instance);
			Func<string, bool> process = strCmds => P.Ui(() => (bool)miProcess.Invoke(P.Form, new object[] { strCmds }));
			// Resets the selection to the first row before each case.
			Assert.True(process("<1:set 1>"));
			Assert.Equal(bValid, process(strCmd));
			Assert.Equal(nRow, P.Ui(() => P.Field<RadGridView>("DgvPls1Items").CurrentRow.Index));
		}

		[Fact]
		public void IPCommandBatch_SkipsOnlyTheCommandForARundownInAutoPlay()
		{
			MethodInfo miProcess = typeof(FormMain).GetMethod("processIPCmds", BindingFlags.NonPublic | BindingFlags.Instance);
			bool[] abSelfChange = P.Field<bool[]>("m_abPlsSelfChange");
			// The form's flag for Rundown 2 is held true while its auto-play button is toggled,
			// then lowered.
			Action<bool> autoPlay2 = bOn => P.Ui(() => { abSelfChange[1] = true; P.Field<RadToggleButton>("BtnPls2PlayList").IsChecked = bOn; abSelfChange[1] = false; });
			autoPlay2(true);
			try
			{
				// With Rundown 2 in auto-play its command is skipped, yet the batch still succeeds
				// and the last command selects row 2.
				Assert.True(P.Ui(() => (bool)miProcess.Invoke(P.Form, new object[] { "<1:set 1>;<2:1>;<1:set 3>" })));
				Assert.Equal(2, P.Ui(() => P.Field<RadGridView>("DgvPls1Items").CurrentRow.Index));
			}
			finally { autoPlay2(false); }
		}

		[Fact]
		public void AgentStatus_HeartBeatAtStartAndOnItsTimer()
		{
			// The heartbeat at start-up has already written Online.
			Assert.Equal("Online", agentStatus());
			agentStatus(true);
			// A 200 ms interval lets the next tick rewrite the deleted row quickly; the finally
			// restores 60000.
			P.Ui(() => P.Field<System.Windows.Forms.Timer>("TmrAgentStatus").Interval = 200);
			try { Assert.True(waitFor(() => agentStatus() == "Online")); }
			finally { P.Ui(() => P.Field<System.Windows.Forms.Timer>("TmrAgentStatus").Interval = 60000); }
		}
	}

	[Collection("Database")]
	public class MenusElectionsTests : ProgramDriver, IClassFixture<FormMainFixture>
	{
		public MenusElectionsTests(FormMainFixture objProgram) : base(objProgram) { }

		[Fact]
		public void FileElections_AnotherHubAndEventReloadTheListsThenClearAllStillWorks()
		{
			P.Ui(() => P.Field<RadGridView>("DgvPls1Items").CurrentRow = P.Field<RadGridView>("DgvPls1Items").Rows[2]);   // an area item
			// Waits until the event box holds the selected item's event.
			Assert.True(waitFor(() => P.Ui(() => P.Field<RadTextBox>("TbxPls1Event").Tag != null)));
			click("MenuFileElections");
			ok<FormDates>(frm =>
			{
				RadDropDownList cboHub = find<RadDropDownList>(frm, "CboHub"), cboEvent = find<RadDropDownList>(frm, "CboEvent");
				cboHub.SelectedIndex = cboHub.Items.IndexOf("Regional");
				// The event list shows events of the chosen hub, each as its name with its date in
				// brackets.
				cboEvent.SelectedIndex = cboEvent.Items.IndexOf("Harbour Region Council Election 2026 [2026-10-19]");
			});

			Assert.True(waitFor(() => status("StatusLblHub") == "Content Group: Regional"));
			Assert.Equal("Event: Harbour Region Council Election 2026 [2026-10-19]", status("StatusLblEvent"));
			RadDropDownList cboBins = P.Field<RadDropDownList>("CboPls1ListBin"), cboLists = P.Field<RadDropDownList>("CboPls1ListID");
			Assert.Equal(new[] { "<None>", "Regional Desk" }, P.Ui(() => Enumerable.Range(0, cboBins.Items.Count).Select(n => cboBins.Items[n].Text).ToArray()));
			// The new hub's lists are reloaded and Rundown 1's grid is left empty.
			Assert.True(waitFor(() => P.Ui(() => cboLists.Items.Count == 1 && cboLists.Items[0].Text == "Regional Council" && P.Field<RadGridView>("DgvPls1Items").RowCount == 0)));
			P.Ui(() => key(Keys.F12));   // with no item left selected
		}
	}

	[Collection("Database")]
	public class MenusCloseTests : ProgramDriver, IClassFixture<FormMainFixture>
	{
		public MenusCloseTests(FormMainFixture objProgram) : base(objProgram) { }

		[Fact]
		public void FileExit_SavesClearsOutputsStopsWorkersAndSignsOff()
		{
			// One second back, so a file written in the same second still counts as written after
			// the start.
			DateTime dtStart = DateTime.Now.AddSeconds(-1);
			int nRendered = rendered();
			take();
			Assert.True(shown(nRendered, ":8000 ONLINE Elections/Results4Cand"));
			// The opposite of the saved setting, so the file can only show it if exit saves the
			// checkbox.
			bool bLinkedShow = !Globals.MainBkgAutoShow;
			P.Ui(() => P.Field<RadCheckBox>("ChkBkgLinkedShow").Checked = bLinkedShow);

			menu("MenuFileExit");
			// Close waits for the UI thread to end after File Exit has closed the form.
			Assert.True(P.Close());

			// Exit takes the item on air off air.
			Assert.Contains(renderedSince(nRendered), l => l.Contains(":8000 OFFLINE Elections/Results4Cand"));
			Assert.Contains($"<MainBkgAutoShow>{bLinkedShow}<", File.ReadAllText(Globals.SettingsFile));
			Assert.True(File.GetLastWriteTime(Globals.NewsSourceInfoFile) > dtStart);
			Assert.True(File.GetLastWriteTime(Path.Combine(Utilities.BaseCommonAppPath(), "Rundown1_layout.xml")) > dtStart);
			// Every worker reports having stopped.
			Assert.True(P.Field<bool>("m_bXprWorkerStopped") && P.Field<bool>("m_bXpr2WorkerStopped") && P.Field<bool>("m_bUIWorkerStopped"));
			Assert.All(P.Field<bool[]>("m_abDBWorkerStopped"), Assert.True);
			// The agent status record is marked not online, with the closing status.
			Assert.Equal("Offline: Application Closed", agentStatus());
		}
	}
}
