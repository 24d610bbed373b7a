/*
 * Checks that start-up loaded the election data, the first playlist's grid and two engines, then
 * closes the shared form and confirms that closing wrote the preferences and the layout file.
 */
using System.IO;
using System.Linq;
using BLSoft;
using Telerik.WinControls.UI;
using Xunit;

namespace ElectionsPlayer.Tests
{
	[Collection("Database")]
	public class StartUpTests : IClassFixture<FormMainFixture>
	{
		private readonly FormMainFixture m_objProgram;

		public StartUpTests(FormMainFixture objProgram) { m_objProgram = objProgram; }

		[Fact]
		public void StartUp_LoadsTheElectionAndEnginesThenClosingSavesPreferencesAndLayouts()
		{
			string strLayoutFile = Path.Combine(Utilities.BaseCommonAppPath(), "Rundown1_layout.xml");

			Assert.True(m_objProgram.Ready, "start-up did not complete");
			Assert.Equal(new[] { "<Global>", "Regional" }, Globals.LstHubs.Select(h => h.name));
			Assert.Equal(3, Globals.LstEvents.Count);
			Assert.Equal(16, Globals.LstBoards.Count);
			Assert.Contains(Globals.LstPlaylistBins, b => b.name == "Election Night");
			Assert.Equal(6, m_objProgram.Ui(() => m_objProgram.Field<RadGridView>("DgvPls1Items").RowCount));
			Assert.True(Globals.LstCGMgrs[0].Engine.IsValid);
			Assert.True(Globals.LstCGMgrs[1].Engine.IsValid);
			// The third manager slot is null because no third engine is configured.
			Assert.Null(Globals.LstCGMgrs[2]);

			// The layout file is deleted and the list name blanked first, so their presence after
			// Close can only come from closing; ReadPreferences reloads the saved value into
			// Globals.
			File.Delete(strLayoutFile);
			Globals.Rdn1ListName = "";
			Assert.True(m_objProgram.Close());
			Globals.ReadPreferences();
			Assert.Equal("Main Results", Globals.Rdn1ListName);
			Assert.True(File.Exists(strLayoutFile));
		}
	}
}
