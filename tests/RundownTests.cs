/*
 * Drives the running main form through its four rundown tabs against the test MySQL database, and
 * checks the grids, the info panels and the render log. RundownProgram loads rundown.sql before
 * the base fixture starts the program, and deletes those rows when disposed; all RundownTests
 * share that one program. Most helpers do their control work through the fixture's Ui call, and
 * waits poll every 100 ms for up to 15 seconds. Each test instance keeps a render-log mark.
 * rendered searches only the lines after that mark and then moves it past each match, so the
 * expected lines must appear in the order they are checked.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using BLSoft;
using MySql.Data.MySqlClient;
using Telerik.WinControls.UI;
using Xunit;

namespace ElectionsPlayer.Tests
{
	/// <summary>
	/// The program as FormMainFixture starts it, with the rundown tests' own data (tests/data/rundown.sql: a five-caption
	/// scene and the playlist 'Close Races'), removed after.
	/// </summary>
	public class RundownProgram : FormMainFixture, IDisposable
	{
		/// <summary>
		/// withData runs as the argument to the base constructor, so the data is in the database
		/// before FormMainFixture starts the program.
		/// </summary>
		public RundownProgram(DatabaseFixture objDatabase) : base(withData(objDatabase)) { }

		private static DatabaseFixture withData(DatabaseFixture objDatabase)
		{
			Sql(File.ReadAllText(DatabaseFixture.DataFile("rundown.sql")));
			return objDatabase;
		}
		/// <summary>
		/// Opens a new connection to the test database on each call and runs the text as a script,
		/// so several semicolon-separated statements can go in one string.
		/// </summary>
		public static void Sql(string strSql)
		{
			var objBuilder = new MySqlConnectionStringBuilder { Server = Globals.MySQLServer, UserID = Globals.MySQLUserid,
				Password = Globals.MySQLPassword, Database = DatabaseFixture.DatabaseName };
			using (var objConn = new MySqlConnection(objBuilder.ConnectionString))
			{
				objConn.Open();
				new MySqlScript(objConn, strSql).Execute();
			}
		}
		/// <summary>
		/// RundownProgram lists IDisposable again, so this new method, not the base one, is what
		/// IDisposable.Dispose maps to. It calls the base cleanup first.
		/// </summary>
		public new void Dispose()
		{
			base.Dispose();
			// Turns off the live-thumbnail settings that the tools test switches on.
			Globals.EnableLiveThumbnails = false;
			Globals.OutTypeLiveThumbnail = WebOutputType.None;
			// Deletes scene 20, playlists 6 and 7, and playlist items with IDs above 20, which
			// includes row 24 inserted by the tools test. Child tables are cleared before the rows
			// they refer to.
			Sql("DELETE FROM elc_scene_tag WHERE sceneID=20; DELETE FROM elc_scene_caption WHERE sceneID=20; DELETE FROM elc_scene WHERE ID=20; " +
				"DELETE FROM elc_elector_playlistitem_caption WHERE playlistItemID>20; DELETE FROM elc_elector_playlistitem WHERE ID>20; " +
				"DELETE FROM elc_elector_playlist WHERE ID IN (6,7);");
		}
	}

	[Collection("Database")]
	public class RundownTests : IClassFixture<RundownProgram>
	{
		private readonly FormMainFixture m_objProgram;
		/// <summary>
		/// The render-log line index where the next rendered search begins. It is set to the log's
		/// line count when the instance is built, so lines from earlier tests are ignored.
		/// </summary>
		private int m_nRenderMark;

		public RundownTests(RundownProgram objProgram)
		{
			m_objProgram = objProgram;
			// Fails each test at once with a message if the program's start-up did not finish.
			Assert.True(objProgram.Ready, "start-up did not complete");
			m_nRenderMark = renderLines().Length;
		}

		#region Helpers
		private T ui<T>(Func<T> fnValue) { return m_objProgram.Ui(fnValue); }
		private T ctl<T>(string strName) { return m_objProgram.Field<T>(strName); }
		private void click(string strName) { m_objProgram.Ui(() => ctl<RadButton>(strName).PerformClick()); }
		private void pick(string strCombo, string strItem) { m_objProgram.Ui(() => { var cbo = ctl<RadDropDownList>(strCombo); cbo.SelectedIndex = cbo.Items.IndexOf(strItem); }); }
		/// <summary>Shows the rundown's tab (buttons act only when shown)</summary>
		private void tab(int nRdn) { m_objProgram.Ui(() => ctl<RadPageView>("TabsMain").SelectedPage = ctl<RadPageViewPage>("TbpgRundown" + nRdn)); }
		/// <summary>Picks the bin, then the playlist from the list, on the rundown's tab, and waits for its rows</summary>
		private void open(int nRdn, string strBin, string strList, int nRows)
		{
			// The tab must be shown first. The playlist combo fills only after the bin changes, so
			// the test waits for the list's name before picking it, then waits for the row count
			// to know the grid has loaded.
			tab(nRdn);
			pick("CboPls" + nRdn + "ListBin", strBin);
			waitFor(() => ctl<RadDropDownList>("CboPls" + nRdn + "ListID").Items.IndexOf(strList) >= 0, "bin's playlists");
			pick("CboPls" + nRdn + "ListID", strList);
			waitFor(() => ctl<RadGridView>("DgvPls" + nRdn + "Items").RowCount == nRows, strList);
		}
		/// <summary>
		/// Making a row current is what fills the info panel and selects the item for Take, Cue and
		/// Preview.
		/// </summary>
		private void select(int nRdn, int nRow) { m_objProgram.Ui(() => { var dgv = ctl<RadGridView>("DgvPls" + nRdn + "Items"); dgv.CurrentRow = dgv.Rows[nRow]; }); }
		private string text(string strName) { return ui(() => ctl<Control>(strName).Text); }
		private string cell(int nRdn, int nRow, string strCol) { return ui(() => Convert.ToString(ctl<RadGridView>("DgvPls" + nRdn + "Items").Rows[nRow].Cells["ColPls" + nRdn + strCol].Value)); }
		/// <summary>
		/// Each grid row's Tag holds its PlaylistItemGroup, whose Status is the play state checked
		/// after Take, Cue and Clear.
		/// </summary>
		private PlayStatus status(int nRdn, int nRow) { return ui(() => ((PlaylistItemGroup)ctl<RadGridView>("DgvPls" + nRdn + "Items").Rows[nRow].Tag).Status); }
		private T call<T>(string strMethod, params object[] aobjArgs)
		{
			// Runs a private instance method of FormMain by reflection on the UI thread. GetMethod
			// finds it by name only, and Invoke wraps any exception it throws in a
			// TargetInvocationException.
			return ui(() => (T)typeof(FormMain).GetMethod(strMethod, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(m_objProgram.Form, aobjArgs));
		}
		/// <summary>
		/// Calls the form's KeyDown handler directly, which is how the hot keys are tested.
		/// </summary>
		private void key(Keys eKey) { call<object>("FormMain_KeyDown", m_objProgram.Form, new KeyEventArgs(eKey)); }

		private static string[] renderLines()
		{
			// A missing log counts as zero lines, so the mark starts at 0.
			if (!File.Exists(BLWebEngine.RenderLogFile))
				return new string[0];
			// FileShare.ReadWrite lets the file open even while another stream holds it for
			// writing. Empty entries are dropped, so a trailing newline adds no line.
			using (var objReader = new StreamReader(new FileStream(BLWebEngine.RenderLogFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
				return objReader.ReadToEnd().Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
		}
		/// <summary>The first render-log line after the last one found (or the test's start) that holds all the texts</summary>
		private string rendered(params string[] astrTexts)
		{
			int nFound = -1;
			string[] astrLines = null;
			Assert.True(until(() => (nFound = Array.FindIndex(astrLines = renderLines(), m_nRenderMark, l => astrTexts.All(l.Contains))) >= 0),
				"not rendered: " + string.Join(" ", astrTexts));
			m_nRenderMark = nFound + 1;
			return astrLines[nFound];
		}
		private static bool until(Func<bool> fnDone, int nSecs = 15)
		{
			// Checks first, then sleeps 100 ms after each miss. With nSecs 15 that makes 150
			// checks, about 15 seconds, before it returns false.
			for (int nWait = 0; nWait < nSecs * 10; nWait++, Thread.Sleep(100))
				if (fnDone())
					return true;
			return false;
		}
		/// <summary>
		/// Each check runs on the UI thread, while the sleeping between checks happens on the test
		/// thread.
		/// </summary>
		private void waitFor(Func<bool> fnDone, string strWhat) { Assert.True(until(() => ui(fnDone)), strWhat); }
		#endregion

		[Fact]
		public void BinAndPlaylist_FillTheGridAndTheSelectedRowFillsTheInfoPanel()
		{
			var dgv = ctl<RadGridView>("DgvPls2Items");
			open(2, "Pre-Show and Specials", "Opening Segment", 4);
			// The content column is waited on separately after the row count is reached.
			waitFor(() => Convert.ToString(dgv.Rows[2].Cells["ColPls2Content"].Value).Contains("5 Parties"), "Opening Segment");
			Assert.Equal("Other\nElections/FullScreenTitle", cell(2, 1, "Type"));
			Assert.Equal("Num Captions: 2 - [1] 'Lakeland Votes 2026', [2] 'Live from the Legislature'", cell(2, 1, "Content"));
			Assert.Equal("Event: Lakeland General Election 2026 [2026-10-19]\nPlaylist: All Ridings 2026", cell(2, 2, "Contest"));

			pick("CboPls2ListBin", "Election Night");
			waitFor(() => ctl<RadDropDownList>("CboPls2ListID").Items.IndexOf("Riding Updates") >= 0, "bin's playlists");
			// Types part of a name instead of picking an item; the test expects the playlist whose
			// name begins with 'Rid' to load, with its rows and notes.
			m_objProgram.Ui(() => ctl<RadDropDownList>("CboPls2ListID").Text = "Rid");
			waitFor(() => dgv.RowCount == 3 && text("TbxPls2Notes").StartsWith("Close races first"), "typed playlist");
			Assert.Equal(new[] { "1", "2", "3" }, ui(() => dgv.Rows.Select(r => Convert.ToString(r.Cells["ColPls2Order"].Value)).ToArray()));
			Assert.Equal("True", cell(2, 1, "Output"));
			Assert.Equal("Area\nElections/RidingResults\nLast name (A-Z)", cell(2, 1, "Type"));
			Assert.Equal("GE 2026: Member of the Legislative Assembly - Pine Lake", cell(2, 1, "Contest"));
			waitFor(() => Convert.ToString(dgv.Rows[1].Cells["ColPls2Content"].Value).EndsWith("3 Candidates: Doyle, Connor [NDP], Whitford, Leah [LIB], Young, Arthur [PC]"), "candidates");

			select(2, 1);
			waitFor(() => text("TbxPls2Cand3") == "Young, Arthur [PC]", "info panel");
			// Cand4 is empty because this contest has three candidates, as the content cell above
			// lists.
			Assert.Equal(new[] { "Lakeland General Election 2026 [2026-10-19]", "Member of the Legislative Assembly", "Pine Lake [106]",
				"Doyle, Connor [NDP]", "Whitford, Leah [LIB]", "", "Pine Lake", "No polls reported", "Area" },
				new[] { "Event", "Office", "District", "Cand1", "Cand2", "Cand4", "Label1", "Label2", "SceneType" }.Select(s => text("TbxPls2" + s)));
			// Row 1 shows no image; the wait below expects row 2 to load both its scene name and a
			// picture.
			Assert.Null(ui(() => ctl<PictureBox>("PbxPls2Img").Image));
			select(2, 2);
			waitFor(() => text("TbxPls2SceneName") == "Elections/Results4Cand" && ctl<PictureBox>("PbxPls2Img").Image != null, "thumbnail");
		}

		[Fact]
		public void TakePreviewCueClear_PutTheItemOnItsOutputWithStatusAndLed()
		{
			tab(1);
			select(1, 0);
			click("BtnPls1Take");
			// Each render line gives the output's port, ONLINE or OFFLINE, and the scene, followed
			// by ^-prefixed field values. Take renders to port 8000 and Preview to port 8001.
			rendered("127.0.0.1:8000 ONLINE Elections/Results4Cand", "^caption.Title=Ashford North", "^caption.Footer=48 of 52 polls",
				"^choice1.name=Margaret Okafor", "^choice1.votes=11,842", "^choice2.name=Daniel Whitcombe", "^choice2.party.code=PC");
			waitFor(() => ctl<PictureBox>("PbxPls1OnAir").BackColor == Color.Red, "LED on air");
			Assert.Equal(PlayStatus.OnAir, status(1, 0));
			// After Take, the selection is expected to move on to the next row.
			Assert.Equal(1, ui(() => ctl<RadGridView>("DgvPls1Items").CurrentRow.Index));

			select(1, 2);
			click("BtnPls1Preview");
			rendered("127.0.0.1:8001 ONLINE Elections/RidingResults", "^choice.area.name=Ashford South", "^choice1.name=Aisha Mbeki");
			// Preview toggles: the button reads Hide Preview while shown, and a second click takes
			// the preview offline.
			Assert.Equal("Hide Preview", text("BtnPls1Preview"));
			click("BtnPls1Preview");
			rendered("127.0.0.1:8001 OFFLINE Elections/RidingResults");

			select(1, 2);
			click("BtnPls1Take");
			rendered("127.0.0.1:8000 ONLINE Elections/RidingResults");
			select(1, 3);   // another scene on the same background: the item before and its background go first
			click("BtnPls1Take");
			// These four lines must appear in this order, because each rendered call searches only
			// after the previous match.
			foreach (string strLine in new[] { "OFFLINE Elections/RidingResults", "OFFLINE Elections/BackgroundBlue", "ONLINE Elections/BackgroundBlue", "ONLINE Elections/PartyStandings" })
				rendered("127.0.0.1:8000 " + strLine);
			waitFor(() => ctl<PictureBox>("PbxPls1OnAir").BackColor == Color.Red && ctl<RadLabelElement>("StatusLblMsgs").Text == "Output1 Take Rundown1 Board 'Elections/PartyStandings' succeeded", "LED on air");

			select(1, 4);
			click("BtnPls1Cue");
			// Cue only marks the item; no Results2Cand line may appear in the render log until
			// Take.
			Assert.True(until(() => status(1, 4) == PlayStatus.Cued));
			Assert.DoesNotContain(renderLines().Skip(m_nRenderMark), l => l.Contains("Results2Cand"));
			click("BtnPls1Take");
			rendered("127.0.0.1:8000 ONLINE Elections/Results2Cand", "^caption.Title=Cedar Valley", "^choice1.name=Janet Kowalski");
			// Taking row 4 also resets row 0's status to None.
			Assert.True(until(() => status(1, 4) == PlayStatus.OnAir && status(1, 0) == PlayStatus.None));

			click("BtnPls1Clear");
			rendered("127.0.0.1:8000 OFFLINE Elections/Results2Cand");
			Assert.Equal(PlayStatus.None, status(1, 4));
			// Clear turns the LED black, where it was red while on air.
			Assert.Equal(Color.Black, ui(() => ctl<PictureBox>("PbxPls1OnAir").BackColor));
		}

		[Fact]
		public void PlayList_PlaysTheRowsWithOutputOnPagingTheCandidatesAndLoops()
		{
			open(3, "Election Night", "Close Races", 3);
			waitFor(() => text("TbxPls3Cand4") != "...", "candidates");
			// The smallest timer value and Loop are set first, so the play-through comes back to
			// the first row within the waits.
			m_objProgram.Ui(() => { ctl<RadSpinEditor>("UpdPls3Timer").Value = 1; ctl<RadToggleButton>("BtnPls3Loop").IsChecked = true; });
			m_objProgram.Ui(() => ctl<RadToggleButton>("BtnPls3PlayList").IsChecked = true);

			// Keeps the starting mark so the last check can scan every line the play-through
			// wrote.
			int nStart = m_nRenderMark;
			rendered("ONLINE Elections/RidingResults", "^choice1.name=Heather MacLeod", "^choice4.name=Ingrid Solberg");
			rendered("ONLINE Elections/RidingResults", "^choice1.name=Walter Pike", "^choice2.name= |");
			rendered("ONLINE Elections/Headlines5", "^caption.Line 1=One", "^caption.Line 5=Five");
			// After the third row, Loop brings back the first row.
			rendered("ONLINE Elections/RidingResults", "^choice1.name=Heather MacLeod");
			m_objProgram.Ui(() => ctl<RadToggleButton>("BtnPls3PlayList").IsChecked = false);
			click("BtnPls3Clear");
			Assert.DoesNotContain(renderLines().Skip(nStart), l => l.Contains("FullScreenTitle"));
		}

		[Fact]
		public void RundownTools_CaptionsRowHeightInfoAutoUpdateThumbnailsAndHotKeys()
		{
			var dgv = ctl<RadGridView>("DgvPls4Items");
			open(4, "Election Night", "Close Races", 3);

			select(4, 2);
			// Row 2 has five captions, three of which are shown at a time: Down moves the window
			// to captions 3 to 5 and Up moves it back to 1 to 3.
			waitFor(() => ctl<RadButton>("BtnPls4CaptionsDown").Visible && text("TbxPls4Label1") == "One", "five captions");
			click("BtnPls4CaptionsDown");
			Assert.Equal(new[] { "3 - 5", "Line 3", "Three", "Five" }, new[] { "TbxPls4CaptionsShown", "LblPls4Label1", "TbxPls4Label1", "TbxPls4Label3" }.Select(text));
			click("BtnPls4CaptionsUp");
			Assert.Equal(new[] { "1 - 3", "Line 1", "One", "Three" }, new[] { "TbxPls4CaptionsShown", "LblPls4Label1", "TbxPls4Label1", "TbxPls4Label3" }.Select(text));

			pick("CboPls4RowHeight", "Large");
			// Large rows are 80 pixels high, and the choice is saved in Globals.Rdn4RowSize; Small
			// is picked again afterwards.
			waitFor(() => dgv.RowCount == 3 && dgv.Rows[0].Height == 80, "row height");
			Assert.Equal("Large", Globals.Rdn4RowSize);
			pick("CboPls4RowHeight", "Small");

			click("BtnPls4ShowHideInfo");
			Assert.True(ui(() => ctl<SplitPanel>("spnlPls4Top").Collapsed));
			click("BtnPls4ShowHideInfo");
			Assert.False(ui(() => ctl<SplitPanel>("spnlPls4Top").Collapsed));

			// Adds a fourth item to playlist 6 directly in the database, so only the auto-update
			// timer can bring it into the grid.
			RundownProgram.Sql("INSERT INTO elc_elector_playlistitem (ID,playlistID,`order`,sceneID,output,captionCount,choiceCount,maxChoiceCount) VALUES (24,6,4,8,1,0,0,0)");
			m_objProgram.Ui(() => { ctl<RadSpinEditor>("UpdPls4AutoUpdList").Value = 1; ctl<RadCheckBox>("ChkPls4AutoUpdList").Checked = true; });
			// A value of 1 gives a 60000 ms interval, i.e. minutes; the test then shortens the
			// interval to one second so it need not wait a minute.
			Assert.Equal(60000, ui(() => ctl<System.Windows.Forms.Timer>("TmrPls4AutoUpdList").Interval));
			m_objProgram.Ui(() => ctl<System.Windows.Forms.Timer>("TmrPls4AutoUpdList").Interval = 1000);
			waitFor(() => dgv.RowCount == 4, "auto-updated list");
			// Switches auto-update off and deletes the added row, so later tests see three rows
			// again.
			m_objProgram.Ui(() => { ctl<RadCheckBox>("ChkPls4AutoUpdList").Checked = false; ctl<RadSpinEditor>("UpdPls4AutoUpdList").Value = 5; });
			RundownProgram.Sql("DELETE FROM elc_elector_playlistitem WHERE ID=24");

			// Adds a playlist to the same bin; Update List must list it while keeping Close Races
			// selected.
			RundownProgram.Sql("INSERT INTO elc_elector_playlist (ID,name,binID,notes,dynPlaylistId) VALUES (7,'Late Races',1,'',NULL)");
			click("BtnPls4UpdateList");
			waitFor(() => ctl<RadDropDownList>("CboPls4ListID").Items.IndexOf("Late Races") >= 0, "new playlist listed");
			Assert.Equal("Close Races", ui(() => ctl<RadDropDownList>("CboPls4ListID").SelectedItem?.Text));

			// Thumbnails are named Rundown4_ plus the item ID. They are deleted first, so
			// File.Exists can pass only for newly written files.
			string[] astrThumbs = new[] { 21, 22, 23 }.Select(n => Path.Combine(Globals.LiveThumbFolder, "Rundown4_" + n + ".jpg")).ToArray();
			Array.ForEach(astrThumbs, File.Delete);
			Globals.EnableLiveThumbnails = true;
			Globals.OutTypeLiveThumbnail = WebOutputType.Output2;
			click("BtnPls4UpdateList");
			Assert.True(until(() => astrThumbs.All(File.Exists)), "live thumbnails");
			waitFor(() => dgv.Rows[1].Cells["ColPls4Thumbnail"].Value is Image, "thumbnail shown");

			select(4, 0);
			// The plus key takes the selected row and the minus key clears it.
			key(Keys.Add);
			rendered("127.0.0.1:8000 ONLINE Elections/RidingResults", "^caption.Title=Birch Harbour");
			Assert.True(until(() => status(4, 0) == PlayStatus.OnAir));
			key(Keys.Subtract);
			rendered("127.0.0.1:8000 OFFLINE Elections/RidingResults");
			Assert.Equal(PlayStatus.None, status(4, 0));
		}

		[Fact]
		public void GridLayout_SavedAtCloseIsLoadedAtTheNextStart()
		{
			var dgv = ctl<RadGridView>("DgvPls4Items");
			// Version 0 marks the saved layout as out of date; saving must bring it up to the
			// implementation version.
			Globals.RdnGridLayoutVersion = 0;
			m_objProgram.Ui(() => dgv.Columns["ColPls4Contest"].HeaderText = "Race");
			// The Race header is saved, then changed back. setupPlsGridLayout with 3, which here
			// addresses the fourth rundown's grid, must restore Race from the saved layout; the
			// header is reset at the end.
			call<object>("saveRundownGridLayout", dgv);
			Assert.Equal(Globals.RdnGridImplLayoutVersion, Globals.RdnGridLayoutVersion);
			m_objProgram.Ui(() => dgv.Columns["ColPls4Contest"].HeaderText = "Contest");
			call<object>("setupPlsGridLayout", 3);
			Assert.Equal("Race", ui(() => dgv.Columns["ColPls4Contest"].HeaderText));
			m_objProgram.Ui(() => dgv.Columns["ColPls4Contest"].HeaderText = "Contest");
		}

		[Fact]
		public void NextRowWithOutputOn_SkipsRowsSwitchedOffAndWrapsOnlyWhenLooping()
		{
			var dgv = ctl<RadGridView>("DgvPls1Items");
			// With 0 for the first rundown's grid and 3 as the start row, row 3 is found while its
			// output is on. Once its output is off, the search moves on to row 4. Starting at 5,
			// past the five rows, gives -1, unless Loop is on, in which case it wraps to 0.
			Assert.Equal(3, call<int>("findPlsNextItemWithOutputOn", 0, 3));
			m_objProgram.Ui(() => dgv.Rows[3].Cells["ColPls1Output"].Value = false);
			// Editing the Output cell also changes the row's source item.
			Assert.False(ui(() => ((PlaylistItemGroup)dgv.Rows[3].Tag).SourceItem.output));
			Assert.Equal(4, call<int>("findPlsNextItemWithOutputOn", 0, 3));
			Assert.Equal(-1, call<int>("findPlsNextItemWithOutputOn", 0, 5));
			m_objProgram.Ui(() => ctl<RadToggleButton>("BtnPls1Loop").IsChecked = true);
			Assert.Equal(0, call<int>("findPlsNextItemWithOutputOn", 0, 5));
			// Restores Loop and row 3's output for the other tests.
			m_objProgram.Ui(() => { ctl<RadToggleButton>("BtnPls1Loop").IsChecked = false; dgv.Rows[3].Cells["ColPls1Output"].Value = true; });
		}

		[Fact]
		public void ChoicePaging_ShowsTheContestsCandidatesUpToTheItemsLimit()
		{
			// With 5 as the item's limit, a count of 8 is capped at 5, 3 stays 3, and -1 falls
			// back to 5.
			Assert.Equal(5, call<int>("getPlsSameItemChoiceLimit", 8, 4, 5));
			Assert.Equal(3, call<int>("getPlsSameItemChoiceLimit", 3, 4, 5));
			Assert.Equal(5, call<int>("getPlsSameItemChoiceLimit", -1, 4, 5));
		}

		[Fact]
		public void StatusCodes_FollowTheBoardsCueAndAirStateAndMatchTheLedColours()
		{
			Func<Board, PlayStatus> fnStatus = objBoard => call<PlayStatus>("getStatusCodeFromBoard", objBoard);
			// Cued with onair gives CuedAndOnAir, cueing alone gives Cueing and onair alone gives
			// OnAir; cancel overrides onair and gives None.
			Assert.Equal(PlayStatus.CuedAndOnAir, fnStatus(new Board { cued = true, onair = true }));
			Assert.Equal(PlayStatus.Cueing, fnStatus(new Board { cueing = true }));
			Assert.Equal(PlayStatus.OnAir, fnStatus(new Board { onair = true }));
			Assert.Equal(PlayStatus.None, fnStatus(new Board { onair = true, cancel = true }));
			// For every status, its LED colour must map back to that same status, so no two
			// statuses share a colour. A status counts as on air exactly when its name ends in
			// OnAir.
			foreach (PlayStatus eStatus in Enum.GetValues(typeof(PlayStatus)))
			{
				Assert.Equal(eStatus, call<PlayStatus>("getStatusCodeFromLED", call<Color>("getLEDColourForStatusCode", eStatus)));
				Assert.Equal(eStatus.ToString().EndsWith("OnAir"), call<bool>("isStatusOnAir", eStatus));
			}
		}
	}
}
