// Stand-in for the Flow (BLCore) server: the answers to the blade/ endpoints, read from the Flow elections
// database with the meaning of ElectionsPlayer's DbSupport SQL, in the JSON shapes that DbBlade reads.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using MySql.Data.MySqlClient;
using Newtonsoft.Json.Linq;

namespace FlowServer
{
	public class Endpoints
	{
		const string PLAYER = "blade/electionplayer/";

		const string SQL_ITEMS = "SELECT it.ID AS id, it.playlistID AS playlistid, it.`order` AS `order`, it.sceneID AS sceneid, it.bgSceneID AS backgroundsceneid," +
								 " it.eventID AS eventid, it.contestID AS contestid, it.contestListID AS contestplaylistid, it.output AS output," +
								 " it.captionCount AS captions, it.choiceCount AS choices, it.maxChoiceCount AS maxchoicecount, COALESCE(t.name, '') AS resultsorttype" +
								 " FROM elc_elector_playlistitem it LEFT JOIN elc_elector_playlistitem_sort_type t ON it.sortTypeID = t.ID";
		const string SQL_CAPTIONS = "SELECT Number AS number, COALESCE(Caption, '') AS caption FROM elc_elector_playlistitem_caption";
		const string SQL_CHOICES = "SELECT cnd.ID AS id, ch.ID AS choiceid, cnd.lastName AS lastname, cnd.firstName AS firstname," +
								   " ch.incumbent AS incumbent, ch.acclaimed AS acclaimed, ch.elected AS elected, ch.votes AS votes, ch.votesPrevious AS votesprevious," +
								   " ch.votesPercent AS votepct, ch.votesPercentPrevious AS votepreviouspct, ch.votes2 AS votes2, ch.votes2Previous AS votes2previous," +
								   " COALESCE(cnd.notes, '') AS notes, cnd.partyID AS partyid, cnd.headshotMediaID AS headshotmediaid," +
								   " c.areaID AS areaid, c.ID AS contestid, c.eventID AS eventid, ch.`ignore` AS `ignore`" +
								   " FROM elc_elector_playlistitem_choice pc JOIN elc_choice ch ON ch.ID = pc.choiceID" +
								   " JOIN elc_contest c ON c.ID = ch.contestID JOIN elc_candidate cnd ON cnd.ID = ch.candidateID";
		const string SQL_CONTEST = "SELECT ID AS id, eventID AS eventid, officeID AS officeid, areaID AS areaid, datafeedID AS datafeedid," +
								   " COALESCE(datafeedChar, '') AS datafeedchar, pollsTotal AS pollstotal, pollsReported AS pollsreported, positions AS positions," +
								   " votes AS votestotal, votesPrevious AS votesprevioustotal, votesPercent AS votepct, votesPercentPrevious AS votepreviouspct," +
								   " eligibleVotes AS eligiblevotes, isSummary AS issummary FROM elc_contest";
		const string SQL_CONTEST_PLAYLIST = "SELECT ID AS id, COALESCE(name, '') AS name, dynPlaylistId AS dynamicplaylistid FROM elc_playlist";
		const string SQL_CONTEST_ITEMS = "SELECT ID AS id, priority AS priority, contestID AS contestid, playlistID AS playlistid FROM elc_playlist_item";
		const string SQL_PARTY = "SELECT ID AS id, COALESCE(nameShort, '') AS nameshort, name AS name, COALESCE(altName, '') AS altname," +
								 " COALESCE(color, '') AS color, CAST(main AS SIGNED) AS main, COALESCE(`order`, 9) AS `order`, COALESCE(notes, '') AS notes," +
								 " datafeedID AS datafeedid, COALESCE(datafeedChar, '') AS datafeedchar FROM elc_party";

		readonly string m_strDb;
		readonly Dictionary<string, string> m_dictUsers;
		readonly Dictionary<string, Func<NameValueCollection, JObject>> m_dictRoutes;

		public Endpoints(string strDb, Dictionary<string, string> dictUsers)
		{
			m_strDb = strDb;
			m_dictUsers = dictUsers;
			m_dictRoutes = new Dictionary<string, Func<NameValueCollection, JObject>>(StringComparer.OrdinalIgnoreCase)
			{
				["blade/flowinfo/loginuser"] = q => new JObject { ["loginuser"] = isUser(q["u"], q["p"]) },
				["blade/flowinfo/logoutuser"] = q => new JObject { ["logoutuser"] = m_dictUsers.ContainsKey(q["u"] ?? "") },
				[PLAYER + "playlistitems"] = q => list(q, "playlistitems", SQL_ITEMS, "it.playlistID", "it.ID", "it.`order`"),
				[PLAYER + "playlistitemcaptions"] = q => list(q, "captions", SQL_CAPTIONS, "playlistItemID", null, "Number"),
				[PLAYER + "playlistitemchoices"] = q => list(q, "candidates", SQL_CHOICES, "pc.playlistItemID", null, "pc.Number"),
				[PLAYER + "contestplaylistitems"] = q => list(q, "contestplaylistitems", SQL_CONTEST_ITEMS, "playlistID", "ID", "priority"),
				[PLAYER + "electioncontest1"] = q => one(q, "contest", SQL_CONTEST),
				[PLAYER + "contestplaylist1"] = q => one(q, "contestplaylist", SQL_CONTEST_PLAYLIST),
				[PLAYER + "party1"] = q => one(q, "party", SQL_PARTY),
			};
		}

		public static JObject Error(string strMsg)
		{
			return new JObject { ["error"] = strMsg };
		}

		public JObject Answer(string strPath, NameValueCollection nvcQuery)
		{
			Func<NameValueCollection, JObject> fnRoute;
			if (!m_dictRoutes.TryGetValue(strPath, out fnRoute))
				return Error("unknown endpoint '" + strPath + "'");
			return fnRoute(nvcQuery);
		}

		bool isUser(string strUser, string strPassword)
		{
			string strKnown;
			return strUser != null && m_dictUsers.TryGetValue(strUser, out strKnown) && strKnown == strPassword;
		}

		/// <summary>The rows of one list (listid) or, where the endpoint takes it, of the given record IDs (idlist)</summary>
		JObject list(NameValueCollection nvcQuery, string strKey, string strSelect, string strListColumn, string strIdColumn, string strOrder)
		{
			string strWhere;
			if (strIdColumn != null && !string.IsNullOrEmpty(nvcQuery["idlist"]))
				strWhere = strIdColumn + " IN (" + string.Join(",", nvcQuery["idlist"].Split(',').Select(id => number(id, "idlist"))) + ")";
			else
				strWhere = strListColumn + " = " + number(nvcQuery["listid"], "listid");
			return new JObject { [strKey] = query(strSelect + " WHERE " + strWhere + " ORDER BY " + strOrder) };
		}

		/// <summary>The one record whose ID is listid</summary>
		JObject one(NameValueCollection nvcQuery, string strKey, string strSelect)
		{
			JArray jRows = query(strSelect + " WHERE ID = " + number(nvcQuery["listid"], "listid"));
			if (jRows.Count == 0)
				return Error(strKey + " " + nvcQuery["listid"] + " not found");
			return new JObject { [strKey] = jRows[0] };
		}

		static int number(string strValue, string strName)
		{
			int nValue;
			if (!int.TryParse((strValue ?? "").Trim(), out nValue))
				throw new ArgumentException(strName + " must be a number");
			return nValue;
		}

		/// <summary>Each row as an object keyed by the column names; TINYINT(1) columns come as true/false</summary>
		JArray query(string strSql)
		{
			JArray jRows = new JArray();
			using (var objConn = new MySqlConnection(m_strDb))
			{
				objConn.Open();
				using (var objCmd = new MySqlCommand(strSql, objConn))
				using (MySqlDataReader objReader = objCmd.ExecuteReader())
				{
					while (objReader.Read())
					{
						JObject jRow = new JObject();
						for (int i = 0; i < objReader.FieldCount; i++)
							jRow[objReader.GetName(i)] = objReader.IsDBNull(i) ? JValue.CreateNull() : JToken.FromObject(objReader.GetValue(i));
						jRows.Add(jRow);
					}
				}
			}
			return jRows;
		}
	}
}
