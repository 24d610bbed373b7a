/*
 * Works the Tickers tab of the shared main form and checks each ticker group in three ways: what
 * reaches the render log, which scenes the first manager's engine holds with the group's tag set
 * to ON, and the tab's LEDs, labels and buttons. The log offset is taken in a field initializer as
 * each test instance is created, so Lines sees only that test's output. Most helpers wrap one
 * control action in P.Ui. Dialog opens a modal form asynchronously, sets it through its own type
 * and accepts it. Clear waits until both the engine and the LED show the group off. Hot keys are
 * sent by invoking the form's private key handler through reflection.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using ReaderUtils;
using Telerik.WinControls.UI;
using Xunit;

namespace ElectionsPlayer.Tests
{
	/// <summary>The Tickers tab worked as the operator does; what goes on air is read from the engine stand-in (its render
	/// log and the scenes the program keeps on air there) and from the tab's LEDs, labels and buttons</summary>
	[Collection("Database")]
	public class TickersTests : IClassFixture<FormMainFixture>
	{
		private const string EVENT = "Lakeland General Election 2026 [2026-10-19]";
		private readonly FormMainFixture P;
		/// <summary>
		/// Taken before the constructor body runs; zero when no log exists yet.
		/// </summary>
		private readonly long m_nLogStart = File.Exists(BLWebEngine.RenderLogFile) ? new FileInfo(BLWebEngine.RenderLogFile).Length : 0;

		public TickersTests(FormMainFixture objProgram)
		{
			P = objProgram;
			Assert.True(P.Ready, "start-up did not complete");
			P.Ui(() => P.Field<RadPageView>("TabsMain").SelectedPage = P.Field<RadPageViewPage>("TbpgTickers"));
		}

		#region Helpers
		/// <summary>
		/// Polls every 100 ms for up to ten seconds, then checks once more and returns that result.
		/// </summary>
		private static bool Until(Func<bool> fnDone)
		{
			for (int nWait = 0; nWait < 100 && !fnDone(); nWait++)
				Thread.Sleep(100);
			return fnDone();
		}
		/// <summary>The render-log lines written since the test began that hold every part given, once there are nCount of them</summary>
		private string[] Lines(int nCount, params string[] astrParts)
		{
			Func<string[]> fnRead = () =>
			{
				// OpenOrCreate and ReadWrite sharing let the log be read, or created empty, while
				// the engine keeps writing it.
				using (var objLog = new FileStream(BLWebEngine.RenderLogFile, FileMode.OpenOrCreate, FileAccess.Read, FileShare.ReadWrite))
				{
					objLog.Seek(m_nLogStart, SeekOrigin.Begin);
					return new StreamReader(objLog).ReadToEnd().Split('\n').Where(l => astrParts.All(l.Contains)).ToArray();
				}
			};
			// The wait result is ignored and a fresh read is returned, so callers may get fewer
			// than nCount lines on timeout, and nCount 0 reads at once.
			Until(() => fnRead().Length >= nCount);
			return fnRead();
		}
		/// <summary>
		/// Captures what follows "| tag=" up to the next '|', trimmed; an absent tag yields an
		/// empty string rather than failing.
		/// </summary>
		private static string Tag(string strLine, string strTag) { return Regex.Match(strLine, @"\| " + Regex.Escape(strTag) + "=([^|]*)").Groups[1].Value.Trim(); }
		/// <summary>Whether the program keeps a scene of the output type on air on Output1</summary>
		private static bool OnAir(string strType) { return Globals.LstCGMgrs[0].Engine.FindScenesUsingTag(strType, "=ON").Count > 0; }
		private Color Led(string strGroup) { return P.Ui(() => P.Field<PictureBox>("PbxTck" + strGroup + "OnAir").BackColor); }
		private string Text(string strControl) { return P.Ui(() => P.Field<Control>(strControl).Text); }

		private void Pick(string strCombo, string strText)
		{
			// IndexOf needs the exact item text; the assertion then fails when the text is not an
			// item.
			P.Ui(() => { var cbo = P.Field<RadDropDownList>(strCombo); cbo.SelectedIndex = cbo.Items.IndexOf(strText); });
			Assert.Equal(strText, Text(strCombo));
		}
		private void Radio(string strRadio) { P.Ui(() => P.Field<RadRadioButton>(strRadio).IsChecked = true); }
		private void Click(string strButton) { P.Ui(() => P.Field<RadButton>(strButton).PerformClick()); }
		/// <summary>
		/// The form's private FormMain_KeyDown is called directly with the form as sender, so no
		/// keyboard focus is needed.
		/// </summary>
		private void Key(Keys eKey) { P.Ui(() => typeof(FormMain).GetMethod("FormMain_KeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(P.Form, new object[] { P.Form, new KeyEventArgs(eKey) })); }
		/// <summary>
		/// Spin editors follow the pattern UpdTck&lt;group&gt;Timer and hold the group's interval
		/// in seconds.
		/// </summary>
		private void Every(string strGroup, int nSecs) { P.Ui(() => P.Field<RadSpinEditor>("UpdTck" + strGroup + "Timer").Value = nSecs); }
		/// <summary>Clears the group and waits for its scene to leave the air</summary>
		private void Clear(string strGroup, string strType)
		{
			Click("BtnTck" + strGroup + "Clear");
			Assert.True(Until(() => !OnAir(strType)));
			Assert.True(Until(() => Led(strGroup) == Color.Black));
		}
		/// <summary>Opens a dialog with the button, sets it and closes it with OK</summary>
		private void Dialog<T>(string strButton, Action<T> actSet) where T : Form
		{
			// BeginInvoke returns at once, leaving the UI thread free to run the modal dialog,
			// which is then found by type among the open forms.
			P.Form.BeginInvoke(new Action(() => P.Field<RadButton>(strButton).PerformClick()));
			T frm = null;
			Assert.True(Until(() => (frm = P.Ui(() => Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible))) != null));
			// Pressing the form's AcceptButton runs its own OK handling; the wait that follows
			// makes sure the dialog has closed before the test goes on.
			P.Ui(() => { actSet(frm); frm.AcceptButton.PerformClick(); });
			Assert.True(Until(() => !P.Ui(() => frm.Visible)));
		}
		/// <summary>
		/// The tests below use type 0 for the clock, 1 for counting down from the start time set in
		/// the properties dialog, and 2 for counting up from zero.
		/// </summary>
		private void TimerType(int nType, string strStartAt = null)
		{
			Pick("CboTckTimerScene", "Tickers/TimerClock");
			P.Ui(() => P.Field<RadDropDownList>("CboTckTimerType").SelectedIndex = nType);
			if (strStartAt != null)
				Dialog<FormTimerProps>("BtnTckTimerProps", f => f.Controls.Find("TbxStartAt", true)[0].Text = strStartAt);
		}
		#endregion

		[Fact]
		public void PartyTickers_ShowTheTotalsOfTheContestsChosenPageByPageThenClear()
		{
			Pick("CboTckTtlPartyScene", "Tickers/PartyTotals");
			Radio("RdoTckTtlPartyEvent");
			Pick("CboTckTtlPartyEvent", EVENT);
			// All pages, with the one-second interval below, makes the ticker step through every
			// page of party totals.
			Dialog<FormCandPage>("BtnTckTtlPartyPages", f => f.ShowType = CandPageShowType.All);
			Every("TtlParty", 1);
			Click("BtnTckTtlPartyShow");
			string[] astrPages = Lines(2, "ONLINE Tickers/PartyTotals");
			// The first party of page 1, read as code, total, elected and leading.
			Assert.Equal(new[] { "LIB", "2", "1", "1" }, new[] { "code", "total", "elected", "leading" }.Select(s => Tag(astrPages[0], "^choice1.party." + s)));
			Assert.Equal("NDP", Tag(astrPages[0], "^choice2.party.code"));
			Assert.Equal("IND", Tag(astrPages[1], "^choice1.party.code"));  // the timer shows the next page
			Assert.True(Until(() => Led("TtlParty") == Color.Red));

			Pick("CboTckUtlPartyScene", "Elections/SeatCount");
			Radio("RdoTckUtlPartyPlaylist");
			Pick("CboTckUtlPartyPlaylist", "All Ridings 2026");
			Pick("CboTckUtlPartySortResType", "Party name (A-Z)");
			Click("BtnTckUtlPartyShow");
			string strUtl = Lines(1, "ONLINE Elections/SeatCount")[0];
			// Sorted by party name, the first three codes come out alphabetically.
			Assert.Equal(new[] { "GRN", "IND", "LIB" }, Enumerable.Range(1, 3).Select(n => Tag(strUtl, "^choice" + n + ".party.code")));

			Clear("TtlParty", "TckTtlParty");
			Clear("UtlParty", "TckUtlParty");
			// Clearing the group took the SeatCount scene offline exactly once.
			Assert.Single(Lines(1, "OFFLINE Elections/SeatCount"));
		}

		[Fact]
		public void RidingResults_LoopsThroughTheContestsAndTheirCandidatePagesWithPauseAndResume()
		{
			Pick("CboTckRdgResultsScene", "Tickers/RidingResults");
			Dialog<FormCandPage>("BtnTckRdgResultsCandPages", f => f.ShowType = CandPageShowType.All);
			Every("RdgResults", 1);
			Radio("RdoTckRdgResultsPlaylist");
			Pick("CboTckRdgResultsPlaylist", "Flow Battlegrounds");
			// The playlist fills the contest combo asynchronously; waiting for three items keeps
			// the loop from starting on a stale list.
			Assert.True(Until(() => P.Ui(() => P.Field<RadDropDownList>("CboTckRdgResultsContest").Items.Count) == 3));
			Click("BtnTckRdgResultsShow");
			string[] astrShown = Lines(3, "ONLINE Tickers/RidingResults").Take(3).Select(l => Tag(l, "^choice.area.code") + " " + Tag(l, "^choice1.name")).ToArray();
			// With all candidate pages shown, the first area repeats once for its second candidate
			// page before the loop moves on to the next area.
			Assert.Equal(new[] { "AFN Margaret Okafor", "AFN Tomas Lindqvist", "BHR Heather MacLeod" }, astrShown);

			Click("BtnTckRdgResultsPause");
			Assert.Equal("Resume", Text("BtnTckRdgResultsPause"));
			// The half-second wait lets a tick already in flight land before counting; the
			// two-second gap then spans two timer periods in which nothing new may be rendered.
			Thread.Sleep(500);
			int nShown = Lines(0, "ONLINE Tickers/RidingResults").Length;
			Thread.Sleep(2000);
			Assert.Equal(nShown, Lines(0, "ONLINE Tickers/RidingResults").Length);
			Click("BtnTckRdgResultsPause");
			Assert.Equal("Pause", Text("BtnTckRdgResultsPause"));
			Assert.True(Lines(nShown + 1, "ONLINE Tickers/RidingResults").Length > nShown);

			Clear("RdgResults", "TckRdgResults");
			// Clearing leaves the Pause button disabled.
			Assert.False(P.Ui(() => P.Field<RadButton>("BtnTckRdgResultsPause").Enabled));
		}

		[Fact]
		public void NewsTickers_CrawlTheHeadlinesOfTheirFeedsRefreshedByTheTimer()
		{
			// The global sources are swapped for two enabled copies of a local feed, one flagged
			// as breaking news, and restored in finally so other tests keep theirs.
			List<NewsSourceInfo> lstSources = Globals.LstNewsSources;
			string strFeed = DatabaseFixture.DataFile("news.xml");
			try
			{
				Globals.LstNewsSources = new List<NewsSourceInfo> { new NewsSourceInfo { Enabled = true, URL = strFeed }, new NewsSourceInfo { Enabled = true, URL = strFeed, IsBreakingNews = true } };
				Pick("CboTckNewsScene", "Tickers/NewsCrawl");
				Every("News", 1);
				Click("BtnTckNewsShow");
				string[] astrNews = Lines(2, "ONLINE Tickers/NewsCrawl");
				// With a one-second interval, successive crawl lines carry successive items of the
				// feed.
				Assert.Equal(new[] { "Polls close across the province", "Turnout tops 60 percent" }, astrNews.Take(2).Select(l => Tag(l, "^news.title")));
				Assert.Equal("Officials report a busy day.", Tag(astrNews[1], "^news.text"));
				Assert.EndsWith(" of 2", Text("LblTckNewsInfo"));
				// Refresh empties the position label until the next item is shown.
				Click("BtnTckNewsRefresh");
				Assert.Equal("", Text("LblTckNewsInfo"));
				Clear("News", "TckNews");

				Pick("CboTckBrkNewsScene", "Tickers/BreakingNews");
				Click("BtnTckBrkNewsShow");
				Assert.Equal("Polls close across the province", Tag(Lines(1, "ONLINE Tickers/BreakingNews")[0], "^news.title"));
				Assert.True(Until(() => Led("BrkNews") == Color.Red));
				// Breaking news shows the feed's first item, and the label reads position of
				// total.
				Assert.True(Until(() => Text("LblTckBrkNewsInfo") == "1 of 2"));
				Clear("BrkNews", "TckBrkNews");
			}
			finally
			{
				Globals.LstNewsSources = lstSources;
			}
		}

		[Fact]
		public void BugAndSponsor_ShowTheScenesPickedThenClear()
		{
			Pick("CboTckBugScene", "Tickers/BugLive");
			Pick("CboTckSponsorScene", "Tickers/SponsorBank");
			Click("BtnTckBugShow");
			Click("BtnTckSponsorShow");
			Assert.Equal("LIVE", Tag(Lines(1, "ONLINE Tickers/BugLive")[0], "^caption.Bug Text"));
			// SponsorLogo has no '^' prefix, unlike the caption and text tags.
			Assert.Equal("images/sponsor_bank.png", Tag(Lines(1, "ONLINE Tickers/SponsorBank")[0], "SponsorLogo"));
			Assert.True(Until(() => Led("Bug") == Color.Red && Led("Sponsor") == Color.Red));

			Clear("Bug", "TckBug");
			Clear("Sponsor", "TckSponsor");
			Assert.Single(Lines(1, "OFFLINE Tickers/BugLive"));
		}

		[Fact]
		public void Timer_CountsDownFromItsPropertiesWithPauseAndResetThenClears()
		{
			TimerType(1, "00:10:00");
			Assert.Equal("00:10:00", Text("LblTckTimerData"));
			Click("BtnTckTimerShow");
			string[] astrTimes = Lines(2, "REFRESH Tickers/TimerClock").Select(l => Tag(l, "^timer.time")).ToArray();
			// CompareOrdinal on hh:mm:ss strings orders them as times, so a later tick must
			// compare smaller, and the first tick must already be under ten minutes.
			Assert.True(string.CompareOrdinal(astrTimes[1], astrTimes[0]) < 0 && astrTimes[0].StartsWith("00:09:"), string.Join(" ", astrTimes));
			Assert.True(Until(() => Led("Timer") == Color.Red));
			Assert.True(Globals.LstCGMgrs[0].Engine.FindScenesUsingTag("TckTimer", "=ON").Single().IsOnline);   // each tick updates it on air

			Click("BtnTckTimerPause");
			Assert.Equal("Resume", Text("BtnTckTimerPause"));
			Assert.True(Until(() => Text("LblTckTimerData").EndsWith("(Paused)")));
			Click("BtnTckTimerReset");
			Assert.Equal("00:10:00 (Paused)", Text("LblTckTimerData"));
			// Reset puts the scene online again at the start time, giving a second ONLINE line
			// with 00:10:00.
			Assert.Equal(2, Lines(2, "ONLINE Tickers/TimerClock", "^timer.time=00:10:00").Length);
			int nRefresh = Lines(0, "REFRESH Tickers/TimerClock").Length;
			Click("BtnTckTimerPause");
			// Resuming counts down again from the reset time, so the next refresh falls within the
			// first ten seconds.
			Assert.StartsWith("00:09:5", Tag(Lines(nRefresh + 1, "REFRESH Tickers/TimerClock").Last(), "^timer.time"));

			// Pause and reset never took the scene offline; only Clear does.
			Assert.Empty(Lines(0, "OFFLINE Tickers/TimerClock"));
			Clear("Timer", "TckTimer");
			Assert.Single(Lines(1, "OFFLINE Tickers/TimerClock"));
			Assert.Equal("Pause", Text("BtnTckTimerPause"));
		}

		[Fact]
		public void BackgroundGroupsAndHotKeys_ShowClearAndPreviewTheSelectedGroups()
		{
			Pick("CboTckBkgScene", "Elections/BackgroundBlue");
			Pick("CboTckBugScene", "Tickers/BugLive");
			Click("BtnTckBkgShow");
			Assert.Single(Lines(1, "127.0.0.1:8000 ONLINE Elections/BackgroundBlue"));
			Assert.True(Until(() => Led("Bkg") == Color.Red));
			Click("BtnTckBkgClear");
			Assert.Single(Lines(1, "127.0.0.1:8000 OFFLINE Elections/BackgroundBlue"));
			try
			{
				// The checked boxes pick the groups acted on by the Add and Subtract keys and the
				// tab's Preview button; finally unchecks them so the selection does not carry into
				// other tests.
				P.Ui(() => { P.Field<RadCheckBox>("ChkTckBkg").Checked = true; P.Field<RadCheckBox>("ChkTckBug").Checked = true; });
				Assert.True(Globals.GrpSelTckBkg && Globals.GrpSelTckBug && !Globals.GrpSelTckSponsor);
				// Add shows every selected group: the background a second time and the bug once.
				Key(Keys.Add);
				Assert.Equal(2, Lines(2, "127.0.0.1:8000 ONLINE Elections/BackgroundBlue").Length);
				Assert.Single(Lines(1, "127.0.0.1:8000 ONLINE Tickers/BugLive"));
				Click("BtnTckPreview");
				Assert.Equal("Hide Preview", Text("BtnTckPreview"));
				// Preview sends both selected groups to the preview output, and a second press
				// takes both offline there.
				Assert.Equal(2, Lines(2, "127.0.0.1:8001 ONLINE").Length);
				Click("BtnTckPreview");
				Assert.Equal(2, Lines(2, "127.0.0.1:8001 OFFLINE").Length);
				Key(Keys.Subtract);
				Assert.True(Until(() => !OnAir("TckBug")));
				Assert.Equal(2, Lines(2, "127.0.0.1:8000 OFFLINE Elections/BackgroundBlue").Length);
			}
			finally
			{
				P.Ui(() => { P.Field<RadCheckBox>("ChkTckBkg").Checked = false; P.Field<RadCheckBox>("ChkTckBug").Checked = false; });
			}
			// The label shows the bug's show key; NumPad1 shows it again, and with Control it
			// clears the bug.
			Assert.Equal("NumPad1", Text("LblTckBugShow"));
			Key(Keys.NumPad1);
			Assert.Equal(2, Lines(2, "127.0.0.1:8000 ONLINE Tickers/BugLive").Length);
			Key(Keys.NumPad1 | Keys.Control);
			Assert.True(Until(() => !OnAir("TckBug")));
		}

		#region Rules
		[Fact]
		public void RidingResultsContests_LoopAlphabeticallyOrByID()
		{
			Pick("CboTckRdgResultsScene", "Tickers/RidingResults");
			Radio("RdoTckRdgResultsEvent");
			Pick("CboTckRdgResultsEvent", EVENT);
			Func<string> fnContests = () => P.Ui(() => { var c = P.Field<RadDropDownList>("CboTckRdgResultsContest").Items; return string.Join(", ", Enumerable.Range(0, c.Count).Select(n => c[n].Text)); });
			try
			{
				Radio("RdoTckRdgResultsSortAlpha");
				Assert.True(Until(() => fnContests() == "Ashford North, Ashford South, Birch Harbour, Cedar Valley, Pine Lake, Rivière-Blanche"), fnContests());
				Assert.Equal(ElectionSortOrder.ALPHA, Globals.TckRdgResultsContestSortOrder);
				Radio("RdoTckRdgResultsSortID");
				Assert.True(Until(() => fnContests() == "Ashford North, Ashford South, Birch Harbour, Cedar Valley, Rivière-Blanche, Pine Lake"), fnContests());
				Assert.Equal(ElectionSortOrder.ID, Globals.TckRdgResultsContestSortOrder);
			}
			finally
			{
				// Restores the alphabetical order even when an assertion fails.
				Radio("RdoTckRdgResultsSortAlpha");
			}
		}

		[Fact]
		public void PartyTotals_GroupTheNonMainPartiesAsOther()
		{
			// Set before the event is picked so the totals are built with grouping; finally
			// switches it off again.
			Globals.GroupNonMainPartiesAsOther = true;
			try
			{
				Pick("CboTckTtlPartyScene", "Tickers/PartyTotals");
				Radio("RdoTckTtlPartyEvent");
				Pick("CboTckTtlPartyEvent", EVENT);
				Pick("CboTckTtlPartySortResType", "Results (highest first)");
				Click("BtnTckTtlPartyShow");
				string strLine = Lines(1, "ONLINE Tickers/PartyTotals")[0];
				// Results highest first, with the parties outside the main ones merged into a
				// single OTH entry in fourth place.
				Assert.Equal(new[] { "LIB", "NDP", "PC", "OTH" }, Enumerable.Range(1, 4).Select(n => Tag(strLine, "^choice" + n + ".party.code")));
				Clear("TtlParty", "TckTtlParty");
			}
			finally
			{
				Globals.GroupNonMainPartiesAsOther = false;
			}
		}

		[Fact]
		public void Timer_ShowsTheClockCountsUpFromZeroAndStopsCountingDownAtZero()
		{
			TimerType(0);
			Click("BtnTckTimerShow");
			TimeSpan tsClock = TimeSpan.Parse(Tag(Lines(1, "ONLINE Tickers/TimerClock")[0], "^timer.time"));
			// The clock shows the time of day, so the shown time must lie between three seconds
			// before and one second after now.
			Assert.InRange((DateTime.Now.TimeOfDay - tsClock).TotalSeconds, -1, 3);
			Clear("Timer", "TckTimer");

			TimerType(2);
			Click("BtnTckTimerShow");
			Assert.NotEmpty(Lines(1, "ONLINE Tickers/TimerClock", "^timer.time=00:00:00"));
			// The second match takes any action, so an ONLINE or REFRESH line with one second
			// counts.
			Assert.NotEmpty(Lines(1, "Tickers/TimerClock", "^timer.time=00:00:01"));
			Clear("Timer", "TckTimer");

			TimerType(1, "00:00:02");
			// Zero lines already logged by the count-up run, so the check below counts only new
			// ones.
			int nZero = Lines(0, "Tickers/TimerClock", "^timer.time=00:00:00").Length;
			Click("BtnTckTimerShow");
			Assert.Equal("00:00:02", Tag(Lines(1, "ONLINE Tickers/TimerClock", "^timer.time=00:00:02")[0], "^timer.time"));
			Assert.True(Lines(nZero + 1, "Tickers/TimerClock", "^timer.time=00:00:00").Length > nZero);
			// After the timer reaches zero, the label stays at 00:00:00 instead of counting on.
			Thread.Sleep(1500);
			Assert.Equal("00:00:00", Text("LblTckTimerData"));
			Clear("Timer", "TckTimer");
		}
		#endregion
	}
}
