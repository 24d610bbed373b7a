/*
 * Reads the sample election through DbSupport and checks the global lists it fills: hubs, events,
 * boards sorted by kind, playlist bins and playlists with their items, candidates with vote
 * shares, and party totals. The constructor clears hub and date and loads hubs, scene types, sort
 * types and events, which the later reads rely on. Each test then loads the rest in the order it
 * needs, e.g. offices, districts, parties and boards before playlist items, so the items can be
 * linked to them.
 */
using System.Collections.Generic;
using System.Linq;
using ElectionsPlayer;
using Xunit;

namespace ElectionsPlayer.Tests
{
	[Collection("Database")]
	public class DbSupportTests
	{
		private readonly DbSupport m_objDb = new DbSupport();

		public DbSupportTests(DatabaseFixture objFixture)
		{
			string strErr = "";
			Assert.True(m_objDb.Init(ref strErr), strErr);
			Globals.HubSelected = null;
			Globals.HubSelectedName = "";
			// An empty date reads events of every date; the date test shows "2022-10-03" leaving
			// only event 2.
			Globals.CurrentDate = "";
			m_objDb.GetHubs();
			m_objDb.GetDbSceneTypes();
			m_objDb.GetDbResultsSortTypes();
			m_objDb.GetEvents(Globals.LstEvents, Globals.HubSelected, Globals.CurrentDate, true);
		}

		/// <summary>
		/// Board IDs in list order, so the asserts also check the order each kind list is filled
		/// in.
		/// </summary>
		private static List<int> ids(IEnumerable<Board> lstBoards) { return lstBoards.Select(b => b.ID).ToList(); }

		[Fact]
		public void StartUpLists_AreReadForTheGlobalHub()
		{
			m_objDb.GetBoards(true);
			m_objDb.GetPlaylistBins(false, true);
			m_objDb.GetContestPlaylists();

			// No hub name was chosen, so the global hub is selected, ID 0.
			Assert.Equal(new[] { "<Global>", "Regional" }, Globals.LstHubs.Select(h => h.name));
			Assert.Equal(0, Globals.HubSelected.ID);
			Assert.Equal("Other", DbSceneType.TypeOther.type);
			Assert.Equal("ResultsDesc", ResultsSortTypeInfo.ResultsDesc.Name);
			Assert.Equal(new[] { 0, 1, 2 }, Globals.LstEvents.Select(e => e.ID));
			Assert.Equal("2026-10-19", Globals.LstEvents[1].date);

			// The kind lists are subsets of the 16 boards; a timer board appears in its own list
			// and not among the scene boards.
			Assert.Equal(16, Globals.LstBoards.Count);
			Assert.Equal(new[] { 7, 6 }, ids(Globals.LstBackgrounds));
			Assert.Equal(new[] { 10, 9, 11 }, ids(Globals.LstTickerBoards));
			Assert.Equal(new[] { 4, 5, 13 }, ids(Globals.LstPartyBoards));
			Assert.Equal(new[] { 3, 12 }, ids(Globals.LstDistrictBoards));
			Assert.Equal(new[] { 14 }, ids(Globals.LstBugBoards));
			Assert.Equal(new[] { 15 }, ids(Globals.LstSponsorBoards));
			Assert.Equal(new[] { 16 }, ids(Globals.LstTimerBoards));
			Assert.DoesNotContain(16, ids(Globals.LstSceneBoards));
			Board objBoard = Board.FindBoardInList(Globals.LstBoards, 1);
			Assert.Equal("Elections", objBoard.project);
			Assert.Equal("Results4Cand", objBoard.scene);
			Assert.Equal(new[] { "Title", "Subtitle", "Footer" }, objBoard.captions);
			Assert.NotNull(objBoard.image);
			// Tag descriptions read with the board give each tag a data type, such as Image for a
			// candidate's media tag.
			Assert.Contains(objBoard.LstSceneTags, t => t.Name == "^choice1.media" && t.DataType == Chameleon.API.TagType.Image);

			Assert.Equal(new[] { -1, 1, 2 }, Globals.LstPlaylistBins.Select(b => b.ID));
			Assert.Equal(new[] { 1u, 2001u }, Globals.LstContestPlaylists.Select(p => p.ID));
		}

		[Fact]
		public void HubAndDate_LimitTheEventsBinsAndScenes()
		{
			m_objDb.GetEvents(Globals.LstEvents, Globals.HubSelected, "2022-10-03");
			Assert.Equal(new[] { 2 }, Globals.LstEvents.Select(e => e.ID));

			// Clearing HubSelected while setting a name makes GetHubs select that hub, here
			// Regional with ID 1; events, bins and background boards read afterwards are those of
			// that hub.
			Globals.HubSelected = null;
			Globals.HubSelectedName = "Regional";
			m_objDb.GetHubs();
			m_objDb.GetEvents(Globals.LstEvents, Globals.HubSelected, "");
			m_objDb.GetPlaylistBins(false, false);
			m_objDb.GetBoards(false);

			Assert.Equal(1, Globals.HubSelected.ID);
			Assert.Equal(new[] { 3 }, Globals.LstEvents.Select(e => e.ID));
			Assert.Equal(new[] { 3 }, Globals.LstPlaylistBins.Select(b => b.ID));
			Assert.Equal(new[] { 19 }, ids(Globals.LstBackgrounds));
		}

		[Fact]
		public void GetPlaylistItems_FillsScenesContestsCaptionsAndChoices()
		{
			m_objDb.GetBoards(false);
			m_objDb.GetPlaylistBins(false, true);
			Globals.LstOffices = m_objDb.GetOffices(null);
			Globals.LstDistricts = m_objDb.GetDistricts(Globals.HubSelected, null, "", null);
			Globals.LstParties = m_objDb.GetParties(null);
			// Playlists of bin 1 go into Globals.LstPlaylists; its items are read only by
			// GetPlaylistItems below.
			m_objDb.GetPlaylists(Globals.FindPlaylistBin(Globals.LstPlaylistBins, 1));
			Playlist objPls = Globals.LstPlaylists.First(p => p.ID == 1);

			m_objDb.GetPlaylistItems(objPls);

			Assert.Equal("Top-of-hour results package.\r\nParty standings after the ridings.", objPls.notes);
			Assert.Equal(new[] { 1, 2, 3, 4, 5, 6 }, objPls.items.Select(i => i.ID));
			PlaylistItem objItem = objPls.items[0];
			Assert.Equal("Elections/Results4Cand", objItem.scene.name);
			// The item's scene is a different object from the board in the global list, though it
			// names the same scene.
			Assert.NotSame(Board.FindBoardInList(Globals.LstBoards, 1), objItem.scene);
			Assert.Equal(6, objItem.backgroundScene.ID);
			Assert.Equal("Ashford North", objItem.contest.District.name);
			Assert.Equal("MLA", objItem.contest.Office.nameShort);
			Assert.Equal(new[] { "Ashford North", "Too close to call", "48 of 52 polls" }, objItem.captions);
			Assert.Equal(new[] { "Okafor", "Whitcombe" }, objItem.choices.Select(c => c.lastname));
			Assert.Equal("LIB", objItem.choices[0].partyCode);
			Assert.Equal(CandPageShowType.TopCount, objItem.candPageShowType);
			Assert.Equal("PartyOrderAsc", objPls.items[2].resultsSortType.Name);
			// An item over a contest playlist comes with that playlist's items already read, six
			// here.
			Assert.Equal(6, objPls.items[3].contestPlaylist.items.Count);
			Assert.False(objPls.items[5].output);
		}

		[Fact]
		public void GetCandidates_ComeInResultsOrderWithVotePercentages()
		{
			ContestInfo objContest = m_objDb.GetContest(3, true);

			// Candidates come in results-descending order; vote percentages are filled by a
			// separate call.
			List<Candidate> lstCands = m_objDb.GetCandidates(objContest, ResultsSortTypeInfo.ResultsDesc);
			m_objDb.FillContestCandidatesVotePcts(lstCands, objContest);

			Assert.Equal(new[] { "MacLeod", "Fraser", "Haddad", "Solberg", "Pike" }, lstCands.Select(c => c.lastname));
			Assert.Equal(new[] { "NDP", "PC", "LIB", "GRN", "IND" }, lstCands.Select(c => c.partyCode));
			// votePct is a percentage of the contest's total: it matches to four places, and all
			// candidates together add to 100 within two places.
			Assert.Equal(32.4892, lstCands[0].votePct, 4);
			Assert.Equal(100.0, lstCands.Sum(c => c.votePct), 2);
		}

		[Fact]
		public void GetPartyTotals_CountsElectedAndLeadingOverTheContests()
		{
			List<ContestInfo> lstContests = m_objDb.GetContests(new List<int> { 1, 2, 3, 4, 5, 6 }, ReaderUtils.ElectionSortOrder.ID, false, false);

			// Each party gets counts of contests elected and leading, plus summed votes, over the
			// given contests.
			List<Party> lstParties = m_objDb.GetPartyTotals(lstContests, ResultsSortTypeInfo.ResultsDesc);

			Assert.Equal(new[] { "LIB", "NDP", "PC", "GRN", "IND" }, lstParties.Select(p => p.party));
			Assert.Equal(new[] { 1, 0, 1, 0, 0 }, lstParties.Select(p => p.elected));
			Assert.Equal(new[] { 1, 2, 0, 0, 0 }, lstParties.Select(p => p.leading));
			// The first party's votes are its sum over the five contests it ran in.
			Assert.Equal(11842 + 9876 + 5480 + 12450 + 2210, lstParties[0].votes);
		}
	}
}
