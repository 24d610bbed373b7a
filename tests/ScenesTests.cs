/*
 * Drives the Scenes tab and the main background of the running main form through the shared
 * fixture, and checks the results on the controls and on the engines' render log. Every control
 * access is marshalled onto the UI thread. The constructor puts the tab into a known state, waits
 * for both command queues to drain and records the log length, so each test reads only the lines
 * it caused. Selections go through pick and scene, which wait for the combos' timers through
 * settle before anything is read. Dialogs are opened with BeginInvoke so the test thread can find
 * and accept the modal form while the click is still inside the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Telerik.WinControls.UI;
using Xunit;

namespace ElectionsPlayer.Tests
{
	/// <summary>
	/// The Scenes tab and the main background, driven as the operator does, checked on the boxes, labels, LEDs and the
	/// engines' render log (Output1 = 127.0.0.1:8000 program, Output2 = 127.0.0.1:8001 preview)
	/// </summary>
	[Collection("Database")]
	public class ScenesTests : IClassFixture<FormMainFixture>
	{
		/// <summary>
		/// Prefixes that start render log entries; the trailing space lets them be joined straight
		/// to an action and scene name, as in PROGRAM + "ONLINE Elections/RidingResults".
		/// </summary>
		private const string PROGRAM = "127.0.0.1:8000 ", PREVIEW = "127.0.0.1:8001 ";
		private readonly FormMainFixture m_objProgram;
		/// <summary>
		/// Byte length of the render log when this test instance was built; rendered seeks here so
		/// lines from earlier tests never count. Zero when the log does not exist yet.
		/// </summary>
		private readonly long m_nLogStart;

		public ScenesTests(FormMainFixture objProgram)
		{
			m_objProgram = objProgram;
			Assert.True(objProgram.Ready, "start-up did not complete");
			// Globals are set before the UI is touched so candidate pages use Board mode and
			// results sort highest first; the page counts and orders asserted below depend on
			// these.
			Globals.AreaShowCandPages = true;
			Globals.ScnCandsShowType = CandPageShowType.Board;
			Globals.ScnResultsSortType = ResultsSortTypeInfo.ResultsDesc;
			ui(() =>
			{
				ctl<RadPageView>("TabsMain").SelectedPage = ctl<RadPageViewPage>("TbpgScenes");
				ctl<RadButton>("BtnClearOutput").PerformClick();
				// Chained assignment turns both linked show and auto-update off.
				ctl<RadCheckBox>("ChkBkgLinkedShow").Checked = ctl<RadCheckBox>("ChkScnAutoUpdate").Checked = false;
				ctl<RadRadioButton>("RdoScnContest").IsChecked = true;
				// One-second timers keep the contest loop and auto-update within the
				// fifteen-second waits of until.
				ctl<RadSpinEditor>("UpdScnAllContestTimer").Value = ctl<RadSpinEditor>("UpdScnAutoUpdate").Value = 1;
			});
			// Clearing the output queues engine commands; waiting for both queues to empty, plus a
			// short sleep, keeps that clear out of this test's slice of the log.
			Assert.True(until(() => Globals.XPrCmdEng.IsEmpty && Globals.XPr3CmdEng.IsEmpty));
			Thread.Sleep(300);
			m_nLogStart = File.Exists(BLWebEngine.RenderLogFile) ? new FileInfo(BLWebEngine.RenderLogFile).Length : 0;
		}

		#region Helpers
		/// <summary>
		/// Reads a named field of the form through the fixture; callers wrap it in ui whenever it
		/// touches a control.
		/// </summary>
		private T ctl<T>(string strName) { return m_objProgram.Field<T>(strName); }
		private T ui<T>(Func<T> fnGet) { return m_objProgram.Ui(fnGet); }
		private void ui(Action fnDo) { m_objProgram.Ui(fnDo); }
		private string text(string strName) { return ui(() => ctl<Control>(strName).Text); }
		private Color led(string strName) { return ui(() => ctl<PictureBox>(strName).BackColor); }
		private void click(string strName) { ui(() => ctl<RadButton>(strName).PerformClick()); }
		/// <summary>
		/// Item texts in list order, used both for lookup by substring and for order assertions.
		/// </summary>
		private static List<string> items(RadDropDownList cbo) { return Enumerable.Range(0, cbo.Items.Count).Select(n => cbo.Items[n].Text).ToList(); }

		/// <summary>
		/// Polls every 100 ms up to nSecs * 10 times, so the default 15 gives 150 polls, then
		/// checks once more and returns that result. It returns false on timeout rather than
		/// throwing, so callers wrap it in Assert.True.
		/// </summary>
		private static bool until(Func<bool> fnDone, int nSecs = 15)
		{
			for (int n = 0; n < nSecs * 10 && !fnDone(); n++)
				Thread.Sleep(100);
			return fnDone();
		}
		/// <summary>Waits until the combos' type-ahead and selection timers and the settings timer have run</summary>
		private void settle()
		{
			string[] astrTimers = { "TmrScnEventSelChange", "TmrScnPlaylistSelChange", "TmrScnContestSelChange", "TmrScnEventTextChanged",
				"TmrScnPlaylistTextChanged", "TmrScnContestTextChanged", "TmrScnSettingsChanged" };
			// Each timer is read on the UI thread; the assertion fails if any is still enabled
			// when the wait runs out.
			Assert.True(until(() => ui(() => astrTimers.All(t => !ctl<System.Windows.Forms.Timer>(t).Enabled))));
		}
		private void pick(string strCombo, string strItem)
		{
			// The first item containing the text is chosen; FindIndex gives -1 when none matches,
			// which clears the selection instead of failing here.
			ui(() => { RadDropDownList cbo = ctl<RadDropDownList>(strCombo); cbo.SelectedIndex = items(cbo).FindIndex(s => s.Contains(strItem)); });
			settle();
		}
		private void scene(string strScene, string strEvent = "Lakeland General Election 2026")
		{
			// The source is switched to Event between the two picks; the pick of the event then
			// settles, so the contest and candidate boxes are refilled before the caller reads
			// them.
			pick("CboScnScene", strScene);
			ui(() => ctl<RadRadioButton>("RdoScnEvent").IsChecked = true);
			pick("CboScnEvent", strEvent);
		}
		/// <summary>Opens the dialog of the button as the operator does, sets it up and presses its OK</summary>
		private void dialog(string strButton, Action<Func<string, Control>> fnSetUp)
		{
			Form frmMain = m_objProgram.Form, frmDlg = null;
			// A synchronous ui call would block while the button's modal dialog is open, so the
			// click is queued and its result is collected later with EndInvoke.
			IAsyncResult objClick = frmMain.BeginInvoke((Action)(() => ctl<RadButton>(strButton).PerformClick()));
			// The dialog is taken to be any visible open form other than the main form.
			Assert.True(until(() => (frmDlg = ui(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f != frmMain && f.Visible))) != null));
			// Setting DialogResult ends the modal loop; EndInvoke then waits for the click handler
			// to finish acting on OK.
			ui(() => { fnSetUp(strName => frmDlg.Controls.Find(strName, true)[0]); frmDlg.DialogResult = DialogResult.OK; });
			frmMain.EndInvoke(objClick);
			settle();
		}

		/// <summary>The render log lines of the action (ONLINE, OFFLINE) written since the test began</summary>
		private List<string> rendered(string strAction)
		{
			// FileShare.ReadWrite lets the log be read while the engine still has it open for
			// writing.
			using (FileStream fs = new FileStream(BLWebEngine.RenderLogFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
			{
				fs.Seek(m_nLogStart, SeekOrigin.Begin);
				// The action must stand between spaces, so only entries with that exact action
				// word are kept.
				return new StreamReader(fs).ReadToEnd().Split('\n').Where(l => l.Contains(" " + strAction + " ")).ToList();
			}
		}
		private string waitRendered(string strAction, string strOutputScene, int nCount = 1)
		{
			// Waits until at least nCount lines of the action contain the text, then returns the
			// nCount-th; for example, nCount 2 returns the second take of that scene.
			Assert.True(until(() => rendered(strAction).Count(l => l.Contains(strOutputScene)) >= nCount), strAction + " " + strOutputScene);
			return rendered(strAction).Where(l => l.Contains(strOutputScene)).ElementAt(nCount - 1);
		}
		private static string tag(string strLine, string strTag)
		{
			// Fields are separated by '|' and trimmed. Single throws when the tag is absent or
			// repeated, so a missing tag fails the test, while "^choice1.name=" yields an empty
			// string.
			return strLine.Split('|').Select(s => s.Trim()).Where(s => s.StartsWith(strTag + "=")).Select(s => s.Substring(strTag.Length + 1)).Single();
		}
		private static void assertTags(string strLine, params string[] astrTagValues)
		{
			// Arguments come in tag and value pairs, checked in order.
			for (int n = 0; n < astrTagValues.Length; n += 2)
				Assert.Equal(astrTagValues[n + 1], tag(strLine, astrTagValues[n]));
		}
		#endregion

		[Fact]
		public void PickingAContest_FillsTheCandidateOrPartyBoxes()
		{
			// Party scenes fill the boxes with party names and codes instead of candidates.
			scene("Elections/PartyStandings");
			Assert.Equal("Lakeland Liberal Party [LIB]", text("TbxScnCand1"));
			Assert.Equal("New Democratic Party of Lakeland [NDP]", text("TbxScnCand2"));

			scene("Elections/Results4Cand");
			// Only the second box is filled through the dialog, so the first stays empty and is
			// rendered as an empty name.
			dialog("BtnScnGetCand2", fnCtl =>
			{
				pickIn((RadDropDownList)fnCtl("CboCandEvent"), "2026");
				pickIn((RadDropDownList)fnCtl("CboCandContest"), "Ashford South");
				pickIn((RadDropDownList)fnCtl("CboCandCandidate"), "Chen");
			});
			Assert.Equal(new[] { "", "Chen, Robert [PC]" }, new[] { text("TbxScnCand1"), text("TbxScnCand2") });
			click("BtnScnTake");
			string strLine = waitRendered("ONLINE", PROGRAM + "ONLINE Elections/Results4Cand");
			assertTags(strLine, "^choice1.name", "", "^choice2.name", "Robert Chen", "^choice2.votes%", "47.9%");
			click("BtnScnClear");

			scene("Elections/RidingResults");
			// Typing a prefix lets the type-ahead timer select the first matching contest; settle
			// waits for it and the refill that follows.
			ui(() => ctl<RadDropDownList>("CboScnContest").Text = "Bir");
			settle();
			Assert.Equal(new[] { "Birch Harbour", "3 of 6", "MacLeod, Heather [NDP]", "Pike, Walter [IND]", "Next: Page 1 of 1" },
				new[] { text("CboScnContest"), text("LblScnContestCount"), text("TbxScnCand1"), text("TbxScnCand5"), text("LblScnCandOthers") });

			pick("CboScnSortResType", "Last name");
			Assert.Equal("Fraser, Colin [PC]", text("TbxScnCand1"));
			// Choosing All in the pages dialog raises the page count of the same contest from 1 to
			// 2.
			dialog("BtnScnResPages", fnCtl => ((RadRadioButton)fnCtl("RdoAll")).IsChecked = true);
			Assert.Equal("Next: Page 1 of 2", text("LblScnCandOthers"));
		}
		/// <summary>
		/// Runs inside the dialog set-up, which is already on the UI thread, so it touches the
		/// combo directly.
		/// </summary>
		private static void pickIn(RadDropDownList cbo, string strItem) { cbo.SelectedIndex = items(cbo).FindIndex(s => s.Contains(strItem)); }

		[Fact]
		public void CueTakePreviewClear_PutTheSceneOnItsOutputWithTheLed()
		{
			scene("Elections/RidingResults");
			pick("CboScnContest", "Ashford South");
			ui(() => ctl<RadTextBox>("TbxScnLabel1").Text = "Ashford South Result");

			// Cue only arms the scene and turns the LED yellow with nothing rendered; Take puts it
			// on program and turns the LED red.
			click("BtnScnCue");
			Assert.True(until(() => led("PbxScnOnAir") == Color.Yellow));
			Assert.Empty(rendered("ONLINE"));
			click("BtnScnTake");
			string strLine = waitRendered("ONLINE", PROGRAM + "ONLINE Elections/RidingResults");
			Assert.True(until(() => led("PbxScnOnAir") == Color.Red));
			assertTags(strLine, "^caption.Title", "Ashford South Result", "^choice.area.name", "Ashford South", "^choice.polls.%", "100%",
				"^choice1.name", "Robert Chen", "^choice1.votes", "13,904", "^choice1.votes%", "47.9%", "^choice4.name", "Fiona Marsh");

			scene("Elections/PartyStandings");
			// Preview goes to the second output while the program scene stays on air; the button
			// turns into Hide Preview, and a second press takes the preview offline.
			click("BtnScnPreview");
			strLine = waitRendered("ONLINE", PREVIEW + "ONLINE Elections/PartyStandings");
			assertTags(strLine, "^choice1.party.code", "LIB", "^choice1.party.elected", "1", "^choice1.party.total", "2", "^choice1.party.votes", "41,858");
			Assert.Equal("Hide Preview", text("BtnScnPreview"));
			click("BtnScnPreview");
			waitRendered("OFFLINE", PREVIEW + "OFFLINE Elections/PartyStandings");

			click("BtnScnClear");
			waitRendered("OFFLINE", PROGRAM + "OFFLINE Elections/RidingResults");
			Assert.True(until(() => led("PbxScnOnAir") == Color.Black));
		}

		[Fact]
		public void AllContestsLoop_AdvancesOnItsTimer_AndAutoUpdateReshows()
		{
			scene("Elections/RidingResults");
			ui(() => { ctl<RadRadioButton>("RdoScnAllContestSortAlpha").IsChecked = true; ctl<RadRadioButton>("RdoScnPlaylist").IsChecked = true; });
			pick("CboScnPlaylist", "Flow Battlegrounds");
			ui(() => ctl<RadRadioButton>("RdoScnAllContests").IsChecked = true);
			click("BtnScnTake");
			// With the playlist's three contests, alphabetical order and a one-second timer, the
			// fourth take wraps back to the first contest.
			waitRendered("ONLINE", PROGRAM, 4);
			Assert.Equal(new[] { "Ashford North", "Birch Harbour", "Rivière-Blanche", "Ashford North" },
				rendered("ONLINE").Take(4).Select(l => tag(l, "^choice.area.name")));
			click("BtnScnRefreshEventPlaylist");
			// Refreshing the event and playlist while looping must still produce a further take
			// with a filled first choice.
			Assert.NotEqual("", tag(waitRendered("ONLINE", PROGRAM, rendered("ONLINE").Count + 1), "^choice1.name"));

			ui(() => ctl<RadRadioButton>("RdoScnContest").IsChecked = true);
			// Lines already written; auto-update must then re-show the same contest twice, so
			// lines nShown and nShown + 1 name one area.
			int nShown = rendered("ONLINE").Count;
			ui(() => ctl<RadCheckBox>("ChkScnAutoUpdate").Checked = true);
			string strArea = tag(waitRendered("ONLINE", PROGRAM, nShown + 2), "^choice.area.name");
			Assert.Equal(strArea, tag(rendered("ONLINE")[nShown], "^choice.area.name"));
			ui(() => ctl<RadCheckBox>("ChkScnAutoUpdate").Checked = false);
			click("BtnScnClear");
		}

		[Fact]
		public void MainBackground_TakePreviewClear_AndLinkedShow()
		{
			pick("CboBkgScene", "Elections/BackgroundMain");
			click("BtnBkgTake");
			waitRendered("ONLINE", PROGRAM + "ONLINE Elections/BackgroundMain");
			Assert.True(until(() => led("PbxBkgOnAir") == Color.Red));
			click("BtnBkgPreview");
			waitRendered("ONLINE", PREVIEW + "ONLINE Elections/BackgroundMain");
			click("BtnBkgPreview");
			waitRendered("OFFLINE", PREVIEW + "OFFLINE Elections/BackgroundMain");
			click("BtnBkgClear");
			waitRendered("OFFLINE", PROGRAM + "OFFLINE Elections/BackgroundMain");
			Assert.True(until(() => led("PbxBkgOnAir") == Color.Black));

			// With linked show on, taking a scene also puts the background on again, hence the
			// wait for a second BackgroundMain line.
			ui(() => ctl<RadCheckBox>("ChkBkgLinkedShow").Checked = true);
			pick("CboScnScene", "Elections/FullScreenTitle");
			click("BtnScnTake");
			waitRendered("ONLINE", PROGRAM + "ONLINE Elections/FullScreenTitle");
			waitRendered("ONLINE", PROGRAM + "ONLINE Elections/BackgroundMain", 2);
			Assert.True(until(() => led("PbxBkgOnAir") == Color.Red && led("PbxScnOnAir") == Color.Red));
			click("BtnScnClear");
			click("BtnBkgClear");
		}

		[Fact]
		public void ContestOrder_FollowsTheSortChosen()
		{
			scene("Elections/RidingResults");
			ui(() => ctl<RadRadioButton>("RdoScnAllContestSortAlpha").IsChecked = true);
			settle();
			Assert.Equal(new[] { "Ashford North", "Ashford South", "Birch Harbour", "Cedar Valley", "Pine Lake", "Rivière-Blanche" },
				ui(() => items(ctl<RadDropDownList>("CboScnContest"))));
			ui(() => ctl<RadRadioButton>("RdoScnAllContestSortID").IsChecked = true);
			settle();
			// By ID the last two contests swap places compared with the alphabetical order.
			Assert.Equal(new[] { "Ashford North", "Ashford South", "Birch Harbour", "Cedar Valley", "Rivière-Blanche", "Pine Lake" },
				ui(() => items(ctl<RadDropDownList>("CboScnContest"))));
			pick("CboScnEvent", "<All Events>");
			// All events widens the list to twelve contests; the label reads position of total.
			Assert.Equal("1 of 12", text("LblScnContestCount"));
			// Restores the alphabetical order that the other tests expect.
			ui(() => ctl<RadRadioButton>("RdoScnAllContestSortAlpha").IsChecked = true);
		}

		[Fact]
		public void ResultPages_CountTheChoicesAndEachTakeShowsTheNextPage()
		{
			scene("Elections/SeatCount");
			dialog("BtnScnResPages", fnCtl => ((RadRadioButton)fnCtl("RdoAll")).IsChecked = true);
			Assert.Equal("Next: Page 1 of 2", text("LblScnCandOthers"));

			scene("Elections/RidingResults");
			pick("CboScnContest", "Birch Harbour");
			Assert.Equal("Next: Page 1 of 2", text("LblScnCandOthers"));
			click("BtnScnTake");
			// Each take shows the next page and moves the label on; page 2 holds only the last
			// candidate with the rest empty, and the label then wraps back to page 1.
			Assert.Equal("Heather MacLeod", tag(waitRendered("ONLINE", PROGRAM), "^choice1.name"));
			Assert.True(until(() => text("LblScnCandOthers") == "Next: Page 2 of 2"));
			click("BtnScnTake");
			string strLine = waitRendered("ONLINE", PROGRAM, 2);
			Assert.Equal(new[] { "Walter Pike", "" }, new[] { tag(strLine, "^choice1.name"), tag(strLine, "^choice2.name") });
			Assert.True(until(() => text("LblScnCandOthers") == "Next: Page 1 of 2"));
			click("BtnScnClear");

			ui(() => ctl<RadRadioButton>("RdoScnAllContests").IsChecked = true);   // for the area scene; hidden for party scenes, still checked
			scene("Elections/SeatCount");
			Assert.Equal("Next: Page 1 of 2", text("LblScnCandOthers"));
			// Expected first party of each successive take; the third take wraps back to page 1.
			string[] astrPages = { "LIB", "GRN", "LIB" };
			for (int nTake = 1; nTake <= astrPages.Length; nTake++)
			{
				click("BtnScnTake");
				string strPage = "^choice1.party.code=" + astrPages[nTake - 1] + " |";
				// ElementAtOrDefault gives null until the nTake-th SeatCount line exists, which
				// the ?. comparison turns into false so until keeps polling.
				Assert.True(until(() => rendered("ONLINE").Where(l => l.Contains(PROGRAM + "ONLINE Elections/SeatCount")).ElementAtOrDefault(nTake - 1)?.Contains(strPage) == true), strPage);
			}
			click("BtnScnClear");
		}
	}
}
