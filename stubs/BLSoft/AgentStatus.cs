// Stand-in for the maker's monitoring agent (BLSoft AgentStatus): each heartbeat writes this module's state
// into the table agent_status of the database it is given, where a monitor can read it.
using System;
using MySql.Data.MySqlClient;

namespace BLSoft
{
	public class AgentStatus
	{
		public AgentStatus(string strServer, int nPort, string strDatabase, string strUserid, string strPassword)
		{
			m_strConn = new MySqlConnectionStringBuilder { Server = strServer, Port = (uint)nPort, Database = strDatabase, UserID = strUserid, Password = strPassword }.ConnectionString;
		}

		public string ModuleName { get; set; }

		/// <summary>Records whether the module is online, its status text and when the next heartbeat is due (minutes, 0 for none)</summary>
		public void HeartBeat(bool bOnline, string strStatus, int nNextMins)
		{
			try
			{
				using (MySqlConnection dbConn = new MySqlConnection(m_strConn))
				{
					dbConn.Open();
					MySqlCommand dbCmd = new MySqlCommand("CREATE TABLE IF NOT EXISTS agent_status (module VARCHAR(64) NOT NULL, host VARCHAR(255) NOT NULL, " +
						"online TINYINT(1) NOT NULL, status VARCHAR(255) NULL, updated DATETIME NOT NULL, nextDue DATETIME NULL, PRIMARY KEY (module, host)); " +
						"REPLACE INTO agent_status VALUES (@module, @host, @online, @status, NOW(), IF(@mins > 0, NOW() + INTERVAL @mins MINUTE, NULL))", dbConn);
					dbCmd.Parameters.AddWithValue("@module", ModuleName ?? string.Empty);
					dbCmd.Parameters.AddWithValue("@host", Environment.MachineName);
					dbCmd.Parameters.AddWithValue("@online", bOnline);
					dbCmd.Parameters.AddWithValue("@status", strStatus);
					dbCmd.Parameters.AddWithValue("@mins", nNextMins);
					dbCmd.ExecuteNonQuery();
				}
			}
			catch (Exception exc)
			{
				ErrorLog.LogWarning("AgentStatus: heartbeat not recorded. Reason: " + exc.Message);
			}
		}

		private string m_strConn;
	}
}
