/*
 * Fills sample boards with election data through the same scene-tag path the player uses, then
 * reads the tag text back from each board's scene. The constructor loads the global lookup lists
 * (hubs, scene and sort types, events, boards, offices, districts, parties) from the shared test
 * database and adds the engine projects. Each test then calls fillBoard to bind a board to an
 * output and get its scene-data object, feeds that object candidates, a contest, a contest list or
 * a news item, and checks tags in name/value pairs. The last test also reads the render log to see
 * the scene go on and off air.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using ElectionsPlayer;
using ReaderUtils;
using Xunit;

namespace ElectionsPlayer.Tests
{
	/// <summary>
	/// Boards of the sample election filled with their data into the engine stand-in's scenes, as the player does it
	/// </summary>
	[Collection("Database")]
	public class CgSceneTests
	{
		/// <summary>
		/// xUnit builds this class again for every test, so each test gets its own DbSupport,
		/// initialised in the constructor.
		/// </summary>
		private readonly DbSupport m_objDb = new DbSupport();
		/// <summary>
		/// The show/hide test expects this host and port at the start of each render log line it
		/// reads.
		/// </summary>
		private readonly WebCG m_objCG = new WebCG("127.0.0.1", 5001, "Output1");

		public CgSceneTests(DatabaseFixture objFixture)
		{
			// Invariant culture fixes number formatting, so vote counts read with a comma group
			// separator and percentages with a dot, whatever the machine's culture.
			Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
			string strErr = "";
			// Init reports failure through the ref string, which becomes the assertion message.
			Assert.True(m_objDb.Init(ref strErr), strErr);
			// With no hub selected and no hub name, GetHubs picks the global hub (ID 0, as
			// DbSupportTests checks), so every list below is read for it.
			Globals.HubSelected = null;
			Globals.HubSelectedName = "";
			m_objDb.GetHubs();
			m_objDb.GetDbSceneTypes();
			m_objDb.GetDbResultsSortTypes();
			m_objDb.GetEvents(Globals.LstEvents, Globals.HubSelected, "", true);
			m_objDb.GetBoards(false);
			Globals.LstOffices = m_objDb.GetOffices(null);
			Globals.LstDistricts = m_objDb.GetDistricts(Globals.HubSelected, null, "", null);
			Globals.LstParties = m_objDb.GetParties(null);
			Globals.DbInstMgr = new DbInstMgr(2);

			// Runs before any board is filled, since fillBoard goes through
			// BLWebGlobals.FillBoardSceneTags.
			BLWebGlobals.InitAutoDataClasses();
			m_objCG.AddProjects(new List<string> { "elections", "tickers" });
		}

		private BLCgSceneAutoData fillBoard(int nBoardID, OutputSceneType eOutput)
		{
			// The board object comes from the shared global list, so the output type set here
			// stays on it for any later test that uses the same board.
			Board objBoard = Board.FindBoardInList(Globals.LstBoards, nBoardID);
			objBoard.outputType = eOutput;
			BLWebGlobals.FillBoardSceneTags(m_objCG, objBoard, PlayoutType.Program, true, false, false);
			return objBoard.SceneTag;
		}
		/// <summary>
		/// Builds a one-entry caption list with the given label and text.
		/// </summary>
		private static List<Caption> caption(string strLabel, string strText)
		{
			return new List<Caption> { new Caption { Label = strLabel, Text = strText } };
		}
		/// <summary>
		/// Arguments alternate tag name and expected text, so their count must be even; e.g.
		/// ("^caption.Title", "X") checks that the scene's ^caption.Title tag reads "X".
		/// </summary>
		private static void assertTags(BLCgSceneAutoData objData, params string[] astrTagValues)
		{
			for (int n = 0; n < astrTagValues.Length; n += 2)
				Assert.Equal(astrTagValues[n + 1], objData.Scene.GetTagText(astrTagValues[n]));
		}

		[Fact]
		public void ChoiceBoard_ShowsTheCandidatesGiven()
		{
			// Take(4) keeps the first four candidates of contest 3 in results-descending order, so
			// choice1 is the one with the most votes.
			var objData = (BLCgSceneCandidate)fillBoard(1, OutputSceneType.Rundown1);
			List<Candidate> lstCands = m_objDb.GetCandidates(m_objDb.GetContest(3, true), ResultsSortTypeInfo.ResultsDesc).Take(4).ToList();

			objData.UpdateSceneData(lstCands, caption("Title", "Birch Harbour"));

			// A caption not given reads as empty text, and a custom tag fills each {field} from
			// the candidate.
			assertTags(objData, "^caption.Title", "Birch Harbour", "^caption.Footer", "",
				"^choice.event.name", "Lakeland General Election 2026", "^choice1.name", "Heather MacLeod",
				"^choice1.votes", "6,120", "^choice1.votes%", "32.5%", "^choice1.party.name", "New Democratic Party of Lakeland",
				"^choice1.party.colour", "#F58220", "^choice1.custom{lastname} ({partycode})", "MacLeod (NDP)",
				"^choice3.name", "Samir Haddad", "^choice3.party.code", "LIB", "^choice4.votes", "812");
		}

		[Fact]
		public void AreaBoard_ShowsTheContestsCandidatesAndPolls()
		{
			var objData = (BLCgSceneDistrict)fillBoard(3, OutputSceneType.Rundown1);
			// The district scene data takes the board, the contest and the sort order together in
			// one PlayoutInfo.
			PlayoutInfo objInfo = new PlayoutInfo { Board = Board.FindBoardInList(Globals.LstBoards, 3),
				Contest = m_objDb.GetContest(3, true), ResSortType = ResultsSortTypeInfo.ResultsDesc };

			objData.UpdateSceneData(objInfo, caption("Subtitle", "NDP leading"));

			// The polls percentage is reported over total, rounded to a whole number: 30 of 61 is
			// about 49.2%, read as "49%".
			assertTags(objData, "^caption.Subtitle", "NDP leading", "^choice.area.name", "Birch Harbour",
				"^choice1.name", "Heather MacLeod", "^choice2.party.name", "Progressive Conservative Party of Lakeland",
				"^choice2.party.colour", "#1E90FF", "^choice2.votes%", "32.0%", "^choice4.name", "Ingrid Solberg",
				"^choice.polls.reported", "30", "^choice.polls.total", "61", "^choice.polls.%", "49%",
				"^choice.polls.custom{polls} of {totalpolls} polls", "30 of 61 polls");
		}

		[Fact]
		public void PartyBoard_ShowsThePartyStandingsOverTheContests()
		{
			var objData = (BLCgSceneParty)fillBoard(4, OutputSceneType.Rundown1);
			// MaxPartyTags is the scene's highest party tag index plus one, the index being
			// zero-based.
			PlayoutInfo objInfo = new PlayoutInfo { Board = Board.FindBoardInList(Globals.LstBoards, 4),
				Contests = m_objDb.GetContests(new List<int> { 1, 2, 3, 4, 5, 6 }, ElectionSortOrder.ID, false, false),
				ResSortType = ResultsSortTypeInfo.ResultsDesc, MaxPartyTags = objData.MaxPartyTagIndex + 1 };

			objData.UpdateSceneData(objInfo, caption("Title", "Lakeland Decides"));

			assertTags(objData, "^caption.Title", "Lakeland Decides", "^choice1.party.name", "Lakeland Liberal Party",
				"^choice1.party.total", "2", "^choice1.party.elected", "1", "^choice1.party.votes", "41,858",
				"^choice1.party.votes%", "37.4%", "^choice1.party.colour", "#D71920", "^choice2.party.code", "NDP",
				"^choice5.party.code", "IND", "^choice.polls.reported", "186", "^choice.polls.%", "65%");
		}

		[Fact]
		public void TickerBoard_ShowsTheNewsItem()
		{
			// Ticker boards are filled for the news ticker output rather than a rundown.
			var objData = (BLWebSceneTicker)fillBoard(9, OutputSceneType.TckNews);

			objData.UpdateSceneData(caption("Header", "LAKELAND"), new NewsInfo("1", "Polls close at 8", "Voters in line may still vote.", "feed"));

			assertTags(objData, "^caption.Header", "LAKELAND", "^news.title", "Polls close at 8", "^news.text", "Voters in line may still vote.");
		}

		[Fact]
		public void ShowBoard_ThenHideBoard_PutsTheSceneOnAndOffAir()
		{
			var objData = (BLWebSceneOther)fillBoard(8, OutputSceneType.Rundown1);
			objData.UpdateSceneData(caption("Headline", "Lakeland Votes 2026"));
			Board objBoard = Board.FindBoardInList(Globals.LstBoards, 8);
			var objScene = (BLWebScene)objData.Scene;
			// The log's length before the test is the point to read from, so only this test's
			// lines are checked; a missing log counts as length 0.
			long nLogStart = File.Exists(BLWebEngine.RenderLogFile) ? new FileInfo(BLWebEngine.RenderLogFile).Length : 0;

			Assert.True(m_objCG.ShowBoard(OutputSceneType.Rundown1, objBoard, false));
			Assert.True(objScene.IsOnline);
			Assert.True(m_objCG.HideBoard(objBoard, false));
			Assert.False(objScene.IsOnline);

			string[] astrLog;
			// FileShare.ReadWrite lets the log be opened while its writer may still hold it open.
			using (var objLog = new FileStream(BLWebEngine.RenderLogFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
			{
				objLog.Seek(nLogStart, SeekOrigin.Begin);
				astrLog = new StreamReader(objLog).ReadToEnd().Trim().Split('\n');
			}
			// Exactly two new lines: the ONLINE line when shown, then the OFFLINE line when
			// hidden.
			Assert.Equal(2, astrLog.Length);
			Assert.Contains("127.0.0.1:5001 ONLINE Elections/FullScreenTitle", astrLog[0]);
			Assert.Contains("^caption.Headline=Lakeland Votes 2026", astrLog[0]);
			Assert.Contains("127.0.0.1:5001 OFFLINE Elections/FullScreenTitle", astrLog[1]);
		}
	}
}
