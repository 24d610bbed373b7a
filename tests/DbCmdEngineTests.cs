/*
 * Checks that the command engine hands each result back to the caller whose command produced it,
 * matched by command ID and not by arrival order.
 */
using ElectionsPlayer;
using Xunit;

namespace ElectionsPlayer.Tests
{
	public class DbCmdEngineTests
	{
		[Fact]
		public void Results_AreHandedBackByTheirCommandID()
		{
			DbCmdEngine objEngine = new DbCmdEngine(2);
			DbCmdInfo objFirst = objEngine.SendDbCmd(DbCmdType.GetCandidate, 5);
			DbCmdInfo objSecond = objEngine.SendDbCmd(DbCmdType.InitHubs);
			bool bSleepUntil = false;
			long nWakeUp = 0;

			DbCmd objCmd1 = objEngine.GetNextCmd(ref bSleepUntil, ref nWakeUp);
			DbCmd objCmd2 = objEngine.GetNextCmd(ref bSleepUntil, ref nWakeUp);
			// Results are set in the reverse order of the taken commands, so a match by order
			// alone would hand them to the wrong caller.
			objEngine.SetResults("hubs", true, objCmd2.ID);
			objEngine.SetResults("candidate 5", true, objCmd1.ID);

			Assert.Equal(DbCmdType.GetCandidate, objCmd1.Type);
			Assert.Equal(5, objCmd1.Args[0]);
			Assert.Equal("candidate 5", objEngine.GetResults(objFirst));
			// Reading a result removes it, so HasResults is false afterwards.
			Assert.False(objEngine.HasResults(objFirst));
			Assert.Equal("hubs", objEngine.GetResults(objSecond));
		}
	}
}
