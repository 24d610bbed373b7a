/*
 * Drives the automatic filling of one graphics scene's data tags. On construction it clears its
 * tag dictionary and hands itself to the shared CgSupport implementation, which is expected to
 * populate that dictionary through AddTagToDictionary. FillSceneTags later walks every registered
 * tag and calls the fill delegate from its reference tag, passing either the caption list or a
 * data list from getDataListObject. The static helpers match tag names against reference tags,
 * build custom text from placeholder templates, resolve headshots, logos and party data, and
 * format percentages. Output goes through the static SupportImpl, so it must be set before any
 * scene is built or filled.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Linq;
using System.Data;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Data.SqlClient;
using BLSoft;
using BLCg;
using MySql.Data.MySqlClient;

namespace ElectionsPlayer
{
    /// <summary>
    /// Derived types supply the allowed reference tags and the data list by overriding the
    /// protected virtual members. With the base versions, no tag is ever accepted, because the
    /// allowed list is null.
    /// </summary>
    public class BLCgSceneAutoData
    {
        /// <summary>
        /// Number of captions this scene may use. The one-argument constructor keeps the global
        /// maximum; the other constructor clamps its argument into 0..Globals.MaxCaptions.
        /// </summary>
        public int Captions = Globals.MaxCaptions;
        public BLCgScene Scene;
        public bool IsCued = false;

        /// <summary>
        /// Shared by every instance. Each Set* helper logs an error and does nothing while it is
        /// null, and updateAutoDataList skips population.
        /// </summary>
        public static CgSupport SupportImpl = null;

        /// <summary>
        /// Keyed by the lower-cased tag name. A key holds a list because several CgTag objects can
        /// share one tag name.
        /// </summary>
        protected Dictionary<string, List<CgTag>> m_dctTags = new Dictionary<string,List<CgTag>>();
        /// <summary>
        /// Passed as the data list to every tag flagged as a caption; FillCaption looks captions up
        /// in it by label.
        /// </summary>
        protected List<Caption> m_lstCaptions = new List<Caption>();

        /// <summary>
        /// updateAutoDataList is virtual. An override therefore runs before a derived constructor
        /// body, and at that point only the derived field initializers have run.
        /// </summary>
        public BLCgSceneAutoData(BLCgScene scene, List<object> lstInfos = null)
        {
            Scene = scene;

            updateAutoDataList(lstInfos);
        }

        /// <summary>
        /// Example: nCaptions of -3 becomes 0, and a value above Globals.MaxCaptions becomes that
        /// maximum, before the tags are collected.
        /// </summary>
        public BLCgSceneAutoData(BLCgScene scene, int nCaptions, List<object> lstInfos = null)
        {
            Scene = scene;

            if (nCaptions > Globals.MaxCaptions)
                nCaptions = Globals.MaxCaptions;
            else if (nCaptions < 0)
                nCaptions = 0;
            Captions = nCaptions;

            updateAutoDataList(lstInfos);
        }

        /// <summary>
        /// Takes ownership of the scene and of every CgTag: all are disposed and the containers
        /// cleared. A second call does nothing, because Scene is set to null and the dictionary is
        /// left empty.
        /// </summary>
        public void Dispose()
        {
            if (Scene != null)
            {
                Scene.Dispose();
                Scene = null;
            }
            if (m_dctTags != null)
            {
                foreach (var pair in m_dctTags)
                {
                    List<CgTag> lstTags = pair.Value;
                    if (lstTags != null)
                    {
                        foreach (var cgTag in lstTags)
                            cgTag.Dispose();
                        lstTags.Clear();
                    }
                }
                m_dctTags.Clear();
            }
        }

        /// <summary>
        /// Returns the live dictionary, not a copy, so callers who change it change this object's
        /// tags.
        /// </summary>
        public Dictionary<string, List<CgTag>> TagsDictionary
        {
            get { return m_dctTags; }
        }

        /// <summary>
        /// Builds a new flat list on each read, concatenating the per-name lists in dictionary
        /// enumeration order and skipping empty ones.
        /// </summary>
        public List<CgTag> TagsList
        {
            get 
            {
                List<CgTag> lstAll = new List<CgTag>();
                foreach (var pair in m_dctTags)
                {
                    if (pair.Value != null && pair.Value.Count > 0)
                        lstAll.AddRange(pair.Value);
                }
                return lstAll;
            }
        }

        /// <summary>
        /// Tags whose reference tag has no FillData delegate are skipped. Caption tags get the
        /// caption list; every other tag gets whatever getDataListObject returns, and that method
        /// is called again for each tag.
        /// </summary>
        public void FillSceneTags()
        {
            if (m_dctTags != null)
            {
                foreach (var pair in m_dctTags)
                {
                    List<CgTag> lstTags = pair.Value;
                    if (lstTags == null || lstTags.Count < 1)
                        continue;
                    for (int n = 0; n < lstTags.Count; n++)
                    {
                        CgTag objTag = lstTags[n];
                        if (objTag.RefTag.FillData != null)
                        {
                            if (objTag.IsCaption)
                                objTag.RefTag.FillData(objTag, Scene, m_lstCaptions);
                            else
                                objTag.RefTag.FillData(objTag, Scene, getDataListObject());
                        }
                    }
                }
            }
        }

        public void AddTagToDictionary(BLCgTag objCgTag)
        {
            addTagToDictionary(objCgTag, m_dctTags);
        }

        /// <summary>
        /// Only names starting with "^" can match, and the first entry in the list that fits wins,
        /// so list order decides between reference classes that share a prefix. The class is
        /// compared as a case-insensitive prefix of the whole name. The sub-class is the text after
        /// the first '.', and an index in brackets is removed from its first segment when that
        /// segment is followed by another '.'.
        /// </summary>
        public static CgRefTag GetRefTagForCgObj(string strName, List<CgRefTag> lstRefTags)
        {
            if (lstRefTags != null)
            {
                if (strName.StartsWith("^"))
                {
                    int ndx = strName.IndexOf('.');
                    bool bHasSubClass = ndx > 0;
                    string strSubClass = (bHasSubClass ? strName.Substring(ndx+1) : "");
                    // Example: for "^cand.name[1].text" the sub-class is "name[1].text"; '[' at 4
                    // and ']' at 6 both come before the '.' at 7, so it becomes "name.text".
                    if (bHasSubClass)
                    {
                        ndx = strSubClass.IndexOf('.');
                        if (ndx > 0)
                        {
                            int ndx1 = strSubClass.IndexOf('[');
                            if (ndx1 > 0 && ndx1 < ndx)
                            {
                                int ndx2 = strSubClass.IndexOf(']');
                                if (ndx2 > 0 && ndx2 < ndx)
                                    strSubClass = strSubClass.Substring(0, ndx1) + strSubClass.Substring(ndx2 + 1);
                            }
                        }
                    }
                    for (int t = 0; t < lstRefTags.Count; t++)
                    {
                        CgRefTag rt = lstRefTags[t];
                        if (strName.StartsWith(rt.Class, StringComparison.OrdinalIgnoreCase))
                        {
                            // This comparison is case-sensitive, unlike the prefix test above. A
                            // caption reference tag matches whether or not the name has a
                            // sub-class.
                            if (rt.Class.Equals("^caption"))
                            {
                                return rt;  // We don't care about caption sub-classes.
                            }
                            else if (bHasSubClass)
                            {
                                if (rt.SubClass.Length > 0 && strSubClass.StartsWith(rt.SubClass, StringComparison.OrdinalIgnoreCase))
                                    return rt;
                            }
                            else
                            {
                                if (rt.SubClass.Length == 0)
                                    return rt;
                            }
                        }
                    }
                }
            }
            return null;
        }
        
        /// <summary>
        /// Static form of getAutoDataTag that takes the allowed list as an argument and does not
        /// stamp a scene name. It returns null when no reference tag matches or when the built
        /// CgTag reports itself invalid.
        /// </summary>
        public static CgTag GetAutoDataTag(BLCgTag objTag, List<CgRefTag> lstAllowedTags)
        {
            CgRefTag oRefTag = GetRefTagForCgObj(objTag.Name, lstAllowedTags);
            if (oRefTag != null)
            {
                CgTag oADTag = new CgTag(objTag.Name, oRefTag, objTag);
                if (oADTag.Valid)
                    return oADTag;
            }
            return null;
        }

        /// <summary>
        /// Matches the FillData signature and expects dataList to be the caption list. The caption
        /// is found by a case-insensitive label match, and a missing caption or list writes empty
        /// text, which clears the tag.
        /// </summary>
        public static void FillCaption(CgTag tag, BLCgScene scene, object dataList)
        {
            List<Caption> lstCaptions = (List<Caption>)dataList;
            try
            {
                string strCap = "";
                if (lstCaptions != null)
                {
                    Caption cap = lstCaptions.Where(x => x.Label.Equals(tag.CaptionLabel, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
                    if (cap != null)
                        strCap = cap.Text;
                }
                SetTagText(scene, tag, strCap);
            }
            catch (Exception ex)
            {
                ErrorLog.LogError("BLCgSceneAutoData::FillCaption: " + ex.Message);
            }
        }
        
        public static string GetCandHeadshotUrlFromBlade(int nCandID)
        {
            string strHeadshotFile = "";
            if (nCandID > 0)
            {
                strHeadshotFile = Globals.FlowURL;
                if (!strHeadshotFile.StartsWith("http", StringComparison.OrdinalIgnoreCase))
                    strHeadshotFile = "http://" + strHeadshotFile;
                strHeadshotFile += string.Format("/blade/media/{0}", nCandID);
                if (!string.IsNullOrEmpty(Globals.FlowApiKey))
                    strHeadshotFile += "?api_key=" + Globals.FlowApiKey;
            }
            return strHeadshotFile;
        }

        /// <summary>
        /// Checks the file first: a HEAD request that must return 200 when headshots come from the
        /// media server, otherwise a local file-existence test. If the check fails and the
        /// candidate has an event, the file is swapped for the event's generic headshot URL, which
        /// is not checked again. The result is handed to SupportImpl, and errors are logged under
        /// strFunc.
        /// </summary>
        public static void SetHeadshot(CgTag tag, BLCgScene scene, string strFile, Candidate objCand, string strFunc)
        {
            try
            {
                bool bValid = !string.IsNullOrEmpty(strFile);
                if (bValid)
                {
                    // The "<blank>" marker becomes an empty file name but stays valid, so the tag
                    // is cleared and no generic fallback is tried.
                    if (strFile == "<blank>")
                    {
                        strFile = "";
                    }
                    else
                    {
                        if (Globals.HeadshotsFromBlade)
                        {
                            try
                            {
                                HttpWebRequest request = WebRequest.Create(strFile) as HttpWebRequest;
                                request.Method = "HEAD";
                                HttpWebResponse response = request.GetResponse() as HttpWebResponse;
                                bValid = (response.StatusCode == HttpStatusCode.OK);
                                response.Close();
                            }
                            catch
                            {
                                bValid = false;
                            }
                        }
                        else
                        {
                            bValid = File.Exists(strFile);
                        }
                    }
                }

                if (!bValid && objCand.eventID > 0)
                {
                    // The event comes from the in-memory cache first. A database instance is taken
                    // only on a cache miss or when a generic media ID must be applied, and it is
                    // taken at most once.
                    EventInfo evtinfo = Globals.GetEvent(objCand.eventID);
                    DbPoolInst dbinst = null;
                    if (evtinfo == null)
                    {
                        dbinst = Globals.DbInstMgr.GetDbInst(true, strFunc + "::SetHeadshot");
                        if (dbinst != null)
                            evtinfo = dbinst.Db.GetEvent(objCand.eventID);
                    }
                    if (evtinfo != null && evtinfo.genericHeadshotMediaID > 0)
                    {
                        if (dbinst == null)
                            dbinst = Globals.DbInstMgr.GetDbInst(true, strFunc + "::SetHeadshot");
                        // The generic URL is substituted only when a database instance could be
                        // obtained, even if the event itself came from the cache.
                        if (dbinst != null)
                        {
                            ErrorLog.LogWarning(strFunc + ": '" + hideApiKey(strFile) + "' not found - Using Generic headshots for Event '" + evtinfo.name + "'");
                            strFile = GetCandHeadshotUrlFromBlade(evtinfo.genericHeadshotMediaID);
                        }
                    }
                    // Frees the instance whichever branch took it, including when the event lookup
                    // returned nothing.
                    if (dbinst != null)
                        Globals.DbInstMgr.FreeDbInst(dbinst);
                }

                if (SupportImpl != null)
                {
                    SupportImpl.SetTagGraphicsFile(scene, tag, strFile);
                    ErrorLog.LogDebug("SetHeadshot: Tag='" + tag.Tag + "' File='" + hideApiKey(strFile) + "'");
                }
                else
                {
                    ErrorLog.LogError("CGSupport::SetTagGraphicsFile() - SupportImpl not set");
                }
            }
            catch (Exception ex)
            {
                ErrorLog.LogError(strFunc + ": " + ex.Message);
            }
        }

        /// <summary>
        /// Masks the api_key value up to the next '&amp;' so that log lines never print it. Null or
        /// empty input is returned unchanged.
        /// </summary>
        private static string hideApiKey(string strUrl)
        {
            if (string.IsNullOrEmpty(strUrl))
                return strUrl;
            return Regex.Replace(strUrl, "api_key=[^&]*", "api_key=***", RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// The SetTag* wrappers below all forward to SupportImpl and only log an error when it is
        /// missing, so a call made before setup silently leaves the graphic unchanged.
        /// </summary>
        public static void SetTagText(BLCgScene objScene, CgTag objCgTag, string strText)
        {
            if (SupportImpl != null)
                SupportImpl.SetTagText(objScene, objCgTag, strText);
            else
                ErrorLog.LogError("CGSupport::SetTagText() - SupportImpl not set");
        }

        public static void SetTagVisible(BLCgScene objScene, CgTag objCgTag, bool bVisible)
        {
            if (SupportImpl != null)
                SupportImpl.SetTagVisible(objScene, objCgTag, bVisible);
            else
                ErrorLog.LogError("CGSupport::SetTagVisible() - SupportImpl not set");
        }

        public static void SetTagPartyLogo(BLCgScene objScene, CgTag objCgTag, string strParty)
        {
            if (SupportImpl != null)
                SupportImpl.SetTagPartyLogo(objScene, objCgTag, strParty);
            else
                ErrorLog.LogError("CGSupport::SetTagPartyLogo() - SupportImpl not set");
        }

        public static void SetTagPartyColour(BLCgScene objScene, CgTag objCgTag, string strColour)
        {
            if (SupportImpl != null)
                SupportImpl.SetTagPartyColour(objScene, objCgTag, strColour);
            else
                ErrorLog.LogError("CGSupport::SetTagPartyColour() - SupportImpl not set");
        }

        /// <summary>
        /// Returns false when the tag has no custom format, leaving the caller to apply its normal
        /// format. With a null candidate it clears the tag and returns true. Otherwise it expands
        /// {keyword} placeholders case-insensitively; unknown keywords expand to nothing.
        /// </summary>
        public static bool SetCandidateCustomTag(BLCgScene scene, CgTag oTag, Candidate objCand)
        {
            if (!oTag.UseCustom)
                return false;

            if (objCand == null)
            {
                SetTagText(scene, oTag, "");
                return true;
            }

            StringBuilder sb = new StringBuilder();
            // Matches a '{', one or more characters other than '}', and then '}'. The keyword
            // group holds the text between the braces.
            Regex regex = new Regex("\\{(?<keyword>[^\\}]+)\\}");
            Match match = regex.Match(oTag.CustomName);
            if (match.Success)
            {
                int lastmatchindex = 0;
                while (match.Success)
                {
                    bool isescaped = false;
                    // Counts the backslashes immediately before '{'. An odd count means the
                    // placeholder is escaped and is skipped. Its text, backslash included, is
                    // later copied with the next literal run, because lastmatchindex is not
                    // advanced.
                    for (int i = match.Index - 1; i >= 0; i--)
                    {
                        if (oTag.CustomName.Substring(i, 1) == "\\")
                            isescaped = !isescaped;
                        else
                            break;
                    }
                    if (isescaped)
                    {
                        match = match.NextMatch();
                        continue;
                    }

                    // The character before the keyword group is the '{', so this equals
                    // match.Index. Example: in "Mr {lastname}!" the literal "Mr " (0..3) is
                    // appended, lastmatchindex becomes 3+10=13, and the tail "!" is added after
                    // the loop.
                    int textmatchindex = match.Groups["keyword"].Index - 1;
                    string keywordmatch = match.Groups["keyword"].Value.ToLower();
                    sb.Append(oTag.CustomName.Substring(lastmatchindex, textmatchindex - lastmatchindex));

                    if (keywordmatch.Equals("firstname"))
                    {
                        sb.Append(objCand.firstname);
                    }
                    else if (keywordmatch.Equals("firstinitial"))
                    {
                        if (!string.IsNullOrWhiteSpace(objCand.firstname))
                            sb.Append(objCand.firstname[0].ToString() + ".");
                    }
                    else if (keywordmatch.Equals("firstletter"))
                    {
                        if (!string.IsNullOrWhiteSpace(objCand.firstname))
                            sb.Append(objCand.firstname[0].ToString());
                    }
                    else if (keywordmatch.Equals("lastname"))
                    {
                        sb.Append(objCand.lastname);
                    }
                    else if (keywordmatch.Equals("name"))
                    {
                        // Joins first and last names with one space only when both are non-blank,
                        // so a missing part leaves no stray space.
                        string name = (!string.IsNullOrWhiteSpace(objCand.firstname) ? objCand.firstname : "");
                        if (!string.IsNullOrWhiteSpace(objCand.lastname))
                        {
                            if (!string.IsNullOrWhiteSpace(name)) name += " ";
                            name += objCand.lastname;
                        }
                        sb.Append(name);
                    }
                    else if (keywordmatch.Equals("partycode") || keywordmatch.Equals("party"))
                    {
                        sb.Append(objCand.partyCode);
                    }
                    else if (keywordmatch.Equals("partyname"))
                    {
                        // Uses the attached party object when present. Otherwise the name is
                        // looked up by party ID, which yields "" when the ID is unknown.
                        string strName = "";
                        if (objCand.party != null)
                            strName = objCand.party.partyLong;
                        else
                            strName = GetPartyLongFromID(objCand.partyID);
                        sb.Append(strName);
                    }
                    else if (keywordmatch.Equals("partyaltname"))
                    {
                        string strName = "";
                        if (objCand.party != null)
                            strName = objCand.party.partyAlt;
                        else
                            strName = GetPartyAltFromID(objCand.partyID);
                        sb.Append(strName);
                    }
                    else if (keywordmatch.Equals("incumbent"))
                    {
                        if (objCand.incumbent)
                            sb.Append(Globals.CandidateCustomIncumbentText);
                    }
                    else if (keywordmatch.Equals("elected"))
                    {
                        if (objCand.elected)
                            sb.Append(Globals.CandidateCustomElectedText);
                    }
                    else if (keywordmatch.Equals("votes"))
                    {
                        sb.Append(objCand.votes.ToString());
                    }
                    else if (keywordmatch.Equals("seats"))
                    {
                        // The "seats" keyword is filled from votes2.
                        sb.Append(objCand.votes2.ToString());
                    }

                    lastmatchindex = match.Index + match.Length;
                    match = match.NextMatch();
                }
                // Appends any literal text after the last placeholder. A template whose
                // placeholders are all escaped is copied whole from index 0.
                if (lastmatchindex < oTag.CustomName.Length)
                    sb.Append(oTag.CustomName.Substring(lastmatchindex));

                SetTagText(scene, oTag, sb.ToString());
            }
            else
            {
                ErrorLog.LogWarning("Candidate Custom Format '" + oTag.CustomName + "' for Scene '" + scene.Name + "' is invalid. Defaulting to normal Candidate name format");
                SetTagText(scene, oTag, objCand.firstname + " " + objCand.lastname);
            }

            return true;
        }

        /// <summary>
        /// Same template engine as SetCandidateCustomTag, with the keywords polls, totalpolls and
        /// polls%. The counts are formatted with Globals.PollsFmt. Returns false when the tag has
        /// no custom format.
        /// </summary>
        public static bool SetPollsReportedCustomTag(CgTag tag, BLCgScene scene, long nPolls, long nTotalPolls)
        {
            if (!tag.UseCustom)
                return false;

            StringBuilder sb = new StringBuilder();
            Regex regex = new Regex("\\{(?<keyword>[^\\}]+)\\}");
            Match match = regex.Match(tag.CustomName);
            if (match.Success)
            {
                int lastmatchindex = 0;
                while (match.Success)
                {
                    bool isescaped = false;
                    for (int i = match.Index - 1; i >= 0; i--)
                    {
                        if (tag.CustomName.Substring(i, 1) == "\\")
                            isescaped = !isescaped;
                        else
                            break;
                    }
                    if (isescaped)
                    {
                        match = match.NextMatch();
                        continue;
                    }

                    int textmatchindex = match.Groups["keyword"].Index - 1;
                    string keywordmatch = match.Groups["keyword"].Value.ToLower();
                    sb.Append(tag.CustomName.Substring(lastmatchindex, textmatchindex - lastmatchindex));
                    if (keywordmatch.Equals("polls"))
                    {
                        sb.Append(nPolls.ToString(Globals.PollsFmt));
                    }
                    else if (keywordmatch.Equals("totalpolls"))
                    {
                        sb.Append(nTotalPolls.ToString(Globals.PollsFmt));
                    }
                    else if (keywordmatch.Equals("polls%"))
                    {
                        string strValue = "";
                        // A zero total or zero count gives "0" and avoids dividing by zero.
                        // Example: 37 of 120 gives 30.8333, clamped to at most 100, and is "30.8"
                        // with one decimal place.
                        if (nTotalPolls == 0 || nPolls == 0)
                            strValue = "0";
                        else
                        {
                            double rValue = (double)nPolls / (double)nTotalPolls * 100.0;
                            if (rValue > 100.0)
                                rValue = 100.0;
                            strValue = GetPctStringWithDecimalPlaces(rValue, scene, tag);
                        }

                        // The percent sign is added even to the "0" case when this tag shows
                        // percentages.
                        if (ShowPctForTag(scene, tag))
                            strValue += "%";

                        sb.Append(strValue);
                    }

                    lastmatchindex = match.Index + match.Length;
                    match = match.NextMatch();
                }
                if (lastmatchindex < tag.CustomName.Length)
                    sb.Append(tag.CustomName.Substring(lastmatchindex));

                SetTagText(scene, tag, sb.ToString());
            }
            else
            {
                ErrorLog.LogWarning("Polls Reported Custom Format '" + tag.CustomName + "' for Scene '" + scene.Name + "' is invalid. Defaulting to normal Polls Reported format");
                SetTagText(scene, tag, nPolls.ToString());
            }

            return true;
        }

        /// <summary>
        /// Looks in Globals.LogosPath for any file named code plus any extension, with strCustom
        /// prepended to the code when it is given. Returns the first file GetFiles reports, or ""
        /// when the folder is missing or nothing matches.
        /// </summary>
        public static string GetLogoFileFromCode(string strCode, string strCustom = "")
        {
            DirectoryInfo diLogos = new DirectoryInfo(Globals.LogosPath);
            if (diLogos.Exists)
            {
                if (!string.IsNullOrEmpty(strCustom))
                    strCode = strCustom + strCode;
                FileInfo[] fi = diLogos.GetFiles(strCode + ".*");
                if (fi.Length > 0)
                    return fi[0].FullName;
            }
            return "";
        }

        /// <summary>
        /// The ID-based lookups return "" for an unknown ID or an empty party list, while the
        /// code-based name lookups below return the code itself.
        /// </summary>
        public static string GetPartyLongFromID(int nPartyID)
        {
            if (Globals.LstParties != null && Globals.LstParties.Count > 0)
            {
                Party p = Globals.LstParties.Where(x => x.ID == nPartyID).FirstOrDefault();
                if (p != null)
                    return p.partyLong;
            }
            return "";
        }

        public static string GetPartyAltFromID(int nPartyID)
        {
            if (Globals.LstParties != null && Globals.LstParties.Count > 0)
            {
                Party p = Globals.LstParties.Where(x => x.ID == nPartyID).FirstOrDefault();
                if (p != null)
                    return p.partyAlt;
            }
            return "";
        }

        public static string GetPartyLongFromCode(string strCode)
        {
            if (Globals.LstParties != null && Globals.LstParties.Count > 0)
            {
                Party p = Globals.LstParties.Where(x => x.party.Equals(strCode, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
                if (p != null)
                    return p.partyLong;
            }
            return strCode;
        }

        public static string GetPartyAltFromCode(string strCode)
        {
            if (Globals.LstParties != null && Globals.LstParties.Count > 0)
            {
                Party p = Globals.LstParties.Where(x => x.party.Equals(strCode, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
                if (p != null)
                    return p.partyAlt;
            }
            return strCode;
        }

        /// <summary>
        /// Unlike the name lookups, an unknown code yields "" here rather than the code.
        /// </summary>
        public static string GetPartyColourFromCode(string strCode)
        {
            if (Globals.LstParties != null && Globals.LstParties.Count > 0)
            {
                Party p = Globals.LstParties.Where(x => x.party.Equals(strCode, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
                if (p != null)
                    return p.colour;
            }
            return "";
        }

        /// <summary>
        /// A party counts as main when partyMain is positive; an unknown code is not main.
        /// </summary>
        public static bool IsPartyMain(string strCode)
        {
            if (Globals.LstParties != null && Globals.LstParties.Count > 0)
            {
                Party p = Globals.LstParties.Where(x => x.party.Equals(strCode, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
                if (p != null)
                    return (p.partyMain > 0);
            }
            return false;
        }

        /// <summary>
        /// Reads the suffix after the last '_' (an underscore at index 0 is ignored) and resolves
        /// it to a zero-based index into Globals.LstPrvDates, or -1. Example: "Votes_Prev2" gives 1
        /// when at least two dates exist.
        /// </summary>
        public static int GetPrevYearFromFullTag(string strTag)
        {
            int nPrevsIdx = -1;
            int nUndrscrIdx = strTag.LastIndexOf('_');
            if (nUndrscrIdx > 0)
            {
                string strPrevsDate = strTag.Substring(nUndrscrIdx+1).Trim();
                if (strPrevsDate.Length > 0)
                {
                    if (strPrevsDate.StartsWith("Prev", StringComparison.OrdinalIgnoreCase))
                    {
                        // If the number does not parse, TryParse leaves 0, which the range check
                        // turns into -1.
                        Int32.TryParse(strPrevsDate.Substring(4), out nPrevsIdx);
                        if (nPrevsIdx > 0 && nPrevsIdx <= Globals.LstPrvDates.Count)
                            nPrevsIdx--;
                        else
                            nPrevsIdx = -1;
                    }
                    else if (strPrevsDate.Length > 9)
                    {
                        // Compares the first ten characters with each stored date, ignoring case.
                        string strPrvsDate = strPrevsDate.Substring(0, 10); // "YYYY-MM-DD"
                        for (int n = 0; n < Globals.LstPrvDates.Count; n++)
                        {
                            if (string.Compare(strPrvsDate, Globals.LstPrvDates[n], true) == 0)
                            {
                                nPrevsIdx = n;
                                break;
                            }
                        }
                        // Just in case..
                        if (nPrevsIdx < 0)
                        {
                            for (int n = 0; n < Globals.LstPrvDates.Count; n++)
                            {
                                // The fallback compares the whole suffix, not just its first ten
                                // characters.
                                if (string.Compare(strPrevsDate, Globals.LstPrvDates[n], true) == 0)
                                {
                                    nPrevsIdx = n;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            return nPrevsIdx;
        }
        
        /// <summary>
        /// Same rules as GetPrevYearFromFullTag, applied to a suffix the caller has already
        /// extracted.
        /// </summary>
        public static int GetPrevYearFromTag(string strYear)
        {
            int nPrevsIdx = -1;
            if (strYear.Length > 0)
            {
                if (strYear.StartsWith("Prev", StringComparison.OrdinalIgnoreCase))
                {
                    Int32.TryParse(strYear.Substring(4), out nPrevsIdx);
                    if (nPrevsIdx > 0 && nPrevsIdx <= Globals.LstPrvDates.Count)
                        nPrevsIdx--;
                    else
                        nPrevsIdx = -1;
                }
                else if (strYear.Length > 9)
                {
                    string strPrvsDate = strYear.Substring(0, 10);  // "YYYY-MM-DD"
                    for (int n = 0; n < Globals.LstPrvDates.Count; n++)
                    {
                        if (string.Compare(strPrvsDate, Globals.LstPrvDates[n], true) == 0)
                        {
                            nPrevsIdx = n;
                            break;
                        }
                    }
                    // Just in case..
                    if (nPrevsIdx < 0)
                    {
                        for (int n = 0; n < Globals.LstPrvDates.Count; n++)
                        {
                            if (string.Compare(strYear, Globals.LstPrvDates[n], true) == 0)
                            {
                                nPrevsIdx = n;
                                break;
                            }
                        }
                    }
                }
            }
            return nPrevsIdx;
        }

        /// <summary>
        /// Returns the upper-cased, trimmed text after "Custom" in the suffix following the last
        /// '_'. Example: "Party_Customab" gives "AB". Returns "" when there is no such suffix.
        /// </summary>
        public static string GetCustomTypeFromFullTag(string strTag)
        {
            string strCusType = "";
            int nUndrscrIdx = strTag.LastIndexOf('_');
            if (nUndrscrIdx > 0)
            {
                string strPartyCus = strTag.Substring(nUndrscrIdx + 1).Trim();
                if (strPartyCus.Length > 0)
                {
                    if (strPartyCus.StartsWith("Custom", StringComparison.OrdinalIgnoreCase))
                        strCusType = strPartyCus.Substring(6).Trim().ToUpper();
                }
            }
            return strCusType;
        }

        public static string GetCustomTypeFromTag(string strCustomFmt)
        {
            string strCusType = "";
            if (strCustomFmt.Length > 0)
            {
                if (strCustomFmt.StartsWith("Custom", StringComparison.OrdinalIgnoreCase))
                    strCusType = strCustomFmt.Substring(6).Trim().ToUpper();
            }
            return strCusType;
        }

        /// <summary>
        /// Records a tag's original-text info in the global cache once per TagPath, so later
        /// percentage checks can read the graphic's design-time value.
        /// </summary>
        public static void AddTagOrgText(BLCgScene objScene, BLCgTag objTag, List<CgRefTag> lstAllowedTags)
        {
            if (objTag != null)
            {
                CgTag cgTag = GetAutoDataTag(objTag, lstAllowedTags);
                if (cgTag != null)
                {
                    if (!Globals.DctTagInfo.ContainsKey(cgTag.TagPath))
                        CgTagInfo.AddTagInfo(objScene, cgTag, Globals.DctTagInfo);
                }
            }
        }

        /// <summary>
        /// A negative Globals.PercentDecimalPlaces means the count is inferred from the tag's
        /// original text: the digits after the last '.', or after the last ',' when there is no
        /// '.'. Example: "45.67%" gives 2, "12,5" gives 1, and "50%" gives 0.
        /// </summary>
        public static int GetPctDecimalPlaces(BLCgScene objScene, CgTag tag)
        {
            int nPlaces = 0;
            if (Globals.PercentDecimalPlaces < 0)   // Determine it from the graphics values
            {
                string strValue = GetTagOrgText(objScene, tag);
                if (!string.IsNullOrEmpty(strValue))
                {
                    int nPoint = strValue.LastIndexOf('.');
                    if (nPoint < 0)
                        nPoint = strValue.LastIndexOf(',');

                    if (nPoint >= 0)
                    {
                        int nCount = strValue.Length;
                        for (int n = nPoint + 1; n < nCount; n++)
                        {
                            if (!Char.IsDigit(strValue[n]))
                                break;
                            nPlaces++;
                        }
                    }
                }
            }
            else
            {
                nPlaces = Globals.PercentDecimalPlaces;
            }
            return nPlaces;
        }

        /// <summary>
        /// Builds a custom format such as "0.00" for two places, so 30.8333 becomes "30.83".
        /// Rounding and the decimal separator follow .NET formatting under the current culture.
        /// </summary>
        public static string GetPctStringWithDecimalPlaces(double rValue, BLCgScene objScene, CgTag tag)
        {
            int nPlaces = GetPctDecimalPlaces(objScene, tag);
            string strFmt = "0";
            if (nPlaces > 0)
                strFmt += "." + new string('0', nPlaces);
            return rValue.ToString(strFmt);
        }

        public static string GetPctStringWithDecimalPlaces(double rValue, int nPlaces)
        {
            string strFmt = "0";
            if (nPlaces > 0)
                strFmt += "." + new string('0', nPlaces);
            return rValue.ToString(strFmt);
        }

        /// <summary>
        /// Reference sub-classes ending in "percentagetext" always show the sign. Otherwise the
        /// global setting decides: Show always, Auto only when the original text ends with "%", and
        /// any other setting never.
        /// </summary>
        public static bool ShowPctForTag(BLCgScene objScene, CgTag tag)
        {
            bool bShowPct = false;
            if (tag.RefTag.SubClass.EndsWith("percentagetext", StringComparison.OrdinalIgnoreCase))
            {
                bShowPct = true;    // ALWYAS SHOW - shows as an out-of-the-box 'feature'
            }
            else if (Globals.PercentShowType == PctShowType.Show)
            {
                bShowPct = true;
            }
            else if (Globals.PercentShowType == PctShowType.Auto)
            {
                string strValue = GetTagOrgText(objScene, tag);
                if (!string.IsNullOrEmpty(strValue) && strValue.EndsWith("%"))
                    bShowPct = true;
            } 
            return bShowPct;
        }

        /// <summary>
        /// Resolution order: the tag object's OrgText, then the global tag-info cache, then either
        /// the scene's current trimmed text (no tag object) or the tag's own OrgText. The last case
        /// is cached for later calls.
        /// </summary>
        public static string GetTagOrgText(BLCgScene objScene, CgTag tag)
        {
            string strValue = null;
            if (tag.TagObject != null)
            {
                strValue = tag.TagObject.OrgText;
                if (strValue != null)
                    return strValue;
            }
            CgTagInfo oTagInfo = CgTagInfo.FindTagInfo(objScene, tag, Globals.DctTagInfo);
            if (oTagInfo != null)
            {
                strValue = oTagInfo.OrgText;
            }
            if (strValue == null)
            {
                if (tag.TagObject == null)
                {
                    strValue = objScene.GetTagText(tag.Tag).Trim();
                }
                else
                {
                    strValue = tag.OrgText;
                    if (strValue != null && oTagInfo == null)
                        CgTagInfo.AddTagInfo(objScene, tag, Globals.DctTagInfo);
                }
            }
            return strValue;
        }

        /// <summary>
        /// Keys are "project|scene" lower-cased, so lookups ignore case; a repeated add overwrites
        /// the earlier index.
        /// </summary>
        public static void AddMaxPartyTagIndex(string strProject, string strScene, int nMaxTagIndex)
        {
            string strSceneKey = (strProject + "|" + strScene).ToLower();
            if (Globals.DctPartyMaxTagNdxs.ContainsKey(strSceneKey))
                Globals.DctPartyMaxTagNdxs[strSceneKey] = nMaxTagIndex;
            else
                Globals.DctPartyMaxTagNdxs.Add(strSceneKey, nMaxTagIndex);
        }

        public static int GetMaxPartyTagIndex(BLCgScene objScene)
        {
            return GetMaxPartyTagIndex(objScene.Project, objScene.Name);
        }

        /// <summary>
        /// Returns -1 when the scene has never recorded a maximum.
        /// </summary>
        public static int GetMaxPartyTagIndex(string strProject, string strScene)
        {
            string strSceneKey = (strProject + "|" + strScene).ToLower();
            int n = -1;
            if (!Globals.DctPartyMaxTagNdxs.TryGetValue(strSceneKey, out n))
                n = -1;
            return n;
        }

        /// <summary>
        /// Override to supply the data list given to non-caption tags in FillSceneTags; the base
        /// gives them null.
        /// </summary>
        protected virtual object getDataListObject()
        {
            return null;
        }

        /// <summary>
        /// Instance form of GetAutoDataTag that uses getAllowedTagsList and stamps the scene name
        /// on the accepted tag, so it requires Scene to be set.
        /// </summary>
        protected CgTag getAutoDataTag(BLCgTag objCgTag)
        {
            CgRefTag oRefTag = GetRefTagForCgObj(objCgTag.Name, getAllowedTagsList());
            if (oRefTag != null)
            {
                CgTag oADTag = new CgTag(objCgTag.Name, oRefTag, objCgTag);
                if (oADTag.Valid)
                {
                    oADTag.Scene = Scene.Name;
                    return oADTag;
                }
            }
            return null;
        }

        /// <summary>
        /// Resolves the tag by name in the given scene and returns false when the scene has no such
        /// tag.
        /// </summary>
        protected virtual bool addTagToDictionary(BLCgScene objScene, string strTag, Dictionary<string, List<CgTag>> dctTags)
        {
            BLCgTag oCgTag = objScene.GetTagObject(strTag);
            if (oCgTag != null)
                return addTagToDictionary(oCgTag, dctTags);
            return false;
        }

        /// <summary>
        /// Returns true only when the tag matched an allowed reference tag. A repeated name adds
        /// another entry under the same lower-cased key rather than replacing the existing one.
        /// </summary>
        protected virtual bool addTagToDictionary(BLCgTag objCgTag, Dictionary<string, List<CgTag>> dctTags)
        {
            if(objCgTag != null)
            {
                CgTag objTag = getAutoDataTag(objCgTag);
                if (objTag != null)
                {
                    string strTagName = objTag.Tag.ToLower();
                    if (dctTags.Keys.Contains(strTagName))
                    {
                        dctTags[strTagName].Add(objTag);
                    }
                    else
                    {
                        List<CgTag> lstNewTags = new List<CgTag>();
                        lstNewTags.Add(objTag);
                        dctTags.Add(strTagName, lstNewTags);
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Clears existing tags without disposing them before repopulating. Without SupportImpl the
        /// dictionary simply stays empty.
        /// </summary>
        protected virtual void updateAutoDataList(List<object> lstInfos = null)
        {
            m_dctTags.Clear();

            if (SupportImpl != null)
            {
                SupportImpl.UpdateAutoDataList(this, lstInfos);
            }
        }

        /// <summary>
        /// The base returns null, so GetRefTagForCgObj rejects every tag until a derived type
        /// overrides this.
        /// </summary>
        protected virtual List<CgRefTag> getAllowedTagsList()
        {
            return null;
        }
    }
}
