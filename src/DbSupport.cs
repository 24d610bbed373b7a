/*
 * Loads election data from a MySQL schema into the program's model objects and Globals lists:
 * hubs, events, contests, districts, candidates, parties, scene boards and playlists. It also
 * derives vote percentages, the party each district goes to and party seat tallies from that data.
 * Init must succeed first; it creates the connection and a single shared MySqlCommand that most
 * methods reuse by rewriting its CommandText, and it probes whether elc_choice has an `ignore`
 * column. Loaders open the connection with Connect and close it with Disconnect, unless a
 * bDoConnect flag or a state check shows the caller already holds it open; fillPlaylistItems
 * relies on this to load contests, captions and choices inside one BEGIN/COMMIT. GetHubs,
 * GetDbSceneTypes and GetDbResultsSortTypes set globals and statics that later queries and sorts
 * read, so they are expected to run before those queries and sorts.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Drawing;
using System.Text;
using MySql.Data.MySqlClient;
using System.Net;
using System.Text.RegularExpressions;
using BLSoft;
using ReaderUtils;

namespace ElectionsPlayer
{
    public partial class DbSupport
    {
		#region Member vars

		/// <summary>
		/// Format used to turn an event's database date into its string form in GetEvents and
		/// GetEvent; a null date becomes DateTime.MinValue and so formats as the year-one minimum
		/// date.
		/// </summary>
		const string DATEFMT = "yyyy-MM-dd";

        /// <summary>
        /// Single connection created in Init. Connect and Disconnect open and close it around each
        /// query; methods that find it already open use it without reopening or closing it.
        /// </summary>
        private MySqlConnection m_dbConn;
        /// <summary>
        /// Shared command bound to m_dbConn. Most queries overwrite its CommandText, and named
        /// parameters added to it remain on it after the call, so the methods that add parameters
        /// clear the collection first.
        /// </summary>
        private MySqlCommand m_dbCommand;
        /// <summary>
        /// GetDistrictsResults and GetPartyTotals point this adapter's SelectCommand at m_dbCommand
        /// and use it to fill m_ds.
        /// </summary>
        MySqlDataAdapter m_adapter;
        /// <summary>
        /// Dataset shared by GetDistrictsResults and GetPartyTotals; each clears it before filling
        /// and reads only its first table.
        /// </summary>
        private DataSet m_ds;
        /// <summary>
        /// True only after Init created the database objects and opened the connection once; the
        /// Inited property exposes it.
        /// </summary>
        private bool m_bInited;
        /// <summary>
        /// Set by Init when information_schema shows that elc_choice has an `ignore` column. The
        /// candidate queries then select ch.`ignore` as their last column and read it into
        /// Candidate.ignore; otherwise they leave the column out.
        /// </summary>
        private bool m_bUseIgnoreChoice;

        #endregion Member vars

        #region Public methods and properties

        /// <summary>
        /// Builds the connection string from Globals settings, creates the shared connection,
        /// command, adapter and dataset, and opens the connection once to check that the server is
        /// reachable and to probe the schema. Returns false with strErrMsg set when the server or
        /// database name is blank or when opening fails. On success the connection is left closed
        /// for Connect to open.
        /// </summary>
        public bool Init(ref string strErrMsg)
        {
            // Reset first, so a failed re-initialisation reports not inited even if an earlier
            // call succeeded.
            m_bInited = false;
            if (String.IsNullOrWhiteSpace(Globals.MySQLServer) ||
                String.IsNullOrWhiteSpace(Globals.DatabaseName))
            {
                strErrMsg = "Server and/or Database Schema not specified";
                return false;
            }

            // TryParse sets port to 0 when it fails, so the default is restored afterwards; a
            // blank or non-numeric MySQLPort ends up as 3306.
            uint port = 3306;
            if (!UInt32.TryParse(Globals.MySQLPort, out port))
                port = 3306;

            MySqlConnectionStringBuilder csBuilder = new MySqlConnectionStringBuilder();
            csBuilder.Server = Globals.MySQLServer;
            csBuilder.UserID = Globals.MySQLUserid;
            csBuilder.Password = Globals.MySQLPassword;
            csBuilder.Database = Globals.DatabaseName;
            csBuilder.Port = port;

            // ConnectionTimeout limits how long opening the connection waits, in seconds.
            // DefaultCommandTimeout caps each query at 60 seconds.
            csBuilder.ConnectionTimeout = (uint)Globals.MySQLTimeout;
            csBuilder.DefaultCommandTimeout = 60;

            // Extra driver options in MySQLParams are appended verbatim after a semicolon, so they
            // are parsed as further key=value pairs of the connection string.
            string strParams = csBuilder.ConnectionString;
            if (!String.IsNullOrWhiteSpace(Globals.MySQLParams))
            {
                strParams += ";" + Globals.MySQLParams;
            }

            try
            {
                m_dbConn = new MySqlConnection(strParams);
                m_dbCommand = new MySqlCommand();
                m_dbCommand.CommandType = CommandType.Text;
                m_dbCommand.Connection = m_dbConn;

                m_adapter = new MySqlDataAdapter();

                m_ds = new DataSet();
            }
            catch (Exception exc)
            {
                strErrMsg = "Db objects init failed. Reason: " + exc.Message;
            }

            try
            {
                // Opening here proves the settings work before Inited is reported; the column
                // probe below runs on this open connection.
                m_dbConn.Open();

                m_bUseIgnoreChoice = false;
                try
                {
                    using (MySqlCommand cmd = new MySqlCommand())
                    {
                        cmd.CommandType = CommandType.Text;
                        cmd.Connection = m_dbConn;
                        // MySQL returns COUNT(*) as a 64-bit integer, hence the cast to long
                        // below; a count above zero means the column exists in the configured
                        // schema.
                        cmd.CommandText = @"SELECT COUNT(*) FROM information_schema.COLUMNS
											WHERE TABLE_SCHEMA=@schema
											AND TABLE_NAME='elc_choice' AND COLUMN_NAME='ignore'";
                        cmd.Parameters.AddWithValue("@schema", Globals.DatabaseName);

                        object obj = cmd.ExecuteScalar();
                        if ((obj != null) && ((long)obj > 0))
                            m_bUseIgnoreChoice = true;
                    }
                }
                catch (Exception exc)
                {
                    // A failed probe is only logged, and the candidate queries then run without
                    // the `ignore` column.
                    ErrorLog.LogError("DbSupport::Unable to detect existence of elc_choice.ignore column. Reason: " + exc.Message);
                }
                // Closed again so that the first Connect can open it; Init leaves no connection
                // held open.
                m_dbConn.Close();

                // Reached only when Open succeeded, so Inited means the server was reachable when
                // Init ran.
                m_bInited = true;
            }
            catch (Exception ex)
            {
                strErrMsg = "Db connection failed. Reason: " + ex.Message;
            }

            return m_bInited;
        }

        /// <summary>
        /// Reports whether the last Init call opened the connection successfully.
        /// </summary>
        public bool Inited
        {
            get { return m_bInited; }
        }

        /// <summary>
        /// Opens the shared connection and sets the session character set to UTF-8, so text columns
        /// are exchanged as UTF-8. Returns false after logging only when opening fails; a failed
        /// SET NAMES is just a warning. Callers here pair each successful Connect with a
        /// Disconnect.
        /// </summary>
        public bool Connect()
        {
            try
            {
                m_dbConn.Open();
            }
            catch (Exception ex)
            {
                ErrorLog.LogError("DbSupport::Connect(): Error connecting to the server: " + ex.Message);
                return false;
            }

            try
            {
                // This uses the shared command and replaces whatever CommandText it held; every
                // caller sets its own query after connecting.
                m_dbCommand.CommandText = "SET NAMES 'utf8';";
                m_dbCommand.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                ErrorLog.LogWarning("DbSupport::Connect(): Unable to set default character set to UTF8. Reason: " + ex.Message);
            }

            return true;
        }

        /// <summary>
        /// Closes the shared connection. Returns false and logs the error if Close throws.
        /// </summary>
        public bool Disconnect()
        {
            try
            {
                m_dbConn.Close();
            }
            catch (Exception ex)
            {
                ErrorLog.LogError("DbSupport::Disconnect(): Error disconnecting to the server: " + ex.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns the version string of the smc_versions row with the highest ID. Returns an empty
        /// string when the table is empty, the value is null, the connection fails or the query
        /// throws.
        /// </summary>
        public string GetFlowVersion()
        {
            string strVersion = "";

            if (Connect())
            {
                try
                {
                    m_dbCommand.CommandText = "SELECT version FROM smc_versions ORDER BY ID DESC LIMIT 1";
                    using (MySqlDataReader dataReader = m_dbCommand.ExecuteReader())
                    {
                        if (dataReader.HasRows)
                        {
                            if (dataReader.Read())
                            {
                                if (!dataReader.IsDBNull(0))
                                    strVersion = dataReader.GetString(0);
                            }
                        }

                        dataReader.Close();
                    }
                }
                catch (Exception ex)
                {
                    ErrorLog.LogError("DbSupport::GetFlowVersion() failed. Reason: " + ex.Message);
                }

                Disconnect();
            }

            return strVersion;
        }

        /// <summary>
        /// Reads the Flow/Theme preference. Any failure, a missing row or an empty value falls back
        /// to the theme name "Flow".
        /// </summary>
        public string GetFlowTheme()
        {
            string strTheme = "";

            if (Connect())
            {
                try
                {
                    m_dbCommand.CommandText = "SELECT KeyValue FROM smc_preferences WHERE GroupName='Flow' AND KeyName='Theme'";
                    using (MySqlDataReader dataReader = m_dbCommand.ExecuteReader())
                    {
                        if (dataReader.HasRows)
                        {
                            if (dataReader.Read())
                            {
                                if (!dataReader.IsDBNull(0))
                                    strTheme = dataReader.GetString(0);
                            }
                        }

                        dataReader.Close();
                    }
                }
                catch (Exception ex)
                {
                    ErrorLog.LogError("DbSupport::GetFlowTheme() failed. Reason: " + ex.Message);
                }

                Disconnect();
            }

            if (String.IsNullOrEmpty(strTheme))
                strTheme = "Flow";

            return strTheme;
        }

        /// <summary>
        /// Reloads Globals.LstResultsSortTypes from the sort type table. It stores the first entry
        /// that IsType("ResultsDesc") matches in the static ResultsSortTypeInfo.ResultsDesc, which
        /// the candidate and party sorts use when no sort type is passed. The static is not cleared
        /// beforehand, so if no row matches it keeps its previous value.
        /// </summary>
        public void GetDbResultsSortTypes()
        {
            Globals.LstResultsSortTypes.Clear();
            bool bFoundResultsDesc = false;

            if (Connect())
            {
                try
                {
                    m_dbCommand.CommandText = String.Format(@"SELECT ID, name, displayName, forContest, forParty FROM elc_elector_playlistitem_sort_type");
                    using (MySqlDataReader dataReader = m_dbCommand.ExecuteReader())
                    {
                        if (dataReader.HasRows)
                        {
                            int ival;
                            while (dataReader.Read())
                            {
                                ResultsSortTypeInfo objSortType = new ResultsSortTypeInfo();
                                ival = 0;
                                // Columns are read by position in SELECT order, so changing the
                                // column list means changing these reads too. name and displayName
                                // are read without null checks.
                                objSortType.ID = dataReader.GetInt32(ival); ival++;
                                objSortType.Name = dataReader.GetString(ival); ival++;
                                objSortType.DisplayName = dataReader.GetString(ival); ival++;
                                objSortType.ForContest = dataReader.GetBoolean(ival); ival++;
                                objSortType.ForParty = dataReader.GetBoolean(ival); ival++;
                                Globals.LstResultsSortTypes.Add(objSortType);
                                // The flag keeps the first matching row when several rows match.
                                if (!bFoundResultsDesc && objSortType.IsType("ResultsDesc"))
                                {
                                    ResultsSortTypeInfo.ResultsDesc = objSortType;
                                    bFoundResultsDesc = true;
                                }
                            }
                        }
                        dataReader.Close();
                    }
                }
                catch (Exception ex)
                {
                    ErrorLog.LogError("DbSupport::GetDbResultsSortTypes() failed. Reason: " + ex.Message);
                }

                Disconnect();
            }
        }

        /// <summary>
        /// Reloads Globals.LstDbSceneTypes and sets DbSceneType.TypeOther to the entry named
        /// "Other" in any letter case. TypeOther is nulled first, so a database without such a row
        /// leaves it null. GetBoards falls back to TypeOther for scenes without a scene type, so
        /// this should run before GetBoards.
        /// </summary>
        public void GetDbSceneTypes()
        {
            Globals.LstDbSceneTypes.Clear();
            DbSceneType.TypeOther = null;

            if (Connect())
            {
                try
                {
                    //Get types
                    m_dbCommand.CommandText = @"SELECT id, sceneType FROM elc_scenetype";
                    using (MySqlDataReader dataReader = m_dbCommand.ExecuteReader())
                    {
                        if (dataReader.HasRows)
                        {
                            while (dataReader.Read())
                            {
                                DbSceneType objType = new DbSceneType();
                                objType.id = dataReader.GetInt32(0);
                                // A null type name is stored as "None", so the Equals test below
                                // never sees null.
                                objType.type = (dataReader.IsDBNull(1) ? "None" : dataReader.GetString(1));
                                Globals.LstDbSceneTypes.Add(objType);

                                // If several rows are named Other, the last one read wins.
                                if (objType.type.Equals("Other", StringComparison.OrdinalIgnoreCase))
                                    DbSceneType.TypeOther = objType;
                            }
                        }

                        dataReader.Close();
                    }
                }
                catch (Exception ex)
                {
                    ErrorLog.LogError("DbSupport::GetDbSceneTypes() DB failed. Reason: " + ex.Message);
                }
            }

            Disconnect();
        }

        /// <summary>
        /// Prefixes getHubSql's condition with WHERE for queries that have no other base condition;
        /// hub ID 4 with no alias gives "WHERE (`hubID` = 4)".
        /// </summary>
        private string getWhereHubSql(HubInfo objHub, string strTblAlias = "")
        {
            string strHubSql = getHubSql(objHub, strTblAlias);
            if (!string.IsNullOrEmpty(strHubSql))
                strHubSql = "WHERE " + strHubSql;
            return strHubSql;
        }

        /// <summary>
        /// Returns the parenthesised condition that limits rows to one hub. A null hub or hub ID 0
        /// means the global hub and is matched by a NULL hubID; any other ID is compared directly.
        /// An alias gets a trailing dot if it lacks one, so "e" and "e." both give "(e.`hubID` =
        /// 7)" for hub 7, and "(e.`hubID` IS NULL)" for the global hub.
        /// </summary>
        private string getHubSql(HubInfo objHub, string strTblAlias = "")
        {
            if ((strTblAlias.Length > 0) && (!strTblAlias.EndsWith(@".")))
                strTblAlias += ".";

            if ((objHub == null) || (objHub.ID == 0))
                return "(" + strTblAlias + @"`hubID` IS NULL)";
            else
                return String.Format("({0}`hubID` = {1})", strTblAlias, objHub.ID);
        }

        /// <summary>
        /// Rebuilds Globals.LstHubs with a "&lt;Global&gt;" entry of ID 0 first and the
        /// sr_users_hub rows after it in name order. When Globals.HubSelected is not already set,
        /// it resolves it from Globals.HubSelectedName. If no hub matches the name, the global
        /// entry is selected and HubSelectedName is rewritten to "&lt;Global&gt;". HubSelected is
        /// therefore non-null on return; GetContests reads HubSelected.ID directly and depends on
        /// this.
        /// </summary>
        public void GetHubs()
        {
            Globals.LstHubs.Clear();
            HubInfo objHub = new HubInfo();
            objHub.ID = 0;
            objHub.name = "<Global>";
            Globals.LstHubs.Add(objHub);
            // An empty name, or the literal "<Global>", selects the global entry at once. This
            // also means the Equals call in the loop below only runs with a non-empty name,
            // because that comparison is reached only while HubSelected is still null.
            if (Globals.HubSelected == null)
            {
                if (String.IsNullOrEmpty(Globals.HubSelectedName) ||
                    Globals.HubSelectedName.Equals(objHub.name))
                    Globals.HubSelected = objHub;
            }

            if (Connect())
            {
                try
                {
                    m_dbCommand.CommandText = String.Format(@"SELECT ID, hub_name FROM sr_users_hub ORDER BY hub_name ASC");
                    using (MySqlDataReader dataReader = m_dbCommand.ExecuteReader())
                    {
                        if (dataReader.HasRows)
                        {
                            while (dataReader.Read())
                            {
                                HubInfo objDbHub = new HubInfo();
                                objDbHub.ID = dataReader.GetInt32(0);
                                // A null hub_name becomes empty. The first row whose name equals
                                // HubSelectedName exactly, with an ordinal, case-sensitive
                                // comparison, is selected.
                                objDbHub.name = (dataReader.IsDBNull(1) ? String.Empty : dataReader.GetString(1));

                                Globals.LstHubs.Add(objDbHub);
                                if ((Globals.HubSelected == null) &&
                                    (Globals.HubSelectedName.Equals(objDbHub.name)))
                                    Globals.HubSelected = objDbHub;
                            }
                        }
                        dataReader.Close();
                    }
                }
                catch (Exception ex)
                {
                    ErrorLog.LogError("DbSupport::GetHubs() failed. Reason: " + ex.Message);
                }
                Disconnect();
            }

            // Reached when the name matched nothing or the query failed; the global entry becomes
            // the selection and the name is synced to it.
            if (Globals.HubSelected == null)
            {
                ErrorLog.LogWarning("DbSupport::GetHubs - Content Group not found for '" + Globals.HubSelectedName + "'. " +
                    "Defaulting to '" + objHub.name + "'.");
                Globals.HubSelected = objHub;
                Globals.HubSelectedName = Globals.HubSelected.name;
            }
            else if (Globals.DebugLog)
                ErrorLog.LogDebug("DbSupport::GetHubs - HubSelected set to '" + Globals.HubSelected.name + "'");
        }

        /// <summary>
        /// Refills lstEvents with the events of the given hub, newest date first. A non-empty
        /// strEventDate, compared as a parameter against the date column, limits the events to that
        /// one date in yyyy-MM-dd form. The method opens and closes the connection only if it was
        /// closed, so callers that hold it open keep it open. With bAddAllEvents, an "&lt;All
        /// Events&gt;" entry with ID 0 goes first, but only when at least one event was found.
        /// </summary>
        public void GetEvents(List<EventInfo> lstEvents, HubInfo objHub, string strEventDate, bool bAddAllEvents = false)
        {
            lstEvents.Clear();
            bool bConnectSelf = false;
            // bConnectSelf records that this call opened the connection, and only then is it
            // closed at the end. If Connect fails, bConnectSelf stays false and the query's
            // failure is logged by the catch.
            if ((m_dbConn.State != System.Data.ConnectionState.Open) &&
                (Connect()))
                bConnectSelf = true;

            try
            {
                // Cleared because the shared command may still carry @eventDate or other
                // parameters from an earlier call.
                m_dbCommand.Parameters.Clear();
                string strWhere = getWhereHubSql(objHub, "");
                // For hub 3 and a date this produces WHERE (`hubID` = 3) AND (date = @eventDate).
                if (!String.IsNullOrEmpty(strEventDate))
                {
                    if (String.IsNullOrEmpty(strWhere))
                        strWhere = "WHERE ";
                    else
                        strWhere += " AND ";
                    strWhere += "(date = @eventDate)";
                    m_dbCommand.Parameters.AddWithValue("@eventDate", strEventDate);
                }
                m_dbCommand.CommandText = "SELECT ID, date, name, nameShort, notes, genericHeadshotMediaID " +
                    "FROM elc_event " + strWhere + " ORDER BY date DESC";

                using (MySqlDataReader dataReader = m_dbCommand.ExecuteReader())
                {
                    if (dataReader.HasRows)
                    {
                        while (dataReader.Read())
                        {
                            EventInfo objEvent = new EventInfo();
                            objEvent.ID = dataReader.GetInt32(0);
                            // A null date becomes DateTime.MinValue, so the event's date string is
                            // the year-one minimum rather than empty.
                            DateTime dateval = (dataReader.IsDBNull(1) ? DateTime.MinValue : dataReader.GetDateTime(1));
                            objEvent.date = dateval.ToString(DATEFMT);
                            objEvent.name = (dataReader.IsDBNull(2) ? String.Empty : dataReader.GetString(2));
                            objEvent.nameShort = (dataReader.IsDBNull(3) ? String.Empty : dataReader.GetString(3));
                            objEvent.notes = (dataReader.IsDBNull(4) ? String.Empty : dataReader.GetString(4));
                            objEvent.genericHeadshotMediaID = (dataReader.IsDBNull(5) ? 0 : dataReader.GetInt32(5));

                            lstEvents.Add(objEvent);
                        }
                    }

                    dataReader.Close();
                }
            }
            catch (Exception ex)
            {
                ErrorLog.LogError("DbSupport::GetEvents() failed. Reason: " + ex.Message);
            }

            if (bConnectSelf)
                Disconnect();

            // The pseudo event is added after the connection work and only to a non-empty list, so
            // an empty result stays empty.
            if (bAddAllEvents && (lstEvents.Count > 0))
            {
                EventInfo objEvent = new EventInfo();
                objEvent.ID = 0;
                objEvent.name = objEvent.nameShort = "<All Events>";
                lstEvents.Insert(0, objEvent);
            }
        }

        /// <summary>
        /// Loads one event by ID with the same column mapping as GetEvents; no hub condition
        /// applies. Returns null for IDs of 0 or less, when no row exists, or when the connection
        /// cannot be opened.
        /// </summary>
        public EventInfo GetEvent(int nEventID)
        {
            if (nEventID <= 0)
                return null;
            EventInfo objEvent = null;
            bool bConnectSelf = false;
            if ((m_dbConn.State != System.Data.ConnectionState.Open) &&
                (Connect()))
                bConnectSelf = true;

            // Checked again because Connect may have failed; in that case nothing is queried and
            // the failure is logged.
            if (m_dbConn.State == System.Data.ConnectionState.Open)
            {
                try
                {
                    m_dbCommand.CommandText = String.Format("SELECT ID, date, name, nameShort, notes, genericHeadshotMediaID " +
                        "FROM elc_event WHERE ID = {0}", nEventID);
                    using (MySqlDataReader dataReader = m_dbCommand.ExecuteReader())
                    {
                        if (dataReader.HasRows)
                        {
                            if (dataReader.Read())
                            {
                                objEvent = new EventInfo();
                                objEvent.ID = dataReader.GetInt32(0);
                                DateTime dateval = (dataReader.IsDBNull(1) ? DateTime.MinValue : dataReader.GetDateTime(1));
                                objEvent.date = dateval.ToString(DATEFMT);
                                objEvent.name = (dataReader.IsDBNull(2) ? String.Empty : dataReader.GetString(2));
                                objEvent.nameShort = (dataReader.IsDBNull(3) ? String.Empty : dataReader.GetString(3));
                                objEvent.notes = (dataReader.IsDBNull(4) ? String.Empty : dataReader.GetString(4));
                                objEvent.genericHeadshotMediaID = (dataReader.IsDBNull(5) ? 0 : dataReader.GetInt32(5));
                            }
                        }

                        dataReader.Close();
                    }
                }
                catch (Exception ex)
                {
                    ErrorLog.LogError(String.Format("DbSupport::GetEvent(ID={0}) failed. Reason: ", nEventID) + ex.Message);
                }
            }
            else
                ErrorLog.LogError(String.Format("DbSupport::GetEvent(ID={0}) failed. Reason: Unable to open connection to the Database.", nEventID));

            if (bConnectSelf)
                Disconnect();

            return objEvent;
        }

        /// <summary>
        /// Loads one contest playlist by ID, limited to the currently selected hub, and returns
        /// null when no row matches. The object gets only its name and dynamicPlaylistId;
        /// GetContestPlaylistItems loads its items. Pass bDoConnect false when the caller already
        /// has the connection open, as fillPlaylistItems does.
        /// </summary>
        public ContestPlaylist GetContestPlaylist(uint nPlaylistID, bool bDoConnect = true)
        {
            ContestPlaylist objPls = null;

            if (!bDoConnect || Connect())
            {
                try
                {
                    // Playlist 9 under hub 2 gives WHERE (`hubID` = 2) AND (ID = 9).
                    string strWhere = getHubSql(Globals.HubSelected, "");
                    if (String.IsNullOrEmpty(strWhere))
                        strWhere = String.Format("ID = {0}", nPlaylistID);
                    else
                        strWhere += String.Format(" AND (ID = {0})", nPlaylistID);
                    m_dbCommand.CommandText = "SELECT name, dynPlaylistId FROM elc_playlist WHERE " + strWhere;
                    using (MySqlDataReader dataReader = m_dbCommand.ExecuteReader())
                    {
                        if (dataReader.HasRows)
                        {
                            if (dataReader.Read())
                            {
                                objPls = new ContestPlaylist();
                                // The ID comes from the argument, not from the row, because the
                                // query does not select it.
                                objPls.ID = nPlaylistID;
                                objPls.name = (dataReader.IsDBNull(0) ? String.Empty : dataReader.GetString(0));
                                objPls.dynamicPlaylistId = (dataReader.IsDBNull(1) ? 0 : dataReader.GetInt32(1));
                            }
                        }

                        dataReader.Close();
                    }
                }
                catch (Exception ex)
                {
                    ErrorLog.LogError("DbSupport::GetContestPlaylist(PlaylistID) failed. Reason: " + ex.Message);
                }

                if (bDoConnect)
                    Disconnect();
            }

            return objPls;
        }

        /// <summary>
        /// Refills Globals.LstContestPlaylists with the contest playlists of the selected hub,
        /// sorted by name.
        /// </summary>
        public void GetContestPlaylists()
        {
            Globals.LstContestPlaylists.Clear();

            if (Connect())
            {
                try
                {
                    string strWhere = getWhereHubSql(Globals.HubSelected, "");
                    m_dbCommand.CommandText = "SELECT ID, name, dynPlaylistId FROM elc_playlist " + strWhere + " ORDER BY name ASC";
                    using (MySqlDataReader dataReader = m_dbCommand.ExecuteReader())
                    {
                        if (dataReader.HasRows)
                        {
                            while (dataReader.Read())
                            {
                                ContestPlaylist objPls = new ContestPlaylist();
                                // Read with GetUInt32 to fit the unsigned ID type that
                                // GetContestPlaylist also uses.
                                objPls.ID = dataReader.GetUInt32(0);
                                objPls.name = (dataReader.IsDBNull(1) ? String.Empty : dataReader.GetString(1));
                                objPls.dynamicPlaylistId = (dataReader.IsDBNull(2) ? 0 : dataReader.GetInt32(2));

                                Globals.LstContestPlaylists.Add(objPls);
                            }
                        }

                        dataReader.Close();
                    }
                }
                catch (Exception ex)
                {
                    ErrorLog.LogError("DbSupport::GetContestPlaylists() failed. Reason: " + ex.Message);
                }

                Disconnect();
            }
        }

        /// <summary>
        /// Appends the playlist's items to objPls.items in ascending priority without clearing the
        /// list first; GetContestPlaylistItems does the clearing. A non-empty lstItemIds limits the
        /// items to those whose contestID is in the list.
        /// </summary>
        public void FillContestPlaylistItems(ContestPlaylist objPls, List<int> lstItemIds = null, bool bDoConnect = true)
        {
            if (!bDoConnect || Connect())
            {
                bool bItemIdsForFiltering = ((lstItemIds != null) && (lstItemIds.Count > 0));

                try
                {
                    // The playlist ID is written as a quoted literal, which MySQL converts when
                    // comparing it with the numeric column.
                    string strWhere = String.Format("(playlistID = '{0}')", objPls.ID);
                    if (bItemIdsForFiltering)
                    {
                        // makeIDListCmdSet drops IDs of 0 or less, so [5, 0, 8] adds AND
                        // (contestID in (5,8)).
                        string strItemIds = makeIDListCmdSet(lstItemIds);
                        strWhere += " AND (contestID in " + strItemIds + ")";
                    }

                    m_dbCommand.CommandText = "SELECT ID, priority, contestID, playlistID " +
                                                "FROM elc_playlist_item WHERE " + strWhere + " ORDER BY priority ASC";

                    using (MySqlDataReader dataReader = m_dbCommand.ExecuteReader())
                    {
                        if (dataReader.HasRows)
                        {
                            while (dataReader.Read())
                            {
                                ContestPlaylistItem objItem = new ContestPlaylistItem();
                                objItem.ID = dataReader.GetInt32(0);
                                objItem.priority = (dataReader.IsDBNull(1) ? 0 : dataReader.GetInt32(1));
                                objItem.contestID = (dataReader.IsDBNull(2) ? 0 : dataReader.GetInt32(2));
                                objItem.playlistID = (dataReader.IsDBNull(3) ? 0 : dataReader.GetInt32(3));

                                objPls.items.Add(objItem);
                            }
                        }

                        dataReader.Close();
                    }
                }
                catch (Exception exc)
                {
                    string strExc = exc.Message;
                    ErrorLog.LogError("DbSupport::GetContestPlaylistItems(ContestPlaylist, DoConnect) failed. Reason: " + strExc);
                }

                if (bDoConnect)
                    Disconnect();
            }
        }

        /// <summary>
        /// Clears the items, then loads them through GetContestPlaylistItemsBlade when the playlist
        /// has a positive dynamicPlaylistId, or from elc_playlist_item through
        /// FillContestPlaylistItems otherwise. bDoConnect is passed on to whichever runs.
        /// </summary>
        public void GetContestPlaylistItems(ContestPlaylist objPls, bool bDoConnect = true)
        {
            objPls.items.Clear();
            if (objPls.dynamicPlaylistId > 0)
            {
                GetContestPlaylistItemsBlade(objPls, bDoConnect);
                return;
            }
            else
                FillContestPlaylistItems(objPls, null, bDoConnect);
        }

        /// <summary>
        /// Loads the contests of several events in one query through getContestsWithConditions,
        /// keyed on the positive event IDs; events with IDs 0, 12 and 15 give the condition
        /// (c.eventID in (12,15)). A null or empty event list returns an empty list without
        /// touching the database.
        /// </summary>
        public List<ContestInfo> GetContestsForEvents(List<EventInfo> lstEvents, ElectionSortOrder eOrder = ElectionSortOrder.ID, bool bSkipZeroVoteContests = false,
                                                        bool bIgnoreSummaries = false)
        {
            List<ContestInfo> lstContests = null;
            if ((lstEvents != null) && (lstEvents.Count > 0))
            {
                List<int> lstEventIds = new List<int>();
                foreach (EventInfo objEvent in lstEvents)
                {
                    if (objEvent.ID > 0)
                        lstEventIds.Add(objEvent.ID);
                }
                string strExtraCond = @"(c.eventID in " + makeIDListCmdSet(lstEventIds) + ")";
                lstContests = getContestsWithConditions(strExtraCond, eOrder, bSkipZeroVoteContests, bIgnoreSummaries);
            }
            else
                lstContests = new List<ContestInfo>();
            return lstContests;
        }

        /// <summary>
        /// Loads the contests of one event, or a wider set when no usable event is given. With no
        /// event, and with either a current date set or a non-global hub selected, it loads
        /// contests for all of Globals.LstEvents and returns null if that list is empty. Otherwise
        /// only the event and hub conditions apply.
        /// </summary>
        public List<ContestInfo> GetContests(EventInfo objEvent, ElectionSortOrder eOrder = ElectionSortOrder.ID, bool bSkipZeroVoteContests = false,
                                            bool bIgnoreSummaries = false)
        {
            List<ContestInfo> lstContests = null;

            // Globals.HubSelected.ID is read directly here, so HubSelected must already be set, as
            // GetHubs ensures.
            if (((objEvent == null) || (objEvent.ID < 1)) &&
                ((!String.IsNullOrEmpty(Globals.CurrentDate)) || (Globals.HubSelected.ID > 0)))
            {
                List<EventInfo> lstEvents = Globals.LstEvents;
                if ((lstEvents != null) && (lstEvents.Count > 0))
                    lstContests = GetContestsForEvents(lstEvents, eOrder, bSkipZeroVoteContests, bIgnoreSummaries);
                return lstContests;
            }

            // Reached with a valid event, or with no event while the date is empty and the global
            // hub is selected; in the latter case only the hub condition limits the contests.
            string strExtraCond = "";
            if ((objEvent != null) && (objEvent.ID > 0))
                strExtraCond = String.Format("(c.eventID = {0})", objEvent.ID);
            lstContests = getContestsWithConditions(strExtraCond, eOrder, bSkipZeroVoteContests, bIgnoreSummaries);

            return lstContests;
        }

        /// <summary>
        /// Collects the positive contest IDs of the playlist items and loads those contests,
        /// summaries included. The result comes back in getContestsWithConditions's order, not in
        /// item order.
        /// </summary>
        public List<ContestInfo> GetContests(List<ContestPlaylistItem> lstConPlsItems, ElectionSortOrder eOrder = ElectionSortOrder.None,
                                                bool bSkipZeroVoteContests = false)
        {
            List<int> lstContestIds = new List<int>();
            if (lstConPlsItems != null)
            {
                for (int nItemIdx = 0; nItemIdx < lstConPlsItems.Count; nItemIdx++)
                {
                    if (lstConPlsItems[nItemIdx].contestID > 0)
                        lstContestIds.Add(lstConPlsItems[nItemIdx].contestID);
                }
            }

            // If no item has a positive contest ID, no ID condition is added and every contest
            // under the selected hub is returned.
            return GetContests(lstContestIds, eOrder, bSkipZeroVoteContests, false);
        }

        /// <summary>
        /// Loads the contests whose IDs are in lstContestIDs; only positive IDs are used, via
        /// makeIDListCmdSet. A null or empty list adds no ID condition, so only the hub condition
        /// limits the result.
        /// </summary>
        public List<ContestInfo> GetContests(List<int> lstContestIDs, ElectionSortOrder eOrder = ElectionSortOrder.None, bool bSkipZeroVoteContests = false,
                                            bool bIgnoreSummaries = false)
        {
            string strExtraCond = "";
            if ((lstContestIDs != null) && (lstContestIDs.Count > 0))
                strExtraCond = @"(c.ID in " + makeIDListCmdSet(lstContestIDs) + ")";
            return getContestsWithConditions(strExtraCond, eOrder, bSkipZeroVoteContests, bIgnoreSummaries);
        }

        /// <summary>
        /// Builds and runs the shared contest query. It joins each contest to its event so the
        /// selected hub can be applied, then adds strExtraCond, an optional exclusion of summary
        /// contests and an optional filter that keeps only contests whose choices have votes. The
        /// connection is opened and closed only when it was closed, and a command of its own leaves
        /// the shared command's text and parameters untouched. Afterwards each contest's display
        /// name is filled and the list is sorted by district.
        /// </summary>
        private List<ContestInfo> getContestsWithConditions(string strExtraCond, ElectionSortOrder eOrder = ElectionSortOrder.ID, bool bSkipZeroVoteContests = false,
                                                        bool bIgnoreSummaries = false)
        {
            List<ContestInfo> lstContests = new List<ContestInfo>();
            bool bConnectSelf = false;
            if ((m_dbConn.State != System.Data.ConnectionState.Open) &&
                (Connect()))
                bConnectSelf = true;

            try
            {
                // The column order here is the order the reader below consumes by index; adding a
                // column means shifting those reads.
                string strQuery = @"SELECT c.ID, c.eventID, c.officeID, c.areaID, c.datafeedID, c.datafeedChar, c.pollsTotal, c.pollsReported, c.positions, c.votes,
					c.votesPrevious, c.votesPercent, c.votesPercentPrevious, c.eligibleVotes";
                string strHaving = "";
                // Hub 2 with the extra condition (c.ID in (4,9)) and bIgnoreSummaries gives WHERE
                // (e.`hubID` = 2) AND (c.ID in (4,9)) AND (c.isSummary = 0).
                string strWhere = getHubSql(Globals.HubSelected, "e");
                if (!String.IsNullOrEmpty(strExtraCond))
                    strWhere += " AND " + strExtraCond;
                if (bIgnoreSummaries)
                {
                    if (!String.IsNullOrEmpty(strWhere))
                        strWhere += " AND ";
                    strWhere += "(c.isSummary = 0)";
                }
                if (bSkipZeroVoteContests)
                {
                    // The subquery sums the votes of every choice of the contest into choiceVotes.
                    // MySQL lets HAVING refer to that alias without a GROUP BY, so contests whose
                    // choices total zero or NULL votes are dropped.
                    strQuery += @", (SELECT SUM(ch.votes) FROM elc_choice ch WHERE (ch.contestID = c.ID)) as choiceVotes";
                    strHaving = " HAVING (choiceVotes > 0)";
                }
                // LEFT JOIN keeps contests without a matching event row; their e.`hubID` is NULL,
                // so they match only the global hub's IS NULL condition.
                strQuery += " FROM elc_contest c LEFT JOIN elc_event e ON e.ID = c.eventID";
                if (!String.IsNullOrEmpty(strWhere))
                    strQuery += " WHERE " + strWhere;
                strQuery += strHaving;
                strQuery += " ORDER BY c.ID ASC";

                using (MySqlCommand cmdContests = new MySqlCommand(strQuery, m_dbConn))
                {
                    using (MySqlDataReader dataReader = cmdContests.ExecuteReader())
                    {
                        if (dataReader.HasRows)
                        {
                            int ival;
                            while (dataReader.Read())
                            {
                                ContestInfo objContest = new ContestInfo();
                                ival = 0;
                                objContest.ID = dataReader.GetInt32(ival); ival++;
                                objContest.eventID = (dataReader.IsDBNull(ival) ? 0 : dataReader.GetInt32(ival)); ival++;
                                objContest.officeID = (dataReader.IsDBNull(ival) ? 0 : dataReader.GetInt32(ival)); ival++;
                                objContest.areaID = (dataReader.IsDBNull(ival) ? 0 : dataReader.GetInt32(ival)); ival++;
                                objContest.datafeedID = (dataReader.IsDBNull(ival) ? 0 : dataReader.GetInt32(ival)); ival++;
                                objContest.datafeedStringID = (dataReader.IsDBNull(ival) ? String.Empty : dataReader.GetString(ival)); ival++;
                                objContest.pollsTotal = (uint)(dataReader.IsDBNull(ival) ? 0 : dataReader.GetUInt32(ival)); ival++;
                                objContest.pollsReported = (uint)(dataReader.IsDBNull(ival) ? 0 : dataReader.GetUInt32(ival)); ival++;
                                objContest.positions = (dataReader.IsDBNull(ival) ? 0 : dataReader.GetInt32(ival)); ival++;
                                objContest.totalVotes = (uint)(dataReader.IsDBNull(ival) ? 0 : dataReader.GetUInt32(ival)); ival++;
                                objContest.totalVotesPrevious = (uint)(dataReader.IsDBNull(ival) ? 0 : dataReader.GetUInt32(ival)); ival++;
                                objContest.votePct = (dataReader.IsDBNull(ival) ? 0 : dataReader.GetDouble(ival)); ival++;
                                objContest.votePreviousPct = (dataReader.IsDBNull(ival) ? 0 : dataReader.GetDouble(ival)); ival++;
                                objContest.eligibleVotes = (uint)(dataReader.IsDBNull(ival) ? 0 : dataReader.GetUInt32(ival)); ival++;

                                lstContests.Add(objContest);
                            }
                        }
                        dataReader.Close();
                    }
                }
            }
            catch (Exception exc)
            {
                ErrorLog.LogError("DbSupport::getContestsWithConditions(Cond, Order, SkipZeroVotesContests, IgnoreSummaries) failed. Reason: " + exc.Message);
            }

            if (bConnectSelf)
                Disconnect();

            // FillDisplayName runs on every contest after this method's own connection work is
            // done.
            if (lstContests.Count > 0)
            {
                for (int nConIdx = 0; nConIdx < lstContests.Count; nConIdx++)
                    lstContests[nConIdx].FillDisplayName(true);
            }

            // Sorting happens only with two or more contests when the first has a District. ALPHA
            // sorts by district name; every other order, ID and None included, sorts by
            // DistrictNum. Both use AlphanumComparator, and contests without a District get an
            // empty key. OrderBy is stable, so contests with equal keys keep the ascending ID
            // order from the query.
            if ((lstContests.Count > 1) && (lstContests[0].District != null))
            {
                if (eOrder == ElectionSortOrder.ALPHA)
                    lstContests = lstContests.OrderBy(x => x.District != null ? x.District.name : "", new AlphanumComparator()).ToList();
                else
                    lstContests = lstContests.OrderBy(x => x.District != null ? x.District.DistrictNum : "", new AlphanumComparator()).ToList();
            }

            return lstContests;
        }

        /// <summary>
        /// Converts the objects to IDs, using 0 for any null one, and defers to the ID overload.
        /// </summary>
        public ContestInfo GetContest(EventInfo objEvent, Office objOffice, District objDistrict)
        {
            int nEventID = (objEvent != null) ? objEvent.ID : 0;
            int nOfficeID = (objOffice != null) ? objOffice.ID : 0;
            int nDistrictID = (objDistrict != null) ? objDistrict.ID : 0;

            return GetContest(nEventID, nOfficeID, nDistrictID);
        }

        /// <summary>
        /// Finds a contest by office and/or area, optionally within one event. Returns null when
        /// both the office and area IDs are below 1 or when nothing matches. It calls Connect
        /// itself, whatever the connection's state.
        /// </summary>
        public ContestInfo GetContest(int nEventID, int nOfficeID, int nDistrictID)
        {
            if ((nOfficeID < 1) && (nDistrictID < 1))
                return null;
            ContestInfo objContest = null;

            if (Connect())
            {
                try
                {
                    string strQuery = "SELECT c.ID, c.eventID, c.officeID, c.areaID, c.datafeedID, c.datafeedChar, c.pollsTotal, c.pollsReported, c.positions, c.votes, c.votesPrevious, c.votesPercent, c.votesPercentPrevious, c.eligibleVotes, c.isSummary FROM elc_contest c WHERE ";
                    string strWhere = "";
                    // Office 3, area 0 and event 7 build (c.`officeID`=3) AND (c.`eventID`=7).
                    if (nOfficeID > 0)
                        strWhere += String.Format("(c.`officeID`={0})", nOfficeID);
                    if (nDistrictID > 0)
                    {
                        if (strWhere.Length > 0)
                            strWhere += @" AND ";
                        strWhere += String.Format("(c.`areaID`={0})", nDistrictID);
                    }
                    if (nEventID > 0)
                    {
                        if (strWhere.Length > 0)
                            strWhere += @" AND ";
                        strWhere += String.Format("(c.`eventID`={0})", nEventID);
                    }
                    strQuery += strWhere;
                    // Without an event, the same office and area can match contests in several
                    // events, so LIMIT 1 keeps one of them; there is no ORDER BY, so the server
                    // picks which. With an event, only the first row read is used.
                    if (nEventID < 1)
                        strQuery += " LIMIT 1";

                    m_dbCommand.CommandText = strQuery;
                    using (MySqlDataReader dataReader = m_dbCommand.ExecuteReader())
                    {
                        if (dataReader.HasRows)
                        {
                            if (dataReader.Read())
                            {
                                objContest = new ContestInfo();
                                Int32 ival = 0;
                                objContest.ID = dataReader.GetInt32(ival); ival++;
                                objContest.eventID = (dataReader.IsDBNull(ival) ? 0 : dataReader.GetInt32(ival)); ival++;
                                objContest.officeID = (dataReader.IsDBNull(ival) ? 0 : dataReader.GetInt32(ival)); ival++;
                                objContest.areaID = (dataReader.IsDBNull(ival) ? 0 : dataReader.GetInt32(ival)); ival++;
                                objContest.datafeedID = (dataReader.IsDBNull(ival) ? 0 : dataReader.GetInt32(ival)); ival++;
                                objContest.datafeedStringID = (dataReader.IsDBNull(ival) ? "" : dataReader.GetString(ival)); ival++;
                                objContest.pollsTotal = (uint)(dataReader.IsDBNull(ival) ? 0 : dataReader.GetUInt32(ival)); ival++;
                                objContest.pollsReported = (uint)(dataReader.IsDBNull(ival) ? 0 : dataReader.GetUInt32(ival)); ival++;
                                objContest.positions = (dataReader.IsDBNull(ival) ? 0 : dataReader.GetInt32(ival)); ival++;
                                objContest.totalVotes = (uint)(dataReader.IsDBNull(ival) ? 0 : dataReader.GetUInt32(ival)); ival++;
                                objContest.totalVotesPrevious = (uint)(dataReader.IsDBNull(ival) ? 0 : dataReader.GetUInt32(ival)); ival++;
                                objContest.votePct = (dataReader.IsDBNull(ival) ? 0 : dataReader.GetDouble(ival)); ival++;
                                objContest.votePreviousPct = (dataReader.IsDBNull(ival) ? 0 : dataReader.GetDouble(ival)); ival++;
                                objContest.eligibleVotes = (uint)(dataReader.IsDBNull(ival) ? 0 : dataReader.GetUInt32(ival)); ival++;
                                objContest.isSummary = (dataReader.IsDBNull(ival) ? false : dataReader.GetBoolean(ival)); ival++;
                            }
                        }
                        dataReader.Close();
                    }
                }
                catch (Exception ex)
                {
                    ErrorLog.LogError("DbSupport::GetContest(EventID, OfficeID, AreaID) failed. Reason: " + ex.Message);
                }
                Disconnect();
            }

            return objContest;
        }

        /// <summary>
        /// Loads a contest by its ID, including isSummary, which the list query does not read. Pass
        /// bDoConnect false when the connection is already open, as fillPlaylistItems does.
        /// </summary>
        public ContestInfo GetContest(int nContestID, bool bDoConnect = true)
        {
            if (nContestID < 1)
                return null;
            ContestInfo objContest = null;

            if (!bDoConnect || Connect())
            {
                try
                {
                    string strQuery = "SELECT c.ID, c.eventID, c.officeID, c.areaID, c.datafeedID, c.datafeedChar, c.pollsTotal, c.pollsReported, c.positions, c.votes, c.votesPrevious, c.votesPercent, c.votesPercentPrevious, c.eligibleVotes, c.isSummary FROM elc_contest c WHERE ";
                    strQuery += String.Format("(c.ID = {0})", nContestID);

                    m_dbCommand.CommandText = strQuery;
                    using (MySqlDataReader dataReader = m_dbCommand.ExecuteReader())
                    {
                        if (dataReader.HasRows)
                        {
                            // Every returned row is read and the last one is kept; with one row
                            // per ID that is simply the row.
                            while (dataReader.Read())
                            {
                                objContest = new ContestInfo();
                                Int32 ival = 0;
                                objContest.ID = dataReader.GetInt32(ival); ival++;
                                objContest.eventID = (dataReader.IsDBNull(ival) ? 0 : dataReader.GetInt32(ival)); ival++;
                                objContest.officeID = (dataReader.IsDBNull(ival) ? 0 : dataReader.GetInt32(ival)); ival++;
                                objContest.areaID = (dataReader.IsDBNull(ival) ? 0 : dataReader.GetInt32(ival)); ival++;
                                objContest.datafeedID = (dataReader.IsDBNull(ival) ? 0 : dataReader.GetInt32(ival)); ival++;
                                objContest.datafeedStringID = (dataReader.IsDBNull(ival) ? "" : dataReader.GetString(ival)); ival++;
                                objContest.pollsTotal = (uint)(dataReader.IsDBNull(ival) ? 0 : dataReader.GetUInt32(ival)); ival++;
                                objContest.pollsReported = (uint)(dataReader.IsDBNull(ival) ? 0 : dataReader.GetUInt32(ival)); ival++;
                                objContest.positions = (dataReader.IsDBNull(ival) ? 0 : dataReader.GetInt32(ival)); ival++;
                                objContest.totalVotes = (uint)(dataReader.IsDBNull(ival) ? 0 : dataReader.GetUInt32(ival)); ival++;
                                objContest.totalVotesPrevious = (uint)(dataReader.IsDBNull(ival) ? 0 : dataReader.GetUInt32(ival)); ival++;
                                objContest.votePct = (dataReader.IsDBNull(ival) ? 0 : dataReader.GetDouble(ival)); ival++;
                                objContest.votePreviousPct = (dataReader.IsDBNull(ival) ? 0 : dataReader.GetDouble(ival)); ival++;
                                objContest.eligibleVotes = (uint)(dataReader.IsDBNull(ival) ? 0 : dataReader.GetUInt32(ival)); ival++;
                                objContest.isSummary = (dataReader.IsDBNull(ival) ? false : dataReader.GetBoolean(ival)); ival++;
                            }
                        }
                        dataReader.Close();
                    }
                }
                catch (Exception ex)
                {
                    ErrorLog.LogError("DbSupport::GetContest(ContestID) failed. Reason: " + ex.Message);
                }

                if (bDoConnect)
                    Disconnect();
            }

            return objContest;
        }

        /// <summary>
        /// Lists the distinct offices contested in one event, sorted by office name. With no event
        /// it uses every event in Globals.LstEvents that has a positive ID. It returns an empty
        /// list without querying when Globals.LstEvents holds fewer than two entries. Because
        /// c.positions is part of the DISTINCT, an office contested with different position counts
        /// appears once per distinct count.
        /// </summary>
        public List<Office> GetOffices(EventInfo objEvent)
        {
            List<Office> lstOffices = new List<Office>();
            if (Globals.LstEvents.Count < 2)
                return lstOffices;

            bool bConnectSelf = false;
            if ((m_dbConn.State != System.Data.ConnectionState.Open) &&
                (Connect()))
                bConnectSelf = true;

            if (m_dbConn.State == System.Data.ConnectionState.Open)
            {
                try
                {
                    string strQuery = @"SELECT DISTINCT o.ID, o.name, o.nameShort, o.notes, c.positions FROM elc_office o, elc_contest c WHERE (c.officeID = o.ID)";
                    if (objEvent != null && objEvent.ID > 0)
                        strQuery += String.Format(" AND (c.eventID = {0})", objEvent.ID);
                    else
                    {
                        StringBuilder sbEvents = new StringBuilder();
                        foreach (EventInfo objEvt in Globals.LstEvents)
                        {
                            if (objEvt.ID > 0)
                            {
                                if (sbEvents.Length > 0)
                                    sbEvents.Append(",");
                                sbEvents.Append(objEvt.ID.ToString());
                            }
                        }
                        // LstEvents with IDs 0, 4 and 6 gives AND (c.eventID IN (4,6)); the 0
                        // entry is skipped.
                        strQuery += " AND (c.eventID IN (" + sbEvents.ToString() + "))";
                    }

                    m_dbCommand.CommandText = strQuery+" ORDER BY o.name ASC";

                    using (MySqlDataReader dataReader = m_dbCommand.ExecuteReader())
                    {
                        if (dataReader.HasRows)
                        {
                            while (dataReader.Read())
                            {
                                Office objOffice = new Office();
                                objOffice.ID = dataReader.GetInt32(0);
                                objOffice.name = (dataReader.IsDBNull(1) ? String.Empty : dataReader.GetString(1));
                                objOffice.nameShort = (dataReader.IsDBNull(2) ? String.Empty : dataReader.GetString(2));
                                objOffice.notes = (dataReader.IsDBNull(3) ? String.Empty : dataReader.GetString(3));
                                // A null positions count is taken as 1.
                                objOffice.positions = (dataReader.IsDBNull(4) ? 1 : dataReader.GetInt32(4));

                                lstOffices.Add(objOffice);
                            }
                        }

                        dataReader.Close();
                    }
                }
                catch (Exception ex)
                {
                    ErrorLog.LogError("DbSupport::GetOffices(Event) failed. Reason: " + ex.Message);
                }
            }
            else
                ErrorLog.LogError("DbSupport::GetOffices(Event) failed. Reason: Unable to open connection to the Database.");

            if (bConnectSelf)
                Disconnect();

            return lstOffices;
        }

        /// <summary>
        /// Lists areas paired with their contests: one District per matching contest row, with
        /// polls and datafeed values taken from the contest. A positive event ID sets the scope.
        /// Otherwise a non-null objHub switches to a join with elc_event that applies
        /// Globals.HubSelected's condition, not objHub's, plus the optional date. An office and
        /// bIgnoreSummaries narrow the set further, and eOrder chooses name-first or datafeed-first
        /// ordering.
        /// </summary>
        public List<District> GetDistricts(HubInfo objHub, EventInfo objEvent, string strEventDate, Office objOffice,
                                            ElectionSortOrder eOrder = ElectionSortOrder.ALPHA, bool bIgnoreSummaries = false)
        {
            List<District> lstDistricts = new List<District>();

            if (Connect())
            {
                try
                {
                    // Cleared because @eventDate may be added below and the shared command keeps
                    // parameters between calls.
                    m_dbCommand.Parameters.Clear();
                    bool bSkipHub = false;
                    string strWhereClause = String.Empty;
                    if (objEvent != null && objEvent.ID > 0)
                        strWhereClause = String.Format("(c.eventID = {0})", objEvent.ID);
                    else if (objHub != null)
                    {
                        // bSkipHub marks that elc_event e must be joined, because the hub and date
                        // conditions refer to e.
                        bSkipHub = true;
                        string strHubSql = getHubSql(Globals.HubSelected, "e");
                        if (!String.IsNullOrEmpty(strHubSql))
                            strWhereClause = "(" + strHubSql + ") AND ";
                        // Hub 2 and a date give ((e.`hubID` = 2)) AND (c.eventID = e.ID) AND
                        // (e.date = @eventDate).
                        strWhereClause += "(c.eventID = e.ID)";
                        if (!String.IsNullOrEmpty(strEventDate))
                        {
                            strWhereClause += " AND (e.date = @eventDate)";
                            m_dbCommand.Parameters.AddWithValue("@eventDate", strEventDate);
                        }
                    }

                    // With no event and a null hub, this can be the first condition, hence the
                    // length check before adding AND.
                    if (objOffice != null && objOffice.ID > 0)
                    {
                        if (strWhereClause.Length > 0)
                            strWhereClause += " AND ";
                        strWhereClause += String.Format("(c.officeID = {0})", objOffice.ID);
                    }

                    if (bIgnoreSummaries)
                    {
                        if (strWhereClause.Length > 0)
                            strWhereClause += " AND ";
                        strWhereClause += "(c.isSummary = 0)";
                    }

                    string strQuery = "SELECT a.ID, a.name, a.nameShort, a.notes, c.pollsReported, c.pollsTotal, c.datafeedID, c.datafeedChar, c.ID FROM elc_area a, elc_contest c";
                    if (bSkipHub)
                        strQuery += ", elc_event e";
                    strQuery += " WHERE (c.areaID = a.ID)";
                    if (strWhereClause.Length > 0)
                        strQuery += " AND " + strWhereClause;
                    // ALPHA sorts by area name first; any other order sorts by numeric datafeed
                    // ID, then datafeed character code, then name.
                    strQuery += " ORDER BY " + (eOrder == ElectionSortOrder.ALPHA ? "a.name ASC, c.datafeedID ASC, c.datafeedChar ASC"
                                                                                  : "c.datafeedID ASC, c.datafeedChar ASC, a.name ASC");

                    m_dbCommand.CommandText = strQuery;

                    using (MySqlDataReader dataReader = m_dbCommand.ExecuteReader())
                    {
                        if (dataReader.HasRows)
                        {
                            while (dataReader.Read())
                            {
                                District objDistrict = new District();
                                Int32 ival = 0;
                                objDistrict.ID = dataReader.GetInt32(ival); ival++;
                                // A null area name falls back to the area ID as text, and
                                // lineName1 copies whatever name results.
                                objDistrict.name = (dataReader.IsDBNull(ival) ? objDistrict.ID.ToString() : dataReader.GetString(ival)); ival++;
                                objDistrict.nameShort = (dataReader.IsDBNull(ival) ? "" : dataReader.GetString(ival)); ival++;
                                objDistrict.notes = (dataReader.IsDBNull(ival) ? "" : dataReader.GetString(ival)); ival++;
                                objDistrict.pollsReported = (uint)(dataReader.IsDBNull(ival) ? 0 : dataReader.GetUInt32(ival)); ival++;
                                objDistrict.pollsTotal = (uint)(dataReader.IsDBNull(ival) ? 0 : dataReader.GetUInt32(ival)); ival++;
                                objDistrict.datafeedId = (dataReader.IsDBNull(ival) ? 0 : dataReader.GetInt32(ival)); ival++;
                                objDistrict.datafeedChar = (dataReader.IsDBNull(ival) ? String.Empty : dataReader.GetString(ival)); ival++;
                                objDistrict.contestID = (dataReader.IsDBNull(ival) ? 0 : dataReader.GetInt32(ival)); ival++;
                                objDistrict.lineName1 = objDistrict.name;
                                // DistrictNum prefers a positive datafeed ID, then the datafeed
                                // character code, then the area ID. A datafeedID of 0 with
                                // datafeedChar "12B" gives "12B"; when both are empty, area 42
                                // gives "42".
                                objDistrict.DistrictNum = objDistrict.datafeedId > 0 ? objDistrict.datafeedId.ToString() : objDistrict.datafeedChar;
                                if (String.IsNullOrEmpty(objDistrict.DistrictNum))
                                    objDistrict.DistrictNum = objDistrict.ID.ToString();

                                lstDistricts.Add(objDistrict);
                            }
                        }

                        dataReader.Close();
                    }
                }
                catch (Exception ex)
                {
                    ErrorLog.LogError("DbSupport::GetDistricts(Hub, Event, Office, Order) failed. Reason: " + ex.Message);
                }

                Disconnect();
            }

            return lstDistricts;
        }

        /// <summary>
        /// Returns the area with its contest data, limited to one event when nEventID is positive.
        /// Returns null when no contest matches or the connection cannot be opened. When several
        /// contests match, the first row read is used.
        /// </summary>
        public District GetDistrictForEventArea(int nEventID, int nAreaID)
        {
            District objDistrict = null;
            bool bConnectSelf = false;
            if ((m_dbConn.State != System.Data.ConnectionState.Open) &&
                (Connect()))
                bConnectSelf = true;

            if (m_dbConn.State == System.Data.ConnectionState.Open)
            {
                try
                {
                    string strQuery = @"SELECT a.ID, a.name, a.nameShort, a.notes, c.pollsReported, c.pollsTotal, c.datafeedID, c.datafeedChar, c.ID 
                                        FROM elc_area a, elc_contest c WHERE (c.areaID = a.ID) AND ";
                    strQuery += String.Format("(a.ID = {0})", nAreaID);
                    if (nEventID > 0)
                        strQuery += String.Format(" AND (c.eventID = {0})", nEventID);

                    m_dbCommand.CommandText = strQuery;
                    using (MySqlDataReader dataReader = m_dbCommand.ExecuteReader())
                    {
                        if (dataReader.HasRows)
                        {
                            if (dataReader.Read())
                            {
                                objDistrict = new District();
                                Int32 ival = 0;
                                objDistrict.ID = dataReader.GetInt32(ival); ival++;
                                objDistrict.name = (dataReader.IsDBNull(ival) ? objDistrict.ID.ToString() : dataReader.GetString(ival)); ival++;
                                objDistrict.nameShort = (dataReader.IsDBNull(ival) ? String.Empty : dataReader.GetString(ival)); ival++;
                                objDistrict.notes = (dataReader.IsDBNull(ival) ? String.Empty : dataReader.GetString(ival)); ival++;
                                objDistrict.pollsReported = (uint)(dataReader.IsDBNull(ival) ? 0 : dataReader.GetUInt32(ival)); ival++;
                                objDistrict.pollsTotal = (uint)(dataReader.IsDBNull(ival) ? 0 : dataReader.GetUInt32(ival)); ival++;
                                objDistrict.datafeedId = (dataReader.IsDBNull(ival) ? 0 : dataReader.GetInt32(ival)); ival++;
                                objDistrict.datafeedChar = (dataReader.IsDBNull(ival) ? "" : dataReader.GetString(ival)); ival++;
                                objDistrict.contestID = (dataReader.IsDBNull(ival) ? 0 : dataReader.GetInt32(ival)); ival++;
                                objDistrict.lineName1 = objDistrict.name;
                                objDistrict.DistrictNum = objDistrict.datafeedId > 0 ? objDistrict.datafeedId.ToString() : objDistrict.datafeedChar;
                                if (String.IsNullOrEmpty(objDistrict.DistrictNum))
                                    objDistrict.DistrictNum = objDistrict.ID.ToString();
                            }

                            dataReader.Close();
                        }
                    }
                }
                catch (Exception ex)
                {
                    ErrorLog.LogError(String.Format("DbSupport::GetDistrictForEventArea(EventID={0}, ID={1}) failed. Reason: ", nEventID, nAreaID) + ex.Message);
                }
            }
            else
                ErrorLog.LogError(String.Format("DbSupport::GetDistrictForEventArea(EventID={0}, ID={1}) failed. Reason: Unable to open connection to the Database.", nEventID, nAreaID));

            if (bConnectSelf)
                Disconnect();

            return objDistrict;
        }

        /// <summary>
        /// Same lookup as GetDistrictForEventArea without the event filter; the area comes back
        /// with the polls and datafeed values of whichever of its contests is read first.
        /// </summary>
        public District GetDistrict(int nAreaID)
        {
            District objDistrict = null;
            bool bConnectSelf = false;
            if ((m_dbConn.State != System.Data.ConnectionState.Open) &&
                (Connect()))
                bConnectSelf = true;

            if (m_dbConn.State == System.Data.ConnectionState.Open)
            {
                try
                {
                    string strQuery = "SELECT a.ID, a.name, a.nameShort, a.notes, c.pollsReported, c.pollsTotal, c.datafeedID, c.datafeedChar, c.ID " +
                                        "FROM elc_area a, elc_contest c WHERE (c.areaID = a.ID) AND a.ID = " + nAreaID.ToString();

                    m_dbCommand.CommandText = strQuery;
                    using (MySqlDataReader dataReader = m_dbCommand.ExecuteReader())
                    {
                        if (dataReader.HasRows)
                        {
                            if (dataReader.Read())
                            {
                                objDistrict = new District();
                                Int32 ival = 0;
                                objDistrict.ID = dataReader.GetInt32(ival); ival++;
                                objDistrict.name = (dataReader.IsDBNull(ival) ? objDistrict.ID.ToString() : dataReader.GetString(ival)); ival++;
                                objDistrict.nameShort = (dataReader.IsDBNull(ival) ? String.Empty : dataReader.GetString(ival)); ival++;
                                objDistrict.notes = (dataReader.IsDBNull(ival) ? String.Empty : dataReader.GetString(ival)); ival++;
                                objDistrict.pollsReported = (uint)(dataReader.IsDBNull(ival) ? 0 : dataReader.GetUInt32(ival)); ival++;
                                objDistrict.pollsTotal = (uint)(dataReader.IsDBNull(ival) ? 0 : dataReader.GetUInt32(ival)); ival++;
                                objDistrict.datafeedId = (dataReader.IsDBNull(ival) ? 0 : dataReader.GetInt32(ival)); ival++;
                                objDistrict.datafeedChar = (dataReader.IsDBNull(ival) ? "" : dataReader.GetString(ival)); ival++;
                                objDistrict.contestID = (dataReader.IsDBNull(ival) ? 0 : dataReader.GetInt32(ival)); ival++;
                                objDistrict.lineName1 = objDistrict.name;
                                objDistrict.DistrictNum = objDistrict.datafeedId > 0 ? objDistrict.datafeedId.ToString() : objDistrict.datafeedChar;
                                if (String.IsNullOrEmpty(objDistrict.DistrictNum))
                                    objDistrict.DistrictNum = objDistrict.ID.ToString();
                            }

                            dataReader.Close();
                        }
                    }
                }
                catch (Exception ex)
                {
                    ErrorLog.LogError(String.Format("DbSupport::GetDistrict(ID={0}) failed. Reason: ", nAreaID) + ex.Message);
                }
            }
            else
                ErrorLog.LogError(String.Format("DbSupport::GetDistrict(ID={0}) failed. Reason: Unable to open connection to the Database.", nAreaID));

            if (bConnectSelf)
                Disconnect();

            return objDistrict;
        }

        /// <summary>
        /// Builds a District from one row of GetDistrictsResults's dataset and relies on that
        /// query's column aliases (areaID, areaName, partyID and so on). The row's party becomes
        /// electedParty only when its ID is positive. DistrictNum uses the same fallback as the
        /// reader-based loaders: a positive datafeed ID, then the datafeed character code, then the
        /// area ID.
        /// </summary>
        private District getDistrictFromDataTableRow(DataRow drowDistrict)
        {
            District objDistrict = new District();
            objDistrict.ID = Globals.ConvToInt(drowDistrict["areaID"]);
            objDistrict.name = Globals.ConvToString(drowDistrict["areaName"]);
            objDistrict.nameShort = Globals.ConvToString(drowDistrict["areaNameShort"]);
            objDistrict.pollsReported = Globals.ConvToUInt(drowDistrict["pollsReported"]);
            objDistrict.pollsTotal = Globals.ConvToUInt(drowDistrict["pollsTotal"]);
            objDistrict.contestID = Globals.ConvToInt(drowDistrict["contestID"]);
            objDistrict.datafeedId = Globals.ConvToInt(drowDistrict["datafeedID"]);
            objDistrict.datafeedChar = Globals.ConvToString(drowDistrict["datafeedChar"]);

            objDistrict.lineName1 = objDistrict.name;
            objDistrict.DistrictNum = objDistrict.datafeedId > 0 ? objDistrict.datafeedId.ToString() : objDistrict.datafeedChar;
            if (String.IsNullOrEmpty(objDistrict.DistrictNum))
                objDistrict.DistrictNum = objDistrict.ID.ToString();

            Party objParty = new Party();
            objParty.ID = Globals.ConvToInt(drowDistrict["partyID"]);
            objParty.partyLong = Globals.ConvToString(drowDistrict["partyName"]);
            objParty.party = Globals.ConvToString(drowDistrict["partyNameShort"]);
            objParty.partyAlt = Globals.ConvToString(drowDistrict["partyAltName"]);
            objDistrict.electedParty = (objParty.ID > 0 ? objParty : null);

            return objDistrict;
        }

        /// <summary>
        /// Works out which party each listed contest's area goes to: the party of the first elected
        /// candidate if there is one, otherwise the party of the top vote-getter. It returns one
        /// District per decided contest with that party in electedParty; contests that no row
        /// decides add nothing. The query fills the shared m_ds through m_adapter, and the loop
        /// walks its rows contest by contest.
        /// </summary>
        public List<District> GetDistrictsResults(List<ContestInfo> lstContests, ElectionSortOrder eOrder = ElectionSortOrder.ID)
        {
            List<District> lstDistricts = new List<District>();
            if ((lstContests == null) || (lstContests.Count < 1))
                return lstDistricts;
            bool bConnectSelf = false;
            if ((m_dbConn.State != System.Data.ConnectionState.Open) &&
                (Connect()))
                bConnectSelf = true;

            if (m_dbConn.State == System.Data.ConnectionState.Open)
            {
                try
                {
                    // The joins drop choices whose candidate has no matching party row. Ordering
                    // by contest, then elected first, then votes descending puts each contest's
                    // deciding row first.
                    string strQuery = @"SELECT a.ID as areaID, a.name as areaName, a.nameShort as areaNameShort, c.pollsReported, c.pollsTotal, c.datafeedID, c.datafeedChar, 
                                        c.ID as contestID, p.ID as partyID, p.name as partyName, p.nameShort as partyNameShort, p.altName as partyAltName, ch.elected, ch.votes 
                                        FROM elc_area a, elc_contest c, elc_choice ch, elc_candidate cnd, elc_party p 
                                        WHERE (c.areaID = a.ID) AND (ch.contestID = c.ID) AND (ch.candidateID = cnd.ID) AND (cnd.partyID = p.ID)";
                    // The subquery keeps only contests that have an elected choice or a positive
                    // vote total, so contests without results produce no rows.
                    strQuery += @" AND (c.ID IN (SELECT c.ID FROM elc_contest c, elc_choice ch 
					                            WHERE (ch.contestID = c.ID)";
                    if (lstContests != null)
                    {
                        // A single contest uses an equality test; several contests use an IN list
                        // of their positive IDs.
                        if (lstContests.Count > 1)
                            strQuery += @" AND (c.ID IN " + makeContestsCmdSet(lstContests) + ")";
                        else if (lstContests.Count > 0)
                            strQuery += String.Format(" AND (c.ID = {0})", lstContests[0].ID);
                    }
                    strQuery += " GROUP BY c.ID HAVING (SUM(ch.elected) > 0) OR (SUM(ch.votes) > 0)))";
                    strQuery += " ORDER BY c.ID, ch.elected DESC, ch.votes DESC";

                    m_dbCommand.CommandText = strQuery;

                    m_adapter.SelectCommand = m_dbCommand;
                    // Clearing removes rows left by an earlier fill, including GetPartyTotals's,
                    // so only this query's rows are read from Tables[0].
                    m_ds.Clear();
                    m_adapter.Fill(m_ds);
                    // Per-contest state: nLastContId detects a new contest, bElected marks a
                    // contest already decided by an elected row, nMaxVotes holds the best vote
                    // count so far and objDistrict the pending leader.
                    int nLastContId = -1;
                    bool bElected = false;
                    int nMaxVotes = 0;
                    int nLastIdx = -1;
                    District objDistrict = null;
                    DataRowCollection drows = m_ds.Tables[0].Rows;
                    for (int nRow = 0; nRow < drows.Count; nRow++)
                    {
                        object objContId = drows[nRow]["contestID"];
                        int nContId = 0;
                        if ((objContId == null) || (objContId == System.DBNull.Value))
                        {
                            ErrorLog.LogWarning("DbSupport::GetDistrictsResults(List<Contest>): ContestID is null for row " + nRow.ToString());
                            continue;
                        }
                        nContId = Convert.ToInt32(objContId);
                        // At the start of a new contest, the previous contest's pending leader is
                        // stored before the state is reset.
                        if (nContId != nLastContId)
                        {
                            if (objDistrict != null)
                                lstDistricts.Add(objDistrict);
                            nLastContId = nContId;
                            bElected = false;
                            nMaxVotes = 0;
                            nLastIdx = -1;
                            objDistrict = null;
                        }

                        // Once an elected row has decided a contest, its remaining rows are
                        // skipped.
                        if (!bElected)
                        {
                            object objElected = drows[nRow]["elected"];
                            if ((objElected != null) && (objElected != System.DBNull.Value))
                            {
                                bElected = Convert.ToBoolean(objElected);
                                // Elected rows sort first, so an elected choice is seen before any
                                // vote-based leader is stored. Its district is added at once and
                                // no pending leader remains for the contest.
                                if (bElected)
                                {
                                    District objDistrictElected = getDistrictFromDataTableRow(drows[nRow]);
                                    lstDistricts.Add(objDistrictElected);
                                    continue;
                                }
                            }

                            // If we are the party accumulating the highest vote count
                            // and not dealing with a vote tie, save away this result

                            if ((nMaxVotes <= 0) || (nRow <= (nLastIdx + 1)))
                            {
                                // While no positive vote count has been recorded for the contest,
                                // the row's party and votes are read; with votes in descending
                                // order, the first row with votes becomes the pending leader. For
                                // example, rows with 900 votes for party A and then 500 for party
                                // B in one contest make A's district the pending leader.
                                object objPartyId = drows[nRow]["partyID"];
                                if ((objPartyId == null) || (objPartyId == System.DBNull.Value))
                                {
                                    ErrorLog.LogWarning("DbSupport::GetDistrictsResults(List<Contest>): PartyID is null for ContestID=" + nContId.ToString());
                                    continue;
                                }
                                int nPartyId = Convert.ToInt32(objPartyId);

                                int nVotes = 0;
                                object objVotes = drows[nRow]["votes"];
                                if ((objVotes == null) || (objVotes == System.DBNull.Value))
                                {
                                    ErrorLog.LogWarning("DbSupport::GetDistrictsResults(List<Contest>): Votes is null for ContestID=" + nContId.ToString());
                                    continue;
                                }
                                nVotes = Convert.ToInt32(objVotes);
                                // A larger count replaces the pending leader with this row's
                                // district.
                                if (nVotes > nMaxVotes)
                                {
                                    nMaxVotes = nVotes;
                                    objDistrict = getDistrictFromDataTableRow(drows[nRow]);
                                }
                                else if (nVotes == nMaxVotes)
                                {
                                    // A tie leaves no leading district for this contest
                                    if (objDistrict != null)
                                        objDistrict = null;
                                }
                            }
                        }
                    }
                    // No following row triggers storing for the last contest, so its pending
                    // leader is added after the loop.
                    if (objDistrict != null)
                        lstDistricts.Add(objDistrict);
                }
                catch (Exception exc)
                {
                    ErrorLog.LogError("DbSupport::GetDistrictsResults(List<Contest>) failed. Reason: " + exc.Message);
                }
            }
            else
                ErrorLog.LogError("DbSupport::GetDistrictsResults(List<Contest>) failed. Reason: Unable to open connection to the Database.");

            if (bConnectSelf)
                Disconnect();

            return lstDistricts;
        }

        /// <summary>
        /// Counts distinct areaID values without querying; contests in areas 3, 3 and 5 give 2, and
        /// a null list gives 0.
        /// </summary>
        public int GetDistrictsCount(List<ContestInfo> lstContests)
        {
            return lstContests?.Select(contest => contest.areaID).Distinct().Count() ?? 0;
        }

        /// <summary>
        /// Returns null, not an empty list, for a null contest; otherwise loads the contest's
        /// candidates through GetCandidatesForContest with the given sort type.
        /// </summary>
        public List<Candidate> GetCandidates(ContestInfo objContest, ResultsSortTypeInfo objSortType = null)
        {
            return objContest == null ? null : GetCandidatesForContest(objContest.ID, objSortType);
        }

        /// <summary>
        /// Converts the objects to IDs, using 0 for null ones, and calls the ID overload with the
        /// default sort type.
        /// </summary>
        public List<Candidate> GetCandidates(EventInfo objEvent, Office objOffice, District objDistrict)
        {
            int nEventID = (objEvent != null) ? objEvent.ID : 0;
            int nOfficeID = (objOffice != null) ? objOffice.ID : 0;
            int nDistrictID = (objDistrict != null) ? objDistrict.ID : 0;

            return GetCandidates(nEventID, nOfficeID, nDistrictID);
        }

        /// <summary>
        /// Loads the candidates of every contest that matches the given event, office and area;
        /// each filter applies only when its ID is positive. Rows come most votes first, then by
        /// last name. The method then attaches each candidate's party and, if any candidate has a
        /// party, re-sorts the list by objResSortType. When all three IDs are below 1 it returns an
        /// empty list without a query.
        /// </summary>
        public List<Candidate> GetCandidates(int nEventID, int nOfficeID, int nAreaID, ResultsSortTypeInfo objResSortType = null)
        {
            List<Candidate> lstCands = new List<Candidate>();
            if ((nEventID < 1) && (nOfficeID < 1) && (nAreaID < 1))
                return lstCands;
            bool bParties = false;
            bool bNoParties = false;

            if (Connect())
            {
                try
                {
                    String strExtraCond = "(ch.contestID = c.ID) AND (ch.candidateID = cnd.ID)";
                    if (nEventID > 0)
                        strExtraCond += String.Format(" AND (c.eventID = {0})", nEventID);
                    if (nOfficeID > 0)
                        strExtraCond += String.Format(" AND (c.officeID = {0})", nOfficeID);
                    if (nAreaID > 0)
                        strExtraCond += String.Format(" AND (c.areaID = {0})", nAreaID);

                    // The column order is the index order read below. ch.`ignore` is appended only
                    // when Init found that column, and its read below is conditional in the same
                    // way.
                    String strQuery = "SELECT cnd.ID, c.areaID, c.ID, ch.ID, cnd.lastName, cnd.firstName, ch.incumbent, ch.acclaimed, ch.elected, ch.votes, ch.votesPrevious, ch.votes2, ch.votes2Previous, ch.votesPercent, ch.votesPercentPrevious, cnd.notes, cnd.partyID, cnd.headshotMediaID, c.eventID";
                    if (m_bUseIgnoreChoice)
                        strQuery += ", ch.`ignore`";
                    strQuery += " FROM elc_candidate cnd, elc_contest c, elc_choice ch";
                    strQuery += " WHERE " + strExtraCond + " ORDER BY ch.votes DESC, cnd.lastname ASC";
                    bool bVotesForSomeone = false;
                    int nIncumbent = -1;

                    m_dbCommand.CommandText = strQuery;
                    using (MySqlDataReader dataReader = m_dbCommand.ExecuteReader())
                    {
                        if (dataReader.HasRows)
                        {
                            while (dataReader.Read())
                            {
                                Candidate objCand = new Candidate();

                                int ival = 0;
                                objCand.ID = (dataReader.IsDBNull(ival) ? 0 : dataReader.GetInt32(ival)); ival++;
                                objCand.areaID = (dataReader.IsDBNull(ival) ? 0 : dataReader.GetInt32(ival)); ival++;
                                objCand.contestID = (dataReader.IsDBNull(ival) ? 0 : dataReader.GetInt32(ival)); ival++;
                                objCand.choiceID = (dataReader.IsDBNull(ival) ? 0 : dataReader.GetInt32(ival)); ival++;
                                objCand.lastname = (dataReader.IsDBNull(ival) ? String.Empty : dataReader.GetString(ival)); ival++;
                                objCand.firstname = (dataReader.IsDBNull(ival) ? String.Empty : dataReader.GetString(ival)); ival++;
                                objCand.incumbent = (dataReader.IsDBNull(ival) ? false : dataReader.GetBoolean(ival)); ival++;
                                objCand.acclaimed = (dataReader.IsDBNull(ival) ? false : dataReader.GetBoolean(ival)); ival++;
                                objCand.elected = (dataReader.IsDBNull(ival) ? false : dataReader.GetBoolean(ival)); ival++;
                                objCand.votes = (dataReader.IsDBNull(ival) ? 0 : dataReader.GetInt32(ival)); ival++;
                                objCand.votesPrevious = (dataReader.IsDBNull(ival) ? 0 : dataReader.GetInt32(ival)); ival++;
                                objCand.votes2 = (dataReader.IsDBNull(ival) ? 0 : dataReader.GetInt32(ival)); ival++;
                                objCand.votes2Previous = (dataReader.IsDBNull(ival) ? 0 : dataReader.GetInt32(ival)); ival++;
                                objCand.votePct = (dataReader.IsDBNull(ival) ? 0 : dataReader.GetDouble(ival)); ival++;
                                objCand.votePreviousPct = (dataReader.IsDBNull(ival) ? 0 : dataReader.GetDouble(ival)); ival++;
                                objCand.info = (dataReader.IsDBNull(ival) ? String.Empty : dataReader.GetString(ival)); ival++;
                                objCand.partyID = (dataReader.IsDBNull(ival) ? 0 : dataReader.GetInt32(ival)); ival++;
                                objCand.headshotMediaID = (dataReader.IsDBNull(ival) ? 0 : dataReader.GetInt32(ival)); ival++;
                                objCand.eventID = (dataReader.IsDBNull(ival) ? 0 : dataReader.GetInt32(ival)); ival++;
                                if (m_bUseIgnoreChoice)
                                {
                                    objCand.ignore = (dataReader.IsDBNull(ival) ? false : dataReader.GetBoolean(ival)); ival++;
                                }

                                if (!(bVotesForSomeone) && (objCand.votes > 0))
                                    bVotesForSomeone = true;

                                // nIncumbent ends as the list index of the last incumbent read.
                                if (objCand.incumbent)
                                    nIncumbent = lstCands.Count;

                                // bParties records whether any candidate has a party; only then
                                // are parties looked up and the list re-sorted.
                                if (objCand.partyID > 0)
                                {
                                    if (!(bParties))
                                        bParties = true;
                                }
                                else
                                {
                                    if (!(bNoParties))
                                        bNoParties = true;
                                }

                                lstCands.Add(objCand);
                            }
                        }
                        dataReader.Close();
                    }

                    // With IncumbentFirstIfNoResults set and no candidate holding a vote yet, the
                    // incumbent moves to the front; an incumbent already at index 0 needs no move.
                    // Example: [A, B (incumbent), C] with zero votes becomes [B, A, C].
                    if ((Globals.IncumbentFirstIfNoResults) && (!bVotesForSomeone) && (nIncumbent > 0) && (nIncumbent < lstCands.Count))
                    {
                        Candidate objCand = lstCands[nIncumbent];
                        lstCands.RemoveAt(nIncumbent);
                        lstCands.Insert(0, objCand);
                    }
                }
                catch (Exception ex)
                {
                    ErrorLog.LogError("DbSupport::GetCandidates(eventID, officeID, areaID) failed. Reason: " + ex.Message);
                }

                // Parties are looked up after the reader closes but while the connection is still
                // open, so GetParty gets bDoConnect false; it checks the Globals party cache
                // before querying.
                if (bParties)
                {
                    for (int nCandIdx = 0; nCandIdx < lstCands.Count; nCandIdx++)
                    {
                        Party objCandParty = GetParty(lstCands[nCandIdx].partyID, false);
                        if (objCandParty != null)
                        {
                            lstCands[nCandIdx].partyCode = objCandParty.party;
                            lstCands[nCandIdx].party = objCandParty;
                        }
                    }

                    // A null sort type means ResultsSortTypeInfo.ResultsDesc, which
                    // GetDbResultsSortTypes sets. ResultsDesc, and any type not tested below,
                    // keeps the query's votes-descending order.
                    if (objResSortType == null)
                        objResSortType = ResultsSortTypeInfo.ResultsDesc;
                    // Candidates without a party sort with order 9 and empty party names. Each
                    // branch builds a new list, so the list returned is not the one filled above.
                    if (objResSortType.IsType("PartyOrderAsc"))
                        lstCands = lstCands.OrderBy(c => c.party != null ? c.party.partyOrder : 9).ThenBy(c => c.party != null ? c.party.party : "").ThenBy(c => c.party != null ? c.party.partyLong : "").ToList();
                    else if (objResSortType.IsType("LastnameAsc"))
                        lstCands = lstCands.OrderBy(c => c.lastname).ThenBy(c => c.firstname).ThenBy(c => c.party != null ? c.party.partyOrder : 9).ToList();
                    else if (objResSortType.IsType("NameAsc"))
                        lstCands = lstCands.OrderBy(c => c.firstname).ThenBy(c => c.lastname).ThenBy(c => c.party != null ? c.party.partyOrder : 9).ToList();
                    else if (objResSortType.IsType("PartyShortAsc"))
                        lstCands = lstCands.OrderBy(c => c.party != null ? c.party.party : "").ThenBy(c => c.party != null ? c.party.partyOrder : 9).ToList();
                    else if (objResSortType.IsType("PartyNameAsc"))
                        lstCands = lstCands.OrderBy(c => c.party != null ? c.party.partyLong : "").ThenBy(c => c.party != null ? c.party.partyOrder : 9).ToList();
                }

                Disconnect();
            }

            return lstCands;
        }

        /// <summary>
        /// Loads one candidate per choice ID, in list order, with a separate query for each
        /// positive ID. IDs below 1 and IDs without matching rows add nothing, so the result can be
        /// shorter than the input and positions need not line up. Each candidate's choiceID comes
        /// from the input list. Parties are attached afterwards when any candidate has one; there
        /// is no sorting.
        /// </summary>
        public List<Candidate> GetCandidatesFromChoiceIDs(List<int> lstChoiceIDs, bool bDoConnect = true)
        {
            List<Candidate> lstCands = new List<Candidate>();

            bool bParties = false;
            if (!bDoConnect || Connect())
            {
                bool bSomeRetrieved = false;
                for (int nChoiceIdx = 0; nChoiceIdx < lstChoiceIDs.Count; nChoiceIdx++)
                {
                    // Zero entries are the gaps that GetCandidatesForPlaylistItem inserts for
                    // unused numbers; they are skipped here.
                    if (lstChoiceIDs[nChoiceIdx] < 1)
                        continue;

                    // Each choice has its own try, so a failing query is logged and the remaining
                    // IDs are still read.
                    try
                    {
                        string strExtraCond = String.Format("(ch.ID = {0}) AND (ch.contestID = c.ID) AND (ch.candidateID = cnd.ID)", lstChoiceIDs[nChoiceIdx]);
                        string strQuery = "SELECT cnd.lastName, cnd.firstName, ch.incumbent, ch.acclaimed, ch.elected, ch.votes, ch.votesPrevious, ch.votes2, ch.votes2Previous, ch.votesPercent, ch.votesPercentPrevious, cnd.notes, cnd.partyID, cnd.ID, cnd.headshotMediaID, c.areaID, c.ID, c.eventID";
                        if (m_bUseIgnoreChoice)
                            strQuery += ", ch.`ignore`";
                        strQuery += " FROM elc_candidate cnd, elc_contest c, elc_choice ch";
                        strQuery += " WHERE " + strExtraCond + " ORDER BY ch.votes DESC, cnd.lastname ASC";

                        m_dbCommand.CommandText = strQuery;
                        using (MySqlDataReader dataReader = m_dbCommand.ExecuteReader())
                        {
                            if (dataReader.HasRows)
                            {
                                while (dataReader.Read())
                                {
                                    Candidate objCand = new Candidate();
                                    objCand.choiceID = lstChoiceIDs[nChoiceIdx];

                                    int ival = 0;
                                    // lastName and firstName are read without null checks, unlike
                                    // the other text columns.
                                    objCand.lastname = dataReader.GetString(ival); ival++;
                                    objCand.firstname = dataReader.GetString(ival); ival++;
                                    objCand.incumbent = (dataReader.IsDBNull(ival) ? false : dataReader.GetBoolean(ival)); ival++;
                                    objCand.acclaimed = (dataReader.IsDBNull(ival) ? false : dataReader.GetBoolean(ival)); ival++;
                                    objCand.elected = (dataReader.IsDBNull(ival) ? false : dataReader.GetBoolean(ival)); ival++;
                                    objCand.votes = (dataReader.IsDBNull(ival) ? 0 : dataReader.GetInt32(ival)); ival++;
                                    objCand.votesPrevious = (dataReader.IsDBNull(ival) ? 0 : dataReader.GetInt32(ival)); ival++;
                                    objCand.votes2 = (dataReader.IsDBNull(ival) ? 0 : dataReader.GetInt32(ival)); ival++;
                                    objCand.votes2Previous = (dataReader.IsDBNull(ival) ? 0 : dataReader.GetInt32(ival)); ival++;
                                    objCand.votePct = (dataReader.IsDBNull(ival) ? 0 : dataReader.GetDouble(ival)); ival++;
                                    objCand.votePreviousPct = (dataReader.IsDBNull(ival) ? 0 : dataReader.GetDouble(ival)); ival++;
                                    objCand.info = (dataReader.IsDBNull(ival) ? String.Empty : dataReader.GetString(ival)); ival++;
                                    objCand.partyID = (dataReader.IsDBNull(ival) ? 0 : dataReader.GetInt32(ival)); ival++;
                                    objCand.ID = (dataReader.IsDBNull(ival) ? 0 : dataReader.GetInt32(ival)); ival++;
                                    objCand.headshotMediaID = (dataReader.IsDBNull(ival) ? 0 : dataReader.GetInt32(ival)); ival++;
                                    objCand.areaID = (dataReader.IsDBNull(ival) ? 0 : dataReader.GetInt32(ival)); ival++;
                                    objCand.contestID = (dataReader.IsDBNull(ival) ? 0 : dataReader.GetInt32(ival)); ival++;
                                    objCand.eventID = (dataReader.IsDBNull(ival) ? 0 : dataReader.GetInt32(ival)); ival++;
                                    if (m_bUseIgnoreChoice)
                                    {
                                        objCand.ignore = (dataReader.IsDBNull(ival) ? false : dataReader.GetBoolean(ival)); ival++;
                                    }
                                    lstCands.Add(objCand);
                                    if (!bParties && (objCand.partyID > 0))
                                        bParties = true;
                                }
                            }
                            // Set as soon as any query completes, even one with no rows; together
                            // with bParties it gates the party lookup.
                            bSomeRetrieved = true;
                            dataReader.Close();
                        }
                    }
                    catch (Exception ex)
                    {
                        ErrorLog.LogError("DbSupport::GetCandidatesFromChoiceIDs(List<ChoiceIDs>) failed for choiceID=" + lstChoiceIDs[nChoiceIdx].ToString() + ". Reason: " + ex.Message);
                    }
                }

                if (bParties && bSomeRetrieved)
                {
                    for (int nCandIdx = 0; nCandIdx < lstCands.Count; nCandIdx++)
                    {
                        // bDoConnect is false because the connection, whether the caller's or the
                        // one opened above, must stay open until the end of this method.
                        Party objCandParty = GetParty(lstCands[nCandIdx].partyID, false);
                        if (objCandParty != null)
                        {
                            lstCands[nCandIdx].partyCode = objCandParty.party;
                            lstCands[nCandIdx].party = objCandParty;
                        }
                    }
                }

                if (bDoConnect)
                    Disconnect();
            }

            return lstCands;
        }

        /// <summary>
        /// Loads one contest's candidates with the same column mapping, incumbent handling, party
        /// lookup and sorting as the event/office/area overload. IDs below 1 return an empty list.
        /// GetCandidates(ContestInfo) and FillCandidateVotePct reach the database through this
        /// method.
        /// </summary>
        public List<Candidate> GetCandidatesForContest(int nContestID, ResultsSortTypeInfo objResSortType = null)
        {
            List<Candidate> lstCands = new List<Candidate>();
            if (nContestID < 1)
                return lstCands;
            bool bParties = false;
            bool bNoParties = false;

            if (Connect())
            {
                try
                {
                    // The contest filter is on ch.contestID; c is joined only for the area and
                    // event columns.
                    String strExtraCond = String.Format("(ch.contestID = {0}) AND (ch.contestID = c.ID) AND (ch.candidateID = cnd.ID)", nContestID);

                    String strQuery = "SELECT cnd.ID, c.areaID, c.ID, ch.ID, cnd.lastName, cnd.firstName, ch.incumbent, ch.acclaimed, ch.elected, ch.votes, ch.votesPrevious, ch.votes2, ch.votes2Previous, ch.votesPercent, ch.votesPercentPrevious, cnd.notes, cnd.partyID, cnd.headshotMediaID, c.eventID";
                    if (m_bUseIgnoreChoice)
                        strQuery += ", ch.`ignore`";
                    strQuery += " FROM elc_candidate cnd, elc_contest c, elc_choice ch";
                    strQuery += " WHERE " + strExtraCond + " ORDER BY ch.votes DESC, cnd.lastname ASC";
                    bool bVotesForSomeone = false;
                    int nIncumbent = -1;

                    m_dbCommand.CommandText = strQuery;
                    using (MySqlDataReader dataReader = m_dbCommand.ExecuteReader())
                    {
                        if (dataReader.HasRows)
                        {
                            while (dataReader.Read())
                            {
                                Candidate objCand = new Candidate();

                                int ival = 0;
                                objCand.ID = (dataReader.IsDBNull(ival) ? 0 : dataReader.GetInt32(ival)); ival++;
                                objCand.areaID = (dataReader.IsDBNull(ival) ? 0 : dataReader.GetInt32(ival)); ival++;
                                objCand.contestID = (dataReader.IsDBNull(ival) ? 0 : dataReader.GetInt32(ival)); ival++;
                                objCand.choiceID = (dataReader.IsDBNull(ival) ? 0 : dataReader.GetInt32(ival)); ival++;
                                objCand.lastname = (dataReader.IsDBNull(ival) ? String.Empty : dataReader.GetString(ival)); ival++;
                                objCand.firstname = (dataReader.IsDBNull(ival) ? String.Empty : dataReader.GetString(ival)); ival++;
                                objCand.incumbent = (dataReader.IsDBNull(ival) ? false : dataReader.GetBoolean(ival)); ival++;
                                objCand.acclaimed = (dataReader.IsDBNull(ival) ? false : dataReader.GetBoolean(ival)); ival++;
                                objCand.elected = (dataReader.IsDBNull(ival) ? false : dataReader.GetBoolean(ival)); ival++;
                                objCand.votes = (dataReader.IsDBNull(ival) ? 0 : dataReader.GetInt32(ival)); ival++;
                                objCand.votesPrevious = (dataReader.IsDBNull(ival) ? 0 : dataReader.GetInt32(ival)); ival++;
                                objCand.votes2 = (dataReader.IsDBNull(ival) ? 0 : dataReader.GetInt32(ival)); ival++;
                                objCand.votes2Previous = (dataReader.IsDBNull(ival) ? 0 : dataReader.GetInt32(ival)); ival++;
                                objCand.votePct = (dataReader.IsDBNull(ival) ? 0 : dataReader.GetDouble(ival)); ival++;
                                objCand.votePreviousPct = (dataReader.IsDBNull(ival) ? 0 : dataReader.GetDouble(ival)); ival++;
                                objCand.info = (dataReader.IsDBNull(ival) ? String.Empty : dataReader.GetString(ival)); ival++;
                                objCand.partyID = (dataReader.IsDBNull(ival) ? 0 : dataReader.GetInt32(ival)); ival++;
                                objCand.headshotMediaID = (dataReader.IsDBNull(ival) ? 0 : dataReader.GetInt32(ival)); ival++;
                                objCand.eventID = (dataReader.IsDBNull(ival) ? 0 : dataReader.GetInt32(ival)); ival++;
                                if (m_bUseIgnoreChoice)
                                {
                                    objCand.ignore = (dataReader.IsDBNull(ival) ? false : dataReader.GetBoolean(ival)); ival++;
                                }

                                if (!(bVotesForSomeone) && (objCand.votes > 0))
                                    bVotesForSomeone = true;

                                if (objCand.incumbent)
                                    nIncumbent = lstCands.Count;

                                if (objCand.partyID > 0)
                                {
                                    if (!(bParties))
                                        bParties = true;
                                }
                                else
                                {
                                    if (!(bNoParties))
                                        bNoParties = true;
                                }

                                lstCands.Add(objCand);
                            }
                        }
                        dataReader.Close();
                    }

                    // Same incumbent-first rule as the other overload. It runs before the party
                    // sort, so any sort type other than ResultsDesc reorders the list again.
                    if ((Globals.IncumbentFirstIfNoResults) && (!bVotesForSomeone) && (nIncumbent > 0) && (nIncumbent < lstCands.Count))
                    {
                        Candidate objCand = lstCands[nIncumbent];
                        lstCands.RemoveAt(nIncumbent);
                        lstCands.Insert(0, objCand);
                    }
                }
                catch (Exception ex)
                {
                    ErrorLog.LogError("DbSupport::GetCandidatesForContest(contestID) failed. Reason: " + ex.Message);
                }

                if (bParties)
                {
                    for (int nCandIdx = 0; nCandIdx < lstCands.Count; nCandIdx++)
                    {
                        Party objCandParty = GetParty(lstCands[nCandIdx].partyID, false);
                        if (objCandParty != null)
                        {
                            lstCands[nCandIdx].partyCode = objCandParty.party;
                            lstCands[nCandIdx].party = objCandParty;
                        }
                    }

                    if (objResSortType == null)
                        objResSortType = ResultsSortTypeInfo.ResultsDesc;
                    if (objResSortType.IsType("PartyOrderAsc"))
                        lstCands = lstCands.OrderBy(c => c.party != null ? c.party.partyOrder : 9).ThenBy(c => c.party != null ? c.party.party : "").ThenBy(c => c.party != null ? c.party.partyLong : "").ToList();
                    else if (objResSortType.IsType("LastnameAsc"))
                        lstCands = lstCands.OrderBy(c => c.lastname).ThenBy(c => c.firstname).ThenBy(c => c.party != null ? c.party.partyOrder : 9).ToList();
                    else if (objResSortType.IsType("NameAsc"))
                        lstCands = lstCands.OrderBy(c => c.firstname).ThenBy(c => c.lastname).ThenBy(c => c.party != null ? c.party.partyOrder : 9).ToList();
                    else if (objResSortType.IsType("PartyShortAsc"))
                        lstCands = lstCands.OrderBy(c => c.party != null ? c.party.party : "").ThenBy(c => c.party != null ? c.party.partyOrder : 9).ToList();
                    else if (objResSortType.IsType("PartyNameAsc"))
                        lstCands = lstCands.OrderBy(c => c.party != null ? c.party.partyLong : "").ThenBy(c => c.party != null ? c.party.partyOrder : 9).ToList();
                }

                Disconnect();
            }

            return lstCands;
        }

        /// <summary>
        /// Loads candidates for one area, or for every area when nDistrictID is negative,
        /// optionally only in events on a given date. Unlike the other loaders it joins elc_party,
        /// so candidates without a matching party row are left out. It orders by votes, then main
        /// parties, party order and last name, and takes parties only from the Globals cache.
        /// strDate must be non-null; an empty string means no date filter.
        /// </summary>
        public List<Candidate> GetCandidatesForDistrict(int nDistrictID, string strDate)
        {
            List<Candidate> lstCands = new List<Candidate>();

            if (Connect())
            {
                try
                {
                    m_dbCommand.Parameters.Clear();
                    String strExtraCond = @"(ch.contestID = c.ID) AND (ch.candidateID = cnd.ID) AND (cnd.partyID = p.ID)";
                    if (strDate.Length > 0)
                    {
                        strExtraCond += " AND (e.date = @eventDate) AND (c.eventID = e.ID)";
                        m_dbCommand.Parameters.AddWithValue("@eventDate", strDate);
                    }
                    // 0 is a valid filter value here and matches areaID 0; only negative IDs drop
                    // the area condition.
                    if (nDistrictID >= 0)
                        strExtraCond += String.Format(" AND (c.areaID = {0})", nDistrictID);

                    String strQuery = @"SELECT cnd.lastName, cnd.firstName, ch.votes, ch.votesPrevious, ch.votes2, ch.votes2Previous, ch.votesPercent, ch.votesPercentPrevious, ch.elected, ch.incumbent, p.nameShort, p.ID as partyID, cnd.notes, cnd.ID, cnd.headshotMediaID, c.areaID, c.eventID";
                    if (m_bUseIgnoreChoice)
                        strQuery += ", ch.`ignore`";
                    strQuery += " FROM elc_candidate cnd" + (strDate.Length > 0 ? ", elc_event e" : "") + ", elc_contest c, elc_choice ch, elc_party p";
                    strQuery += " WHERE " + strExtraCond + " ORDER BY ch.votes DESC, p.main DESC, p.`order` ASC, cnd.lastname ASC";
                    bool bVotesForSomeone = false;
                    int nIncumbent = -1;

                    m_dbCommand.CommandText = strQuery;
                    using (MySqlDataReader dataReader = m_dbCommand.ExecuteReader())
                    {
                        if (dataReader.HasRows)
                        {
                            while (dataReader.Read())
                            {
                                Candidate objCand = new Candidate();

                                int ival = 0;
                                // lastName, firstName, votes, elected, incumbent and areaID are
                                // read without null checks; partyCode comes from p.nameShort.
                                objCand.lastname = dataReader.GetString(ival); ival++;
                                objCand.firstname = dataReader.GetString(ival); ival++;
                                objCand.votes = dataReader.GetInt32(ival); ival++;
                                objCand.votesPrevious = (dataReader.IsDBNull(ival) ? 0 : dataReader.GetInt32(ival)); ival++;
                                objCand.votes2 = (dataReader.IsDBNull(ival) ? 0 : dataReader.GetInt32(ival)); ival++;
                                objCand.votes2Previous = (dataReader.IsDBNull(ival) ? 0 : dataReader.GetInt32(ival)); ival++;
                                objCand.votePct = (dataReader.IsDBNull(ival) ? 0 : dataReader.GetDouble(ival)); ival++;
                                objCand.votePreviousPct = (dataReader.IsDBNull(ival) ? 0 : dataReader.GetDouble(ival)); ival++;
                                objCand.elected = dataReader.GetBoolean(ival); ival++;
                                objCand.incumbent = dataReader.GetBoolean(ival); ival++;
                                objCand.partyCode = (dataReader.IsDBNull(ival) ? string.Empty : dataReader.GetString(ival)); ival++;
                                objCand.partyID = (dataReader.IsDBNull(ival) ? 0 : dataReader.GetInt32(ival)); ival++;
                                objCand.info = (dataReader.IsDBNull(ival) ? string.Empty : dataReader.GetString(ival)); ival++;
                                objCand.ID = (dataReader.IsDBNull(ival) ? 0 : dataReader.GetInt32(ival)); ival++;
                                objCand.headshotMediaID = (dataReader.IsDBNull(ival) ? 0 : dataReader.GetInt32(ival)); ival++;
                                objCand.areaID = dataReader.GetInt32(ival); ival++;
                                objCand.eventID = (dataReader.IsDBNull(ival) ? 0 : dataReader.GetInt32(ival)); ival++;
                                if (m_bUseIgnoreChoice)
                                {
                                    objCand.ignore = (dataReader.IsDBNull(ival) ? false : dataReader.GetBoolean(ival)); ival++;
                                }

                                if (!(bVotesForSomeone) && (objCand.votes > 0))
                                    bVotesForSomeone = true;

                                if (objCand.incumbent)
                                    nIncumbent = lstCands.Count;

                                lstCands.Add(objCand);
                            }
                        }
                        dataReader.Close();
                    }

                    // Parties come only from Globals.GetPartyFromID, with no database fallback
                    // such as GetParty has.
                    if (lstCands.Count > 0)
                    {
                        foreach (Candidate objCand in lstCands)
                        {
                            if (objCand.partyID > 0)
                                objCand.party = Globals.GetPartyFromID(objCand.partyID);
                        }
                    }

                    if ((Globals.IncumbentFirstIfNoResults) && (!bVotesForSomeone) && (nIncumbent > 0) && (nIncumbent < lstCands.Count))
                    {
                        Candidate objCand = lstCands[nIncumbent];
                        lstCands.RemoveAt(nIncumbent);
                        lstCands.Insert(0, objCand);
                    }
                }
                catch (Exception ex)
                {
                    ErrorLog.LogError("DbSupport::GetCandidatesForDistrict(areaID, Date) failed. Reason: " + ex.Message);
                }

                Disconnect();
            }

            return lstCands;
        }

        /// <summary>
        /// Loads a candidate together with the choice data of the first matching contest row, takes
        /// ID from the argument, and attaches the party through GetParty while the connection is
        /// open. Returns null when the candidate has no choice in any contest. A candidate with
        /// choices in several contests yields several rows, and without an ORDER BY only the first
        /// one read is used.
        /// </summary>
        public Candidate GetCandidate(int nCandID)
        {
            Candidate objCand = null;

            if (Connect())
            {
                try
                {
                    string strExtraCond = String.Format("(cnd.ID = {0})", nCandID) + " AND (ch.contestID = c.ID) AND (ch.candidateID = cnd.ID)";
                    string strQuery = "SELECT cnd.lastName, cnd.firstName, ch.incumbent, ch.acclaimed, ch.elected, ch.votes, ch.votesPrevious, ch.votes2, ch.votes2Previous, ch.votesPercent, ch.votesPercentPrevious, cnd.notes, cnd.partyID, cnd.headshotMediaID, ch.ID, c.areaID, c.ID, c.eventID";
                    if (m_bUseIgnoreChoice)
                        strQuery += ", ch.`ignore`";
                    strQuery += " FROM elc_candidate cnd, elc_contest c, elc_choice ch";
                    strQuery += " WHERE " + strExtraCond;

                    m_dbCommand.CommandText = strQuery;
                    using (MySqlDataReader dataReader = m_dbCommand.ExecuteReader())
                    {
                        if (dataReader.HasRows)
                        {
                            if (dataReader.Read())
                            {
                                objCand = new Candidate();
                                objCand.ID = nCandID;

                                int ival = 0;
                                objCand.lastname = dataReader.GetString(ival); ival++;
                                objCand.firstname = dataReader.GetString(ival); ival++;
                                objCand.incumbent = (dataReader.IsDBNull(ival) ? false : dataReader.GetBoolean(ival)); ival++;
                                objCand.acclaimed = (dataReader.IsDBNull(ival) ? false : dataReader.GetBoolean(ival)); ival++;
                                objCand.elected = (dataReader.IsDBNull(ival) ? false : dataReader.GetBoolean(ival)); ival++;
                                objCand.votes = (dataReader.IsDBNull(ival) ? 0 : dataReader.GetInt32(ival)); ival++;
                                objCand.votesPrevious = (dataReader.IsDBNull(ival) ? 0 : dataReader.GetInt32(ival)); ival++;
                                objCand.votes2 = (dataReader.IsDBNull(ival) ? 0 : dataReader.GetInt32(ival)); ival++;
                                objCand.votes2Previous = (dataReader.IsDBNull(ival) ? 0 : dataReader.GetInt32(ival)); ival++;
                                objCand.votePct = (dataReader.IsDBNull(ival) ? 0 : dataReader.GetDouble(ival)); ival++;
                                objCand.votePreviousPct = (dataReader.IsDBNull(ival) ? 0 : dataReader.GetDouble(ival)); ival++;
                                objCand.info = (dataReader.IsDBNull(ival) ? String.Empty : dataReader.GetString(ival)); ival++;
                                objCand.partyID = (dataReader.IsDBNull(ival) ? 0 : dataReader.GetInt32(ival)); ival++;
                                objCand.headshotMediaID = (dataReader.IsDBNull(ival) ? 0 : dataReader.GetInt32(ival)); ival++;
                                objCand.choiceID = (dataReader.IsDBNull(ival) ? 0 : dataReader.GetInt32(ival)); ival++;
                                objCand.areaID = (dataReader.IsDBNull(ival) ? 0 : dataReader.GetInt32(ival)); ival++;
                                objCand.contestID = (dataReader.IsDBNull(ival) ? 0 : dataReader.GetInt32(ival)); ival++;
                                objCand.eventID = (dataReader.IsDBNull(ival) ? 0 : dataReader.GetInt32(ival)); ival++;
                                if (m_bUseIgnoreChoice)
                                {
                                    objCand.ignore = (dataReader.IsDBNull(ival) ? false : dataReader.GetBoolean(ival)); ival++;
                                }
                            }
                        }
                        dataReader.Close();
                    }
                }
                catch (Exception ex)
                {
                    ErrorLog.LogError(String.Format("DbSupport::GetCandidate(candID={0}) failed. Reason: ", nCandID) + ex.Message);
                }

                if ((objCand != null) && (objCand.partyID > 0))
                {
                    Party objCandParty = GetParty(objCand.partyID, false);
                    if (objCandParty != null)
                    {
                        objCand.partyCode = objCandParty.party;
                        objCand.party = objCandParty;
                    }
                }

                Disconnect();
            }

            return objCand;
        }

        /// <summary>
        /// Writes the candidate's headshot blob from the media table to disk. Returns the path
        /// written, or an empty string when there is no headshot, the blob is empty, or anything
        /// fails. The file extension comes from the media row's ext column, or from
        /// Globals.HeadshotsExt when that is null, and replaces strFile's extension when it
        /// differs.
        /// </summary>
        public string GetCandHeadshotFile(int nCandID, string strFile)
        {
            bool bSaved = false;
            if (Connect())
            {
                try
                {
                    m_dbCommand.CommandText = String.Format("SELECT media, Length(media), `ext` FROM media m, elc_candidate cnd WHERE (cnd.ID = {0}) AND (cnd.headshotMediaID = m.ID) AND (media IS NOT NULL)", nCandID);
                    using (MySqlDataReader dataReader = m_dbCommand.ExecuteReader())
                    {
                        if (dataReader.HasRows)
                        {
                            dataReader.Read();

                            // Length(media) gives the blob size in bytes; it is read as unsigned,
                            // cast, and sizes the buffer that GetBytes fills in one call.
                            Int32 iSize = (Int32)dataReader.GetUInt32(1);
                            if (iSize > 0)
                            {
                                byte[] barray = new byte[iSize];
                                dataReader.GetBytes(0, 0, barray, 0, iSize);
                                string strExt = (dataReader.IsDBNull(2) ? Globals.HeadshotsExt : dataReader.GetString(2));
                                if (strExt.StartsWith(@"."))
                                    strExt = strExt.Substring(1);
                                // A strFile ending in 12.png with ext ".jpg" becomes 12.jpg in the
                                // same directory. A name that already ends in jpg, compared
                                // case-insensitively, is kept as it is.
                                if (!(strFile.EndsWith(strExt, StringComparison.OrdinalIgnoreCase)))
                                    strFile = Path.Combine(Path.GetDirectoryName(strFile), Path.GetFileNameWithoutExtension(strFile) + @"." + strExt);
                                File.WriteAllBytes(strFile, barray);

                                bSaved = true;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    ErrorLog.LogError(String.Format("DbSupport::GetCandHeadshotFile(ID={0}, '{1}') failed. Reason: ", nCandID, strFile) + ex.Message);
                }

                Disconnect();
            }

            // The returned path can differ from the strFile passed in because of the extension
            // change.
            return (bSaved ? strFile : "");
        }

        /// <summary>
        /// Returns nVotes as a percentage of nTotalVotes, rounded to four decimals and capped at
        /// 100, or 0 when either count is zero. For example, 2 of 3 votes gives 66.6667, and 150 of
        /// 100 gives 100.
        /// </summary>
        private double calcCandVotePct(uint nVotes, uint nTotalVotes)
        {
            double votePct = 0;

            if ((nVotes > 0) && (nTotalVotes > 0))
            {
                votePct = Math.Round((((double)nVotes) / ((double)nTotalVotes) * 100), 4);
                if (votePct > 100)
                    votePct = 100;
            }

            return votePct;
        }

        /// <summary>
        /// Fills missing vote percentages for one contest's candidates for four counts: votes,
        /// votesPrevious, votes2 and votes2Previous. A count is filled only when some candidate has
        /// votes of that kind and no such candidate already has a positive percentage, so
        /// percentages from the database stay as they are. For votes and votesPrevious the total
        /// comes from the contest when it has one, otherwise from the candidates' sum. After
        /// computing, any shortfall below 100 goes to the candidate with the fewest positive votes.
        /// A null contest hands the list to FillCandidateVotePct, which groups by contest and calls
        /// back here.
        /// </summary>
        public void FillContestCandidatesVotePcts(List<Candidate> lstCands, ContestInfo objContest)
        {
            if (objContest == null)
            {
                FillCandidateVotePct(lstCands);
                return;
            }

            if (lstCands == null || lstCands.Count < 1)
                return;

            // The bFill flags start true and turn false as soon as a candidate with votes of that
            // kind shows a positive percentage. The bHave flags record that at least one candidate
            // has such votes.
            bool bFillVotePct = true;
            bool bFillVotePreviousPct = true;
            bool bFillVote2Pct = true;
            bool bFillVote2PreviousPct = true;
            bool bHaveVotes = false;
            bool bHaveVotesPrevious = false;
            bool bHaveVotes2 = false;
            bool bHaveVotes2Previous = false;

            for (int nCandIdx = 0; nCandIdx < lstCands.Count; nCandIdx++)
            {
                if (bFillVotePct)
                {
                    if (lstCands[nCandIdx].votes > 0)
                    {
                        if (lstCands[nCandIdx].votePct > 0)
                            bFillVotePct = false;
                        else if (!bHaveVotes)
                            bHaveVotes = true;
                    }
                }

                if (bFillVotePreviousPct)
                {
                    if (lstCands[nCandIdx].votesPrevious > 0)
                    {
                        if (lstCands[nCandIdx].votePreviousPct > 0)
                            bFillVotePreviousPct = false;
                        else if (!bHaveVotesPrevious)
                            bHaveVotesPrevious = true;
                    }
                }

                if (bFillVote2Pct)
                {
                    if (lstCands[nCandIdx].votes2 > 0)
                    {
                        if (lstCands[nCandIdx].vote2Pct > 0)
                            bFillVote2Pct = false;
                        else if (!bHaveVotes2)
                            bHaveVotes2 = true;
                    }
                }

                if (bFillVote2PreviousPct)
                {
                    if (lstCands[nCandIdx].votes2Previous > 0)
                    {
                        if (lstCands[nCandIdx].vote2PreviousPct > 0)
                            bFillVote2PreviousPct = false;
                        else if (!bHaveVotes2Previous)
                            bHaveVotes2Previous = true;
                    }
                }

                // Once every kind is ruled out there is nothing left to fill, so the scan stops
                // early.
                if (!(bFillVotePct || bFillVotePreviousPct || bFillVote2Pct || bFillVote2PreviousPct))
                    return;
            }

            // A kind without any votes has nothing to compute and is dropped as well; a contest
            // without previous results, for example, fills only its current percentages.
            if (bFillVotePct && !bHaveVotes)
                bFillVotePct = false;
            if (bFillVotePreviousPct && !bHaveVotesPrevious)
                bFillVotePreviousPct = false;
            if (bFillVote2Pct && !bHaveVotes2)
                bFillVote2Pct = false;
            if (bFillVote2PreviousPct && !bHaveVotes2Previous)
                bFillVote2PreviousPct = false;
            if (!(bFillVotePct || bFillVotePreviousPct || bFillVote2Pct || bFillVote2PreviousPct))
                return;

            // The bCalc flags say whether a total must be summed from the candidates. They start
            // equal to the fill flags and are cleared below when the contest supplies the total.
            bool bCalcVotesPct = bFillVotePct;
            bool bCalcVotesPreviousPct = bFillVotePreviousPct;
            bool bCalcVotes2Pct = bFillVote2Pct;
            bool bCalcVotes2PreviousPct = bFillVote2PreviousPct;
            uint nTotalContestVotes = 0;
            uint nTotalContestVotesPrevious = 0;
            uint nTotalContestVotes2 = 0;
            uint nTotalContestVotes2Previous = 0;
            if (objContest != null)
            {
                if (bFillVotePct)
                {
                    // A non-zero totalVotes on the contest is used as the denominator; only a zero
                    // total makes the candidates' votes get summed. For example, totalVotes 0 with
                    // candidates at 600 and 400 gives a total of 1000.
                    nTotalContestVotes = objContest.totalVotes;
                    bCalcVotesPct = (nTotalContestVotes == 0);
                }
                if (bFillVotePreviousPct)
                {
                    nTotalContestVotesPrevious = objContest.totalVotesPrevious;
                    bCalcVotesPreviousPct = (nTotalContestVotesPrevious == 0);
                }
                // Vote2 and Vote2Previous is for future expansion, it doesn't currently exist on the Contest
            }

            // One pass sums every kind that still needs a total. Whenever votes2 or votes2Previous
            // percentages are filled, their totals come from here, since the contest supplies
            // none.
            if (bCalcVotesPct || bCalcVotesPreviousPct || bCalcVotes2Pct || bCalcVotes2PreviousPct)
            {
                for (int nCandIdx = 0; nCandIdx < lstCands.Count; nCandIdx++)
                {
                    if (bCalcVotesPct)
                        nTotalContestVotes += (uint)lstCands[nCandIdx].votes;
                    if (bCalcVotesPreviousPct)
                        nTotalContestVotesPrevious += (uint)lstCands[nCandIdx].votesPrevious;
                    if (bCalcVotes2Pct)
                        nTotalContestVotes2 += (uint)lstCands[nCandIdx].votes2;
                    if (bCalcVotes2PreviousPct)
                        nTotalContestVotes2Previous += (uint)lstCands[nCandIdx].votes2Previous;
                }
            }

            // Each candidate gets its percentage of the chosen total through calcCandVotePct;
            // candidates with zero votes of a kind get 0.
            for (int nCandIdx = 0; nCandIdx < lstCands.Count; nCandIdx++)
            {
                Candidate objCand = lstCands[nCandIdx];
                if (bFillVotePct)
                    objCand.votePct = calcCandVotePct((uint)(objCand.votes), nTotalContestVotes);
                if (bFillVotePreviousPct)
                    objCand.votePreviousPct = calcCandVotePct((uint)(objCand.votesPrevious), nTotalContestVotesPrevious);
                if (bFillVote2Pct)
                    objCand.vote2Pct = calcCandVotePct((uint)(objCand.votes2), nTotalContestVotes2);
                if (bFillVote2PreviousPct)
                    objCand.vote2PreviousPct = calcCandVotePct((uint)(objCand.votes2Previous), nTotalContestVotes2Previous);
            }

            // A single candidate has nothing to balance, so the rounding adjustment is skipped.
            if (lstCands.Count < 2)
                return;
            double votesPctSum = 0;
            double votesPctPrevSum = 0;
            double votes2PctSum = 0;
            double votes2PctPrevSum = 0;
            for (int nCandIdx = 0; nCandIdx < lstCands.Count; nCandIdx++)
            {
                if (bFillVotePct)
                    votesPctSum += lstCands[nCandIdx].votePct;
                if (bFillVotePreviousPct)
                    votesPctPrevSum += lstCands[nCandIdx].votePreviousPct;
                if (bFillVote2Pct)
                    votes2PctSum += lstCands[nCandIdx].vote2Pct;
                if (bFillVote2PreviousPct)
                    votes2PctPrevSum += lstCands[nCandIdx].vote2PreviousPct;
            }

            // A shortfall below 100 is added to the candidate with the fewest positive votes, and
            // on a tie to the first of them. Three candidates with 1 vote each get 33.3333 each,
            // summing to 99.9999, so the first one gets 0.0001 more and shows 33.3334. Sums of 100
            // or more are left as they are.
            if ((bFillVotePct) && (votesPctSum > 0) && (votesPctSum < 100))
            {
                int nMinVotes = 0;
                int nMinVotesIdx = -1;
                for (int nCandIdx = 0; nCandIdx < lstCands.Count; nCandIdx++)
                {
                    if (lstCands[nCandIdx].votes > 0)
                    {
                        if ((nMinVotesIdx < 0) || (nMinVotes > lstCands[nCandIdx].votes))
                        {
                            nMinVotes = lstCands[nCandIdx].votes;
                            nMinVotesIdx = nCandIdx;
                        }
                    }
                }
                if (nMinVotesIdx >= 0)
                    lstCands[nMinVotesIdx].votePct += (100.0 - votesPctSum);
            }

            // Same balancing for the previous-votes percentages.
            if ((bFillVotePreviousPct) && (votesPctPrevSum > 0) && (votesPctPrevSum < 100))
            {
                int nMinVotesPrevious = 0;
                int nMinVotesPreviousIdx = -1;
                for (int nCandIdx = 0; nCandIdx < lstCands.Count; nCandIdx++)
                {
                    if (lstCands[nCandIdx].votesPrevious > 0)
                    {
                        if ((nMinVotesPreviousIdx < 0) || (nMinVotesPrevious > lstCands[nCandIdx].votesPrevious))
                        {
                            nMinVotesPrevious = lstCands[nCandIdx].votesPrevious;
                            nMinVotesPreviousIdx = nCandIdx;
                        }
                    }
                }
                if (nMinVotesPreviousIdx >= 0)
                    lstCands[nMinVotesPreviousIdx].votePreviousPct += (100.0 - votesPctPrevSum);
            }

            // Same balancing for the votes2 percentages.
            if ((bFillVote2Pct) && (votes2PctSum > 0) && (votes2PctSum < 100))
            {
                int nMinVotes2 = 0;
                int nMinVotes2Idx = -1;
                for (int nCandIdx = 0; nCandIdx < lstCands.Count; nCandIdx++)
                {
                    if (lstCands[nCandIdx].votes2 > 0)
                    {
                        if ((nMinVotes2Idx < 0) || (nMinVotes2 > lstCands[nCandIdx].votes2))
                        {
                            nMinVotes2 = lstCands[nCandIdx].votes2;
                            nMinVotes2Idx = nCandIdx;
                        }
                    }
                }
                if (nMinVotes2Idx >= 0)
                    lstCands[nMinVotes2Idx].vote2Pct += (100.0 - votes2PctSum);
            }

            // Same balancing for the previous votes2 percentages.
            if ((bFillVote2PreviousPct) && (votes2PctPrevSum > 0) && (votes2PctPrevSum < 100))
            {
                int nMinVotes2Previous = 0;
                int nMinVotes2PreviousIdx = -1;
                for (int nCandIdx = 0; nCandIdx < lstCands.Count; nCandIdx++)
                {
                    if (lstCands[nCandIdx].votes2Previous > 0)
                    {
                        if ((nMinVotes2PreviousIdx < 0) || (nMinVotes2Previous > lstCands[nCandIdx].votes2Previous))
                        {
                            nMinVotes2Previous = lstCands[nCandIdx].votes2Previous;
                            nMinVotes2PreviousIdx = nCandIdx;
                        }
                    }
                }
                if (nMinVotes2PreviousIdx >= 0)
                    lstCands[nMinVotes2PreviousIdx].vote2PreviousPct += (100.0 - votes2PctPrevSum);
            }
        }

        /// <summary>
        /// Fills vote percentages for candidates that may belong to several contests. It groups
        /// them on contestID, reloads each contest's full candidate list from the database and
        /// computes percentages on that list. It then replaces the matching entries of lstCands
        /// with the reloaded objects. The full list is needed because each percentage depends on
        /// every candidate in the contest, not only the ones passed in. With bFillPopVoteTotals, a
        /// contest whose vote totals are zero gets them set to the sum of its candidates' votes.
        /// </summary>
        public void FillCandidateVotePct(List<Candidate> lstCands, bool bFillVotePct = true, bool bFillPopVoteTotals = false)
        {
            if ((lstCands == null) || (lstCands.Count < 1))
                return;

            // Grouping pass: candidates are drained from a copy, so lstCands is untouched here.
            // Null entries are skipped, and a contestID of 0 forms a group of its own.
            Dictionary<int, List<Candidate>> dictContestCands = new Dictionary<int, List<Candidate>>();
            List<Candidate> lstCandsForContest = new List<Candidate>();
            lstCandsForContest.AddRange(lstCands);
            while (lstCandsForContest.Count > 0)
            {
                Candidate objCand = lstCandsForContest[0];
                lstCandsForContest.RemoveAt(0);
                if (objCand != null)
                {
                    List<Candidate> lstVotesPct = null;
                    if ((dictContestCands.Keys.Count <= 0) || (!dictContestCands.Keys.Contains(objCand.contestID)))
                    {
                        lstVotesPct = new List<Candidate>();
                        dictContestCands.Add(objCand.contestID, lstVotesPct);
                    }
                    else
                        dictContestCands.TryGetValue(objCand.contestID, out lstVotesPct);
                    if (lstVotesPct != null)
                        lstVotesPct.Add(objCand);
                }
            }

            foreach (KeyValuePair<int, List<Candidate>> pair in dictContestCands)
            {
                lstCandsForContest = pair.Value;
                if ((lstCandsForContest == null) || (lstCandsForContest.Count < 1))
                    continue;
                Candidate objCand = lstCandsForContest[0];
                if (objCand == null)
                    continue;
                // The contest comes from the group's first candidate, or is loaded by ID with its
                // own connection and cached on that candidate. Groups without a usable contest are
                // logged and skipped.
                ContestInfo objContest = objCand.contest;
                if (objContest == null)
                {
                    if (objCand.contestID > 0)
                    {
                        objContest = GetContest(objCand.contestID, true);
                        objCand.contest = objContest;
                    }
                }
                if (objContest == null)
                {
                    ErrorLog.LogWarning(String.Format("FillCandidateVotePct: Unable to fill Vote percentages for Candidate '{0}'. Reason: Contest Id={1} not found.",
                                                Candidate.MakeDisplayName(objCand), objCand.contestID));
                    continue;
                }
                // GetCandidates opens and closes its own connection here, so the shared connection
                // is expected to be closed when this method runs.
                List<Candidate> lstCandsForContestOrdered = GetCandidates(objContest, null);
                if ((lstCandsForContestOrdered == null) || (lstCandsForContestOrdered.Count < 1))
                {
                    ErrorLog.LogWarning(String.Format("FillCandidateVotePct: Unable to fill Vote percentages for Candidate '{0}'. Reason: Unable to get list of Candidates for Contest Id={1}.",
                                                Candidate.MakeDisplayName(objCand), objCand.contestID));
                    continue;
                }

                if (bFillVotePct)
                    FillContestCandidatesVotePcts(lstCandsForContestOrdered, objContest);

                // Popular totals are written onto the contest object shared with the reloaded
                // candidates after the percentages are computed.
                if ((bFillPopVoteTotals) && (objContest.totalVotes == 0))
                {
                    uint nTotalVotes = 0;
                    foreach (Candidate objCandOrdered in lstCandsForContestOrdered)
                    {
                        nTotalVotes += (uint)(objCandOrdered.votes);
                    }
                    objContest.totalVotes = nTotalVotes;
                }
                if ((bFillPopVoteTotals) && (objContest.totalVotesPrevious == 0))
                {
                    uint nTotalVotesPrevious = 0;
                    foreach (Candidate objCandOrdered in lstCandsForContestOrdered)
                    {
                        nTotalVotesPrevious += (uint)(objCandOrdered.votesPrevious);
                    }
                    objContest.totalVotesPrevious = nTotalVotesPrevious;
                }

                // Each passed candidate is matched by candidate ID in the reloaded list. The first
                // entry in lstCands with that ID is replaced by the reloaded object, which carries
                // the percentages and the contest. References to the old Candidate objects held
                // elsewhere do not see the new values.
                for (int nCandIdx = 0;  nCandIdx < lstCandsForContest.Count;  nCandIdx++)
                {
                    objCand = lstCandsForContest[nCandIdx];
                    Candidate objCandVotes = lstCandsForContestOrdered.FirstOrDefault(c => c.ID == objCand.ID);
                    if (objCandVotes == null)
                    {
                        ErrorLog.LogWarning(String.Format("FillCandidateVotePct: Unable to fill Vote percentages for Candidate '{0}'. Reason: Unable to find Candidate in list of Candidates for Contest Id={1}.",
                                                    Candidate.MakeDisplayName(objCand), objCand.contestID));
                        continue;
                    }
                    int nCandPos = lstCands.FindIndex(c => c != null && c.ID == objCand.ID);
                    if (nCandPos >= 0)
                    {
                        objCandVotes.contest = objContest;
                        lstCands[nCandPos] = objCandVotes;
                    }
                }
            }
        }

        /// <summary>
        /// Returns a party by ID from the Globals cache when it is there, otherwise from elc_party;
        /// IDs below 1 return null. Pass bDoConnect false when the connection is already open, as
        /// the candidate loaders do. A party read from the database is returned but not added to
        /// the cache here.
        /// </summary>
        public Party GetParty(int nPartyID, bool bDoConnect = true)
        {
            if (nPartyID < 1)
                return null;
            Party objParty = Globals.GetPartyFromID(nPartyID);
            if (objParty != null)
                return objParty;

            if (!bDoConnect || Connect())
            {
                try
                {
                    string strQuery = "SELECT p.ID, p.nameShort, p.name, p.altName, p.color, p.main, p.`order` FROM elc_party p WHERE p.ID = " + nPartyID.ToString();

                    m_dbCommand.CommandText = strQuery;
                    using (MySqlDataReader dataReader = m_dbCommand.ExecuteReader())
                    {
                        if (dataReader.HasRows)
                        {
                            if (dataReader.Read())
                            {
                                int ival = 0;
                                objParty = new Party();
                                objParty.ID = dataReader.GetInt32(ival); ival++;
                                objParty.party = (dataReader.IsDBNull(ival) ? String.Empty : dataReader.GetString(ival)); ival++;
                                // name and main are read without null checks. A null order becomes
                                // 9, the same default the candidate sorts use for candidates
                                // without a party.
                                objParty.partyLong = dataReader.GetString(ival); ival++;
                                objParty.partyAlt = (dataReader.IsDBNull(ival) ? String.Empty : dataReader.GetString(ival)); ival++;
                                objParty.colour = (dataReader.IsDBNull(ival) ? String.Empty : dataReader.GetString(ival)); ival++;
                                objParty.partyMain = (dataReader.GetBoolean(ival) ? 1 : 0); ival++;
                                objParty.partyOrder = (dataReader.IsDBNull(ival) ? 9 : dataReader.GetInt32(ival)); ival++;
                            }
                        }
                        dataReader.Close();
                    }
                }
                catch (Exception ex)
                {
                    ErrorLog.LogError("DbSupport::GetParty(PartyID) failed. Reason: " + ex.Message);
                }

                if (bDoConnect)
                    Disconnect();
            }

            return objParty;
        }

        /// <summary>
        /// Lists the distinct parties that have at least one candidate with a choice in some
        /// contest, limited to one event when one is given. Main parties come first, then by party
        /// order.
        /// </summary>
        public List<Party> GetParties(EventInfo objEvent)
        {
            List<Party> lstParties = new List<Party>();

            if (Connect())
            {
                try
                {
                    string strExtraCond = @"(ch.`contestID` = c.ID) AND (ch.`candidateID` = cnd.ID) AND (cnd.`partyID` = p.`ID`)";
                    if (objEvent != null && objEvent.ID > 0)
                        strExtraCond += String.Format(" AND (c.`eventID` = {0})", objEvent.ID);

                    string strQuery = @"SELECT DISTINCT p.`ID`, p.`nameShort`, p.`name`, p.`altName`, p.`color`, p.`main`, p.`order`, p.`notes`, p.`datafeedID`, p.`datafeedChar` 
                        FROM `elc_party` p, `elc_contest` c, `elc_candidate` cnd, `elc_choice` ch WHERE ";
                    strQuery += strExtraCond + " ORDER BY p.`main` DESC, p.`order` ASC";

                    m_dbCommand.CommandText = strQuery;
                    using (MySqlDataReader dataReader = m_dbCommand.ExecuteReader())
                    {
                        if (dataReader.HasRows)
                        {
                            while (dataReader.Read())
                            {
                                int ival = 0;
                                Party objParty = new Party();
                                objParty.ID = dataReader.GetInt32(ival); ival++;
                                objParty.party = (dataReader.IsDBNull(ival) ? String.Empty : dataReader.GetString(ival)); ival++;
                                objParty.partyLong = dataReader.GetString(ival); ival++;
                                objParty.partyAlt = (dataReader.IsDBNull(ival) ? String.Empty : dataReader.GetString(ival)); ival++;
                                objParty.colour = (dataReader.IsDBNull(ival) ? String.Empty : dataReader.GetString(ival)); ival++;
                                objParty.partyMain = (dataReader.GetBoolean(ival) ? 1 : 0); ival++;
                                objParty.partyOrder = (dataReader.IsDBNull(ival) ? 9 : dataReader.GetInt32(ival)); ival++;
                                objParty.notes = (dataReader.IsDBNull(ival) ? String.Empty : dataReader.GetString(ival)); ival++;
                                objParty.datafeedId = (dataReader.IsDBNull(ival) ? 0 : dataReader.GetInt32(ival)); ival++;
                                objParty.datafeedChar = (dataReader.IsDBNull(ival) ? String.Empty : dataReader.GetString(ival)); ival++;

                                lstParties.Add(objParty);
                            }
                        }
                        dataReader.Close();
                    }
                }
                catch (Exception ex)
                {
                    ErrorLog.LogError("DbSupport::GetParties(Event) failed. Reason: " + ex.Message);
                }

                Disconnect();
            }

            return lstParties;
        }

        /// <summary>
        /// Aggregates the acclaimed and elected counts, votes and polls per party over the choices
        /// of the listed contests, or of all contests when the list is null or empty. The SQL
        /// orders the result by the sort type: LastnameAsc and NameAsc map to the party short and
        /// long names. Any other type, ResultsDesc included, orders by votes, elected, acclaimed,
        /// main flag and order.
        /// </summary>
        public List<Party> GetPartyVotes(List<ContestInfo> lstContests, ResultsSortTypeInfo objResSortOrder = null)
        {
            List<Party> lstParties = new List<Party>();

            if (Connect())
            {
                try
                {
                    string strQuery = @"SELECT p.ID, p.nameShort, p.name, p.altName, p.color, SUM(ch.acclaimed), SUM(ch.elected), SUM(ch.votes), SUM(c.pollsReported), SUM(c.pollsTotal), p.main, p.`order` 
						                FROM elc_party p, elc_contest c, elc_choice ch, elc_candidate cnd 
						                WHERE (ch.contestID = c.ID) AND (ch.candidateID = cnd.ID) AND (cnd.partyID = p.ID)";
                    if (lstContests != null)
                    {
                        if (lstContests.Count > 1)
                            strQuery += @" AND (c.ID IN " + makeContestsCmdSet(lstContests) + ")";
                        else if (lstContests.Count > 0)
                            strQuery += String.Format(" AND (c.ID = {0})", lstContests[0].ID);
                    }
                    strQuery += " GROUP by p.ID ORDER BY ";
                    if (objResSortOrder == null)
                        objResSortOrder = ResultsSortTypeInfo.ResultsDesc;
                    if (objResSortOrder.IsType("PartyOrderAsc"))
                        strQuery += "p.`order` ASC, p.main DESC";
                    else if (objResSortOrder.IsType("PartyShortAsc") || objResSortOrder.IsType("LastnameAsc"))
                        strQuery += "p.`nameShort` ASC, p.`order` ASC, p.main DESC";
                    else if (objResSortOrder.IsType("PartyNameAsc") || objResSortOrder.IsType("NameAsc"))
                        strQuery += "p.`name` ASC, p.`order` ASC, p.main DESC";
                    else    // default for Parties is "ResultsDesc"
                        strQuery += "SUM(ch.votes) DESC, SUM(ch.elected) DESC, SUM(ch.acclaimed) DESC, p.main DESC, p.`order` ASC";

                    m_dbCommand.CommandText = strQuery;
                    using (MySqlDataReader dataReader = m_dbCommand.ExecuteReader())
                    {
                        if (dataReader.HasRows)
                        {
                            while (dataReader.Read())
                            {
                                Party objParty = new Party();
                                Int32 ival = 0;
                                // ID is read at index 0, and ival is advanced to keep the
                                // positional reads that follow in step.
                                objParty.ID = dataReader.GetInt32(0); ival++;
                                objParty.party = (dataReader.IsDBNull(ival) ? String.Empty : dataReader.GetString(ival)); ival++;
                                objParty.partyLong = (dataReader.IsDBNull(ival) ? String.Empty : dataReader.GetString(ival)); ival++;
                                objParty.partyAlt = (dataReader.IsDBNull(ival) ? String.Empty : dataReader.GetString(ival)); ival++;
                                objParty.colour = (dataReader.IsDBNull(ival) ? String.Empty : dataReader.GetString(ival)); ival++;
                                objParty.acclaimed = (dataReader.IsDBNull(ival) ? 0 : dataReader.GetInt32(ival)); ival++;
                                objParty.elected = (dataReader.IsDBNull(ival) ? 0 : dataReader.GetInt32(ival)); ival++;
                                objParty.votes = (dataReader.IsDBNull(ival) ? 0 : dataReader.GetInt32(ival)); ival++;
                                objParty.pollsReported = (uint)(dataReader.IsDBNull(ival) ? 0 : dataReader.GetUInt32(ival)); ival++;
                                objParty.pollsTotal = (uint)(dataReader.IsDBNull(ival) ? 0 : dataReader.GetUInt32(ival)); ival++;
                                // A null main flag counts as not main; the flag is stored as 1 or
                                // 0.
                                objParty.partyMain = ((dataReader.IsDBNull(ival) ? false : (dataReader.GetBoolean(ival) ? true : false)) ? 1 : 0); ival++;
                                objParty.partyOrder = (dataReader.IsDBNull(ival) ? 9 : dataReader.GetInt32(ival)); ival++;

                                lstParties.Add(objParty);
                            }
                        }

                        dataReader.Close();
                    }
                }
                catch (Exception ex)
                {
                    ErrorLog.LogError("DbSupport::GetPartyVotes(List<Contest>) failed. Reason: " + ex.Message);
                }

                Disconnect();
            }

            return lstParties;
        }

        /// <summary>
        /// Adds a leading count to GetPartyVotes's totals. For each listed contest that still has
        /// open positions and some votes, the party of each top non-elected vote-getter for the
        /// remaining positions gains one in leading. It queries twice, once through GetPartyVotes
        /// and once here, then sorts in memory. The default ResultsDesc order ranks parties by
        /// elected plus leading, then main parties, then party order; A with 2 elected and 1
        /// leading ties B with 3 elected, and partyMain decides.
        /// </summary>
        public List<Party> GetPartyTotals(List<ContestInfo> lstContests, ResultsSortTypeInfo objResSortOrder = null)
        {
            List<Party> lstParties = GetPartyVotes(lstContests, objResSortOrder);

            int nTotalLeading = 0;
            if (Connect())
            {
                try
                {
                    string strQuery = @"SELECT c.ID as contestID, p.ID as partyID, ch.elected, ch.votes, c.positions 
						                FROM elc_party p, elc_contest c, elc_choice ch, elc_candidate cnd 
						                WHERE (ch.contestID = c.ID) AND (ch.candidateID = cnd.ID) AND (cnd.partyID = p.ID)";
                    // The subquery keeps contests whose elected count is below the position count
                    // and that have some votes, so fully decided or empty contests add no leaders.
                    strQuery += @" AND (c.ID IN (SELECT c.ID FROM elc_contest c, elc_choice ch 
					                            WHERE (ch.contestID = c.ID)";
                    if (lstContests != null)
                    {
                        if (lstContests.Count > 1)
                            strQuery += @" AND (c.ID IN " + makeContestsCmdSet(lstContests) + ")";
                        else if (lstContests.Count > 0)
                            strQuery += String.Format(" AND (c.ID = {0})", lstContests[0].ID);
                    }
                    strQuery += " GROUP BY c.ID HAVING (SUM(ch.elected) < MAX(c.positions)) AND (SUM(ch.votes) > 0)))";
                    // Within each contest the elected rows come first, so they use up positions
                    // before any vote-based leader is picked.
                    strQuery += " ORDER BY c.ID, ch.elected DESC, ch.votes DESC";

                    m_dbCommand.CommandText = strQuery;
                    m_adapter.SelectCommand = m_dbCommand;
                    m_ds.Clear();
                    m_adapter.Fill(m_ds);
                    // Per-contest state: lstMaxVotes and lstLeaderIds hold, in row order, the vote
                    // counts and party IDs of the current leaders, and nPositions counts the
                    // positions still open.
                    int nLastContId = -1;
                    List<int> lstLeaderIds = new List<int>();
                    List<int> lstMaxVotes = new List<int>();
                    int nPositions = 1;
                    DataRowCollection drows = m_ds.Tables[0].Rows;
                    for (int nRow = 0; nRow < drows.Count; nRow++)
                    {
                        object objContId = drows[nRow]["contestID"];
                        int nContId = 0;
                        if ((objContId == null) || (objContId == System.DBNull.Value))
                        {
                            ErrorLog.LogWarning("DbSupport::GetPartyTotals(List<Contest>): ContestID is null for row " + nRow.ToString());
                            continue;
                        }
                        nContId = Convert.ToInt32(objContId);
                        // At a contest boundary the previous contest's leaders are credited. Each
                        // leader ID adds one to its party's leading, so a party leading for two
                        // positions gains two.
                        if (nContId != nLastContId)
                        {
                            for (int nLeaderIdx = 0; nLeaderIdx < lstLeaderIds.Count; nLeaderIdx++)
                            {
                                for (int nPartyIdx = 0; nPartyIdx < lstParties.Count; nPartyIdx++)
                                {
                                    if (lstParties[nPartyIdx].ID == lstLeaderIds[nLeaderIdx])
                                    {
                                        lstParties[nPartyIdx].leading++;
                                        nTotalLeading++;
                                        break;
                                    }
                                }
                            }
                            nLastContId = nContId;
                            lstLeaderIds.Clear();
                            lstMaxVotes.Clear();
                            // A position count below 1 is raised to 1.
                            nPositions = Globals.ConvToInt(drows[nRow]["positions"]);
                            if (nPositions < 1)
                                nPositions = 1;
                        }

                        // We have met the limit, no need to process rows for this contest any further
                        if (nPositions < 1)
                            continue;
                        // If this candidate is the winner/elected, skip further processing
                        if (Globals.ConvToBool(drows[nRow]["elected"]))
                        {
                            // Each elected row fills one position; with two positions and one
                            // elected row, one leader slot remains.
                            nPositions--;
                            continue;
                        }

                        // Rows without a positive party ID are logged and skipped.
                        int nPartyId = Globals.ConvToInt(drows[nRow]["partyID"]);
                        if (nPartyId < 1)
                        {
                            ErrorLog.LogWarning("DbSupport::GetPartyTotals(List<Contest>): PartyID is null for ContestID=" + nContId.ToString());
                            continue;
                        }
                        int nVotes = Globals.ConvToInt(drows[nRow]["votes"]);
                        // Rows without votes cannot lead.
                        if (nVotes < 1)
                            continue;
                        // While leader slots are free, the next row takes one; votes-descending
                        // order makes these the top counts.
                        if (lstMaxVotes.Count < nPositions)
                        {
                            lstMaxVotes.Add(nVotes);
                            lstLeaderIds.Add(nPartyId);
                            continue;
                        }
                        // Once the slots are full, count from the lowest stored leader upward how
                        // many have exactly this row's votes, stopping at the first higher count.
                        // With two positions and rows of 600 (A), 400 (B) and 400 (C), the list is
                        // [600, 400]; C ties the 400, so nTieBreaker is 1.
                        int nTieBreaker = 0;
                        for (int nVoteIdx = lstMaxVotes.Count - 1;  nVoteIdx >= 0;  nVoteIdx--)
                        {
                            int nBumpedMaxVote = lstMaxVotes[nVoteIdx];
                            if (nVotes < nBumpedMaxVote)
                                break;
                            if (nVotes == nBumpedMaxVote)
                            {
                                nTieBreaker++;
                                continue;
                            }
                        }
                        // If there was a tie for a runner-up position,
                        // reset the current number of positions to zero after
                        // clearing the runner-up(s)
                        if (nTieBreaker > 0)
                        {
                            // In that example B's 400 is removed and nPositions drops to 0, so A
                            // alone leads and the contest's later rows are ignored. With one
                            // position and rows of 500 (A) and 500 (B), the contest ends with no
                            // leader.
                            nPositions = 0;
                            if (nTieBreaker == 1)
                            {
                                lstMaxVotes.RemoveAt(lstMaxVotes.Count - 1);
                                lstLeaderIds.RemoveAt(lstLeaderIds.Count - 1);
                            }
                            else
                            {
                                lstMaxVotes.RemoveRange(lstMaxVotes.Count - nTieBreaker, nTieBreaker);
                                lstLeaderIds.RemoveRange(lstLeaderIds.Count - nTieBreaker, nTieBreaker);
                            }
                        }

                    }
                    // The last contest has no following boundary, so its leaders are credited
                    // after the loop.
                    for (int nLeaderIdx = 0; nLeaderIdx < lstLeaderIds.Count; nLeaderIdx++)
                    {
                        for (int nPartyIdx = 0; nPartyIdx < lstParties.Count; nPartyIdx++)
                        {
                            if (lstParties[nPartyIdx].ID == lstLeaderIds[nLeaderIdx])
                            {
                                lstParties[nPartyIdx].leading++;
                                nTotalLeading++;
                                break;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    ErrorLog.LogError("DbSupport::GetPartyTotals(List<Contest>) failed. Reason: " + ex.Message);
                }

                Disconnect();
            }

            // This in-memory sort replaces the SQL order from GetPartyVotes, because leading
            // counts only exist after the second query.
            if (objResSortOrder == null)
                objResSortOrder = ResultsSortTypeInfo.ResultsDesc;
            // The PartyOrderAsc, short-name and long-name sorts mirror GetPartyVotes's SQL orders.
            // The default ranks by seats, elected plus leading, instead of by votes.
            if (objResSortOrder.IsType("PartyOrderAsc"))
                lstParties = lstParties.OrderBy(party => party.partyOrder).ThenByDescending(party => party.partyMain).ToList();
            else if (objResSortOrder.IsType("PartyShortAsc") || objResSortOrder.IsType("LastnameAsc"))
                lstParties = lstParties.OrderBy(party => party.party).ThenByDescending(party => party.partyMain).ThenBy(party => party.partyOrder).ToList();
            else if (objResSortOrder.IsType("PartyNameAsc") || objResSortOrder.IsType("NameAsc"))
                lstParties = lstParties.OrderBy(party => party.partyLong).ThenByDescending(party => party.partyMain).ThenBy(party => party.partyOrder).ToList();
            else    // Default for Parties is "ResultsDesc"
                lstParties = lstParties.OrderByDescending(party => (party.elected + party.leading)).ThenByDescending(party => party.partyMain).ThenBy(party => party.partyOrder).ToList();

            return lstParties;
        }

        /// <summary>
        /// Reloads the selected hub's boards in the current scene format, with optional thumbnails,
        /// caption labels and scene tags, and files them into the Globals board lists by type and
        /// scene name. All reads run in one transaction on the shared connection; a failure rolls
        /// it back, and the boards read before the failure are still filed. Scene types resolve
        /// through DbSceneType, so GetDbSceneTypes should run first. Boards with repeated names are
        /// dropped, keeping the first by name and then ID.
        /// </summary>
        public void GetBoards(bool bGetThumbnails = true)
        {
            // Every target list is cleared, LstUnloadedBoards included, even if the connection
            // then fails.
            Globals.LstBoards.Clear();
            Globals.LstUnloadedBoards.Clear();
            Globals.LstBackgrounds.Clear();
            Globals.LstSceneBoards.Clear();
            Globals.LstOtherBoards.Clear();
            Globals.LstPartyBoards.Clear();
            Globals.LstSponsorBoards.Clear();
            Globals.LstBugBoards.Clear();
            Globals.LstTickerBoards.Clear();
            Globals.LstDistrictBoards.Clear();
            Globals.LstTimerBoards.Clear();
            List<Board> lstBoards = new List<Board>();

            if (Connect())
            {
                bool bRetyRead = false;

                // This will return a list of all scenes currently enabled
                string strWhere = getHubSql(Globals.HubSelected, "e");
                // Note that we don't check for valid mySQL race result types, because we are loading scenes, not races.
                string strQuery = "SELECT e.ID, e.name, e.captions, e.available, ";
                // The thumbnail and its length add two columns, so every later column index moves
                // by two when bGetThumbnails is set; the reads below skip them with nVal += 2.
                if (bGetThumbnails)
                    strQuery += "e.thumbnail, Length(e.thumbnail),";
                strQuery += "e.sceneTypeId, e.choices, e.defaultFb, e.defaultLayer " +
                    "FROM elc_scene e WHERE " + strWhere + " AND(e.available = 1) AND(e.format = @sceneFormat) ORDER BY e.name ASC, e.ID ASC";

                #region Database return and output

                // Both the success path and the catch set bRetyRead, so the body runs once per
                // call.
                while (!(bRetyRead))
                {
                    // The transaction is passed to every command below, so the scene rows,
                    // captions and tags are read within it.
                    MySqlTransaction transaction = m_dbConn.BeginTransaction();
                    try
                    {
                        using (MySqlCommand cmdBoard = new MySqlCommand(strQuery, m_dbConn, transaction))
                        {
                            cmdBoard.Parameters.AddWithValue("@sceneFormat", Globals.SceneFormat);
                            using (MySqlDataReader dataReader = cmdBoard.ExecuteReader())
                            {
                                if (dataReader.HasRows)
                                {
                                    while (dataReader.Read())
                                    {
                                        Board objBoard = new Board();
                                        int nVal = 0;
                                        objBoard.ID = dataReader.GetInt32(nVal++);
                                        objBoard.name = dataReader.GetString(nVal++);
                                        objBoard.captionCount = dataReader.GetInt32(nVal++);
                                        objBoard.available = dataReader.GetBoolean(nVal++);
                                        if (bGetThumbnails)
                                        {
                                            if (!dataReader.IsDBNull(nVal))
                                            {
                                                // The thumbnail length column sits right after the
                                                // blob, and its value sizes the buffer. An image
                                                // that fails to decode is logged, and the board is
                                                // kept without one.
                                                Int32 iSize = (Int32)dataReader.GetUInt32(nVal + 1);
                                                byte[] barray = new byte[iSize];
                                                dataReader.GetBytes(nVal, 0, barray, 0, iSize);
                                                try
                                                {
                                                    objBoard.image = Image.FromStream(new MemoryStream(barray));
                                                }
                                                catch (Exception exc)
                                                {
                                                    string strExc = exc.Message;
                                                    ErrorLog.LogWarning("Unable to get Scene thumbnail for Scene '" + objBoard.name + "'. Reason: " + strExc);
                                                }
                                            }
                                            else
                                                objBoard.image = null;

                                            nVal += 2;
                                        }

                                        DbSceneType objDbType = null;
                                        // A null scene type maps to DbSceneType.TypeOther; an
                                        // unresolved type becomes a SceneType named "Other".
                                        if (dataReader.IsDBNull(nVal))
                                            objDbType = DbSceneType.TypeOther;
                                        else
                                            objDbType = DbSceneType.TypeFromId(dataReader.GetInt32(nVal), true);
                                        objBoard.type = new SceneType((objDbType != null) ? objDbType.type : "Other");
                                        nVal++;
                                        objBoard.candidates = dataReader.GetInt32(nVal++);
                                        objBoard.defaultFb = (dataReader.IsDBNull(nVal) ? 0 : dataReader.GetInt32(nVal)); ++nVal;
                                        objBoard.defaultLayer = (dataReader.IsDBNull(nVal) ? 0 : dataReader.GetInt32(nVal)); ++nVal;

                                        // captions is pre-filled with one empty label per declared
                                        // caption, so labels can be placed by number.
                                        if (objBoard.captionCount > 0)
                                        {
                                            for (int nCount = 0; nCount < objBoard.captionCount; nCount++)
                                            {
                                                objBoard.captions.Add(@"");
                                            }
                                        }
                                        // GetProjectAndSceneNames splits the board name: element 0
                                        // is stored as project and element 1 as scene. The scene
                                        // part drives the Bug, Sponsor and Timer grouping below.
                                        string[] arrProjSce = Globals.GetProjectAndSceneNames(objBoard.name);
                                        objBoard.project = arrProjSce[0];
                                        objBoard.scene = arrProjSce[1];

                                        lstBoards.Add(objBoard);
                                    }
                                }
                            }
                        }

                        #region Get Tags information

                        bRetyRead = true;
                        // Captions are read only for boards that declare captions; tags are read
                        // for every board.
                        foreach (Board objBoard in lstBoards)
                        {
                            if (objBoard.captionCount > 0)
                            {
                                MySqlCommand cmdTag = new MySqlCommand("SELECT ID, Number, Label FROM elc_scene_caption WHERE sceneID=@boardID", m_dbConn, transaction);
                                cmdTag.Parameters.AddWithValue("@boardID", objBoard.ID);
                                using (MySqlDataReader dataReader = cmdTag.ExecuteReader())
                                {
                                    if (dataReader.HasRows)
                                    {
                                        while (dataReader.Read())
                                        {
                                            Caption objCap = new Caption();
                                            int nVal = 0;
                                            objCap.ID = dataReader.GetInt32(nVal++);
                                            objCap.Number = dataReader.GetInt32(nVal++);
                                            objCap.Label = dataReader.GetString(nVal);

                                            // Caption numbers are 1-based. A number beyond the
                                            // current labels is padded with empty strings first:
                                            // with 2 labels and caption number 4, one blank is
                                            // added at index 2 and the label lands at index 3.
                                            int nIndex = objCap.Number - 1;
                                            if (objBoard.captions.Count < objCap.Number)
                                            {
                                                for (int nIdx = objBoard.captions.Count; nIdx < nIndex; nIdx++)
                                                {
                                                    objBoard.captions.Add(@"");
                                                }
                                                objBoard.captions.Add(objCap.Label);
                                            }
                                            else
                                                objBoard.captions[nIndex] = objCap.Label;
                                        }
                                    }
                                }
                            }

                            MySqlCommand cmdSceneTag = new MySqlCommand("SELECT `key`, `type`, `value` FROM elc_scene_tag WHERE sceneID=@boardID", m_dbConn, transaction);
                            cmdSceneTag.Parameters.AddWithValue("@boardID", objBoard.ID);
                            using (MySqlDataReader dataReader = cmdSceneTag.ExecuteReader())
                            {
                                if (dataReader.HasRows)
                                {
                                    while (dataReader.Read())
                                    {
                                        string tagKey = dataReader.GetString(0);
                                        string tagType = dataReader.GetString(1);
                                        string tagValue = dataReader.IsDBNull(2) ? string.Empty : dataReader.GetString(2);
                                        BLWebTag blTag = new BLWebTag(tagKey, tagType, tagValue);
                                        objBoard.LstSceneTags.Add(blTag);
                                    }
                                }
                            }
                        }

                        #endregion Get Tags information

                        // Commit ends the transaction; only SELECT statements ran inside it.
                        transaction.Commit();
                    }
                    catch (Exception exc)
                    {
                        ErrorLog.LogError("DbSupport::GetBoards() failed. Reason: " + exc.Message);
                        transaction.Rollback();
                        bRetyRead = true;
                    }
                }
                Disconnect();

                #endregion

                if (lstBoards.Count > 0)
                {
                    foreach (Board objBoard in lstBoards)
                    {
                        bool bAddBoard = true;
                        // Names are compared exactly. Rows arrive ordered by name and then ID, so
                        // for a repeated name the board with the lowest ID is kept.
                        if ((Globals.LstBoards.Count > 0) && 
                            (Globals.LstBoards.FirstOrDefault(b => b.name.Equals(objBoard.name)) != null))
                        {
                            ErrorLog.LogWarning("DbSupport::GetBoards() - Discarded Board [" + objBoard.ID + ", '" + objBoard.name + "'] as it is not unique!");
                            bAddBoard = false;
                        }
                        if (bAddBoard)
                        {
                            Globals.LstBoards.Add(objBoard);

                            // Backgrounds and crawls stay out of LstSceneBoards. Party, area and
                            // "Other" boards go to their own list and also to LstSceneBoards,
                            // except Timer boards.
                            if (objBoard.type.IsType("Background"))
                                Globals.LstBackgrounds.Add(objBoard);
                            else if (Board.IsTypeCrawl(objBoard))
                                Globals.LstTickerBoards.Add(objBoard);
                            else
                            {
                                bool bAddToSceneBoards = true;
                                if (Board.IsTypeParty(objBoard))
                                    Globals.LstPartyBoards.Add(objBoard);
                                else if (Board.IsTypeArea(objBoard))
                                    Globals.LstDistrictBoards.Add(objBoard);
                                else if (objBoard.type.IsType("Other"))
                                {
                                    // Bug and Sponsor prefixes are matched case-insensitively;
                                    // Timer uses the default culture-sensitive, case-sensitive
                                    // comparison.
                                    if (objBoard.scene.StartsWith("Bug", StringComparison.OrdinalIgnoreCase))
                                        Globals.LstBugBoards.Add(objBoard);
                                    else if (objBoard.scene.StartsWith("Sponsor", StringComparison.OrdinalIgnoreCase))
                                        Globals.LstSponsorBoards.Add(objBoard);
                                    else if (objBoard.scene.StartsWith("Timer"))
                                    {
                                        Globals.LstTimerBoards.Add(objBoard);
                                        bAddToSceneBoards = false;
                                    }
                                }
                                if (bAddToSceneBoards)
                                    Globals.LstSceneBoards.Add(objBoard);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reloads Globals.LstPlaylistBins with the selected hub's bins in the current scene
        /// format, sorted by name. Pseudo bins are prepended only when at least one real bin was
        /// found. With both flags set the list starts with "&lt;None&gt;" (ID -1), then "&lt;All
        /// Bins&gt;" (ID 0), then the real bins, because each pseudo bin is inserted at the front
        /// in turn.
        /// </summary>
        public void GetPlaylistBins(bool bAddAllBins = false, bool bAddBlankBin = true)
        {
            Globals.LstPlaylistBins.Clear();

            if (Connect())
            {
                try
                {
                    string strWhere = getWhereHubSql(Globals.HubSelected, "");
                    if (String.IsNullOrEmpty(strWhere))
                        strWhere = "WHERE format = @sceneFormat";
                    else
                        strWhere += " AND (format = @sceneFormat)";

                    string strQuery = "SELECT ID, binName FROM elc_elector_playlist_bin " + strWhere + " ORDER BY binName ASC";

                    m_dbCommand.CommandText = strQuery;
                    // Cleared before @sceneFormat is added because the shared command may still
                    // hold parameters from an earlier call.
                    m_dbCommand.Parameters.Clear();
                    m_dbCommand.Parameters.AddWithValue("@sceneFormat", Globals.SceneFormat);
                    using (MySqlDataReader dataReader = m_dbCommand.ExecuteReader())
                    {
                        if (dataReader.HasRows)
                        {
                            while (dataReader.Read())
                            {
                                PlaylistBin objBin = new PlaylistBin();

                                objBin.ID = dataReader.GetInt32(0);
                                objBin.name = dataReader.GetString(1);

                                Globals.LstPlaylistBins.Add(objBin);
                            }
                        }
                    }

                    if (bAddAllBins && (Globals.LstPlaylistBins.Count > 0))
                    {
                        PlaylistBin objSelAll = new PlaylistBin();
                        objSelAll.ID = 0;
                        objSelAll.name = "<All Bins>";

                        Globals.LstPlaylistBins.Insert(0, objSelAll);
                    }

                    if (bAddBlankBin && (Globals.LstPlaylistBins.Count > 0))
                    {
                        PlaylistBin objNone = new PlaylistBin();
                        objNone.ID = -1;
                        objNone.name = "<None>";

                        Globals.LstPlaylistBins.Insert(0, objNone);
                    }
                }
                catch (Exception ex)
                {
                    ErrorLog.LogError("DbSupport::GetPlaylistBins() failed. Reason: " + ex.Message);
                }

                Disconnect();
            }
        }

        /// <summary>
        /// Reloads Globals.LstPlaylists for one bin, or for every real bin when the bin's ID is 0,
        /// as with "&lt;All Bins&gt;". The list stays empty when there are no bins, the bin is
        /// null, or its ID is negative, as with "&lt;None&gt;".
        /// </summary>
        public void GetPlaylists(PlaylistBin objPlsBin)
        {
            Globals.LstPlaylists.Clear();

            if ((Globals.LstPlaylistBins.Count < 1) || (objPlsBin == null) || (objPlsBin.ID < 0))
                return;

            if (Connect())
            {
                try
                {
                    string strWhere = "";
                    if (objPlsBin != null && objPlsBin.ID > 0)
                        strWhere = String.Format("WHERE binID = {0}", objPlsBin.ID);
                    else
                    {
                        // Bins with IDs -1, 0, 3 and 8 give WHERE (binID IN (3,8)). If no bin has
                        // a positive ID, the query has no WHERE and returns every playlist.
                        StringBuilder sbBins = new StringBuilder();
                        foreach (PlaylistBin objBin in Globals.LstPlaylistBins)
                        {
                            if (objBin.ID > 0)
                            {
                                if (sbBins.Length > 0)
                                    sbBins.Append(",");
                                sbBins.Append(objBin.ID.ToString());
                            }
                        }
                        if (sbBins.Length > 0)
                            strWhere = "WHERE (binID IN (" + sbBins.ToString() + "))";
                    }

                    string strQuery = "SELECT ID, name, binID, notes, dynPlaylistId FROM elc_elector_playlist " + strWhere + " ORDER BY name ASC";

                    m_dbCommand.CommandText = strQuery;
                    using (MySqlDataReader dataReader = m_dbCommand.ExecuteReader())
                    {
                        if (dataReader.HasRows)
                        {
                            while (dataReader.Read())
                            {
                                Playlist objPlaylist = new Playlist();
                                objPlaylist.ID = dataReader.GetInt32(0);
                                objPlaylist.name = dataReader.GetString(1);
                                int nBinID = (dataReader.IsDBNull(2) ? 0 : dataReader.GetInt32(2));
                                if (nBinID > 0)
                                {
                                    objPlaylist.binID = nBinID;
                                    // The bin reference is looked up in the already loaded bin
                                    // list; a null or zero binID leaves binID and bin unset.
                                    objPlaylist.bin = Globals.FindPlaylistBin(Globals.LstPlaylistBins, nBinID);
                                }
                                objPlaylist.notes = (dataReader.IsDBNull(3) ? String.Empty : dataReader.GetString(3));
                                if (!String.IsNullOrEmpty(objPlaylist.notes))
                                {
                                    // Notes are normalised to CRLF line breaks. Text with bare LFs
                                    // has each LF replaced, and notes containing <br or <BR have
                                    // their <br>, <br >, <br/> and <br /> tags replaced by CRLF;
                                    // "a<br/>b" becomes "a", CRLF, "b".
                                    if (objPlaylist.notes.Contains("\n") && !objPlaylist.notes.Contains("\r"))
                                        objPlaylist.notes = objPlaylist.notes.Replace("\n", "\r\n");
                                    if (objPlaylist.notes.Contains("<br") || objPlaylist.notes.Contains("<BR"))
                                    {
                                        objPlaylist.notes = Regex.Replace(objPlaylist.notes, @"<[bB][rR] *>|<[bB][rR] */>", "\r\n");
                                    }
                                }
                                // A positive dynamicPlaylistId sends this playlist through
                                // GetPlaylistItemsBlade in GetPlaylistItems instead of
                                // elc_elector_playlistitem.
                                objPlaylist.dynamicPlaylistId = (dataReader.IsDBNull(4) ? 0 : dataReader.GetInt32(4));

                                Globals.LstPlaylists.Add(objPlaylist);
                            }
                        }
                        dataReader.Close();
                    }
                }
                catch (Exception ex)
                {
                    ErrorLog.LogError("DbSupport::GetPlaylists() failed. Reason: " + ex.Message);
                }

                Disconnect();
            }
        }

        /// <summary>
        /// One-argument calls resolve to this overload, which opens and closes its own connection
        /// through the two-argument version.
        /// </summary>
        public void GetPlaylistItems(Playlist objPls)
        {
            GetPlaylistItems(objPls, true);
        }

        /// <summary>
        /// Sends the request and returns the whole response body as text. The response and reader
        /// are disposed when done, and exceptions from GetResponse reach the caller.
        /// </summary>
        private string getWebResponse(HttpWebRequest webRequest)
        {
            string strResult = "";

            using (WebResponse response = webRequest.GetResponse())
            {
                using (StreamReader stream = new StreamReader(response.GetResponseStream()))
                {
                    strResult = stream.ReadToEnd();
                }
            }

            return strResult;
        }

        /// <summary>
        /// Loads a playlist's items with their scenes, contests, contest playlists, captions and
        /// choices inside one BEGIN/COMMIT on the shared connection. objPls.items is replaced only
        /// after the commit. A non-empty lstItemIds keeps only items whose contestID is listed. On
        /// any failure the transaction is rolled back, the error is logged and objPls.items keeps
        /// its previous contents.
        /// </summary>
        private void fillPlaylistItems(Playlist objPls, List<int> lstItemIds = null, bool bDoConnect = true)
        {
            if (!bDoConnect || Connect())
            {
                List<PlaylistItem> lstItems = new List<PlaylistItem>();
                bool bItemIdsForFiltering = ((lstItemIds != null) && (lstItemIds.Count > 0));

                try
                {
                    // Apparently the MySQL needs the ROLLBACK to be applied or BEGIN fails the second time!
                    m_dbCommand.CommandText = "BEGIN";
                    // Every nested loader below gets bDoConnect false, so it runs on this
                    // connection inside the open transaction instead of opening and closing its
                    // own.
                    m_dbCommand.ExecuteNonQuery();

                    string strExtraCond = String.Format(@"(it.playlistID = '{0}')", objPls.ID);
                    if (bItemIdsForFiltering)
                    {
                        string strItemIds = makeIDListCmdSet(lstItemIds);
                        strExtraCond += " AND (it.contestID in " + strItemIds + ")";
                    }

                    m_dbCommand.CommandText = @"SELECT it.ID, it.`order`, it.sceneID, it.bgSceneID, it.eventID, it.contestID, it.contestListID, it.output, it.captionCount, 
                                                it.choiceCount, it.maxChoiceCount, t.`name` 
                                                FROM elc_elector_playlistitem it LEFT JOIN elc_elector_playlistitem_sort_type t ON it.sortTypeID = t.ID 
                                                WHERE " + strExtraCond + " ORDER BY `order` ASC";

                    using (MySqlDataReader dataReader = m_dbCommand.ExecuteReader())
                    {
                        if (dataReader.HasRows)
                        {
                            while (dataReader.Read())
                            {
                                PlaylistItem objItem = new PlaylistItem();
                                int ival = 0;
                                objItem.ID = dataReader.GetInt32(ival); ival++;
                                objItem.order = (dataReader.IsDBNull(ival) ? 0 : dataReader.GetInt32(ival)); ival++;

                                // Scenes are looked up first among the loaded boards, then among
                                // the unloaded ones.
                                int nSceneID = (dataReader.IsDBNull(ival) ? 0 : dataReader.GetInt32(ival));
                                if (nSceneID > 0)
                                {
                                    Board objScene = Board.FindBoardInList(Globals.LstBoards, nSceneID);
                                    if (objScene == null)
                                        objScene = Board.FindBoardInList(Globals.LstUnloadedBoards, nSceneID);
                                    // Have to make a copy, because the Board may be unloaded
                                    // at any moment and this copy is to have all of the label
                                    // values and scene name to use when processing the playlist
                                    objItem.scene = new Board(objScene);
                                }
                                ival++;
                                int nBoardID = (dataReader.IsDBNull(ival) ? 0 : dataReader.GetInt32(ival));
                                // Background scenes are referenced directly from LstBackgrounds,
                                // not copied like the item's scene.
                                if (nBoardID > 0)
                                    objItem.backgroundScene = Board.FindBoardInList(Globals.LstBackgrounds, nBoardID);
                                ival++;
                                objItem.eventID = (dataReader.IsDBNull(ival) ? 0 : dataReader.GetInt32(ival)); ival++;
                                objItem.contestID = (dataReader.IsDBNull(ival) ? 0 : dataReader.GetInt32(ival)); ival++;
                                objItem.contestListID = (dataReader.IsDBNull(ival) ? 0 : dataReader.GetUInt32(ival)); ival++;
                                objItem.output = (!(dataReader.IsDBNull(ival)) && (dataReader.GetBoolean(ival))); ival++;
                                objItem.captionCount = (dataReader.IsDBNull(ival) ? 0 : dataReader.GetInt32(ival)); ival++;
                                objItem.choiceCount = (dataReader.IsDBNull(ival) ? 0 : dataReader.GetInt32(ival)); ival++;
                                int nMax = (dataReader.IsDBNull(ival) ? 0 : dataReader.GetInt32(ival));
                                objItem.maxChoiceCount = nMax;
                                // The display mode comes from maxChoiceCount through
                                // CandPageShowTypeFromChoiceCount. The sort type comes from the
                                // joined name, which is empty when sortTypeID matches no row, and
                                // from the item's scene.
                                objItem.candPageShowType = Globals.CandPageShowTypeFromChoiceCount(nMax);
                                ival++;
                                string strResType = (dataReader.IsDBNull(ival) ? "" : dataReader.GetString(ival));
                                objItem.resultsSortType = Globals.GetResultSortTypeFromString(strResType, true, objItem.scene);

                                objItem.playListID = objPls.ID;

                                lstItems.Add(objItem);
                            }
                        }
                        dataReader.Close();
                    }

                    // Dependent data is loaded after the reader closes, because a MySQL connection
                    // allows only one open reader at a time.
                    foreach (PlaylistItem objItem in lstItems)
                    {
                        if (objItem.contestID > 0)
                        {
                            // FillData runs on each loaded contest; contest playlists get their
                            // items through GetContestPlaylistItems on the same connection.
                            objItem.contest = GetContest(objItem.contestID, false);
                            if (objItem.contest != null)
                                objItem.contest.FillData();
                        }
                        if (objItem.contestListID > 0)
                        {
                            objItem.contestPlaylist = GetContestPlaylist(objItem.contestListID, false);
                            if (objItem.contestPlaylist != null)
                                GetContestPlaylistItems(objItem.contestPlaylist, false);
                        }

                        // Caption sizing needs objItem.scene, which was set from the boards above.
                        GetCaptionsForPlaylistItem(objItem, false);
                        GetCandidatesForPlaylistItem(objItem, false);
                    }

                    m_dbCommand.CommandText = "COMMIT";
                    m_dbCommand.ExecuteNonQuery();

                    // The new items replace the old ones only here, after COMMIT succeeded.
                    objPls.items.Clear();
                    if (lstItems.Count > 0)
                        objPls.items.AddRange(lstItems);
                }
                catch (Exception exc)
                {
                    // The rollback runs in the catch without a try of its own, so an error from it
                    // propagates to the caller.
                    m_dbCommand.CommandText = "ROLLBACK";
                    m_dbCommand.ExecuteNonQuery();
                    string strExc = exc.Message;
                    ErrorLog.LogError("DbSupport::FillPlaylistItemsBlade(Playlist, List<int>, DoConnect) failed. Reason: " + strExc);
                }

                if (bDoConnect)
                    Disconnect();
            }
        }

        /// <summary>
        /// Dispatches on dynamicPlaylistId: positive IDs go to GetPlaylistItemsBlade, and all other
        /// playlists go to fillPlaylistItems with no contest filter and the given bDoConnect.
        /// </summary>
        public void GetPlaylistItems(Playlist objPls, bool bDoConnect = true)
        {
            if (objPls.dynamicPlaylistId > 0)
            {
                GetPlaylistItemsBlade(objPls, true);
                return;
            }
            else
                fillPlaylistItems(objPls, null, bDoConnect);
        }

        /// <summary>
        /// Resets the item's caption labels to one empty label per caption of its scene, then
        /// overlays the labels stored for the item by number. Numbers outside 1 to the scene's
        /// caption count are ignored, so with a 3-caption scene a stored number 5 is dropped.
        /// Without a scene the list stays empty and every stored label is dropped.
        /// </summary>
        public void GetCaptionsForPlaylistItem(PlaylistItem objItem, bool bDoConnect = true)
        {
            objItem.captions.Clear();
            if ((objItem.scene != null) && (objItem.scene.captionCount > 0))
            {
                for (int nCount = 0; nCount < objItem.scene.captionCount; nCount++)
                    objItem.captions.Add(@"");
            }
            // The empty labels are kept even when the item stores no captions; the query is
            // skipped then.
            if (objItem.captionCount < 1)
                return;

            if (!bDoConnect || Connect())
            {
                try
                {
                    m_dbCommand.CommandText = String.Format("SELECT `Number`, `Caption` FROM elc_elector_playlistitem_caption WHERE playlistItemID='{0}' ORDER BY `Number` ASC", objItem.ID);
                    using (MySqlDataReader dataReader = m_dbCommand.ExecuteReader())
                    {
                        if (dataReader.HasRows)
                        {
                            while (dataReader.Read())
                            {
                                int nNumber = dataReader.GetInt32(0);
                                string strCaption = (dataReader.IsDBNull(1) ? String.Empty : dataReader.GetString(1));

                                int nIdx = nNumber - 1;
                                if ((nIdx >= 0) && (nIdx < objItem.captions.Count))
                                    objItem.captions[nIdx] = strCaption;
                            }
                        }
                        dataReader.Close();
                    }
                }
                catch (Exception ex)
                {
                    ErrorLog.LogError(String.Format("DbSupport::GetCaptionsForPlaylistItem({0}) failed. Reason: ", objItem.ID) + ex.Message);
                }
            }

            if (bDoConnect)
                Disconnect();
        }

        /// <summary>
        /// Reads the item's stored choice IDs ordered by number and loads the matching candidates
        /// into objItem.choices through GetCandidatesFromChoiceIDs on the same connection. Items
        /// with choiceCount below 1 are left untouched.
        /// </summary>
        public void GetCandidatesForPlaylistItem(PlaylistItem objItem, bool bDoConnect = true)
        {
            if (objItem.choiceCount < 1)
                return;

            if (!bDoConnect || Connect())
            {
                List<int> lstChoiceIDs = new List<int>();

                try
                {
                    m_dbCommand.CommandText = String.Format("SELECT `Number`, `choiceID` FROM elc_elector_playlistitem_choice p WHERE playlistItemID='{0}' ORDER BY `Number` ASC", objItem.ID);
                    using (MySqlDataReader dataReader = m_dbCommand.ExecuteReader())
                    {
                        if (dataReader.HasRows)
                        {
                            while (dataReader.Read())
                            {
                                int nNumber = dataReader.GetInt32(0);
                                int nChoiceID = (dataReader.IsDBNull(1) ? 0 : dataReader.GetInt32(1));

                                int nIdx = nNumber - 1;
                                // Choice numbers are 1-based and gaps are padded with 0. Numbers 1
                                // and 3 with choice IDs 21 and 35 give [21, 0, 35];
                                // GetCandidatesFromChoiceIDs skips the zero, so the item gets two
                                // candidates.
                                if (lstChoiceIDs.Count < nNumber)
                                {
                                    for (int nCnt = lstChoiceIDs.Count; nCnt < nIdx; nCnt++)
                                        lstChoiceIDs.Add(0);
                                    lstChoiceIDs.Add(nChoiceID);
                                }
                                else
                                    lstChoiceIDs[nIdx] = nChoiceID;
                            }
                        }
                        dataReader.Close();
                    }

                    // bDoConnect is false because this method already holds the connection,
                    // whether opened here or by the caller.
                    objItem.choices = GetCandidatesFromChoiceIDs(lstChoiceIDs, false);
                }
                catch (Exception ex)
                {
                    ErrorLog.LogError(String.Format("DbSupport::GetCandidatesForPlaylistItem({0}) failed. Reason: ", objItem.ID) + ex.Message);
                }
            }

            if (bDoConnect)
                Disconnect();
        }

        #endregion Public methods and properties

        #region Private methods

        /// <summary>
        /// Turns a list of IDs into a parenthesised SQL set of the positive ones: [4, 0, 9] gives
        /// "(4,9)". A null or empty list, or one without a positive ID, gives an empty string.
        /// </summary>
        private string makeIDListCmdSet(List<int> lstIDs)
        {
            string strIDs = String.Empty;
            if ((lstIDs != null) && (lstIDs.Count > 0))
            {
                strIDs = String.Join(@",", 
                    lstIDs.Where(id => (id > 0)).Select(id => id.ToString()));

                if (strIDs.Length > 0)
                    strIDs = "(" + strIDs + ")";
            }
            return strIDs;
        }

        /// <summary>
        /// Builds the same set from contest IDs: contests 12, 0 and 7 give "(12,7)", in list order.
        /// </summary>
        private string makeContestsCmdSet(List<ContestInfo> lstContests)
        {
            string strIDs = String.Empty;
            if ((lstContests != null) && (lstContests.Count > 0))
            {
                strIDs = String.Join(@",",
                    lstContests.Where(c => (c.ID > 0)).Select(c => c.ID.ToString()));

                if (strIDs.Length > 0)
                    strIDs = "(" + strIDs + ")";
            }
            return strIDs;
        }

		#endregion Private methods
	}
}
