/*
 * Loads election data, scene boards and playlists from an HTTP service that answers in JSON, and
 * turns it into model objects or into shared lists on Globals. Each public method builds its
 * address with getWebURL, appends &name=value filters, and sends it through getWebResponseJObject,
 * which drops any reply carrying an "error" key. Numeric and yes/no fields are read with helpers
 * that turn missing or unparsable values into 0 or false. Every server call sits inside a try
 * whose catch logs the failure, so callers get empty lists, null or defaults rather than
 * exceptions. Several methods read state that others set, such as Globals.HubSelected from GetHubs
 * and DbSceneType.TypeOther from GetDbSceneTypes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text.RegularExpressions;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Newtonsoft.Json;
using System.Net;
using BLSoft;
using ReaderUtils;
using Newtonsoft.Json.Linq;

namespace ElectionsPlayer
{
    /// <summary>
    /// This version of the DbBlade communicates with a BLCore instance over HTTP, rather than through (remote) ADO.NET calls.
    /// This way, we can have a BLCore instance managing several EPlayer database clients, and providing more flexible access
    /// to the database (through, perhaps, caching and cleansing of its responses to EPlayer calls.)
    /// </summary>
    public class DbBlade
    {
        /// <summary>
        /// Event dates are parsed and then rewritten with this pattern, so EventInfo.date always
        /// holds year-month-day text; for example, a server date of 24 October 2022 becomes
        /// "2022-10-24".
        /// </summary>
        const string DATEFMT = "yyyy-MM-dd";
        /// <summary>
        /// Only Init changes this flag, and nothing in this class resets it to false.
        /// </summary>
        bool m_bInited = false;
        /// <summary>
        /// Init makes no server contact and leaves strErrMsg untouched; it only sets the flag and
        /// returns true, so the first real check of the connection happens on the first request.
        /// </summary>
        public bool Init(ref string strErrMsg)
        {
            m_bInited = true;
            return m_bInited;
        }

        /// <summary>
        /// Reports whether Init has run; it says nothing about whether the server can be reached.
        /// </summary>
        public bool Inited { get { return m_bInited; } }

        // Validate the Flow User for data updates. Note that even if we are unable to reach Flow for validation,
        // we will allow the user to do a local data update, and we will save it for validation when 
        // the Flow connection is re-established.
        public bool ValidateFlowUser(string strFlowUrl, string strUserId, string strPassword, string strApiKey, ref string strErrMsg)
        {
            // Both the base address and the API key are passed through to getWebURL; null for
            // either falls back to the Globals defaults, while an empty string for the key means
            // no api_key parameter at all.
            string strUrl = getWebURL("blade/flowinfo/loginuser", strFlowUrl, strApiKey);
            // The credentials go in a form-encoded body, and each value is escaped so that
            // characters such as & or = in a password cannot split the fields; for example, a
            // password "a&b" is sent as "a%26b". A null value is sent as an empty string.
            string strPostData = "a=" + Uri.EscapeDataString(Application.ProductName ?? "") +
                    "&u=" + Uri.EscapeDataString(strUserId ?? "") +
                    "&p=" + Uri.EscapeDataString(strPassword ?? "");

            // Cleared first so that a caller never sees a stale message after a successful call;
            // the helper below writes into it only when the server returns an "error" key.
            strErrMsg = "";

            bool bOk = false;

            try
            {
                // Get the response for this EPlayer client
                JObject jResponse = getWebResponseJObject(strUrl, "DbBlade::ValidateFlowUser", ref strErrMsg, strPostData);
                // A null response means either an empty body or a server "error" reply, and in the
                // second case strErrMsg already holds the server text.
                if (jResponse != null)
                {
                    // Boolean.TryParse accepts only "true" or "false" text in any case, so a
                    // missing key, a JSON null or a numeric 1 all give false.
                    bOk = getBoolFromString(jResponse["loginuser"]);
                }
            }
            catch (Exception exc)
            {
                // Network failures, non-success HTTP status codes and bodies that are not JSON all
                // arrive here, and their message replaces any text set earlier.
                strErrMsg = exc.Message;
                ErrorLog.LogError("DbBlade::ValidateFlowUser failed. Reason: " + strErrMsg);
            }

            // False covers both a rejected login and an unreachable server; the caller can tell
            // them apart only by whether strErrMsg is empty.
            return bOk;
        }
        public bool LogoutFlowUser(string strUserId, ref string strErrMsg)
        {
            // Logout sends a GET with both values in the query string; nulls for the base and key
            // make getWebURL use the configured server and the global API key.
            string strUrl = getWebURL("blade/flowinfo/logoutuser", null, null) +
                "&a=" + Uri.EscapeDataString(Application.ProductName ?? "") +
                "&u=" + Uri.EscapeDataString(strUserId ?? "");

            strErrMsg = "";

            bool bOk = false;

            try
            {
                // Get the response for this EPlayer client
                JObject jResponse = getWebResponseJObject(strUrl, "DbBlade::LogoutFlowUser", ref strErrMsg);
                if (jResponse != null)
                {
                    // The reply key checked here is "logoutuser"; the same true/false parsing rule
                    // as for login applies.
                    bOk = getBoolFromString(jResponse["logoutuser"]);
                }
            }
            catch (Exception exc)
            {
                strErrMsg = exc.Message;
                ErrorLog.LogError("DbBlade::LogoutFlowUser failed. Reason: " + strErrMsg);
            }

            return bOk;
        }

        public string GetFlowVersion()
        {
            // This empty string is what callers get on any failure, including a reply without a
            // "version" key.
            string strVersion = "";
            
            // No base or key is given, so the configured server address and global API key are
            // used.
            string strUrl = getWebURL("blade/flowinfo/version/");

            try
            {
                // Get the response for this EPlayer client
                JObject jResponse = getWebResponseJObject(strUrl, "DbBlade::GetFlowVersion");
                if (jResponse != null)
                {
                    // ToString on a missing key throws a NullReferenceException, which the catch
                    // below logs, leaving the version empty.
                    strVersion = jResponse["version"].ToString();
                }
            }
            catch (Exception exc)
            {
                ErrorLog.LogError("DbBlade::GetFlowVersion failed. Reason: " + exc.Message);
            }

            return strVersion;
        }

        public string GetFlowTheme()
        {
            // Stays empty on any failure so that the fallback below applies.
            string strTheme = "";

            string strUrl = getWebURL("blade/flowinfo/theme/");

            try
            {
                // Get the response for this EPlayer client
                JObject jResponse = getWebResponseJObject(strUrl, "DbBlade::GetFlowTheme");
                if (jResponse != null)
                {
                    // A reply without a "theme" key throws here and is logged below.
                    strTheme = jResponse["theme"].ToString();
                }
            }
            catch (Exception exc)
            {
                ErrorLog.LogError("DbBlade::GetFlowTheme failed. Reason: " + exc.Message);
            }

            // The same built-in default name is used both when the request fails and when the
            // server returns an empty theme, so callers always get a non-empty value.
            if (String.IsNullOrEmpty(strTheme))
                strTheme = "Flow";

            return strTheme;
        }

        public void GetHubs()
        {
            // The hub list is rebuilt from nothing on every call, so the global pseudo-hub is
            // always its first entry.
            Globals.LstHubs.Clear();

            // Add a Global hub
            HubInfo objHubGlobal = new HubInfo();
            // Hub ID 0 stands for the global pseudo-hub; other methods treat ID 0 as no hub
            // filter, for example GetContestsForEvents adds &h only for IDs above 0, while
            // GetEvents sends h=0.
            objHubGlobal.ID = 0;
            objHubGlobal.name = "<Global>";
            Globals.LstHubs.Add(objHubGlobal);
            // A selection that is already set is never replaced here; the global hub is
            // preselected only when no name was saved or the saved name is the global one.
            if (Globals.HubSelected == null)
            {
                // Preset it as the user selection
                if (string.IsNullOrEmpty(Globals.HubSelectedName) || Globals.HubSelectedName.Equals(objHubGlobal.name))
                    Globals.HubSelected = objHubGlobal;
            }

            // The hubs are requested only after the global entry is in place, so a failed request
            // still leaves one usable hub.
            string strUrl = getWebURL("blade/flowinfo/hubs/");

            try
            {
                // Get the response for this EPlayer client
                JObject jResponse = getWebResponseJObject(strUrl, "DbBlade::GetHubs");
                if (jResponse != null)
                {
                    // The variable name says events, but it holds the "hubs" array of the reply.
                    JArray jEvents = jResponse["hubs"] as JArray;
                    if (jEvents != null)
                    {
                        foreach (JObject jHub in jEvents)
                        {
                            HubInfo objHub = new HubInfo();
                            // A hub ID that is missing or not numeric becomes 0, the same ID as
                            // the global pseudo-hub.
                            objHub.ID = getIntFromString(jHub["id"]);
                            objHub.name = jHub["name"].ToString();
                            Globals.LstHubs.Add(objHub);
                            // Names must match exactly, with case; once a hub is chosen
                            // HubSelected is no longer null, so the first matching entry wins.
                            if (Globals.HubSelected == null && Globals.HubSelectedName.Equals(objHub.name))
                                Globals.HubSelected = objHub;
                        }
                    }
                }

            }
            catch (Exception exc)
            {
                ErrorLog.LogError("DbBlade::GetHubs failed. Reason: " + exc.Message);
            }

            // This runs even when the request failed, so HubSelected is never left null; for
            // example, a saved name "East" that the server no longer lists logs a warning, selects
            // the global hub, and the saved name becomes "<Global>".
            if (Globals.HubSelected == null)
            {
                // ALWAYS have to set it to something, if not already set. We might have had it set to App default on startup...
                ErrorLog.LogWarning("DbBlade: GetHubs - Content Group not found for '" + Globals.HubSelectedName + "'. Defaulting to '" + objHubGlobal.name + "'.");
                Globals.HubSelected = objHubGlobal;
                // The saved name is rewritten too, so the next call of GetHubs finds the global
                // hub straight away instead of warning again.
                Globals.HubSelectedName = Globals.HubSelected.name;
            }
            else if (Globals.DebugLog)
            {
                // Written only when debug logging is switched on in Globals.
                ErrorLog.LogDebug("DbBlade: GetHubs - HubSelected set to '" + Globals.HubSelected.name + "'");
            }
        }

        // Returns all Candidates for an event, based on all offices and areas (districts), which contest 
        // the given event. Note that you must also report the Office and District, since the person holds 
        // those too.

        #region Candidates

        private Candidate getCandidateFromJObject(JObject jCand)
        {
            // Numeric and yes/no fields use the tolerant helpers, so missing keys give 0 or false,
            // but lastname, firstname and notes use ToString directly and a missing key throws,
            // ending the caller's loop in its catch. The party object is not resolved here; each
            // caller fills it. The "notes" key is stored in info.
            Candidate objCand = new Candidate
            {
                ID = getIntFromString(jCand["id"]),
                choiceID = getIntFromString(jCand["choiceid"]),
                lastname = jCand["lastname"].ToString(),
                firstname = jCand["firstname"].ToString(),
                incumbent = getBoolFromString(jCand["incumbent"]),
                acclaimed = getBoolFromString(jCand["acclaimed"]),
                elected = getBoolFromString(jCand["elected"]),
                votes = getIntFromString(jCand["votes"]),
                votesPrevious = getIntFromString(jCand["votesprevious"]),
                votePct = getDoubleFromString(jCand["votepct"]),
                votePreviousPct = getDoubleFromString(jCand["votepreviouspct"]),
                votes2 = getIntFromString(jCand["votes2"]),
                votes2Previous = getIntFromString(jCand["votes2previous"]),
                info = jCand["notes"].ToString(),
                partyID = getIntFromString(jCand["partyid"]),
                headshotMediaID = getIntFromString(jCand["headshotmediaid"]),
                areaID = getIntFromString(jCand["areaid"]),
                contestID = getIntFromString(jCand["contestid"]),
                eventID = getIntFromString(jCand["eventid"]),
                ignore = getBoolFromString(jCand["ignore"])
            };
            return objCand;
        }

        /// <summary>
        /// Get all candidates in this event, office, and/or area (all, no matter contest)
        /// </summary>
        /// <param name="nEventID"></param>
        /// <param name="nOfficeID"></param>
        /// <param name="nAreaID"></param>
        /// <param name="objResSortType"></param>
        /// <returns></returns>
        public List<Candidate> GetCandidates(int nEventID, int nOfficeID, int nAreaID, ResultsSortTypeInfo objResSortType = null)
        {
            // An empty list is returned without a request when no filter is positive, for example
            // GetCandidates(0, 0, 0).
            List<Candidate> lstCands = new List<Candidate>();
            if (nEventID < 1 && nOfficeID < 1 && nAreaID < 1)
                return lstCands;

            // These flags record whether any candidate has a party ID and whether any lacks one;
            // only the first one decides the party lookup below.
            bool bHasParties = false;
            bool bHasNoParties = false;
            bool bFoundAnyVotes = false;

            int nIncumbentIdx = -1;     // Track an incumbent's presence, even if we don't show him (e.g. if he gets no votes)

            // The filters below are appended only when positive; for example (5, 0, 12) sends
            // &event=5&area=12, and the server decides what an omitted filter means.
            string strUrl = getWebURL("blade/electionplayer/candidatesforeventofficearea/");

            if (nEventID > 0)
                strUrl += $"&event={nEventID}";

            if (nOfficeID > 0)
                strUrl += $"&office={nOfficeID}";

            if (nAreaID > 0)
                strUrl += $"&area={nAreaID}";

            try
            {
                // Get the response for this EPlayer client
                JObject jResponse = getWebResponseJObject(strUrl, "DbBlade::GetCandidatesFromEventOfficeArea");
                if (jResponse != null)
                {
                    JArray jCands = jResponse["candidates"] as JArray;
                    if (jCands != null)
                    {
                        foreach (JObject jCand in jCands)
                        {
                            Candidate objCand = getCandidateFromJObject(jCand);
                            // If JSON doesn't have it, maybe we passed it down for an all-Events or all-Districts election
                            if (objCand.eventID == 0 && nEventID > 0)
                                objCand.eventID = nEventID;

                            lstCands.Add(objCand);

                            // Any single candidate with a positive vote count marks the whole list
                            // as having results, which blocks the incumbent move below.
                            if (!bFoundAnyVotes && objCand.votes > 0)
                                bFoundAnyVotes = true;

                            // After Add, Count - 1 is the index of this candidate; if several
                            // incumbents appear, the last one seen is kept.
                            if (objCand.incumbent)
                                nIncumbentIdx = lstCands.Count - 1;

                            if (objCand.partyID > 0)
                            {
                                if (!bHasParties)
                                    bHasParties = true;
                            }
                            else
                            {
                                if (!bHasNoParties)
                                    bHasNoParties = true;
                            }
                        }
                    }
                }

                // No votes found...  
                // If an incumbent was found, but not shown, and command set to use them when no results, show him now (first)
                if (Globals.IncumbentFirstIfNoResults && !bFoundAnyVotes && nIncumbentIdx > 0 &&
                    nIncumbentIdx < lstCands.Count)
                {
                    // Moves the incumbent to the front: with [A, B, Inc, C], no votes and the
                    // option on, the index is 2 and the list becomes [Inc, A, B, C]. Index 0 is
                    // skipped because that candidate is already first.
                    Candidate objIncumbent = lstCands[nIncumbentIdx];
                    lstCands.RemoveAt(nIncumbentIdx);
                    lstCands.Insert(0, objIncumbent);
                }
            }
            catch (Exception exc)
            {
                // On failure the list keeps whatever was parsed before the exception, and it still
                // goes through the party fill and sort below.
                ErrorLog.LogError("DbBlade::GetCandidates(eventID, officeID, areaID) failed. Reason: " + exc.Message);
            }

            // The party fill runs only when at least one candidate had a positive party ID.
            if (bHasParties)
            {
                // In order to update ONLY the Party Code and Party object (not parameters like order), 
                // we need to go through each Candidate in the list explicitly.
                for (int i = 0; i < lstCands.Count; i++)
                {
                    // GetParty checks the Globals cache first and makes one request per miss; it
                    // returns null for IDs below 1, so candidates without a party keep a null
                    // party and use the fallback sort keys.
                    Party objParty = GetParty(lstCands[i].partyID);
                    if (objParty != null)
                    {
                        lstCands[i].partyCode = objParty.party;
                        lstCands[i].party = objParty;
                    }
                }
            }

            // The default sort is the ResultsDesc type that GetDbResultsSortTypes stores; only the
            // five types named below reorder the list, and any other type, ResultsDesc included,
            // keeps the order the server returned.
            if (objResSortType == null)
                objResSortType = ResultsSortTypeInfo.ResultsDesc;

            if (objResSortType.IsType("PartyOrderAsc"))
            {
                // Candidates without a party use order 9, the same default that getPartyFromJSon
                // gives a party without an order, so they sort among parties of order 9; for
                // example orders 1, 2, then the no-party entries.
                lstCands = lstCands.OrderBy(c => c.party != null ? c.party.partyOrder : 9)
                                    .ThenBy(c => (c.party != null ? c.party.party : ""))
                                    .ThenBy(c => (c.party != null ? c.party.partyLong : "")).ToList();
            }
            else if (objResSortType.IsType("LastnameAsc"))
            {
                // Ties on last name fall back to first name and then party order; names are
                // compared with the default string comparer.
                lstCands = lstCands.OrderBy(c => c.lastname)
                                    .ThenBy(c => c.firstname)
                                    .ThenBy(c => (c.party != null ? c.party.partyOrder : 9)).ToList();
            }
            else if (objResSortType.IsType("NameAsc"))
            {
                // Sorts on first name first, then last name, then party order, with 9 for
                // candidates without a party.
                lstCands = lstCands.OrderBy(c => c.firstname)
                                    .ThenBy(c => c.lastname)
                                    .ThenBy(c => (c.party != null ? c.party.partyOrder : 9)).ToList();
            }
            else if (objResSortType.IsType("PartyShortAsc"))
            {
                // A candidate without a party sorts with an empty code, which comes before any
                // real party code.
                lstCands = lstCands.OrderBy(c => (c.party != null ? c.party.party : ""))
                                    .ThenBy(c => (c.party != null ? c.party.partyOrder : 9)).ToList();
            }
            else if (objResSortType.IsType("PartyNameAsc"))
            {
                // Sorts on the long party name, with no-party candidates first because their key
                // is empty.
                lstCands = lstCands.OrderBy(c => (c.party != null ? c.party.partyLong : ""))
                                    .ThenBy(c => (c.party != null ? c.party.partyOrder : 9)).ToList();
            }
                        
            return lstCands;
        }

        /// <summary>
        /// Get candidates for a set of choiceIDs
        /// </summary>
        /// <param name="lstChoiceIDs"></param>
        /// <returns></returns>
        public List<Candidate> GetCandidatesFromChoiceIDs(List<int> lstChoiceIDs)
        {
            // Returns the candidates in the order the server sends them; no sort is applied in
            // this method.
            List<Candidate> lstCands = new List<Candidate>();

            bool bHasParties = false;
            bool bHasNoParties = false;

            // Non-positive IDs are dropped, so [4, 0, -1, 9] becomes "4,9"; the list itself must
            // not be null, because this line runs before the try.
            string strIDs = string.Join(",", lstChoiceIDs.Where<int>(c => c > 0).Select(c => c.ToString()));

            // The request is sent even when no IDs survive the filter, with an empty idlist value.
            string strUrl = getWebURL("blade/electionplayer/candidatesfromchoices/") + $"&idlist={strIDs}";

            try
            {
                // Get the response for this EPlayer client
                JObject jResponse = getWebResponseJObject(strUrl, "DbBlade::GetCandidatesFromChoiceIDs");
                if (jResponse != null)
                {
                    JArray jCands = jResponse["candidates"] as JArray;
                    if (jCands != null)
                    {
                        foreach (JObject jCand in jCands)
                        {
                            Candidate objCand = getCandidateFromJObject(jCand);
                            lstCands.Add(objCand);

                            // Only the presence of a party ID is tracked here; candidates without
                            // one need no lookup.
                            if (!bHasParties && objCand.partyID > 0)
                                bHasParties = true;
                        }
                        // Being set whenever an array arrives, this flag makes the check below
                        // depend only on bHasParties, so the party fill runs exactly when some
                        // candidate has a party ID.
                        bHasNoParties = true; // we always want this done
                    }
                }
            }
            catch (Exception exc)
            {
                ErrorLog.LogError("DbBlade::GetCandidatesFromChoiceIDs(List<ChoiceIDs>) failed. Reason: " + exc.Message);
            }

            if (bHasParties && bHasNoParties)
            {
                // In order to update ONLY the Party Code and Party object (not parameters like order), 
                // we need to go through each Candidate in the list explicitly.
                for (int i = 0; i < lstCands.Count; i++)
                {
                    // Each lookup may hit the Globals cache or make its own request to the server.
                    Party objParty = GetParty(lstCands[i].partyID);
                    if (objParty != null)
                    {
                        lstCands[i].partyCode = objParty.party;
                        lstCands[i].party = objParty;
                    }
                }
            }

            return lstCands;
        }

        /// <summary>
        /// Get all candidates for a specific Contest ID
        /// </summary>
        /// <param name="nContestID"></param>
        /// <param name="objResSortType"></param>
        /// <returns></returns>
        public List<Candidate> GetCandidatesForContest(int nContestID, ResultsSortTypeInfo objResSortType = null)
        {
            // Unlike GetCandidates, only one filter exists here, so a contest ID below 1 returns
            // an empty list without a request.
            List<Candidate> lstCands = new List<Candidate>();
            if (nContestID < 1)
                return lstCands;

            bool bHasParties = false;
            bool bHasNoParties = false;
            bool bFoundAnyVotes = false;

            int nIncumbentIdx = -1;     // Track an incumbent's presence, even if we don't show him (e.g. if he gets no votes)

            // The contest ID is sent in the listid parameter.
            string strUrl = getWebURL("blade/electionplayer/candidatesforcontest/") + $"&listid={nContestID}";

            try
            {
                // Get the response for this EPlayer client
                JObject jResponse = getWebResponseJObject(strUrl, "DbBlade::GetCandidatesForContest");
                if (jResponse != null)
                {
                    JArray jCands = jResponse["candidates"] as JArray;
                    if (jCands != null)
                    {
                        foreach (JObject jCand in jCands)
                        {
                            Candidate objCand = getCandidateFromJObject(jCand);

                            // One positive vote count anywhere in the contest cancels the
                            // incumbent move below.
                            if (!bFoundAnyVotes && objCand.votes > 0)
                                bFoundAnyVotes = true;

                            // The index is taken before Add, so it equals the position this
                            // candidate gets; the last incumbent in the reply wins.
                            if (objCand.incumbent)
                                nIncumbentIdx = lstCands.Count;

                            if (objCand.partyID > 0)
                            {
                                if (!bHasParties)
                                    bHasParties = true;
                            }
                            else
                            {
                                if (!bHasNoParties)
                                    bHasNoParties = true;
                            }

                            // Candidates are added after the flags are set, which is why the
                            // incumbent index above uses Count rather than Count - 1.
                            lstCands.Add(objCand);
                        }
                    }
                }

                // No votes found...  
                // If an incumbent was found, but not shown, and command set to use them when no results, show him now (first)
                if (Globals.IncumbentFirstIfNoResults && !bFoundAnyVotes && nIncumbentIdx > 0 &&
                    nIncumbentIdx < lstCands.Count)
                {
                    // Same move to the front as in GetCandidates, applied only when no candidate
                    // has votes and the incumbent is not already first.
                    Candidate objIncumbent = lstCands[nIncumbentIdx];
                    lstCands.RemoveAt(nIncumbentIdx);
                    lstCands.Insert(0, objIncumbent);
                }
            }
            catch (Exception exc)
            {
                // A failure leaves the candidates parsed so far, and they still get their parties
                // and sort below.
                ErrorLog.LogError("DbBlade::GetCandidatesForContest(contestID) failed. Reason: " + exc.Message);
            }

            // Fill the party objects for the candidates which have parties
            if (bHasParties)
            {
                // In order to update ONLY the Party Code and Party object (not parameters like order), 
                // we need to go through each Candidate in the list explicitly.
                for (int i = 0; i < lstCands.Count; i++)
                {
                    // Lookups go through GetParty, so cached parties need no request and unknown
                    // ones each cost one.
                    Party objParty = GetParty(lstCands[i].partyID);
                    if (objParty != null)
                    {
                        lstCands[i].partyCode = objParty.party;
                        lstCands[i].party = objParty;
                    }
                }

                // Sort list if necessary
                if (objResSortType == null)
                    objResSortType = ResultsSortTypeInfo.ResultsDesc;

                // The sort sits inside the party branch, so when no candidate has a party the list
                // keeps the server order whatever sort type was passed.
                if (objResSortType.IsType("PartyOrderAsc"))
                {
                    lstCands = lstCands.OrderBy(c => c.party != null ? c.party.partyOrder : 9)
                                        .ThenBy(c => (c.party != null ? c.party.party : ""))
                                        .ThenBy(c => (c.party != null ? c.party.partyLong : "")).ToList();
                }
                else if (objResSortType.IsType("LastnameAsc"))
                {
                    // Last name, then first name, then party order with 9 for no party.
                    lstCands = lstCands.OrderBy(c => c.lastname)
                                        .ThenBy(c => c.firstname)
                                        .ThenBy(c => (c.party != null ? c.party.partyOrder : 9)).ToList();
                }
                else if (objResSortType.IsType("NameAsc"))
                {
                    lstCands = lstCands.OrderBy(c => c.firstname)
                                        .ThenBy(c => c.lastname)
                                        .ThenBy(c => (c.party != null ? c.party.partyOrder : 9)).ToList();
                }
                else if (objResSortType.IsType("PartyShortAsc"))
                {
                    // Sorts on the short party code, with empty codes first and party order
                    // breaking ties.
                    lstCands = lstCands.OrderBy(c => (c.party != null ? c.party.party : ""))
                                        .ThenBy(c => (c.party != null ? c.party.partyOrder : 9)).ToList();
                }
                else if (objResSortType.IsType("PartyNameAsc"))
                {
                    // Sorts on the long party name, with party order breaking ties.
                    lstCands = lstCands.OrderBy(c => (c.party != null ? c.party.partyLong : ""))
                                        .ThenBy(c => (c.party != null ? c.party.partyOrder : 9)).ToList();
                }
            }

            return lstCands;
        }

        /// <summary>
        /// Get all candidates for a specific district ID
        /// </summary>
        /// <param name="nDistrictID"></param>
        /// <param name="strDate"></param>
        /// <returns></returns>
        public List<Candidate> GetCandidatesForDistrict(int nDistrictID, string strDate)
        {
            // Candidates come back in server order; this method has no sort parameter.
            List<Candidate> lstCands = new List<Candidate>();

            bool bFoundAnyVotes = false;

            int nIncumbentIdx = -1;     // Track an incumbent's presence, even if we don't show him (e.g. if he gets no votes)

            string strUrl = getWebURL("blade/electionplayer/candidatesforarea/");

            // The date is wrapped in single quotes in the query, the same form GetEvents and
            // GetDistricts use, so "2022-10-24" is sent as date='2022-10-24'.
            if (!String.IsNullOrEmpty(strDate))
                strUrl += "&date='" + strDate + "'";

            // Area 0 is sent here, unlike the other candidate queries; only a negative ID leaves
            // the area out.
            if (nDistrictID >= 0)
                strUrl += $"&area={nDistrictID}";

            try
            {
                // Get the response for this EPlayer client
                JObject jResponse = getWebResponseJObject(strUrl, "DbBlade::GetCandidatesForDistrict");
                if (jResponse != null)
                {
                    JArray jCands = jResponse["candidates"] as JArray;
                    if (jCands != null)
                    {
                        foreach (JObject jCand in jCands)
                        {
                            Candidate objCand = getCandidateFromJObject(jCand);

                            if (!bFoundAnyVotes && objCand.votes > 0)
                                bFoundAnyVotes = true;

                            if (objCand.incumbent)
                                nIncumbentIdx = lstCands.Count;

                            lstCands.Add(objCand);
                        }
                    }
                }

                // Fill the Party object in each candidate who has a party set
                if (lstCands.Count > 0)
                {
                    // Parties here come only from the Globals cache through GetPartyFromID, with
                    // no server request, so a party not yet cached leaves party null; partyCode is
                    // not set in this method.
                    foreach (Candidate cand in lstCands)
                    {
                        if (cand.partyID > 0) // true for all but Independents, and there may or may not be parties in the list
                        {
                            cand.party = Globals.GetPartyFromID(cand.partyID);
                        }
                    }
                }

                // No votes found...  
                // If an incumbent was found, but not shown, and command set to use them when no results, show him now (first)
                if (Globals.IncumbentFirstIfNoResults && !bFoundAnyVotes && nIncumbentIdx > 0 &&
                    nIncumbentIdx < lstCands.Count)
                {
                    // The same incumbent move to the front as in the other candidate queries, done
                    // after the party objects are filled.
                    Candidate objIncumbent = lstCands[nIncumbentIdx];
                    lstCands.RemoveAt(nIncumbentIdx);
                    lstCands.Insert(0, objIncumbent);
                }
            }
            catch (Exception exc)
            {
                ErrorLog.LogError("DbBlade::GetCandidatesForDistrict(areaID, Date) failed. Reason: " + exc.Message);
            }

            // On failure the list holds the candidates parsed before the exception.
            return lstCands;
        }


        public Candidate GetCandidate(int nCandID)
        {
            // Stays null when the reply has no "candidate" object or the request fails.
            Candidate objCand = null;

            // The candidate ID is sent as listid without a range check, so an ID of 0 still makes
            // a request.
            string strUrl = getWebURL("blade/electionplayer/candidate1/") + $"&listid={nCandID}";

            try
            {
                // Get the response for this EPlayer client
                JObject jResponse = getWebResponseJObject(strUrl, "DbBlade::GetCandidate");
                if (jResponse != null)
                {
                    JObject jCand = jResponse["candidate"] as JObject;
                    if (jCand != null)
                    {
                        objCand = getCandidateFromJObject(jCand);
                    }
                }
            }
            catch (Exception exc)
            {
                ErrorLog.LogError($"DbBlade::GetCandidate(candID={nCandID}) failed. Reason: " + exc.Message);
            }

            // The party is looked up only for a parsed candidate with a positive party ID, through
            // the cache first and then the server.
            if (objCand != null && objCand.partyID > 0)
            {
                Party objParty = GetParty(objCand.partyID);
                if (objParty != null)
                {
                    objCand.partyCode = objParty.party;
                    objCand.party = objParty;
                }
            }

            return objCand;
        }

        public string GetCandHeadshotFile(int nCandID, string strFile)
        {
            bool bFnd = false;

            // The media reply is expected to hold an "ext" extension and a base64 "media" body.
            string strUrl = getWebURL("blade/electionplayer/candidatemedia1/") + $"&listid={nCandID}";

            try
            {
                // Get the response for this EPlayer client
                JObject jResponse = getWebResponseJObject(strUrl, "DbBlade::GetCandidateMedia");
                if (jResponse != null)
                {
                    JObject jMedia = jResponse["candidatemedia"] as JObject;
                    if (jMedia != null)
                    {
                        // The extension is read before the media check, so a reply without "ext"
                        // throws and the method returns "".
                        string strExt = jMedia["ext"].ToString();
                        // Without a "media" value nothing is written and the result is "".
                        if (jMedia["media"] != null)
                        {
                            string strMediaBase64 = jMedia["media"].ToString();
                            // Invalid base64 throws a FormatException and bytes that are not an
                            // image throw from Image.FromStream; both are logged below and the
                            // result is "".
                            Image imgMedia = getImageFromBase64String(strMediaBase64);
                            if (imgMedia != null)
                            {
                                // A leading dot is removed so that ".png" and "png" compare the
                                // same; the path below is then given this extension when it does
                                // not already end with it, so "heads/12.jpg" with ext "png"
                                // becomes "heads/12.png".
                                if (strExt.StartsWith("."))
                                    strExt = strExt.Substring(1);

                                // Check that strFile has the correct extension (strExt)
                                if (!strFile.EndsWith(strExt, StringComparison.OrdinalIgnoreCase))
                                {
                                    // Assume strFile has SOME extension. If not, it works out OK anyway.
                                    strFile = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(strFile), 
                                                                System.IO.Path.GetFileNameWithoutExtension(strFile) + "." + strExt);
                                }

                                // First save the Image (above) since we can then pass it along if need be
                                using (MemoryStream ms = new MemoryStream())
                                {
                                    // The image is encoded again in the format it was decoded
                                    // from, and WriteAllBytes replaces any existing file; the
                                    // target folder must already exist.
                                    imgMedia.Save(ms, imgMedia.RawFormat);
                                    System.IO.File.WriteAllBytes(strFile, ms.ToArray());
                                }
                                // Set only after the file is written, so an exception during the
                                // write keeps the empty result.
                                bFnd = true;
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                ErrorLog.LogError($"DbBlade::GetCandHeadshotFile(candID={nCandID}, '{strFile}') failed. Reason: " + exc.Message);
            }

            // An empty string tells the caller that no file was written.
            if (!bFnd)
                return "";

            return strFile;     // may differ from the input, since the extension could have changed
        }

        #endregion Candidates

        #region Scenes

        public void GetDbResultsSortTypes()
        {
            // The list is cleared before the request, so a failed request leaves it empty.
            Globals.LstResultsSortTypes.Clear();
            // Guards that only the first "ResultsDesc" entry becomes the shared default.
            bool bHasResultsDesc = false;

            string strUrl = getWebURL("blade/electionplayer/resultsorttypes/");

            try
            {
                // Get the response for this EPlayer client
                JObject jResponse = getWebResponseJObject(strUrl, "DbBlade::GetDbResultsSortTypes");
                if (jResponse != null)
                {
                    JArray jResultSortTypes = jResponse["resultSortTypes"] as JArray;
                    if (jResultSortTypes != null)
                    {
                        foreach (JObject jResultsSortType in jResultSortTypes)
                        {
                            // A missing id gives 0, but a missing name or displayname throws and
                            // ends the load in the catch.
                            ResultsSortTypeInfo objType = new ResultsSortTypeInfo();
                            objType.ID = getIntFromString(jResultsSortType["id"]);
                            objType.Name = jResultsSortType["name"].ToString();
                            objType.DisplayName = jResultsSortType["displayname"].ToString();
                            objType.ForContest = getBoolFromString(jResultsSortType["forcontest"]);
                            objType.ForParty = getBoolFromString(jResultsSortType["forparty"]);
                            Globals.LstResultsSortTypes.Add(objType);
                            // The first entry whose type is ResultsDesc becomes
                            // ResultsSortTypeInfo.ResultsDesc, the default the candidate sorts
                            // fall back on; if none comes back, the static keeps its earlier
                            // value.
                            if (!bHasResultsDesc && objType.IsType("ResultsDesc"))
                            {
                                ResultsSortTypeInfo.ResultsDesc = objType;
                                bHasResultsDesc = true;
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                ErrorLog.LogError("DbBlade::GetDbResultsSortTypes failed. Reason: " + exc.Message);
            }
        }

        public void GetDbSceneTypes()
        {
            // The list is rebuilt on every call.
            Globals.LstDbSceneTypes.Clear();
            // The Other type is reset so that a stale entry cannot survive; if the server sends no
            // "Other" type it stays null, and GetBoards then falls back to the plain name "Other".
            DbSceneType.TypeOther = null;

            string strUrl = getWebURL("blade/electionplayer/scenetypes/");

            try
            {
                // Get the response for this EPlayer client
                JObject jResponse = getWebResponseJObject(strUrl, "DbBlade::GetDbSceneTypes");
                if (jResponse != null)
                {
                    JArray jSceneTypes = jResponse["sceneTypes"] as JArray;
                    if (jSceneTypes != null)
                    {
                        foreach (JObject jSceneType in jSceneTypes)
                        {
                            DbSceneType objType = new DbSceneType();
                            objType.id = getIntFromString(jSceneType["id"]);
                            objType.type = jSceneType["type"].ToString();
                            Globals.LstDbSceneTypes.Add(objType);
                            // The compare ignores case, and if several types match the last one
                            // becomes TypeOther.
                            if (objType.type.Equals("Other", StringComparison.OrdinalIgnoreCase))
                                DbSceneType.TypeOther = objType;
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                ErrorLog.LogError("DbBlade::GetDbSceneTypes failed. Reason: " + exc.Message);
            }
        }

        #endregion Scenes

        #region Events

        public void GetEvents(List<EventInfo> lstEvents, HubInfo objHub, string strEventDate, bool bAddAllEvents = false)
        {
            // The caller's list is filled in place; it is cleared first, so a failure leaves it
            // empty.
            lstEvents.Clear();

            string strUrl = getWebURL("blade/electionplayer/electionevents/");
            if (lstEvents != null && lstEvents.Count > 0)
            {
                string strIDs = string.Join(",", lstEvents.Where<EventInfo>(e => e.ID > 0).Select(e => e.ID.ToString()));
                if (strIDs.Length > 0)
                    strUrl += "event=" + strIDs;
            }

            // The hub is always sent: h=0 for a null or global hub, otherwise its ID, so hub 7
            // gives &h=7.
            string strHub = "&h=" + (objHub == null || objHub.ID == 0 ? "0" : objHub.ID.ToString());
            strUrl += strHub;

            // The date is sent in single quotes, for example date='2022-10-24'.
            if (!string.IsNullOrEmpty(strEventDate))
                strUrl += "&date='" + strEventDate + "'";

            try
            {
                // Get the response for this EPlayer client
                JObject jResponse = getWebResponseJObject(strUrl, "DbBlade::GetEvents");
                if (jResponse != null)
                {
                    JArray jEvents = jResponse["events"] as JArray;
                    if (jEvents != null)
                    {
                        foreach (JObject jEvt in jEvents)
                        {
                            EventInfo objEvent = new EventInfo();
                            objEvent.ID = getIntFromString(jEvt["id"]);
                            // The date text is parsed with the current culture and rewritten in
                            // DATEFMT form; a date that will not parse throws, keeping only the
                            // events added before it.
                            DateTime dtEvt = Convert.ToDateTime(jEvt["date"].ToString());
                            objEvent.date = dtEvt.ToString(DATEFMT);
                            objEvent.name = jEvt["name"].ToString();
                            objEvent.nameShort = jEvt["nameshort"].ToString();
                            objEvent.notes = jEvt["notes"].ToString();
                            // The "genericheadshotid" key feeds genericHeadshotMediaID, and a
                            // missing key gives 0.
                            objEvent.genericHeadshotMediaID = getIntFromString(jEvt["genericheadshotid"]);
                            
                            lstEvents.Add(objEvent);
                        }
                    }
                }

            }
            catch (Exception exc)
            {
                ErrorLog.LogError("DbBlade::GetEvents failed. Reason: " + exc.Message);
            }

            // The "<All Events>" pseudo-event with ID 0 is put first only when at least one real
            // event came back; ID 0 is what GetContestsForEvent and others treat as all events.
            if (bAddAllEvents && lstEvents.Count > 0)
            {
                EventInfo objEvtAll = new EventInfo();
                objEvtAll.ID = 0;
                objEvtAll.name = objEvtAll.nameShort = "<All Events>";
                lstEvents.Insert(0, objEvtAll);
            }

        }


        public EventInfo GetEvent(int nEventID)
        {
            // IDs of 0 or less, including the "<All Events>" entry, return null without a request.
            if (nEventID <= 0)
                return null;

            EventInfo objEvent = null;

            // The event ID goes in the event parameter here, not in listid as for most
            // single-record requests.
            string strUrl = getWebURL("blade/electionplayer/electionevent1/") + $"&event={nEventID}";

            try
            {
                // Get the response for this EPlayer client
                JObject jResponse = getWebResponseJObject(strUrl, "DbBlade::Getevent");
                if (jResponse != null)
                {
                    JObject jEvt = jResponse["event"] as JObject;
                    if (jEvt != null)
                    {
                        objEvent = new EventInfo();
                        objEvent.ID = getIntFromString(jEvt["id"]);
                        // The same date parsing and DATEFMT rewrite as in GetEvents.
                        DateTime dtEvt = Convert.ToDateTime(jEvt["date"].ToString());
                        objEvent.date = dtEvt.ToString(DATEFMT);
                        objEvent.name = jEvt["name"].ToString();
                        objEvent.nameShort = jEvt["nameshort"].ToString();
                        objEvent.notes = jEvt["notes"].ToString();
                        objEvent.genericHeadshotMediaID = getIntFromString(jEvt["genericheadshotid"]);
                    }
                }

            }
            catch (Exception exc)
            {
                ErrorLog.LogError($"DbBlade::GetEvent(ID={nEventID}) failed. Reason: " + exc.Message);
            }

            // Null when the reply lacks an "event" object or the request fails.
            return objEvent;
        }

        #endregion Events

        #region Offices / Districts

        public List<Office> GetOffices(EventInfo objEvent)
        {
            List<Office> lstOffices = new List<Office>();

            // Needs at least two entries in Globals.LstEvents, for example the "<All Events>"
            // entry plus one real event; with fewer, an empty list is returned without a request.
            if (Globals.LstEvents.Count < 2)
                return lstOffices;

            string strUrl = getWebURL("blade/electionplayer/offices/");
            // A specific event is sent alone; otherwise every positive event ID in
            // Globals.LstEvents is joined, so events 0, 3 and 5 give &event=3,5.
            if (objEvent != null && objEvent.ID > 0)
            {
                strUrl += $"&event={objEvent.ID}";
            }
            else
            {
                string strIDs = string.Join(",", Globals.LstEvents.Where<EventInfo>(e => e.ID > 0).Select(e => e.ID.ToString()));
                if (strIDs.Length > 0)
                    strUrl += "&event=" + strIDs;
            }

            try
            {
                // Get the response for this EPlayer client
                JObject jResponse = getWebResponseJObject(strUrl, "DbBlade::GetOffices");
                if (jResponse != null)
                {
                    // The offices are read from the reply's "events" array.
                    JArray jOffices = jResponse["events"] as JArray;
                    if (jOffices != null)
                    {
                        foreach (JObject jOff in jOffices)
                        {
                            Office objOffice = new Office();
                            objOffice.ID = getIntFromString(jOff["id"]);
                            objOffice.name = jOff["name"].ToString();
                            objOffice.nameShort = jOff["nameshort"].ToString();
                            objOffice.notes = jOff["notes"].ToString();
                            // A missing or non-numeric positions value becomes 0.
                            objOffice.positions = getIntFromString(jOff["positions"]);

                            lstOffices.Add(objOffice);
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                ErrorLog.LogError("DbBlade::GetOffices failed. Reason: " + exc.Message);
            }

            return lstOffices;
        }


        public List<District> GetDistricts(HubInfo objHub, EventInfo objEvent, string strEventDate, 
                                            Office objOffice, ElectionSortOrder eOrder = ElectionSortOrder.ALPHA, 
                                            bool bIgnoreSummaries = false)
        {
            // Districts come back in server order, shaped by the ordertype flag below.
            List<District> lstDistricts = new List<District>();

            string strUrl = getWebURL("blade/electionplayer/areacontests/");

            // Unlike most methods, the hub is sent whenever an object is given, including h=0 for
            // the global hub.
            if (objHub != null)
                strUrl += $"&h={objHub.ID}";

            if (objEvent != null && objEvent.ID > 0)
                strUrl += $"&event={objEvent.ID}";

            if (objOffice != null && objOffice.ID > 0)
                strUrl += $"&office={objOffice.ID}";

            if (!string.IsNullOrEmpty(strEventDate))
                strUrl += "&date='" + strEventDate + "'";

            // Only ALPHA adds a parameter; any other order leaves the server's default ordering.
            if (eOrder == ElectionSortOrder.ALPHA)
               strUrl += "&ordertype=alpha";

            // nosummary=1 asks the server to leave out summary rows.
            if (bIgnoreSummaries)
                strUrl += "&nosummary=1";

            try
            {
                // Get the response for this EPlayer client
                JObject jResponse = getWebResponseJObject(strUrl, "DbBlade::GetDistricts");
                if (jResponse != null)
                {
                    JArray jContests = jResponse["contests"] as JArray;
                    if (jContests != null)
                    {
                        foreach (JObject jArea in jContests)
                        {
                            District objDistrict = new District();
                            // Each row is a contest for an area, so the district ID comes from
                            // "areaid" and contestID from "id".
                            objDistrict.ID = getIntFromString(jArea["areaid"]);
                            objDistrict.name = jArea["name"].ToString();
                            objDistrict.nameShort = jArea["nameshort"].ToString();
                            objDistrict.notes = jArea["notes"].ToString();
                            objDistrict.pollsReported = getUIntFromString(jArea["pollsreported"]);
                            objDistrict.pollsTotal = getUIntFromString(jArea["pollstotal"]);
                            objDistrict.datafeedId = getIntFromString(jArea["datafeedid"]);
                            objDistrict.datafeedChar = jArea["datafeedchar"].ToString();
                            objDistrict.contestID = getIntFromString(jArea["id"]);

                            // The first display line starts as the district's full name.
                            objDistrict.lineName1 = objDistrict.name;

                            // DistrictNum prefers the numeric feed ID when positive, then the feed
                            // string, then the area ID: feed ID 17 gives "17", while feed ID 0,
                            // empty feed string and area 42 give "42".
                            objDistrict.DistrictNum = objDistrict.datafeedId > 0 ? objDistrict.datafeedId.ToString() : objDistrict.datafeedChar;
                            if (string.IsNullOrEmpty(objDistrict.DistrictNum))
                                objDistrict.DistrictNum = objDistrict.ID.ToString();

                            lstDistricts.Add(objDistrict);
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                ErrorLog.LogError("DbBlade::GetDistricts failed. Reason: " + exc.Message);
            }

            return lstDistricts;
        }


        public District GetDistrict(int nAreaID, int nEventID = 0)
        {
            District objDistrict = null;

            // The area is always sent, even 0, and the event only when positive.
            string strUrl = getWebURL("blade/electionplayer/area1/") +
                            $"&area={nAreaID}";

            if (nEventID > 0)
                strUrl += $"&event={nEventID}";

            try
            {
                // Get the response for this EPlayer client
                JObject jResponse = getWebResponseJObject(strUrl, "DbBlade::GetDistrict");
                if (jResponse != null)
                {
                    // The single district is read from the reply's "contest" object.
                    JObject jArea = jResponse["contest"] as JObject;
                    if (jArea != null)
                    {
                        objDistrict = new District();
                        objDistrict.ID = getIntFromString(jArea["areaid"]);
                        objDistrict.name = jArea["name"].ToString();
                        objDistrict.nameShort = jArea["nameshort"].ToString();
                        objDistrict.notes = jArea["notes"].ToString();
                        objDistrict.pollsReported = getUIntFromString(jArea["pollsreported"]);
                        objDistrict.pollsTotal = getUIntFromString(jArea["pollstotal"]);
                        objDistrict.datafeedId = getIntFromString(jArea["datafeedid"]);
                        objDistrict.datafeedChar = jArea["datafeedchar"].ToString();
                        objDistrict.contestID = getIntFromString(jArea["id"]);

                        objDistrict.lineName1 = objDistrict.name;

                        // The same three-step DistrictNum fallback as in GetDistricts.
                        objDistrict.DistrictNum = objDistrict.datafeedId > 0 ? objDistrict.datafeedId.ToString() : objDistrict.datafeedChar;
                        if (string.IsNullOrEmpty(objDistrict.DistrictNum))
                            objDistrict.DistrictNum = objDistrict.ID.ToString();
                    }
                }
            }
            catch (Exception exc)
            {
                ErrorLog.LogError("DbBlade::GetDistrict(nAreaID) failed. Reason: " + exc.Message);
            }

            // Null when the reply lacks a "contest" object or the request fails.
            return objDistrict;
        }

        // More specialized commands to work on a specific set of objects

        // Given a list of contests, retrieve the districts that they are for, filling in the
        // results summary data for each district, based on monitoring the specific contest above 
        // (at the time this was first created, a specific contest caption).
        // eOrder = How to sort the Districts
        public List<District> GetDistrictsResults(List<ContestInfo> lstContests, ElectionSortOrder eOrder = ElectionSortOrder.ID)
        {
            List<District> lstDistricts = new List<District>();
            // A null or empty contest list returns an empty result without a request.
            if (lstContests == null || lstContests.Count < 1)
                return lstDistricts;

            string strUrl = getWebURL("blade/electionplayer/arearesults/");
            // Contest IDs are joined in list order with no filtering, so an ID of 0 is sent as it
            // is.
            strUrl += "&idlist=" + string.Join(",", lstContests.Select(c => c.ID.ToString()));

            if (eOrder == ElectionSortOrder.ALPHA)
                strUrl += "&ordertype=alpha";

            try
            {
                // Get the response for this EPlayer client
                JObject jResponse = getWebResponseJObject(strUrl, "DbBlade::GetDistrictResults");
                if (jResponse != null)
                {
                    JArray jContests = jResponse["contests"] as JArray;
                    if (jContests != null)
                    {
                        foreach (JObject jArea in jContests)
                        {
                            District objDistrict = new District();
                            objDistrict.ID = getIntFromString(jArea["areaid"]);
                            objDistrict.name = jArea["name"].ToString();
                            objDistrict.nameShort = jArea["nameshort"].ToString();
                            objDistrict.notes = jArea["notes"].ToString();
                            objDistrict.pollsReported = getUIntFromString(jArea["pollsreported"]);
                            objDistrict.pollsTotal = getUIntFromString(jArea["pollstotal"]);
                            objDistrict.datafeedId = getIntFromString(jArea["datafeedid"]);
                            objDistrict.datafeedChar = jArea["datafeedchar"].ToString();
                            objDistrict.contestID = getIntFromString(jArea["id"]);

                            objDistrict.lineName1 = objDistrict.name;

                            objDistrict.DistrictNum = objDistrict.datafeedId > 0 ? objDistrict.datafeedId.ToString() : objDistrict.datafeedChar;
                            if (string.IsNullOrEmpty(objDistrict.DistrictNum))
                                objDistrict.DistrictNum = objDistrict.ID.ToString();

                            // The elected party is optional and is built directly from the reply
                            // without the Globals cache, so only ID, names and alternate name are
                            // set; an ID of 0 leaves electedParty null.
                            JObject jParty = jArea["electedparty"] as JObject;
                            if (jParty != null)
                            {
                                Party objParty = new Party();
                                objParty.ID = getIntFromString(jParty["id"]);
                                objParty.partyLong = jParty["name"].ToString();
                                objParty.party = jParty["nameshort"].ToString();
                                objParty.partyAlt = jParty["altname"].ToString();
                                objDistrict.electedParty = objParty.ID > 0 ? objParty : null;
                            }

                            lstDistricts.Add(objDistrict);
                        }
                    }
                }

                if (lstDistricts.Count > 1)
                {
                    if (eOrder == ElectionSortOrder.ALPHA)
                        lstContests = lstContests.OrderBy(x => x.District != null ? x.District.name : "", new AlphanumComparator()).ToList();
                    else
                        lstContests = lstContests.OrderBy(x => x.District != null ? x.District.DistrictNum : "", new AlphanumComparator()).ToList();
                }
            }
            catch (Exception exc)
            {
                ErrorLog.LogError("DbBlade::GetDistrictsResults(List<Contest>) failed. Reason: " + exc.Message);
            }
            
            // The districts come back in the order the server sent them.
            return lstDistricts;
        }

        #endregion Offices / Districts

        #region Contests

        #region Contests for Event

        /// <summary>
        /// Appends to the given list without clearing it; a reply without a "contests" array leaves
        /// the list unchanged.
        /// </summary>
        void loadContestsForEventsFromJson(List<ContestInfo> lstContests, JObject jObj)
        {
            JArray jContests = jObj["contests"] as JArray;
            if (jContests != null)
            {
                foreach (JObject jContest in jContests)
                {
                    // Each array element is a JObject here, so the helper always returns a contest
                    // rather than null.
                    ContestInfo objContest = loadContestForEventFromJson(jContest);
                    lstContests.Add(objContest);
                }
            }
        }

        /// <summary>
        /// Returns null only for a null input; numeric fields use the tolerant helpers, but a
        /// missing "datafeedchar" throws.
        /// </summary>
        ContestInfo loadContestForEventFromJson(JObject jContest)
        {
            ContestInfo objContest = null;
            if (jContest != null)
            {
                objContest = new ContestInfo();
                objContest.ID = getIntFromString(jContest["id"]);
                objContest.eventID = getIntFromString(jContest["eventid"]);
                objContest.officeID = getIntFromString(jContest["officeid"]);
                objContest.areaID = getIntFromString(jContest["areaid"]);
                objContest.datafeedID = getIntFromString(jContest["datafeedid"]);
                objContest.datafeedStringID = jContest["datafeedchar"].ToString();
                objContest.pollsTotal = getUIntFromString(jContest["pollstotal"]);
                objContest.pollsReported = getUIntFromString(jContest["pollsreported"]);
                objContest.positions = getIntFromString(jContest["positions"]);
                // Vote totals are unsigned, so negative or non-numeric text becomes 0 through
                // UInt32.TryParse.
                objContest.totalVotes = getUIntFromString(jContest["votestotal"]);
                objContest.totalVotesPrevious = getUIntFromString(jContest["votesprevioustotal"]);
                objContest.votePct = getDoubleFromString(jContest["votepct"]);
                objContest.votePreviousPct = getDoubleFromString(jContest["votepreviouspct"]);
                objContest.eligibleVotes = getUIntFromString(jContest["eligiblevotes"]);
                objContest.isSummary = getBoolFromString(jContest["issummary"]);
            }
            return objContest;
        }

        public List<ContestInfo> GetContestsForEvents(List<EventInfo> lstEvents, 
                                                ElectionSortOrder eOrder = ElectionSortOrder.ID,
                                                bool bSkipZeroVoteContests = false, bool bIgnoreSummaries = false)
        {
            // The list starts empty and stays empty when no events are given or the request fails.
            List<ContestInfo> lstContests = new List<ContestInfo>();

            if (lstEvents != null && lstEvents.Count > 0)
            {
                string strUrl = getWebURL("blade/electionplayer/contestsforevents/");

                // Include the Hub to request. If no value is supplied, the default value of the Db will be used.
                if (Globals.HubSelected != null && Globals.HubSelected.ID > 0)
                    strUrl += $"&h={Globals.HubSelected.ID}";

                // Only positive event IDs are sent, so the "<All Events>" entry is skipped; if
                // none remain the event parameter is left out.
                string strIDs = string.Join(",", lstEvents.Where<EventInfo>(e => e.ID > 0).Select(e => e.ID.ToString()));
                if (strIDs.Length > 0)
                    strUrl += "&event=" + strIDs;

                if (eOrder == ElectionSortOrder.ALPHA)
                    strUrl += "&ordertype=alpha";

                // skipzero=1 asks the server to leave out contests with no votes.
                if (bSkipZeroVoteContests)
                    strUrl += "&skipzero=1";

                if (bIgnoreSummaries)
                    strUrl += "&nosummary=1";

                try
                {
                    // Get the response for this EPlayer client
                    JObject jResponse = getWebResponseJObject(strUrl, "DbBlade::GetContestsForEvents");
                    if (jResponse != null)
                    {
                        loadContestsForEventsFromJson(lstContests, jResponse);

                    }
                }
                catch (Exception exc)
                {
                    ErrorLog.LogError("DbBlade::GetContestsForEvents failed. Reason: " + exc.Message);
                }
            }
            else
                lstContests = new List<ContestInfo>();

            // FillDisplayName runs on every contest returned; an empty list skips the loop.
            if (lstContests.Count > 0)
            {
                for (int i = 0; i < lstContests.Count; i++)
                {
                    lstContests[i].FillDisplayName(true);
                }
            }

            return lstContests;
        }

        /// <summary>
        /// Fill a list of contest objects based on a specific event (or all events, subject to other options)
        /// </summary>
        /// <param name="objEvent">If null, we get all events in the Globals.LstEvents list</param>
        /// <param name="eOrder"></param>
        /// <param name="bSkipZeroVoteContests"></param>
        /// <param name="bIgnoreSummaries"></param>
        /// <returns></returns>
        public List<ContestInfo> GetContestsForEvent(EventInfo objEvent, 
                                                ElectionSortOrder eOrder = ElectionSortOrder.ID,
                                                bool bSkipZeroVoteContests = false, bool bIgnoreSummaries = false)
        {
            List<ContestInfo> lstContests = new List<ContestInfo>();
            // Requires Globals.HubSelected to be set when no current date is set, since its ID is
            // read. For example, a null event with an empty date and the global hub falls through
            // to the single-event request with event=0.
            if ((objEvent == null || objEvent.ID < 1) &&   // essentially use ALL Events rather than one passed in...
                (!string.IsNullOrEmpty(Globals.CurrentDate) || Globals.HubSelected.ID > 0))     // but, unless there was a date specified...
            {
                List<EventInfo> lstEvents = Globals.LstEvents;
                if (lstEvents != null && lstEvents.Count > 0)
                {
                    // The global event list is passed whole; GetContestsForEvents drops the
                    // non-positive IDs itself.
                    lstContests = GetContestsForEvents(lstEvents, eOrder, bSkipZeroVoteContests, bIgnoreSummaries);
                }
                // Returns at once; the contests already have display names from
                // GetContestsForEvents, and the list is empty when Globals.LstEvents is empty.
                return lstContests;
            }
            
            // A null event is sent as event=0.
            string strUrl = getWebURL("blade/electionplayer/contestsforevent1/") + $"&event={(objEvent != null ? objEvent.ID : 0)}";

            if (eOrder == ElectionSortOrder.ALPHA)
                strUrl += "&ordertype=alpha";

            if (bSkipZeroVoteContests)
                strUrl += "&skipzero=1";

            if (bIgnoreSummaries)
                strUrl += "&nosummary=1";

            try
            {
                // Get the response for this EPlayer client
                JObject jResponse = getWebResponseJObject(strUrl, "DbBlade::GetContestsForEvent");
                if (jResponse != null)
                {
                    loadContestsForEventsFromJson(lstContests, jResponse);
                }
            }
            catch (Exception exc)
            {
                ErrorLog.LogError("DbBlade::GetContestsForEvent(EventID) failed. Reason: " + exc.Message);
            }

            // As in the other contest queries, every returned contest gets FillDisplayName before
            // return.
            if (lstContests.Count > 0)
            {
                for (int i = 0; i < lstContests.Count; i++)
                {
                    lstContests[i].FillDisplayName(true);
                }
            }

            return lstContests;
        }

        #endregion Contests for Event

        #region Contests for Contest Playlist

        /// <summary>
        /// Get contest objects for referenced items from a Dynamic playlist
        /// </summary>
        /// <param name="lstConPlsItems"></param>
        /// <param name="eOrder"></param>
        /// <returns></returns>
        public List<ContestInfo> GetContests(List<ContestPlaylistItem> lstConPlsItems, 
                                                ElectionSortOrder eOrder = ElectionSortOrder.None, 
                                                bool bSkipZeroVoteContests = false)
        {
            // Returns an empty list without a request when no item has a positive contest ID.
            List<int> lstConIds = new List<int>();
            if (lstConPlsItems != null)
            {
                // Keeps positive contest IDs in playlist order, repeats included.
                lstConIds = lstConPlsItems.Where(it => it.contestID > 0).Select(it => it.contestID).ToList();
            }

            List<ContestInfo> lstConInfos = new List<ContestInfo>();
            // The label passed last names this overload in log messages.
            if (lstConIds.Count > 0)
                lstConInfos = GetContests(lstConIds, eOrder, bSkipZeroVoteContests, nameof(GetContests) + "(List<ContestPlaylistItem>)");

            return lstConInfos;
        }

        public List<ContestInfo> GetContests(List<int> lstContestIds,
                                             ElectionSortOrder eOrder = ElectionSortOrder.None,
                                             bool bSkipZeroVoteContests = false,
                                             string strAction = "GetContests(List<ContestID>)")
        {
            // The ID list must not be null; its IDs are sent unfiltered, so callers drop
            // non-positive IDs themselves, as the overload above does.
            List<ContestInfo> lstContests = new List<ContestInfo>();
            if (lstContestIds.Count > 0)
            {
                string strIdList = "&idList=" + string.Join(",", lstContestIds);

                string strUrl = getWebURL("blade/electionplayer/electioncontests/") + strIdList;

                if (eOrder == ElectionSortOrder.ALPHA)
                    strUrl += "&ordertype=alpha";

                if (bSkipZeroVoteContests)
                    strUrl += "&skipzero=1";

                try
                {
                    // Get the response for this EPlayer client
                    JObject jResponse = getWebResponseJObject(strUrl, "DbBlade::" + strAction);
                    if (jResponse != null)
                    {
                        loadContestsForEventsFromJson(lstContests, jResponse);
                    }
                }
                catch (Exception exc)
                {
                    ErrorLog.LogError($"DbBlade::" + strAction + $" failed. Reason: " + exc.Message);
                }
            }

            // Every returned contest gets FillDisplayName, as in the event-based queries.
            if (lstContests.Count > 0)
            {
                for (int i = 0; i < lstContests.Count; i++)
                {
                    lstContests[i].FillDisplayName(true);
                }
            }

            return lstContests;
        }

        /// <summary>
        /// Get Contest info based on a Contest ID (no date here since the Contest ID has that)
        /// </summary>
        /// <param name="nContestID"></param>
        /// <returns></returns>
        public ContestInfo GetContest(int nContestID)
        {
            // IDs below 1 return null without a request.
            if (nContestID < 1)
                return null;

            ContestInfo objContest = null;

            // The contest ID is sent as listid.
            string strUrl = getWebURL("blade/electionplayer/electioncontest1/") + $"&listid={nContestID}";

            try
            {
                // Get the response for this EPlayer client
                JObject jResponse = getWebResponseJObject(strUrl, "DbBlade::GetContest");
                if (jResponse != null)
                {
                    JObject jContest = jResponse["contest"] as JObject;
                    // A reply without a "contest" object yields null through the loader;
                    // FillDisplayName is not called here, unlike the list queries.
                    objContest = loadContestForEventFromJson(jContest);
                }
            }
            catch (Exception exc)
            {
                ErrorLog.LogError("DbBlade::GetContest(ContestID) failed. Reason: " + exc.Message);
            }

            return objContest;
        }

        #endregion Contests for Contest Playlist

        #region Contest for a specific Event + Office + District

        /// <summary>
        /// Get an event Contest Info struct for this specific data combination. It returns the first event found that matches
        /// the other data.
        /// </summary>
        /// <param name="nEventID"></param>
        /// <param name="nOfficeID"></param>
        /// <param name="nDistrictID"></param>
        /// <returns></returns>
        public ContestInfo GetContest(int nEventID, int nOfficeID, int nDistrictID)
        {
            // An office or a district must be given; an event alone returns null without a
            // request.
            if (nOfficeID < 1 && nDistrictID < 1)
                return null;

            ContestInfo objContest = null;

            // Each positive filter is appended on its own, so (0, 4, 0) asks only for office 4.
            string strUrl = getWebURL("blade/electionplayer/contestforeventofficearea1/");

            if (nEventID > 0)
                strUrl += $"&event={nEventID}";

            if (nOfficeID > 0)
                strUrl += $"&office={nOfficeID}";

            if (nDistrictID > 0)
                strUrl += $"&area={nDistrictID}";

            try
            {
                // Get the response for this EPlayer client
                JObject jResponse = getWebResponseJObject(strUrl, "DbBlade::GetContestForEventOfficeArea");
                if (jResponse != null)
                {
                    JObject jContest = jResponse["contest"] as JObject;
                    if (jContest != null)
                    {
                        // Fields are mapped the same way as in loadContestForEventFromJson,
                        // written out here.
                        objContest = new ContestInfo();
                        objContest.ID = getIntFromString(jContest["id"]);
                        objContest.eventID = getIntFromString(jContest["eventid"]);
                        objContest.officeID = getIntFromString(jContest["officeid"]);
                        objContest.areaID = getIntFromString(jContest["areaid"]);
                        objContest.datafeedID = getIntFromString(jContest["datafeedid"]);
                        objContest.datafeedStringID = jContest["datafeedchar"].ToString();
                        objContest.pollsTotal = getUIntFromString(jContest["pollstotal"]);
                        objContest.pollsReported = getUIntFromString(jContest["pollsreported"]);
                        objContest.positions = getIntFromString(jContest["positions"]);
                        objContest.totalVotes = getUIntFromString(jContest["votestotal"]);
                        objContest.totalVotesPrevious = getUIntFromString(jContest["votesprevioustotal"]);
                        objContest.votePct = getDoubleFromString(jContest["votepct"]);
                        objContest.votePreviousPct = getDoubleFromString(jContest["votepreviouspct"]);
                        objContest.eligibleVotes = getUIntFromString(jContest["eligiblevotes"]);
                        objContest.isSummary = getBoolFromString(jContest["issummary"]);
                    }
                }
            }
            catch (Exception exc)
            {
                ErrorLog.LogError("DbBlade::GetContest(EventID, OfficeID, AreaID) failed. Reason: " + exc.Message);
            }

            // Null when the reply lacks a "contest" object or the request fails.
            return objContest;
        }

        #endregion Contest for specific Event, Office, District


        #endregion Contests

        #region Boards

        public void GetBoards(bool bGetThumbnails = true)
        {
            // Always clear out the existing board type lists
            Globals.LstBoards.Clear();
            // Every category list is cleared along with the main list, including
            // LstUnloadedBoards, which this method does not refill, so a failure leaves all of
            // them empty.
            Globals.LstUnloadedBoards.Clear();
            Globals.LstBackgrounds.Clear();
            Globals.LstSceneBoards.Clear();
            Globals.LstOtherBoards.Clear();
            Globals.LstPartyBoards.Clear();
            Globals.LstDistrictBoards.Clear();
            Globals.LstSponsorBoards.Clear();
            Globals.LstBugBoards.Clear();
            Globals.LstTickerBoards.Clear();
            Globals.LstTimerBoards.Clear();

            // Boards are first collected here and only sorted into the global lists once the whole
            // reply is parsed.
            List<Board> lstDbBoards = new List<Board>();

            // The scene format is always sent, and the hub only when it is not the global hub.
            string strUrl = getWebURL("blade/electionplayer/scenes/") + $"&sceneformat={Globals.SceneFormat}";

            if (Globals.HubSelected != null && Globals.HubSelected.ID > 0)
                strUrl += $"&h={Globals.HubSelected.ID}";

            // With thumbnails=1 the reply may carry base64 thumbnails; boards whose entry has none
            // keep no image.
            if (bGetThumbnails)
                strUrl += "&thumbnails=1";

            try
            {
                // Get the response for this EPlayer client
                JObject jResponse = getWebResponseJObject(strUrl, "DbBlade::GetBoards");
                if (jResponse != null)
                {
                    JArray jScenes = jResponse["scenes"] as JArray;
                    // A reply without a "scenes" array returns at once, leaving every board list
                    // empty.
                    if (jScenes == null)
                        return;

                    foreach (JObject jScene in jScenes)
                    {
                        Board objBoard = new Board();
                        objBoard.ID = getIntFromString(jScene["id"]);
                        objBoard.name = jScene["name"].ToString();
                        objBoard.captionCount = getIntFromString(jScene["captions"]);
                        objBoard.candidates = getIntFromString(jScene["candidates"]);
                        objBoard.available = getBoolFromString(jScene["available"]);
                        objBoard.defaultFb = getIntFromString(jScene["defaultfb"]);
                        objBoard.defaultLayer = getIntFromString(jScene["defaultlayer"]);

                        DbSceneType dbType = null;
                        if (jScene["typeid"] == null)   // when no type is specified (e.g. not showtype=1), we default to Other
                            dbType = DbSceneType.TypeOther;
                        else
                            dbType = DbSceneType.TypeFromId(getIntFromString(jScene["typeid"]), true);
                        
                        // The scene type takes the database type's name, or "Other" when no type
                        // was found, such as when GetDbSceneTypes has not run.
                        objBoard.type = new SceneType((dbType != null ? dbType.type : "Other"));

                        if (jScene["thumbnail"] != null)
                        {
                            string strThumbnailBase64 = jScene["thumbnail"].ToString();
                            // A thumbnail that is not valid base64 or not an image throws, which
                            // ends the whole load in the catch below.
                            objBoard.image = getImageFromBase64String(strThumbnailBase64);
                        }

                        // Caption labels are read only when the scene reports at least one
                        // caption.
                        if (objBoard.captionCount > 0)
                        {
                            JArray jCaptions = jScene["captionslist"] as JArray;
                            if (jCaptions != null)
                            {
                                foreach (JObject jCap in jCaptions)
                                {
                                    Caption objCap = new Caption();
                                    objCap.Number = getIntFromString(jCap["number"]);
                                    objCap.Label = jCap["label"].ToString();

                                    // Caption numbers start at 1, and gaps are padded with "":
                                    // with no captions yet, number 3 "Title" adds "", "" and
                                    // "Title"; a later number 1 "Sub" then replaces index 0.
                                    // Numbers must be 1 or more, since 0 gives index -1.
                                    int nIdx = objCap.Number - 1;
                                    if (objBoard.captions.Count < objCap.Number)
                                    {
                                        for (int i = objBoard.captions.Count; i < nIdx; i++)
                                        {
                                            objBoard.captions.Add("");
                                        }
                                        objBoard.captions.Add(objCap.Label);
                                    }
                                    else
                                        objBoard.captions[nIdx] = objCap.Label;
                                }
                            }
                        }

                        // Scene tags are optional, and each one keeps its name, type and value as
                        // text.
                        JArray jTags = jScene["tagslist"] as JArray;
                        if (jTags != null)
                        {
                            foreach (JObject jTag in jTags)
                            {
                                string strTagName = jTag["name"].ToString();
                                string strTagType = jTag["type"].ToString();
                                string strTagVal = jTag["value"].ToString();
                                BLWebTag objSceneTag = new BLWebTag(strTagName, strTagType, strTagVal);
                                objBoard.LstSceneTags.Add(objSceneTag);
                            }
                        }

                        // The board name is split by Globals.GetProjectAndSceneNames, whose result
                        // must hold at least two entries: project first, scene second.
                        string[] strProjScene = Globals.GetProjectAndSceneNames(objBoard.name);
                        objBoard.project = strProjScene[0];
                        objBoard.scene = strProjScene[1];

                        lstDbBoards.Add(objBoard);
                    }                   
                }

                // Go through the retrieved boards and do these things:
                // 1) Update our lists of scenes, backgrounds, and "Other", splitting out bug and sponsor scenes
                // 2) Setup the image thumbnails, based on each board type

                if (lstDbBoards.Count < 1)
                    return;

                // Second pass: each board goes into the main list and into the category lists that
                // match its type.
                foreach (Board objBoard in lstDbBoards)
                {
                    // Duplicates are found by exact, case-sensitive name; the first board with a
                    // name is kept, and later ones are logged and left out of every list.
                    bool bAdd = true;

                    // One more check - the board collection seems to contain duplicated boards now and then?!?
                    if (Globals.LstBoards.Count > 0 && Globals.LstBoards.FirstOrDefault<Board>(b => b.name.Equals(objBoard.name)) != null)
                    {
                        ErrorLog.LogWarning($"DbBlade::GetBoards - Discarded Board [{objBoard.ID}, '{objBoard.name}'] as it is not unique!");
                        bAdd = false;
                    }
                    if (bAdd)
                    {
                        Globals.LstBoards.Add(objBoard);

                        // New for autofix: some of these "other" scenes were actually turning out to be something being
                        // replaced with an automatically assigned defaultFb or defaultLayer, which was giving us grief,
                        // particularly with district ticker scenes and winner bugs (where the winner was housed by
                        // a shared fb/layer.) Now we check for a SceneType from the new middleware versions, and have
                        // decent defined behaviour for all of these scene types.

                        if (objBoard.type.IsType("Background"))
                        {
                            // Backgrounds go only to the background list, not to the scene list.
                            Globals.LstBackgrounds.Add(objBoard);
                        }
                        else if (Board.IsTypeCrawl(objBoard))
                        {
                            // Crawl boards go only to the ticker list.
                            Globals.LstTickerBoards.Add(objBoard);
                        }
                        else // any other type of board, such as a scene (or the default "Other")
                        {                            
                            // Every remaining board is also put in the scene list unless it is an
                            // old-style Timer scene.
                            bool bAddToSceneList = true;

                            if (Board.IsTypeParty(objBoard))
                            {
                                Globals.LstPartyBoards.Add(objBoard);
                            }
                            else if (Board.IsTypeArea(objBoard))
                            {
                                Globals.LstDistrictBoards.Add(objBoard);
                            }
                            else if (objBoard.type.IsType("Other")) // typical of all the presumably older scene types
                            {                               
                                // The name checks apply to the scene part only: "Bug" and
                                // "Sponsor" match in any case, but "Timer" must match case, so
                                // "bug_winner" joins the bug list while "timer1" stays a plain
                                // scene.
                                if (objBoard.scene.StartsWith("Bug", StringComparison.OrdinalIgnoreCase))
                                    Globals.LstBugBoards.Add(objBoard);
                                else if (objBoard.scene.StartsWith("Sponsor", StringComparison.OrdinalIgnoreCase))
                                    Globals.LstSponsorBoards.Add(objBoard);
                                else if (objBoard.scene.StartsWith("Timer"))
                                {
                                    Globals.LstTimerBoards.Add(objBoard);
                                    bAddToSceneList = false;        // this (old) named sceneare for never-playout; type of scene is needed thru middleware
                                }
                            }
                            // Add anyway to main scene list, even if we also added it to a more specific list (so it can be played out)
                            if (bAddToSceneList)
                                Globals.LstSceneBoards.Add(objBoard);
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                ErrorLog.LogError("DbBlade::GetBoards failed. Reason: " + exc.Message);
            }
        }

        #endregion Boards

        #region Playlists

        #region Contest Playlists

        /// <summary>
        /// Get a list of the Dynamic Playlist records. We don't load the items here,
        /// but do so later, when the playlist is selected.
        /// </summary>
        public void GetContestPlaylists()
        {
            // The list is cleared before the request, so a failure leaves it empty; the items are
            // loaded later by GetContestPlaylistItems.
            Globals.LstContestPlaylists.Clear();

            string strUrl = getWebURL("blade/electionplayer/contestplaylists/");
            if (Globals.HubSelected != null && Globals.HubSelected.ID > 0)
                strUrl += $"&h={Globals.HubSelected.ID}";

            try
            {
                // Get the response for this EPlayer client
                JObject jResponse = getWebResponseJObject(strUrl, "DbBlade::GetContestPlaylists");
                if (jResponse != null)
                {
                    JArray jContestPlaylists = jResponse["contestplaylists"] as JArray;
                    if (jContestPlaylists != null)
                    {
                        foreach (JObject jContestPlaylist in jContestPlaylists)
                        {
                            ContestPlaylist objContPls = new ContestPlaylist();
                            // Playlist IDs are unsigned, so a negative or non-numeric value
                            // becomes 0.
                            objContPls.ID = getUIntFromString(jContestPlaylist["id"]);
                            objContPls.name = jContestPlaylist["name"].ToString();
                            objContPls.dynamicPlaylistId = getIntFromString(jContestPlaylist["dynamicplaylistid"]);
                            Globals.LstContestPlaylists.Add(objContPls);
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                ErrorLog.LogError("DbBlade::GetContestPlaylists failed. Reason: " + exc.Message);
            }
        }

        public ContestPlaylist GetContestPlaylist(uint nPlaylistID)
        {
            ContestPlaylist objContPls = null;

            // The playlist ID is sent as listid.
            string strUrl = getWebURL("blade/electionplayer/contestplaylist1/") + $"&listid={nPlaylistID}";

            try
            {
                // Get the response for this EPlayer client
                JObject jResponse = getWebResponseJObject(strUrl, "DbBlade::GetContestPlaylist");
                if (jResponse != null)
                {
                    JObject jContestPlaylist = jResponse["contestplaylist"] as JObject;
                    if (jContestPlaylist != null)
                    {
                        // Only ID and name are set; dynamicPlaylistId stays unset here, unlike in
                        // GetContestPlaylists, and items stay empty until GetContestPlaylistItems
                        // runs.
                        objContPls = new ContestPlaylist();
                        objContPls.ID = getUIntFromString(jContestPlaylist["id"]);
                        objContPls.name = jContestPlaylist["name"].ToString();
                    }
                }
            }
            catch (Exception exc)
            {
                ErrorLog.LogError("DbBlade::GetContestPlaylist(ContestPlaylistID) failed. Reason: " + exc.Message);
            }

            return objContPls;
        }

        /// <summary>
        /// Get all underlying items in a Dynamic Playlist. We sort by order in the underlying DB call.
        /// </summary>
        /// <param name="objConPls"></param>
        /// <param name="lstItemIds"></param>
        public void GetContestPlaylistItems(ContestPlaylist objConPls, List<int> lstItemIds = null)
        {
            string strUrl = getWebURL("blade/electionplayer/contestplaylistitems/");

            // Item IDs take precedence over the playlist ID; if IDs are given but none is
            // positive, the method returns without touching the playlist.
            if (lstItemIds != null && lstItemIds.Count > 0)
            {
                string strIDs = string.Join(",", lstItemIds.Where<int>(it => it > 0).Select(it => it.ToString()));
                if (strIDs.Length > 0)
                    strUrl += $"&idlist={strIDs}";
                else
                    return; // no valid item ids supplied...
            }
            else if (objConPls != null && objConPls.ID > 0)
            {
                // Without item IDs a playlist with a positive ID is needed; otherwise the method
                // returns at once.
                strUrl += $"&listid={objConPls.ID}";
            }
            else
                return; // fails validation ...

            // Items are gathered here first so that the playlist keeps its old items if the
            // request or parsing throws.
            List<ContestPlaylistItem> lstPlaylistItems = new List<ContestPlaylistItem>();
            try
            {
                // Get the response for this EPlayer client
                JObject jResponse = getWebResponseJObject(strUrl, "DbBlade::GetPlaylistItems");
                if (jResponse != null)
                {
                    JArray jItems = jResponse["contestplaylistitems"] as JArray;
                    if (jItems != null)
                    {
                        foreach (JObject jItem in jItems)
                        {
                            ContestPlaylistItem objItem = new ContestPlaylistItem();
                            objItem.ID = getIntFromString(jItem["id"]);
                            objItem.priority = getIntFromString(jItem["priority"]);
                            objItem.contestID = getIntFromString(jItem["contestid"]);
                            objItem.playlistID = getIntFromString(jItem["playlistid"]);

                            lstPlaylistItems.Add(objItem);
                        }
                    }
                }

                // objConPls must be non-null even when item IDs are given, since the results
                // replace its items here.
                objConPls.items.Clear();
                if (lstPlaylistItems.Count > 0)
                    objConPls.items.AddRange(lstPlaylistItems);
            }
            catch (Exception exc)
            {
                ErrorLog.LogError("DbBlade::GetContestPlaylistItems(ContestPlaylist) failed. Reason: " + exc.Message);
            }
        }

        #endregion Contest Playlists

        public void GetPlaylistBins(bool bAddAllBins = false, bool bAddBlankBin = true)
        {
            // The bin list is cleared first, so a failed request leaves it empty.
            Globals.LstPlaylistBins.Clear();

            // The scene format is always sent, and the hub only when it is not global.
            string strUrl = getWebURL("blade/electionplayer/playlistbins/") +
                            $"&sceneformat={Globals.SceneFormat}";

            if (Globals.HubSelected != null && Globals.HubSelected.ID > 0)
                strUrl += $"&h={Globals.HubSelected.ID}";

            try
            {
                // Get the response for this EPlayer client
                JObject jResponse = getWebResponseJObject(strUrl, "DbBlade::GetPlaylistBins");
                if (jResponse != null)
                {
                    JArray jPlsBins = jResponse["playlistbins"] as JArray;
                    if (jPlsBins != null)
                    {
                        foreach (JObject jPlsBin in jPlsBins)
                        {
                            PlaylistBin objPlsBin = new PlaylistBin();
                            objPlsBin.ID = getIntFromString(jPlsBin["id"]);
                            objPlsBin.name = jPlsBin["name"].ToString();                            
                            Globals.LstPlaylistBins.Add(objPlsBin);
                        }
                    }
                }

                // The "<All Bins>" entry with ID 0 goes in first, and the "<None>" entry with ID
                // -1 is then inserted ahead of it, so with both flags the list reads [<None>, <All
                // Bins>, real bins...]; neither is added when no real bin came back.
                if (bAddAllBins && Globals.LstPlaylistBins.Count > 0)
                {
                    PlaylistBin objPlsBin = new PlaylistBin();
                    objPlsBin.ID = 0;
                    objPlsBin.name = "<All Bins>";
                    Globals.LstPlaylistBins.Insert(0, objPlsBin);
                }
                if (bAddBlankBin && Globals.LstPlaylistBins.Count > 0)
                {
                    PlaylistBin objPlsBin = new PlaylistBin();
                    objPlsBin.ID = -1;
                    objPlsBin.name = "<None>";
                    Globals.LstPlaylistBins.Insert(0, objPlsBin);
                }

            }
            catch (Exception exc)
            {
                ErrorLog.LogError("DbBlade::GetPlaylistBins() failed. Reason: " + exc.Message);
            }
        }

        public void GetPlaylists(PlaylistBin objPlsBin)
        {
            // The playlist list is cleared first and stays empty when no bins are loaded, no bin
            // is given, or the "<None>" entry with ID -1 is passed.
            Globals.LstPlaylists.Clear();
            if (Globals.LstPlaylistBins.Count < 1 || objPlsBin == null || objPlsBin.ID < 0)
                return;
            
            string strUrl = getWebURL("blade/electionplayer/playlists/");
            // A real bin asks for its own playlists; the "<All Bins>" entry, ID 0, asks for every
            // positive bin ID, so bins -1, 0, 4 and 6 give idlist=4,6.
            if (objPlsBin != null && objPlsBin.ID > 0)
            {
                strUrl += $"&idlist={objPlsBin.ID}";
            }
            else
            {
                string strIDs = string.Join(",", Globals.LstPlaylistBins.Where<PlaylistBin>(b => b.ID > 0).Select(b => b.ID.ToString()));
                if (strIDs.Length > 0)
                    strUrl += "&idlist=" + strIDs;
            }

            try
            {
                // Get the response for this EPlayer client
                JObject jResponse = getWebResponseJObject(strUrl, "DbBlade::GetPlaylists");
                if (jResponse != null)
                {
                    JArray jPlaylists = jResponse["playlists"] as JArray;
                    if (jPlaylists != null)
                    {
                        foreach (JObject jPlaylist in jPlaylists)
                        {
                            Playlist objPlaylist = new Playlist();
                            objPlaylist.ID = getIntFromString(jPlaylist["id"]);
                            objPlaylist.name = jPlaylist["name"].ToString();
                            int nBinID = getIntFromString(jPlaylist["binid"]);
                            if (nBinID > 0)
                            {
                                objPlaylist.binID = nBinID;
                                // The bin object is found in the loaded bin list; a bin ID of 0
                                // leaves binID and bin unset.
                                objPlaylist.bin = Globals.FindPlaylistBin(Globals.LstPlaylistBins, nBinID);
                            }

                            objPlaylist.notes = jPlaylist["notes"].ToString();
                            if (!String.IsNullOrEmpty(objPlaylist.notes))
                            {
                                // When we retrieve multiline text from the database, it additionally can contain <BR> character strings
                                // which mess up our normal Winforms textbox for multiline text. We replace bare line feeds with
                                // CR+LF, and the BRs with carriage returns, to show that in our normal box.
                                if (objPlaylist.notes.Contains("\n") && !objPlaylist.notes.Contains("\r"))  // if it has \n's but no \r's already...
                                    objPlaylist.notes = objPlaylist.notes.Replace("\n", "\r\n");    // flip to CR+LF...
                                // After the line-feed step, which turns "a\nb" into "a\r\nb" only
                                // when no \r is present, each <br>, <BR >, <br/> or <Br /> becomes
                                // CR LF, so "Line1<br/>Line2" shows as two lines.
                                if (objPlaylist.notes.Contains("<br") || objPlaylist.notes.Contains("<BR"))
                                    objPlaylist.notes = Regex.Replace(objPlaylist.notes, @"<[bB][rR] *>|<[bB][rR] */>", "\r\n");
                            }
                            // The dynamic playlist link is stored as an int, and a missing key
                            // gives 0.
                            objPlaylist.dynamicPlaylistId = getIntFromString(jPlaylist["dynamicplaylistid"]);

                            Globals.LstPlaylists.Add(objPlaylist);
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                ErrorLog.LogError("DbBlade::GetPlaylists() failed. Reason: " + exc.Message);
            }
        }

        public void GetPlaylistItems(Playlist objPls, List<int> lstItemIds = null)
        {
            string strUrl = getWebURL("blade/electionplayer/playlistitems/");

            // Same rules as GetContestPlaylistItems: positive item IDs win over the playlist ID,
            // and with neither the method returns untouched.
            if (lstItemIds != null && lstItemIds.Count > 0)
            {
                string strIDs = string.Join(",", lstItemIds.Where<int>(it => it > 0).Select(it => it.ToString()));
                if (strIDs.Length > 0)
                    strUrl += $"&idlist={strIDs}";
                else
                    return; // no valid item ids supplied...
            }
            else if (objPls != null && objPls.ID > 0)
            {
                strUrl += $"&listid={objPls.ID}";
            }
            else
                return; // fails validation ...

            // Items are built here and copied into the playlist only after every follow-up request
            // below has run.
            List<PlaylistItem> lstPlaylistItems = new List<PlaylistItem>();

            try
            {
                // Get the response for this EPlayer client
                JObject jResponse = getWebResponseJObject(strUrl, "DbBlade::GetPlaylistItems");
                if (jResponse != null)
                {
                    JArray jItems = jResponse["playlistitems"] as JArray;
                    if (jItems != null)
                    {
                        foreach (JObject jItem in jItems)
                        {
                            PlaylistItem objItem = new PlaylistItem();
                            objItem.ID = getIntFromString(jItem["id"]);
                            objItem.playListID = getIntFromString(jItem["playlistid"]);
                            objItem.order = getIntFromString(jItem["order"]);
                                                        
                            int sceneID = getIntFromString(jItem["sceneid"]);
                            if (sceneID > 0)
                            {
                                // The scene is searched in the loaded boards first and then in the
                                // unloaded ones, and the item gets a new Board built from
                                // whichever is found.
                                Board objBoard = Board.FindBoardInList(Globals.LstBoards, sceneID);
                                if (objBoard == null)
                                    objBoard = Board.FindBoardInList(Globals.LstUnloadedBoards, sceneID);

                                objItem.scene = new Board(objBoard);
                            }

                            int nBkgdSceneID = getIntFromString(jItem["backgroundsceneid"]);
                            // The background is found only in the background list, and stays null
                            // when absent.
                            if (nBkgdSceneID > 0)
                                objItem.backgroundScene = Board.FindBoardInList(Globals.LstBackgrounds, nBkgdSceneID);

                            objItem.eventID = getIntFromString(jItem["eventid"]);
                            objItem.contestID = getIntFromString(jItem["contestid"]);
                            // The contest playlist ID is unsigned, so negative text becomes 0.
                            objItem.contestListID = getUIntFromString(jItem["contestplaylistid"]);
                            objItem.output = getBoolFromString(jItem["output"]);
                            objItem.captionCount = getIntFromString(jItem["captions"]);
                            objItem.choiceCount = getIntFromString(jItem["choices"]);

                            // The raw choice count is kept, and Globals maps it to the page show
                            // type.
                            int nChoiceCount = getIntFromString(jItem["maxchoicecount"]);
                            objItem.maxChoiceCount = nChoiceCount;
                            objItem.candPageShowType =
                                Globals.CandPageShowTypeFromChoiceCount(nChoiceCount);

                            string strSortType = jItem["resultsorttype"].ToString();
                            // The sort type is resolved from its name with the item's scene passed
                            // along; a missing "resultsorttype" key throws and ends the whole
                            // load.
                            objItem.resultsSortType = Globals.GetResultSortTypeFromString(strSortType, true, objItem.scene);

                            lstPlaylistItems.Add(objItem);
                        }
                    }
                }

                // Get the Contest records for each of those with contest IDs
                foreach (PlaylistItem objItem in lstPlaylistItems)
                {
                    // Each item can cost several more requests: contest, contest playlist and its
                    // items, captions, and choices, which is up to five for one item, plus any
                    // party lookups the choices need.
                    if (objItem.contestID > 0)
                    {
                        // A contest that is found also gets FillData, which the single-contest
                        // query does not call.
                        objItem.contest = GetContest(objItem.contestID);
                        if (objItem.contest != null)
                            objItem.contest.FillData();
                    }

                    // Get the Contest Playlist records for each of those with contest playlist IDs
                    if (objItem.contestListID > 0)
                    {
                        // The contest playlist's items are loaded right away only when the
                        // playlist itself was found.
                        objItem.contestPlaylist = GetContestPlaylist(objItem.contestListID);
                        if (objItem.contestPlaylist != null)
                            GetContestPlaylistItems(objItem.contestPlaylist);
                    }
                    
                    // Captions are read after the scene is set, because the number of caption
                    // slots comes from the scene.
                    GetCaptionsForPlaylistItem(objItem);
                    GetCandidatesForPlaylistItem(objItem);
                }

                // The playlist's items are replaced only when everything above finished; if
                // anything threw first, the playlist keeps its earlier items.
                objPls.items.Clear();
                if (lstPlaylistItems.Count > 0)
                    objPls.items.AddRange(lstPlaylistItems);
            }
            catch (Exception exc)
            {
                ErrorLog.LogError("DbBlade::GetPlaylistItems(Playlist, List<int>) failed. Reason: " + exc.Message);
            }
        }

        /// <summary>
        /// Get all caption text items associated with a playlist item
        /// </summary>
        /// <param name="objItem"></param>
        public void GetCaptionsForPlaylistItem(PlaylistItem objItem)
        {
            // The caption slots are sized to the scene's caption count and start as "", so an item
            // with no scene gets no slots and any captions sent are dropped.
            objItem.captions.Clear();
            if (objItem.scene != null && objItem.scene.captionCount > 0)
            {
                for (int i = 0; i < objItem.scene.captionCount; i++)
                    objItem.captions.Add("");
            }

            // An item with no captions of its own keeps the blank slots and makes no request.
            if (objItem.captionCount < 1)
                return;
            
            string strUrl = getWebURL("blade/electionplayer/playlistitemcaptions/") + $"&listid={objItem.ID}";

            try
            {
                // Get the response for this EPlayer client
                JObject jResponse = getWebResponseJObject(strUrl, "DbBlade::GetPlaylistItemCaptions");
                if (jResponse != null)
                {
                    JArray jCaptions = jResponse["captions"] as JArray;
                    if (jCaptions != null)
                    {
                        foreach (JObject jCap in jCaptions)
                        {
                            Caption objCap = new Caption();
                            int nNum = getIntFromString(jCap["number"]);
                            string strCaption = jCap["caption"].ToString();
                            // Caption numbers start at 1, and a number outside the slots is
                            // ignored: with two slots, number 1 fills index 0 while number 3 is
                            // dropped.
                            int nCapIdx = nNum - 1;
                            if (nCapIdx >= 0 && nCapIdx < objItem.captions.Count)
                            {
                                objItem.captions[nCapIdx] = strCaption;
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                ErrorLog.LogError($"DbBlade::GetCaptionsForPlaylistItem({objItem.ID}) failed. Reason: " + exc.Message);
            }
        }

        /// <summary>
        /// Get all candidate choices associated with a playlist item
        /// </summary>
        /// <param name="objItem"></param>
        /// <returns></returns>
        public void GetCandidatesForPlaylistItem(PlaylistItem objItem)
        {
            // An item with no choices returns at once and keeps whatever choices it already holds.
            if (objItem.choiceCount < 1)
                return;

            bool bHasParties = false;
            bool bHasNoParties = false;

            string strUrl = getWebURL("blade/electionplayer/playlistitemchoices/") + $"&listid={objItem.ID}";

            try
            {
                // Get the response for this EPlayer client
                JObject jResponse = getWebResponseJObject(strUrl, "DbBlade::GetCandidatesForPlaylistItem");
                if (jResponse != null)
                {
                    // Choices are cleared only once a valid reply arrives, so a failed request
                    // keeps the earlier ones.
                    objItem.choices.Clear();
                    JArray jCands = jResponse["candidates"] as JArray;
                    if (jCands != null)
                    {
                        foreach (JObject jCand in jCands)
                        {
                            Candidate objCand = getCandidateFromJObject(jCand);
                            objItem.choices.Add(objCand);

                            if (!bHasParties && objCand.partyID > 0)
                                bHasParties = true;
                        }
                        // Being set whenever an array arrives, this flag leaves the party fill to
                        // depend only on whether some choice has a party ID.
                        bHasNoParties = true; // default to doing the missing party member access command...
                    }
                }
            }
            catch (Exception exc)
            {
                ErrorLog.LogError($"DbBlade::GetCandidatesForPlaylistItem({objItem.ID}) failed. Reason: " + exc.Message);
            }

            // Query all the parties for this item, if any candidates have party assignments
            if (bHasParties && bHasNoParties)
            {
                // In order to update ONLY the Party Code and Party object (not parameters like order), 
                // we need to go through each Candidate in the list explicitly.
                for (int i = 0; i < objItem.choices.Count; i++)
                {
                    // Each lookup goes through GetParty, with the cache first and a request per
                    // miss.
                    Party objParty = GetParty(objItem.choices[i].partyID);
                    if (objParty != null)
                    {
                        objItem.choices[i].partyCode = objParty.party;
                        objItem.choices[i].party = objParty;
                    }
                }
            }
        }

        #endregion Playlists

        #region Parties

        Party getPartyFromJSon(JObject jParty, bool bHasExtendedInfo = false)
        {
            // The reply's "nameshort" becomes the party code and "name" the long name; the other
            // text fields throw when their key is missing.
            Party objParty = new Party();
            objParty.ID = getIntFromString(jParty["id"]);
            objParty.party = jParty["nameshort"].ToString();
            objParty.partyLong = jParty["name"].ToString();
            objParty.partyAlt = jParty["altname"].ToString();
            
            objParty.colour = jParty["color"].ToString();

            objParty.partyMain = getIntFromString(jParty["main"]);
            // A missing order gives 9, the value the candidate sorts use for no party; a present
            // but non-numeric order gives 0 instead, since the default applies only to a missing
            // key.
            objParty.partyOrder = getIntFromString(jParty["order"], 9);
            objParty.notes = jParty["notes"].ToString();
            objParty.datafeedId = getIntFromString(jParty["datafeedid"]);
            objParty.datafeedChar = jParty["datafeedchar"].ToString();

            // Counts and poll figures are read only for the vote and seat queries, which pass
            // true.
            if (bHasExtendedInfo)
            {
                objParty.acclaimed = getIntFromString(jParty["acclaimed"]);
                objParty.elected = getIntFromString(jParty["elected"]);
                objParty.leading = getIntFromString(jParty["leading"]);
                objParty.votes = getIntFromString(jParty["votes"]);
                objParty.pollsReported = getUIntFromString(jParty["pollsreported"]);
                objParty.pollsTotal = getUIntFromString(jParty["pollstotal"]);
            }

            return objParty;
        }


        /// <summary>
        /// Get Party function
        /// </summary>
        /// <param name="nPartyID"></param>
        /// <returns></returns>
        public Party GetParty(int nPartyID)
        {
            if (nPartyID < 1)
                return null;

            // First look for the Party in the cache
            Party objParty = Globals.GetPartyFromID(nPartyID);
            if (objParty != null)
                return objParty;

            // On a cache miss the party ID is sent as listid.
            string strUrl = getWebURL("blade/electionplayer/party1/") + $"&listid={nPartyID}";

            try
            {
                // Get the response for this EPlayer client
                JObject jResponse = getWebResponseJObject(strUrl, "DbBlade::GetParty");
                if (jResponse != null)
                {
                    JObject jParty = jResponse["party"] as JObject;
                    if (jParty != null)
                    {
                        // This method does not store the fetched party in the cache, so later
                        // lookups of the same ID make another request.
                        objParty = getPartyFromJSon(jParty);
                    }
                }
            }
            catch (Exception exc)
            {
                ErrorLog.LogError("DbBlade::GetParty(PartyID) failed. Reason: " + exc.Message);
            }

            return objParty;
        }

        public List<Party> GetParties(EventInfo objEvent)
        {
            List<Party> lstParties = new List<Party>();

            // Without an event with a positive ID, no event filter is sent.
            string strUrl = getWebURL("blade/electionplayer/parties/");
            if (objEvent != null && objEvent.ID > 0)
            {
                strUrl += $"&event={objEvent.ID}";
            }

            try
            {
                // Get the response for this EPlayer client
                JObject jResponse = getWebResponseJObject(strUrl, "DbBlade::GetParties");
                if (jResponse != null)
                {
                    JArray jParties = jResponse["parties"] as JArray;
                    if (jParties != null)
                    {
                        foreach (JObject jParty in jParties)
                        {
                            Party objParty = getPartyFromJSon(jParty);
                            lstParties.Add(objParty);
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                ErrorLog.LogError("DbBlade::GetParties failed. Reason: " + exc.Message);
            }
            
            return lstParties;
        }

        /// <summary>
        /// Get the Party votes from a list of Contests. Doesn't matter which office, event, etc. we just take them
        /// from the supplied list and if no list, we use them all (the last option is not recommended for very high-
        /// volume districts, like Montreal, where it might take 2 minutes+ to load from the database, and about 1GB of 
        /// Ram!)
        /// </summary>
        /// <param name="lstContests"></param>
        /// <param name="objResSortOrder"></param>
        /// <returns></returns>
        public List<Party> GetPartyVotes(List<ContestInfo> lstContests, ResultsSortTypeInfo objResSortOrder = null)
        {
            List<Party> lstParties = new List<Party>();

            string strUrl = getWebURL("blade/electionplayer/partyvotes/");

            // The sort order is sent by its name and applied on the server.
            if (objResSortOrder != null)
                strUrl += $"&resultorder={objResSortOrder.Name}";

            // A null list sends no idlist; an empty list sends "&idlist=" with no IDs.
            if (lstContests != null)
            {
                strUrl += $"&idlist=" + string.Join(",", lstContests.Select(c => c.ID.ToString()));
            }

            try
            {
                // Get the response for this EPlayer client
                JObject jResponse = getWebResponseJObject(strUrl, "DbBlade::GetPartyVotes");
                if (jResponse != null)
                {
                    JArray jParties = jResponse["parties"] as JArray;
                    if (jParties != null)
                    {
                        foreach (JObject jParty in jParties)
                        {
                            // Extended info is read, so each party also carries votes, seats and
                            // poll counts.
                            Party objParty = getPartyFromJSon(jParty, true);
                            lstParties.Add(objParty);
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                ErrorLog.LogError("DbBlade::GetPartyVotes failed. Reason: " + exc.Message);
            }

            return lstParties;
        }

        /// <summary>
        /// Get Party MANDATES from a set of contests (not votes). Used for things like the council race, where we follow
        /// mandates (seats won) by major parties
        /// </summary>
        /// <param name="lstContests"></param>
        /// <param name="objResSortOrder"></param>
        /// <returns></returns>
        public List<Party> GetPartyTotals(List<ContestInfo> lstContests, ResultsSortTypeInfo objResSortOrder = null)
        {
            List<Party> lstParties = new List<Party>();

            string strUrl = getWebURL("blade/electionplayer/partytotals/");

            // As in GetPartyVotes, the sort order travels by name and a null list omits idlist.
            if (objResSortOrder != null)
                strUrl += $"&resultorder={objResSortOrder.Name}";

            if (lstContests != null)
            {
                strUrl += $"&idlist=" + string.Join(",", lstContests.Select(c => c.ID.ToString()));
            }

            try
            {
                // Get the response for this EPlayer client
                JObject jResponse = getWebResponseJObject(strUrl, "DbBlade::GetPartyTotals");
                if (jResponse != null)
                {
                    JArray jParties = jResponse["parties"] as JArray;
                    if (jParties != null)
                    {
                        foreach (JObject jParty in jParties)
                        {
                            // Same extended parsing as the vote query; only the server action
                            // differs.
                            Party objParty = getPartyFromJSon(jParty, true);
                            lstParties.Add(objParty);
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                ErrorLog.LogError("DbBlade::GetPartyTotals failed. Reason: " + exc.Message);
            }

            return lstParties;
        }

        #endregion Parties

        #region Datatype Utilities

        /// <summary>
        /// The default is used only for a missing key; a JSON null, empty or non-numeric text, or a
        /// decimal such as "3.5" all give 0 through Int32.TryParse.
        /// </summary>
        int getIntFromString(object objValue, int nDefValueIfNull = 0)
        {
            if (objValue == null)
                return nDefValueIfNull;

            int nValue = 0;
            Int32.TryParse(objValue.ToString(), out nValue);
            return nValue;
        }

        /// <summary>
        /// Negative text such as "-5" fails UInt32.TryParse and gives 0, as do a missing key and
        /// non-numeric text.
        /// </summary>
        uint getUIntFromString(object objValue)
        {
            if (objValue == null)
                return 0;

            uint nValue = 0;
            UInt32.TryParse(objValue.ToString(), out nValue);
            return nValue;
        }

        /// <summary>
        /// Only "true" or "false" text in any case parses, so "1", "yes" and a missing key all give
        /// false.
        /// </summary>
        bool getBoolFromString(object objValue)
        {
            if (objValue == null)
                return false;

            bool bValue = false;
            Boolean.TryParse(objValue.ToString(), out bValue);
            return bValue;
        }

        /// <summary>
        /// The text is parsed with the current culture's number format, and anything that fails
        /// gives 0.
        /// </summary>
        double getDoubleFromString(object objValue)
        {
            if (objValue == null)
                return 0;

            double dValue = 0;
            double.TryParse(objValue.ToString(), out dValue);
            return dValue;
        }

        string getWebURL(string strFuncUrl, string strFlowUrl = null, string strApiKey = null)
        {
            // Both paths go through Globals.GetFlowUrl; only a null argument is treated as no
            // choice.
            if (strFlowUrl != null) // we specified something (even "") so take it as literal
                strFlowUrl = Globals.GetFlowUrl(strFlowUrl);
            else // default: use the currently set BLCore website URL and port
                strFlowUrl = Globals.GetFlowUrl("");

            // Add web parameters request
            string strUrl = strFlowUrl + strFuncUrl +
                            $"?format=json";

            // Null means use the global key; an empty string means send no api_key parameter at
            // all.
            if (strApiKey == null)
                strApiKey = Globals.FlowApiKey; // by default, we use the API key for this EPlayer client
            if (!String.IsNullOrEmpty(strApiKey))
                strUrl += $"&api_key={strApiKey}";

            return strUrl;
        }

        /// <summary>
        /// Sends a GET unless post data is given; exceptions are not caught here and reach the
        /// caller's own catch. An empty body returns null without setting strErrMsg.
        /// </summary>
        JObject getWebResponseJObject(string strUrl, string strAction, ref string strErrMsg, string strPostData = null)
        {
            JObject jResponse = null;

            var req = WebRequest.Create(strUrl) as HttpWebRequest;
            if (strPostData != null)
            {
                // Post the form (such as a password) in the body, so that it stays out of the URL
                req.Method = "POST";
                // The body must be written before GetResponse is called below, which is why the
                // writer is disposed within this block.
                req.ContentType = "application/x-www-form-urlencoded";
                using (StreamWriter sw = new StreamWriter(req.GetRequestStream()))
                    sw.Write(strPostData);
            }
            // GetResponse throws a WebException for non-success HTTP status codes, so only
            // successful replies get this far.
            string strResponse = getWebResponse(req);

            if (!String.IsNullOrEmpty(strResponse))
            {
                // A body that is not a JSON object, such as a JSON array or plain text, throws
                // here and is logged by the caller.
                jResponse = JObject.Parse(strResponse);
                // Any "error" key counts as a failure, even with a null value, which gives an
                // empty error text.
                if (jResponse["error"] != null)
                {
                    string strError = jResponse["error"].ToString();
                    ErrorLog.LogError($"{strAction} failed. Reason: " + strError);
                    strErrMsg = strError;
                    // Nulling the reply makes callers treat a server error the same as an empty
                    // reply.
                    jResponse = null;
                }
            }

            return jResponse;
        }

        /// <summary>
        /// This overload discards the error text; callers that need it use the ref overload.
        /// </summary>
        JObject getWebResponseJObject(string strUrl, string strAction)
        {
            string strErrMsg = "";
            return getWebResponseJObject(strUrl, strAction, ref strErrMsg);
        }

        /// <summary>
        /// Reads the whole response body as text and closes the response before returning.
        /// </summary>
        string getWebResponse(HttpWebRequest webRequest)
        {
            string strResponse = "";

            using (WebResponse wr = webRequest.GetResponse())
            {
                using (StreamReader sr = new StreamReader(wr.GetResponseStream()))
                {
                    strResponse = sr.ReadToEnd();
                }
            }

            return strResponse;
        }

        /// <summary>
        /// Utility function to convert base64 content back to an .NET image
        /// </summary>
        /// <param name="strImgBase64"></param>
        /// <returns></returns>
        Image getImageFromBase64String(string strImgBase64)
        {
            // The MemoryStream is left open, because an Image made by FromStream needs its stream
            // for as long as the image is used; invalid base64 throws a FormatException.
            return Image.FromStream(new MemoryStream(Convert.FromBase64String(strImgBase64)));
        }

        #endregion Datatype Utilities
    }
}
