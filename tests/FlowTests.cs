/*
 * Tests that the player signs in to Flow and reads dynamic playlists and dynamic contest playlists
 * through a Flow server run by the class fixture. The constructor points the global Flow settings
 * at the fixture's address and user and opens the database before each test. The playlist tests
 * first load the lists the items refer to, then check both that the expected request reached the
 * server and what was read from its answer. The "Database" collection keeps xUnit from running
 * these tests in parallel with others in that collection.
 */
using System.Linq;
using ElectionsPlayer;
using Xunit;

namespace ElectionsPlayer.Tests
{
	[Collection("Database")]
	public class FlowTests : IClassFixture<FlowServerFixture>
	{
		private readonly FlowServerFixture m_objFlow;
		private readonly DbSupport m_objDb = new DbSupport();

		/// <summary>
		/// xUnit builds a new instance for each test, so this resets the global Flow settings every
		/// time, and the wrong password set in the first test does not carry into the others.
		/// </summary>
		public FlowTests(FlowServerFixture objFlow)
		{
			m_objFlow = objFlow;
			Globals.FlowURL = objFlow.Url;
			Globals.FlowApiKey = "";
			Globals.FlowUserid = FlowServerFixture.User;
			Globals.FlowPassword = FlowServerFixture.Password;
			Globals.HubSelected = new HubInfo { name = "<Global>" };
			string strErr = "";
			Assert.True(m_objDb.Init(ref strErr), strErr);
		}

		[Fact]
		public void ValidateFlowCredentials_AcceptsTheUserAndRefusesAWrongPassword()
		{
			string strErr;
			Assert.True(Globals.ValidateFlowCredentials(out strErr), strErr);
			Assert.True(m_objFlow.Served("POST /blade/flowinfo/loginuser"), "the password is posted, not put in the URL");

			Globals.FlowPassword = "wrong";
			Assert.False(Globals.ValidateFlowCredentials(out strErr));
			Assert.Contains("wrong user or password", strErr);
		}

		[Fact]
		public void GetPlaylistItems_ReadsTheDynamicPlaylistAndAnItemsDynamicContestPlaylistThroughFlow()
		{
			// The lookups and playlists are read in this order before the items, and the playlists
			// come from the bin with ID 2, which must hold playlists 1001 and 3.
			m_objDb.GetDbSceneTypes();
			m_objDb.GetDbResultsSortTypes();
			m_objDb.GetEvents(Globals.LstEvents, Globals.HubSelected, "", true);
			Globals.LstOffices = m_objDb.GetOffices(null);
			Globals.LstDistricts = m_objDb.GetDistricts(Globals.HubSelected, null, "", null);
			Globals.LstParties = m_objDb.GetParties(null);
			m_objDb.GetBoards(false);
			m_objDb.GetPlaylistBins(false, true);
			m_objDb.GetPlaylists(Globals.FindPlaylistBin(Globals.LstPlaylistBins, 2));
			Playlist objPls = Globals.LstPlaylists.First(p => p.ID == 1001);

			m_objDb.GetPlaylistItems(objPls);

			Assert.True(m_objFlow.Served("/blade/electionplayer/playlistitems?listid=1001"));
			Assert.Equal(new[] { 15, 16 }, objPls.items.Select(i => i.ID));
			PlaylistItem objItem = objPls.items[0];
			Assert.Equal("Elections/Results4Cand", objItem.scene.name);
			Assert.Equal("Ashford North", objItem.contest.District.name);
			Assert.Equal(new[] { "Ashford North", "Live from Flow", "" }, objItem.captions);
			Assert.Equal("Okafor", objItem.choices.Single().lastname);
			Assert.Equal("LIB", objItem.choices[0].partyCode);
			Assert.Equal("Birch Harbour", objPls.items[1].contest.District.name);

			Playlist objOpening = Globals.LstPlaylists.First(p => p.ID == 3);
			m_objDb.GetPlaylistItems(objOpening);
			ContestPlaylist objFlowContests = objOpening.items.Last().contestPlaylist;   // an item over a dynamic contest playlist
			Assert.Equal(2001, objFlowContests.dynamicPlaylistId);
			// Expects the same contest order as the direct read of contest playlist 2001 in the
			// next test.
			Assert.Equal(new[] { 3, 5, 1 }, objFlowContests.items.Select(i => i.contestID));
		}

		[Fact]
		public void GetContestPlaylistItems_ReadsTheDynamicContestPlaylistThroughFlow()
		{
			m_objDb.GetContestPlaylists();
			ContestPlaylist objPls = Globals.LstContestPlaylists.First(p => p.ID == 2001);

			m_objDb.GetContestPlaylistItems(objPls);

			Assert.True(m_objFlow.Served("/blade/electionplayer/contestplaylistitems?listid=2001"));
			Assert.Equal(new[] { 9, 10, 11 }, objPls.items.Select(i => i.ID));
			Assert.Equal(new[] { 3, 5, 1 }, objPls.items.Select(i => i.contestID));
		}
	}
}
