/*
 * Fills the tags of a graphics scene with data about election candidates. InitClass rebuilds the
 * static table ms_lstRefTags, which pairs each "^caption" or "^choice" tag subclass with a fill
 * callback and an object type. UpdateSceneData stores a candidate list and refreshes it from the
 * database. It then scans the scene's tags to decide whether contest details, vote percentages or
 * vote totals must be loaded, copies the captions and calls FillSceneTags. Every fill callback
 * casts its dataList to List<Candidate>, which is the type of m_lstInfo, the list
 * getDataListObject returns. Most callbacks pick the candidate at the tag's index, may load and
 * cache that candidate's contest or district on the candidate object, and write one text, image,
 * colour or visibility value through a base-class setter.
 */
using System.Collections.Generic;
using System.Linq;

namespace ElectionsPlayer
{
    /// <summary>
    /// Scene data adapter for candidate-based scenes. The static members hold a tag table shared by
    /// every instance, and each instance holds the candidate list for one scene.
    /// </summary>
    public class BLCgSceneCandidate:BLCgSceneAutoData
    {
        /// <summary>
        /// Returns the shared static list itself rather than a copy, so it reflects whatever the
        /// latest InitClass call built.
        /// </summary>
        static public List<CgRefTag> GetAllowedTagsList() { return ms_lstRefTags; }
        /// <summary>
        /// Rebuilds the reference-tag table. It must run before any scene looks up its allowed
        /// tags, because ms_lstRefTags starts out empty.
        /// </summary>
        static public void InitClass()
        {
            // Clearing first means calling InitClass again replaces the table instead of adding a
            // second copy of every entry.
            ms_lstRefTags.Clear();
            // The caption tag has no subclass and is filled by FillCaption, which is not one of
            // the candidate callbacks in this class.
            ms_lstRefTags.Add(new CgRefTag("^caption", BLCGObjectType.Text, FillCaption));

            // Event tags load the candidate's contest on demand and have no hidden-candidate
            // check. "event" and "event.name" both map to FillEventName.
            ms_lstRefTags.Add(new CgRefTag("^choice", "event.date", BLCGObjectType.Text, FillEventDate, true));
            ms_lstRefTags.Add(new CgRefTag("^choice", "event.year", BLCGObjectType.Text, FillEventYear, true));
            ms_lstRefTags.Add(new CgRefTag("^choice", "event.shortname", BLCGObjectType.Text, FillEventShortName, true));
            ms_lstRefTags.Add(new CgRefTag("^choice", "event.details", BLCGObjectType.Text, FillEventNotes, true));
            ms_lstRefTags.Add(new CgRefTag("^choice", "event.name", BLCGObjectType.Text, FillEventName, true));
            ms_lstRefTags.Add(new CgRefTag("^choice", "event", BLCGObjectType.Text, FillEventName, true));

            // Office entries use the shorter constructor form without the trailing flag.
            // "office.shortname" and "office.code" share one callback, as do "office.type",
            // "office.name" and "office".
            ms_lstRefTags.Add(new CgRefTag("^choice", "office.positions", BLCGObjectType.Text, FillOfficePositions));
            ms_lstRefTags.Add(new CgRefTag("^choice", "office.shortname", BLCGObjectType.Text, FillOfficeShortName));
            ms_lstRefTags.Add(new CgRefTag("^choice", "office.code", BLCGObjectType.Text, FillOfficeShortName));
            ms_lstRefTags.Add(new CgRefTag("^choice", "office.details", BLCGObjectType.Text, FillOfficeNotes));
            ms_lstRefTags.Add(new CgRefTag("^choice", "office.type", BLCGObjectType.Text, FillOffice));
            ms_lstRefTags.Add(new CgRefTag("^choice", "office.name", BLCGObjectType.Text, FillOffice));
            ms_lstRefTags.Add(new CgRefTag("^choice", "office", BLCGObjectType.Text, FillOffice));

            // Area tags read the candidate's district, which is loaded by areaID when it is not
            // already set.
            ms_lstRefTags.Add(new CgRefTag("^choice", "area.details", BLCGObjectType.Text, FillDistrictNotes, true));
            ms_lstRefTags.Add(new CgRefTag("^choice", "area.code", BLCGObjectType.Text, FillDistrictShortName, true));
            ms_lstRefTags.Add(new CgRefTag("^choice", "area.ID", BLCGObjectType.Text, FillDistrictID, true));
            // Both name-line subclasses go to FillDistrict, which picks lineName1, lineName2 or
            // name from the end of tag.Tag.
            ms_lstRefTags.Add(new CgRefTag("^choice", "area.nameline1", BLCGObjectType.Text, FillDistrict, true));
            ms_lstRefTags.Add(new CgRefTag("^choice", "area.nameline2", BLCGObjectType.Text, FillDistrict, true));
            ms_lstRefTags.Add(new CgRefTag("^choice", "area.name", BLCGObjectType.Text, FillDistrict, true));
            ms_lstRefTags.Add(new CgRefTag("^choice", "area", BLCGObjectType.Text, FillDistrict, true));


            // The British and American spellings are aliases. The "value" forms write the colour
            // as text, while the plain forms target a Material object through FillPartyColour.
            ms_lstRefTags.Add(new CgRefTag("^choice", "party.colourvalue", BLCGObjectType.Text, FillPartyColourValue, true));
            ms_lstRefTags.Add(new CgRefTag("^choice", "party.colorvalue", BLCGObjectType.Text, FillPartyColourValue, true));
            ms_lstRefTags.Add(new CgRefTag("^choice", "party.colour", BLCGObjectType.Material, FillPartyColour, true));
            ms_lstRefTags.Add(new CgRefTag("^choice", "party.color", BLCGObjectType.Material, FillPartyColour, true));
            // Party media is a Graphics tag filled with the party logo chosen from the party code.
            ms_lstRefTags.Add(new CgRefTag("^choice", "party.media", BLCGObjectType.Graphics, FillPartyLogo, true, false, true, true));
            ms_lstRefTags.Add(new CgRefTag("^choice", "party.altname", BLCGObjectType.Text, FillPartyAltName, true));
            // "party" and "party.code" both write the code, and "party.name" writes the long name.
            ms_lstRefTags.Add(new CgRefTag("^choice", "party.name", BLCGObjectType.Text, FillPartyName, true));
            ms_lstRefTags.Add(new CgRefTag("^choice", "party.code", BLCGObjectType.Text, FillPartyCode, true));
            ms_lstRefTags.Add(new CgRefTag("^choice", "party", BLCGObjectType.Text, FillPartyCode, true));

            // "percentagetext" and "percentage" are aliases for the same FillVotePct callback that
            // "votes%" and "vote%" use further down.
            ms_lstRefTags.Add(new CgRefTag("^choice", "details", BLCGObjectType.Text, FillCandidateInfo, true));
            ms_lstRefTags.Add(new CgRefTag("^choice", "firstname", BLCGObjectType.Text, FillCandidateFirstName, true));
            ms_lstRefTags.Add(new CgRefTag("^choice", "lastname", BLCGObjectType.Text, FillCandidateLastName, true));
            ms_lstRefTags.Add(new CgRefTag("^choice", "name", BLCGObjectType.Text, FillCandidate, true));
            ms_lstRefTags.Add(new CgRefTag("^choice", "percentagetext", BLCGObjectType.Text, FillVotePct, true));
            ms_lstRefTags.Add(new CgRefTag("^choice", "percentage", BLCGObjectType.Text, FillVotePct, true));

            // Longer subclasses sharing a start with shorter ones sit earlier in this list, for
            // example "votesPrevious%" before "votesPrevious" and "votes%" before "votes".
            ms_lstRefTags.Add(new CgRefTag("^choice", "votesPrevious%", BLCGObjectType.Text, FillVotePreviousPct, true));
            ms_lstRefTags.Add(new CgRefTag("^choice", "votesPrevious", BLCGObjectType.Text, FillVotePrevious, true));
            ms_lstRefTags.Add(new CgRefTag("^choice", "votesdiff%", BLCGObjectType.Text, FillVoteDiffPct, true));
            ms_lstRefTags.Add(new CgRefTag("^choice", "votesdiff", BLCGObjectType.Text, FillVoteDiff, true));
            ms_lstRefTags.Add(new CgRefTag("^choice", "votediff%", BLCGObjectType.Text, FillVoteDiffPct, true));
            ms_lstRefTags.Add(new CgRefTag("^choice", "votediff", BLCGObjectType.Text, FillVoteDiff, true));
            ms_lstRefTags.Add(new CgRefTag("^choice", "votes%", BLCGObjectType.Text, FillVotePct, true));
            ms_lstRefTags.Add(new CgRefTag("^choice", "vote%", BLCGObjectType.Text, FillVotePct, true));
            ms_lstRefTags.Add(new CgRefTag("^choice", "votes", BLCGObjectType.Text, FillVote, true));

            // The seat tags read the candidate's votes2 family of fields rather than votes.
            ms_lstRefTags.Add(new CgRefTag("^choice", "seatsPrevious%", BLCGObjectType.Text, FillTotalPreviousPct, true));
            ms_lstRefTags.Add(new CgRefTag("^choice", "seatsPrevious", BLCGObjectType.Text, FillTotalPrevious, true));
            ms_lstRefTags.Add(new CgRefTag("^choice", "seatsdiff%", BLCGObjectType.Text, FillTotalDiffPct, true));
            ms_lstRefTags.Add(new CgRefTag("^choice", "seatsdiff", BLCGObjectType.Text, FillTotalDiff, true));
            ms_lstRefTags.Add(new CgRefTag("^choice", "seats%", BLCGObjectType.Text, FillTotalPct, true));
            ms_lstRefTags.Add(new CgRefTag("^choice", "seats", BLCGObjectType.Text, FillTotal, true));

            // These contest-level tags need cand.contest to be set already. Their fill methods do
            // not load it, so UpdateSceneData loads contests whenever one of these subclasses is
            // present.
            ms_lstRefTags.Add(new CgRefTag("^choice", "eligiblevotes", BLCGObjectType.Text, FillVotesEligible, true));
            ms_lstRefTags.Add(new CgRefTag("^choice", "eevp", BLCGObjectType.Text, FillPopVotePct, true));
            ms_lstRefTags.Add(new CgRefTag("^choice", "popvotes%", BLCGObjectType.Text, FillPopVotePct, true));
            ms_lstRefTags.Add(new CgRefTag("^choice", "popvotesPrevious%", BLCGObjectType.Text, FillPopVotePreviousPct, true));
            ms_lstRefTags.Add(new CgRefTag("^choice", "popTotalVotes", BLCGObjectType.Text, FillPopVote, true));

            // Graphics tags. "media" sets the headshot image, and the other three toggle
            // visibility from the candidate's incumbent, acclaimed and elected flags.
            ms_lstRefTags.Add(new CgRefTag("^choice", "media", BLCGObjectType.Graphics, FillHeadshot, true));
            ms_lstRefTags.Add(new CgRefTag("^choice", "incumbent", BLCGObjectType.Graphics, FillIncumbentLogo, true));
            ms_lstRefTags.Add(new CgRefTag("^choice", "acclaimed", BLCGObjectType.Graphics, FillAcclaimedLogo, true));
            ms_lstRefTags.Add(new CgRefTag("^choice", "winner", BLCGObjectType.Graphics, FillElectedLogo, true));

            // The "custom" subclass goes to FillCandidate, which tries SetCandidateCustomTag when
            // tag.UseCustom is set.
            ms_lstRefTags.Add(new CgRefTag("^choice", "custom", BLCGObjectType.Text, FillCandidate, true, false, false, true));

            // The last entry has a class but no subclass and also falls back to FillCandidate.
            ms_lstRefTags.Add(new CgRefTag("^choice", BLCGObjectType.Text, FillCandidate, false, false, false, true));
        }

        // dataList should be type: List<Candidate>
        static public void FillEventYear(CgTag tag, BLCg.BLCgScene scene, object dataList)
        {
            // The cast sits before the try, so a dataList of another type throws out of the method
            // instead of being logged. A null dataList casts to null and is handled below.
            List<Candidate> lstCands = (List<Candidate>)dataList;
            // A negative tag index is treated as the first candidate. For example, Index -1 reads
            // lstCands[0].
            int index = tag.Index < 0 ? 0 : tag.Index;
            try
            {
                string wText = "";
                // An index past the end or a null list gives no candidate, so the tag is written
                // with the empty string.
                Candidate cand = (lstCands != null && index < lstCands.Count) ? lstCands[index] : null;
                if (cand != null)
                {

                    // The contest is fetched once and kept on the candidate, so later event,
                    // office or population tags for the same candidate reuse it.
                    if (cand.contest == null)
                    {
                        // A pooled database instance is borrowed for the lookup and returned right
                        // after it.
                        DbPoolInst dbInst = Globals.DbInstMgr.GetDbInst(true, "BLCgSceneCandidate::FillEventYear");
                        if (dbInst != null && dbInst.Db.Inited)
                        {
                            // The contest is stored on the candidate, so every tag that reads this
                            // candidate sees the loaded contest from now on.
                            cand.contest = dbInst.Db.GetContest(cand.contestID, true);
                            Globals.DbInstMgr.FreeDbInst(dbInst);
                        }
                        else
                            BLSoft.ErrorLog.LogError("BLCgSceneCandidate::FillEventYear: Db Instance not available.");
                    }

                    if (cand.contest != null)
                    {
                        // FillData is called on every fill, even when the contest was already
                        // cached, before Event is read.
                        cand.contest.FillData();
                        // The year is the first four characters of the event date. A date shorter
                        // than four characters throws inside the try, so the error is logged and
                        // the tag is left unchanged.
                        if (cand.contest.Event != null)
                            wText = cand.contest.Event.date.Substring(0, 4);
                    }
                }
                // When no contest or event is found, this writes the empty string and so blanks
                // the tag.
                BLCgSceneAutoData.SetTagText(scene, tag, wText);
            }
            catch (System.Exception Ex) { BLSoft.ErrorLog.LogError("BLCgSceneCandidate::FillEventYear: " + Ex.Message); }
        }
        /// <summary>
        /// Same lookup as FillEventYear, but writes the whole event date string unchanged.
        /// </summary>
        static public void FillEventDate(CgTag tag, BLCg.BLCgScene scene, object dataList)
        {
            List<Candidate> lstCands = (List<Candidate>)dataList;
            int index = tag.Index < 0 ? 0 : tag.Index;
            try
            {
                string wText = "";
                Candidate cand = (lstCands != null && index < lstCands.Count) ? lstCands[index] : null;
                if (cand != null)
                {

                    if (cand.contest == null)
                    {
                        DbPoolInst dbInst = Globals.DbInstMgr.GetDbInst(true, "BLCgSceneCandidate::FillEventDate");
                        if (dbInst != null && dbInst.Db.Inited)
                        {
                            cand.contest = dbInst.Db.GetContest(cand.contestID, true);
                            Globals.DbInstMgr.FreeDbInst(dbInst);
                        }
                        else
                            BLSoft.ErrorLog.LogError("BLCgSceneCandidate::FillEventDate: Db Instance not available.");
                    }

                    if (cand.contest != null)
                    {
                        cand.contest.FillData();
                        if (cand.contest.Event != null)
                            wText = cand.contest.Event.date;
                    }
                }
                BLCgSceneAutoData.SetTagText(scene, tag, wText);
            }
            catch (System.Exception Ex) { BLSoft.ErrorLog.LogError("BLCgSceneCandidate::FillEventDate: " + Ex.Message); }
        }
        /// <summary>
        /// Writes the event notes through the same contest lookup. A null notes value is passed on
        /// to SetTagText as is.
        /// </summary>
        static public void FillEventNotes(CgTag tag, BLCg.BLCgScene scene, object dataList)
        {
            List<Candidate> lstCands = (List<Candidate>)dataList;
            int index = tag.Index < 0 ? 0 : tag.Index;
            try
            {
                string wText = "";
                Candidate cand = (lstCands != null && index < lstCands.Count) ? lstCands[index] : null;
                if (cand != null)
                {

                    if (cand.contest == null)
                    {
                        DbPoolInst dbInst = Globals.DbInstMgr.GetDbInst(true, "BLCgSceneCandidate::FillEventNotes");
                        if (dbInst != null && dbInst.Db.Inited)
                        {
                            cand.contest = dbInst.Db.GetContest(cand.contestID, true);
                            Globals.DbInstMgr.FreeDbInst(dbInst);
                        }
                        else
                            BLSoft.ErrorLog.LogError("BLCgSceneCandidate::FillEventNotes: Db Instance not available.");
                    }

                    if (cand.contest != null)
                    {
                        cand.contest.FillData();
                        if (cand.contest.Event != null)
                            wText = cand.contest.Event.notes;
                    }
                }
                BLCgSceneAutoData.SetTagText(scene, tag, wText);
            }
            catch (System.Exception Ex) { BLSoft.ErrorLog.LogError("BLCgSceneCandidate::FillEventNotes: " + Ex.Message); }
        }
        /// <summary>
        /// Serves both "event.name" and the bare "event" subclass.
        /// </summary>
        static public void FillEventName(CgTag tag, BLCg.BLCgScene scene, object dataList)
        {
            List<Candidate> lstCands = (List<Candidate>)dataList;
            int index = tag.Index < 0 ? 0 : tag.Index;
            try
            {
                string wText = "";
                Candidate cand = (lstCands != null && index < lstCands.Count) ? lstCands[index] : null;
                if (cand != null)
                {

                    if (cand.contest == null)
                    {
                        DbPoolInst dbInst = Globals.DbInstMgr.GetDbInst(true, "BLCgSceneCandidate::FillEventName");
                        if (dbInst != null && dbInst.Db.Inited)
                        {
                            cand.contest = dbInst.Db.GetContest(cand.contestID, true);
                            Globals.DbInstMgr.FreeDbInst(dbInst);
                        }
                        else
                            BLSoft.ErrorLog.LogError("BLCgSceneCandidate::FillEventName: Db Instance not available.");
                    }

                    if (cand.contest != null)
                    {
                        cand.contest.FillData();
                        if (cand.contest.Event != null)
                            wText = cand.contest.Event.name;
                    }
                }
                BLCgSceneAutoData.SetTagText(scene, tag, wText);
            }
            catch (System.Exception Ex) { BLSoft.ErrorLog.LogError("BLCgSceneCandidate::FillEventName: " + Ex.Message); }
        }
        /// <summary>
        /// Writes the event's nameShort through the shared contest-loading steps.
        /// </summary>
        static public void FillEventShortName(CgTag tag, BLCg.BLCgScene scene, object dataList)
        {
            List<Candidate> lstCands = (List<Candidate>)dataList;
            int index = tag.Index < 0 ? 0 : tag.Index;
            try
            {
                string wText = "";
                Candidate cand = (lstCands != null && index < lstCands.Count) ? lstCands[index] : null;
                if (cand != null)
                {

                    if (cand.contest == null)
                    {
                        DbPoolInst dbInst = Globals.DbInstMgr.GetDbInst(true, "BLCgSceneCandidate::FillEventShortName");
                        if (dbInst != null && dbInst.Db.Inited)
                        {
                            cand.contest = dbInst.Db.GetContest(cand.contestID, true);
                            Globals.DbInstMgr.FreeDbInst(dbInst);
                        }
                        else
                            BLSoft.ErrorLog.LogError("BLCgSceneCandidate::FillEventShortName: Db Instance not available.");
                    }

                    if (cand.contest != null)
                    {
                        cand.contest.FillData();
                        if (cand.contest.Event != null)
                            wText = cand.contest.Event.nameShort;
                    }
                }
                BLCgSceneAutoData.SetTagText(scene, tag, wText);
            }
            catch (System.Exception Ex) { BLSoft.ErrorLog.LogError("BLCgSceneCandidate::FillEventShortName: " + Ex.Message); }
        }

        // dataList should be type: List<Candidate>
        static public void FillCandidate(CgTag tag, BLCg.BLCgScene scene, object dataList)
        {
            // Writes the full name, or hands the tag to SetCandidateCustomTag when custom data is
            // requested.
            List<Candidate> lstCands = (List<Candidate>)dataList;
            int index = tag.Index < 0 ? 0 : tag.Index;
            try
            {
                string wText = "";
                Candidate cand = (lstCands != null && index < lstCands.Count) ? lstCands[index] : null;
                if (cand != null)
                {
                    // A candidate flagged ignore is shown only when
                    // Globals.ChoiceScenesAllowIgnored is set. Otherwise a warning is logged and
                    // the text stays empty.
                    if (cand.ignore && !Globals.ChoiceScenesAllowIgnored)
                    {
                        BLSoft.ErrorLog.LogWarning("BLCgSceneCandidate::FillCandidate: Attempting to show information for a hidden candidate '" + cand.firstname + " " + cand.lastname + "'");
                    }
                    else  if(tag.UseCustom && SetCandidateCustomTag(scene, tag, cand))
                        return;

                    else
                        wText = cand.firstname + " " + cand.lastname;
                }
                // This point is reached when the custom tag was not requested or
                // SetCandidateCustomTag returned false. When it returned true the method returns
                // early without writing text. With both name parts empty the text is a single
                // space.
                BLCgSceneAutoData.SetTagText(scene, tag, wText);
            }
            catch (System.Exception Ex) { BLSoft.ErrorLog.LogError("BLCgSceneCandidate::FillCandidate: " + Ex.Message); }
        }
        /// <summary>
        /// Writes the candidate's info field, with the same hidden-candidate rule as FillCandidate
        /// but without a custom path.
        /// </summary>
        static public void FillCandidateInfo(CgTag tag, BLCg.BLCgScene scene, object dataList)
        {
            List<Candidate> lstCands = (List<Candidate>)dataList;
            int index = tag.Index < 0 ? 0 : tag.Index;
            try
            {
                string wText = "";
                Candidate cand = (lstCands != null && index < lstCands.Count) ? lstCands[index] : null;
                if (cand != null)
                {
                    if (cand.ignore && !Globals.ChoiceScenesAllowIgnored)
                    {
                        BLSoft.ErrorLog.LogWarning("BLCgSceneCandidate::FillCandidateInfo: Attempting to show information for a hidden candidate '" + cand.firstname + " " + cand.lastname + "'");
                    }
                    else
                        wText = cand.info;
                }
                BLCgSceneAutoData.SetTagText(scene, tag, wText);
            }
            catch (System.Exception Ex) { BLSoft.ErrorLog.LogError("BLCgSceneCandidate::FillCandidateInfo: " + Ex.Message); }
        }
        /// <summary>
        /// Writes only the first name, subject to the ignore rule.
        /// </summary>
        static public void FillCandidateFirstName(CgTag tag, BLCg.BLCgScene scene, object dataList)
        {
            List<Candidate> lstCands = (List<Candidate>)dataList;
            int index = tag.Index < 0 ? 0 : tag.Index;
            try
            {
                string wText = "";
                Candidate cand = (lstCands != null && index < lstCands.Count) ? lstCands[index] : null;
                if (cand != null)
                {
                    if (cand.ignore && !Globals.ChoiceScenesAllowIgnored)
                    {
                        BLSoft.ErrorLog.LogWarning("BLCgSceneCandidate::FillCandidateFirstName: Attempting to show information for a hidden candidate '" + cand.firstname + " " + cand.lastname + "'");
                    }
                    else
                        wText = cand.firstname;
                }
                BLCgSceneAutoData.SetTagText(scene, tag, wText);
            }
            catch (System.Exception Ex) { BLSoft.ErrorLog.LogError("BLCgSceneCandidate::FillCandidateFirstName: " + Ex.Message); }
        }
        /// <summary>
        /// Writes only the last name, subject to the ignore rule.
        /// </summary>
        static public void FillCandidateLastName(CgTag tag, BLCg.BLCgScene scene, object dataList)
        {
            List<Candidate> lstCands = (List<Candidate>)dataList;
            int index = tag.Index < 0 ? 0 : tag.Index;
            try
            {
                string wText = "";
                Candidate cand = (lstCands != null && index < lstCands.Count) ? lstCands[index] : null;
                if (cand != null)
                {
                    if (cand.ignore && !Globals.ChoiceScenesAllowIgnored)
                    {
                        BLSoft.ErrorLog.LogWarning("BLCgSceneCandidate::FillCandidateLastName: Attempting to show information for a hidden candidate '" + cand.firstname + " " + cand.lastname + "'");
                    }
                    else
                        wText = cand.lastname;
                }
                BLCgSceneAutoData.SetTagText(scene, tag, wText);
            }
            catch (System.Exception Ex) { BLSoft.ErrorLog.LogError("BLCgSceneCandidate::FillCandidateLastName: " + Ex.Message); }
        }

        // dataList should be type: List<Candidate>
        static public void FillOfficePositions(CgTag tag, BLCg.BLCgScene scene, object dataList)
        {
            // Writes the number of positions for the candidate's office, taken from the contest.
            List<Candidate> lstCands = (List<Candidate>)dataList;
            int index = tag.Index < 0 ? 0 : tag.Index;
            try
            {
                string wText = "";
                Candidate cand = (lstCands != null && index < lstCands.Count) ? lstCands[index] : null;
                if (cand != null)
                {

                    // Unlike the event methods, office lookups run only when contestID is
                    // positive. A candidate with contestID 0 and no cached contest gets an empty
                    // tag without any database call.
                    if (cand.contest == null && cand.contestID > 0)
                    {
                        DbPoolInst dbInst = Globals.DbInstMgr.GetDbInst(true, "BLCgSceneCandidate::FillOfficePositions");
                        if (dbInst != null && dbInst.Db.Inited)
                        {
                            cand.contest = dbInst.Db.GetContest(cand.contestID, true);
                            Globals.DbInstMgr.FreeDbInst(dbInst);
                        }
                        else
                            BLSoft.ErrorLog.LogError("BLCgSceneCandidate::FillOfficePositions: Db Instance not available.");
                    }

                    if (cand.contest != null)
                    {
                        cand.contest.FillData();
                        // positions is converted with ToString and no format string. For example,
                        // 3 positions gives "3".
                        if (cand.contest.Office != null)
                            wText = cand.contest.Office.positions.ToString();
                    } 
                }
                BLCgSceneAutoData.SetTagText(scene, tag, wText);
            }
            catch (System.Exception Ex) { BLSoft.ErrorLog.LogError("BLCgSceneCandidate::FillOfficePositions: " + Ex.Message); }
        }
        /// <summary>
        /// Writes the office's nameShort. It serves both "office.shortname" and "office.code".
        /// </summary>
        static public void FillOfficeShortName(CgTag tag, BLCg.BLCgScene scene, object dataList)
        {
            List<Candidate> lstCands = (List<Candidate>)dataList;
            int index = tag.Index < 0 ? 0 : tag.Index;
            try
            {
                string wText = "";
                Candidate cand = (lstCands != null && index < lstCands.Count) ? lstCands[index] : null;
                if (cand != null)
                {

                    if (cand.contest == null && cand.contestID > 0)
                    {
                        DbPoolInst dbInst = Globals.DbInstMgr.GetDbInst(true, "BLCgSceneCandidate::FillOfficeShortName");
                        if (dbInst != null && dbInst.Db.Inited)
                        {
                            cand.contest = dbInst.Db.GetContest(cand.contestID, true);
                            Globals.DbInstMgr.FreeDbInst(dbInst);
                        }
                        else
                            BLSoft.ErrorLog.LogError("BLCgSceneCandidate::FillOfficeShortName: Db Instance not available.");
                    }

                    if (cand.contest != null)
                    {
                        cand.contest.FillData();
                        if (cand.contest.Office != null)
                            wText = cand.contest.Office.nameShort;
                    }
                }
                BLCgSceneAutoData.SetTagText(scene, tag, wText);
            }
            catch (System.Exception Ex) { BLSoft.ErrorLog.LogError("BLCgSceneCandidate::FillOfficeShortName: " + Ex.Message); }
        }
        /// <summary>
        /// Writes the office name. It serves "office.type", "office.name" and "office".
        /// </summary>
        static public void FillOffice(CgTag tag, BLCg.BLCgScene scene, object dataList)
        {
            List<Candidate> lstCands = (List<Candidate>)dataList;
            int index = tag.Index < 0 ? 0 : tag.Index;
            try
            {
                string wText = "";
                Candidate cand = (lstCands != null && index < lstCands.Count) ? lstCands[index] : null;
                if (cand != null)
                {

                    if (cand.contest == null && cand.contestID > 0)
                    {
                        DbPoolInst dbInst = Globals.DbInstMgr.GetDbInst(true, "BLCgSceneCandidate::FillOffice");
                        if (dbInst != null && dbInst.Db.Inited)
                        {
                            cand.contest = dbInst.Db.GetContest(cand.contestID, true);
                            Globals.DbInstMgr.FreeDbInst(dbInst);
                        }
                        else
                            BLSoft.ErrorLog.LogError("BLCgSceneCandidate::FillOffice: Db Instance not available.");
                    }

                    if (cand.contest != null)
                    {
                        cand.contest.FillData();
                        if (cand.contest.Office != null)
                            wText = cand.contest.Office.name;
                    }
                }
                BLCgSceneAutoData.SetTagText(scene, tag, wText);
            }
            catch (System.Exception Ex) { BLSoft.ErrorLog.LogError("BLCgSceneCandidate::FillOffice: " + Ex.Message); }
        }
        /// <summary>
        /// Writes the office notes through the same positive-contestID lookup.
        /// </summary>
        static public void FillOfficeNotes(CgTag tag, BLCg.BLCgScene scene, object dataList)
        {
            List<Candidate> lstCands = (List<Candidate>)dataList;
            int index = tag.Index < 0 ? 0 : tag.Index;
            try
            {
                string wText = "";
                Candidate cand = (lstCands != null && index < lstCands.Count) ? lstCands[index] : null;
                if (cand != null)
                {

                    if (cand.contest == null && cand.contestID > 0)
                    {
                        DbPoolInst dbInst = Globals.DbInstMgr.GetDbInst(true, "BLCgSceneCandidate::FillOfficeNotes");
                        if (dbInst != null && dbInst.Db.Inited)
                        {
                            cand.contest = dbInst.Db.GetContest(cand.contestID, true);
                            Globals.DbInstMgr.FreeDbInst(dbInst);
                        }
                        else
                            BLSoft.ErrorLog.LogError("BLCgSceneCandidate::FillOfficeNotes: Db Instance not available.");
                    }

                    if (cand.contest != null)
                    {
                        cand.contest.FillData();
                        if (cand.contest.Office != null)
                            wText = cand.contest.Office.notes;
                    }
                }
                BLCgSceneAutoData.SetTagText(scene, tag, wText);
            }
            catch (System.Exception Ex) { BLSoft.ErrorLog.LogError("BLCgSceneCandidate::FillOfficeNotes: " + Ex.Message); }
        }

        // dataList should be type: List<Candidate>
        static public void FillDistrict(CgTag tag, BLCg.BLCgScene scene, object dataList)
        {
            // Writes one of the district name forms, depending on which area tag is being filled.
            List<Candidate> lstCands = (List<Candidate>)dataList;
            int index = tag.Index < 0 ? 0 : tag.Index;
            try
            {
                string wText = "";
                Candidate cand = (lstCands != null && index < lstCands.Count) ? lstCands[index] : null;
                if (cand != null)
                {

                    // The district is loaded by areaID only when it is missing and areaID is
                    // positive, and it is then cached on the candidate.
                    if (cand.district == null && cand.areaID > 0)
                    {
                        DbPoolInst dbInst = Globals.DbInstMgr.GetDbInst(true, "BLCgSceneCandidate::FillDistrict");
                        if (dbInst != null && dbInst.Db.Inited)
                        {
                            cand.district = dbInst.Db.GetDistrict(cand.areaID);
                            Globals.DbInstMgr.FreeDbInst(dbInst);
                        }
                        else
                            BLSoft.ErrorLog.LogError("BLCgSceneCandidate::FillDistrict: Db Instance not available.");
                    }

                    if (cand.district != null)
                    {
                        // The suffix test ignores case. A tag ending in ".NameLine2" gets
                        // lineName2, and any other area tag gets the full name.
                        if (tag.Tag.EndsWith(".nameline1", System.StringComparison.OrdinalIgnoreCase))
                            wText = cand.district.lineName1;
                        else if (tag.Tag.EndsWith(".nameline2", System.StringComparison.OrdinalIgnoreCase))
                            wText = cand.district.lineName2;
                        else
                            wText = cand.district.name;
                    }
                }
                BLCgSceneAutoData.SetTagText(scene, tag, wText);
            }
            catch (System.Exception Ex) { BLSoft.ErrorLog.LogError("BLCgSceneCandidate::FillDistrict: " + Ex.Message); }
        }
        /// <summary>
        /// Writes the district notes using the same on-demand district lookup.
        /// </summary>
        static public void FillDistrictNotes(CgTag tag, BLCg.BLCgScene scene, object dataList)
        {
            List<Candidate> lstCands = (List<Candidate>)dataList;
            int index = tag.Index < 0 ? 0 : tag.Index;
            try
            {
                string wText = "";
                Candidate cand = (lstCands != null && index < lstCands.Count) ? lstCands[index] : null;
                if (cand != null)
                {

                    if (cand.district == null && cand.areaID > 0)
                    {
                        DbPoolInst dbInst = Globals.DbInstMgr.GetDbInst(true, "BLCgSceneCandidate::FillDistrictNotes");
                        if (dbInst != null && dbInst.Db.Inited)
                        {
                            cand.district = dbInst.Db.GetDistrict(cand.areaID);
                            Globals.DbInstMgr.FreeDbInst(dbInst);
                        }
                        else
                            BLSoft.ErrorLog.LogError("BLCgSceneCandidate::FillDistrictNotes: Db Instance not available.");
                    }

                    if (cand.district != null)
                        wText = cand.district.notes;
                }
                BLCgSceneAutoData.SetTagText(scene, tag, wText);
            }
            catch (System.Exception Ex) { BLSoft.ErrorLog.LogError("BLCgSceneCandidate::FillDistrictNotes: " + Ex.Message); }
        }
        /// <summary>
        /// Writes DistrictNum when it has text, otherwise the numeric ID.
        /// </summary>
        static public void FillDistrictID(CgTag tag, BLCg.BLCgScene scene, object dataList)
        {
            List<Candidate> lstCands = (List<Candidate>)dataList;
            int index = tag.Index < 0 ? 0 : tag.Index;
            try
            {
                string wText = "";
                Candidate cand = (lstCands != null && index < lstCands.Count) ? lstCands[index] : null;
                if (cand != null)
                {

                    if (cand.district == null && cand.areaID > 0)
                    {
                        DbPoolInst dbInst = Globals.DbInstMgr.GetDbInst(true, "BLCgSceneCandidate::FillDistrictID");
                        if (dbInst != null && dbInst.Db.Inited)
                        {
                            cand.district = dbInst.Db.GetDistrict(cand.areaID);
                            Globals.DbInstMgr.FreeDbInst(dbInst);
                        }
                        else
                            BLSoft.ErrorLog.LogError("BLCgSceneCandidate::FillDistrictID: Db Instance not available.");
                    }

                    // For example, a district with an empty DistrictNum and ID 12 writes "12",
                    // while one with DistrictNum "12A" writes "12A".
                    if (cand.district != null)
                        if (string.IsNullOrEmpty(cand.district.DistrictNum))
                            wText = cand.district.ID.ToString();
                        else
                            wText = cand.district.DistrictNum;
                }
                BLCgSceneAutoData.SetTagText(scene, tag, wText);
            }
            catch (System.Exception Ex) { BLSoft.ErrorLog.LogError("BLCgSceneCandidate::FillDistrictID: " + Ex.Message); }
        }
        /// <summary>
        /// Writes the district's nameShort, used by the "area.code" tag.
        /// </summary>
        static public void FillDistrictShortName(CgTag tag, BLCg.BLCgScene scene, object dataList)
        {
            List<Candidate> lstCands = (List<Candidate>)dataList;
            int index = tag.Index < 0 ? 0 : tag.Index;
            try
            {
                string wText = "";
                Candidate cand = (lstCands != null && index < lstCands.Count) ? lstCands[index] : null;
                if (cand != null)
                {

                    if (cand.district == null && cand.areaID > 0)
                    {
                        DbPoolInst dbInst = Globals.DbInstMgr.GetDbInst(true, "BLCgSceneCandidate::FillDistrictShortName");
                        if (dbInst != null && dbInst.Db.Inited)
                        {
                            cand.district = dbInst.Db.GetDistrict(cand.areaID);
                            Globals.DbInstMgr.FreeDbInst(dbInst);
                        }
                        else
                            BLSoft.ErrorLog.LogError("BLCgSceneCandidate::FillDistrictShortName: Db Instance not available.");
                    }

                    if (cand.district != null)
                        wText = cand.district.nameShort;
                }
                BLCgSceneAutoData.SetTagText(scene, tag, wText);
            }
            catch (System.Exception Ex) { BLSoft.ErrorLog.LogError("BLCgSceneCandidate::FillDistrictShortName: " + Ex.Message); }
        }


        // dataList should be type: List<Candidate>
        static public void FillPartyCode(CgTag tag, BLCg.BLCgScene scene, object dataList)
        {
            // Writes the candidate's party code, possibly replaced by the shared "other" code.
            List<Candidate> lstCands = (List<Candidate>)dataList;
            int index = tag.Index < 0 ? 0 : tag.Index;
            try
            {
                string wText = "";
                Candidate cand = (lstCands != null && index < lstCands.Count) ? lstCands[index] : null;
                if (cand != null)
                {
                    if (cand.ignore && !Globals.ChoiceScenesAllowIgnored)
                    {
                        BLSoft.ErrorLog.LogWarning("BLCgSceneCandidate::FillPartyCode: Attempting to show information for a hidden candidate '" + cand.firstname + " " + cand.lastname + "'");
                    }
                    else
                    {
                        // The raw code is the starting value, and it is also what IsPartyMain
                        // tests.
                        wText = cand.partyCode;
                        // When SetNonMainPartyCandAsOther is on, a non-empty code that IsPartyMain
                        // rejects becomes Globals.OtherPartyCode. An empty code is left as is.
                        if (Globals.SetNonMainPartyCandAsOther && !string.IsNullOrEmpty(wText) &&
                            !BLCgSceneAutoData.IsPartyMain(wText))
                            wText = Globals.OtherPartyCode;
                    }
                }
                BLCgSceneAutoData.SetTagText(scene, tag, wText);
            }
            catch (System.Exception Ex) { BLSoft.ErrorLog.LogError("BLCgSceneCandidate::FillPartyCode: " + Ex.Message); }
        }
        /// <summary>
        /// Writes the party's alternate name, or Globals.OtherPartyName for a collapsed minor
        /// party.
        /// </summary>
        static public void FillPartyAltName(CgTag tag, BLCg.BLCgScene scene, object dataList)
        {
            List<Candidate> lstCands = (List<Candidate>)dataList;
            int index = tag.Index < 0 ? 0 : tag.Index;
            try
            {
                string wText = "";
                Candidate cand = (lstCands != null && index < lstCands.Count) ? lstCands[index] : null;
                if (cand != null)
                {
                    if (cand.ignore && !Globals.ChoiceScenesAllowIgnored)
                    {
                        BLSoft.ErrorLog.LogWarning("BLCgSceneCandidate::FillPartyAltName: Attempting to show information for a hidden candidate '" + cand.firstname + " " + cand.lastname + "'");
                    }
                    else
                    {
                        // partyCode is read only for the main-party test. In the normal branch it
                        // is overwritten by the alternate name.
                        wText = cand.partyCode;
                        if (Globals.SetNonMainPartyCandAsOther && !string.IsNullOrEmpty(wText) &&
                            !BLCgSceneAutoData.IsPartyMain(wText))
                            wText = Globals.OtherPartyName;
                        else
                        {

                            // A loaded party object is preferred. Otherwise the name is looked up
                            // by partyID, not by code.
                            if (cand.party != null)
                                wText = cand.party.partyAlt;
                            else
                                wText = BLCgSceneAutoData.GetPartyAltFromID(cand.partyID);
                        } 
                    }
                }
                BLCgSceneAutoData.SetTagText(scene, tag, wText);
            }
            catch (System.Exception Ex) { BLSoft.ErrorLog.LogError("BLCgSceneCandidate::FillPartyAltName: " + Ex.Message); }
        }
        /// <summary>
        /// Writes the long party name, following the same rules as FillPartyAltName.
        /// </summary>
        static public void FillPartyName(CgTag tag, BLCg.BLCgScene scene, object dataList)
        {
            List<Candidate> lstCands = (List<Candidate>)dataList;
            int index = tag.Index < 0 ? 0 : tag.Index;
            try
            {
                string wText = "";
                Candidate cand = (lstCands != null && index < lstCands.Count) ? lstCands[index] : null;
                if (cand != null)
                {
                    if (cand.ignore && !Globals.ChoiceScenesAllowIgnored)
                    {
                        BLSoft.ErrorLog.LogWarning("BLCgSceneCandidate::FillPartyName: Attempting to show information for a hidden candidate '" + cand.firstname + " " + cand.lastname + "'");
                    }
                    else
                    {
                        wText = cand.partyCode;
                        if (Globals.SetNonMainPartyCandAsOther && !string.IsNullOrEmpty(wText) &&
                            !BLCgSceneAutoData.IsPartyMain(wText))
                            wText = Globals.OtherPartyName;
                        else
                        {

                            // The long name comes from cand.party when it is set, otherwise from a
                            // lookup by partyID.
                            if (cand.party != null)
                                wText = cand.party.partyLong;
                            else
                                wText = BLCgSceneAutoData.GetPartyLongFromID(cand.partyID);
                        } 
                    }
                }
                BLCgSceneAutoData.SetTagText(scene, tag, wText);
            }
            catch (System.Exception Ex) { BLSoft.ErrorLog.LogError("BLCgSceneCandidate::FillPartyName: " + Ex.Message); }
        }

        // dataList should be type: List<Candidate>
        static public void FillVote(CgTag tag, BLCg.BLCgScene scene, object dataList)
        {
            // Writes the candidate's vote count using Globals.VotesFmt.
            List<Candidate> lstCands = (List<Candidate>)dataList;
            int index = tag.Index < 0 ? 0 : tag.Index;
            try
            {
                string wText = "";
                Candidate cand = (lstCands != null && index < lstCands.Count) ? lstCands[index] : null;
                if (cand != null)
                {
                    if (cand.ignore && !Globals.ChoiceScenesAllowIgnored)
                    {
                        BLSoft.ErrorLog.LogWarning("BLCgSceneCandidate::FillVote: Attempting to show information for a hidden candidate '" + cand.firstname + " " + cand.lastname + "'");
                    }
                    else
                        wText = cand.votes.ToString(Globals.VotesFmt);
                }
                BLCgSceneAutoData.SetTagText(scene, tag, wText);
            }
            catch (System.Exception Ex) { BLSoft.ErrorLog.LogError("BLCgSceneCandidate::FillVote: " + Ex.Message); }
        }
        /// <summary>
        /// Writes the candidate's previous vote count using the same vote format.
        /// </summary>
        static public void FillVotePrevious(CgTag tag, BLCg.BLCgScene scene, object dataList)
        {
            List<Candidate> lstCands = (List<Candidate>)dataList;
            int index = tag.Index < 0 ? 0 : tag.Index;
            try
            {
                string wText = "";
                Candidate cand = (lstCands != null && index < lstCands.Count) ? lstCands[index] : null;
                if (cand != null)
                {
                    if (cand.ignore && !Globals.ChoiceScenesAllowIgnored)
                    {
                        BLSoft.ErrorLog.LogWarning("BLCgSceneCandidate::FillVotePrevious: Attempting to show information for a hidden candidate '" + cand.firstname + " " + cand.lastname + "'");
                    }
                    else
                        wText = cand.votesPrevious.ToString(Globals.VotesFmt);
                }
                BLCgSceneAutoData.SetTagText(scene, tag, wText);
            }
            catch (System.Exception Ex) { BLSoft.ErrorLog.LogError("BLCgSceneCandidate::FillVotePrevious: " + Ex.Message); }
        }
        /// <summary>
        /// Writes the previous vote percentage through the shared percentage formatter.
        /// </summary>
        static public void FillVotePreviousPct(CgTag tag, BLCg.BLCgScene scene, object dataList)
        {
            List<Candidate> lstCands = (List<Candidate>)dataList;
            int index = tag.Index < 0 ? 0 : tag.Index;
            try
            {
                string wText = "";
                Candidate cand = (lstCands != null && index < lstCands.Count) ? lstCands[index] : null;
                if (cand != null)
                {
                    if (cand.ignore && !Globals.ChoiceScenesAllowIgnored)
                    {
                        BLSoft.ErrorLog.LogWarning("BLCgSceneCandidate::FillVotePreviousPct: Attempting to show information for a hidden candidate '" + cand.firstname + " " + cand.lastname + "'");
                    }
                    else
                    {
                        // GetPctStringWithDecimalPlaces formats the number for this scene and tag,
                        // and ShowPctForTag decides whether a "%" sign is appended after it.
                        wText = GetPctStringWithDecimalPlaces(cand.votePreviousPct, scene, tag);
                        if (ShowPctForTag(scene, tag))
                            wText += "%";
                    }
                }
                BLCgSceneAutoData.SetTagText(scene, tag, wText);
            }
            catch (System.Exception Ex) { BLSoft.ErrorLog.LogError("BLCgSceneCandidate::FillVotePreviousPct: " + Ex.Message); }
        }
        /// <summary>
        /// Serves every current-percentage alias: "percentagetext", "percentage", "votes%" and
        /// "vote%".
        /// </summary>
        static public void FillVotePct(CgTag tag, BLCg.BLCgScene scene, object dataList)
        {
            List<Candidate> lstCands = (List<Candidate>)dataList;
            int index = tag.Index < 0 ? 0 : tag.Index;
            try
            {
                string wText = "";
                Candidate cand = (lstCands != null && index < lstCands.Count) ? lstCands[index] : null;
                if (cand != null)
                {
                    if (cand.ignore && !Globals.ChoiceScenesAllowIgnored)
                    {
                        BLSoft.ErrorLog.LogWarning("BLCgSceneCandidate::FillVotePct: Attempting to show information for a hidden candidate '" + cand.firstname + " " + cand.lastname + "'");
                    }
                    else
                    {
                        wText = GetPctStringWithDecimalPlaces(cand.votePct, scene, tag);
                        if (ShowPctForTag(scene, tag))
                            wText += "%";
                    }
                }
                BLCgSceneAutoData.SetTagText(scene, tag, wText);
            }
            catch (System.Exception Ex) { BLSoft.ErrorLog.LogError("BLCgSceneCandidate::FillVotePct: " + Ex.Message); }
        }
        /// <summary>
        /// Writes the change in votes, current minus previous, formatted with Globals.SeatsFmt
        /// rather than VotesFmt. For example, votes 1200 and votesPrevious 1500 give -300 before
        /// formatting.
        /// </summary>
        static public void FillVoteDiff(CgTag tag, BLCg.BLCgScene scene, object dataList)
        {
            List<Candidate> lstCands = (List<Candidate>)dataList;
            int index = tag.Index < 0 ? 0 : tag.Index;
            try
            {
                string wText = "";
                Candidate cand = (lstCands != null && index < lstCands.Count) ? lstCands[index] : null;
                if (cand != null)
                    if (cand.ignore && !Globals.ChoiceScenesAllowIgnored)
                    {
                        BLSoft.ErrorLog.LogWarning("BLCgSceneCandidate::FillVoteDiff: Attempting to show information for a hidden candidate '" + cand.firstname + " " + cand.lastname + "'");
                    }
                    else
                    wText = (cand.votes - cand.votesPrevious).ToString(Globals.SeatsFmt);
                BLCgSceneAutoData.SetTagText(scene, tag, wText);
            }
            catch (System.Exception Ex) { BLSoft.ErrorLog.LogError("BLCgSceneCandidate::FillVoteDiff: " + Ex.Message); }
        }
        /// <summary>
        /// Writes the change in vote percentage points.
        /// </summary>
        static public void FillVoteDiffPct(CgTag tag, BLCg.BLCgScene scene, object dataList)
        {
            List<Candidate> lstCands = (List<Candidate>)dataList;
            int index = tag.Index < 0 ? 0 : tag.Index;
            try
            {
                string wText = "";
                Candidate cand = (lstCands != null && index < lstCands.Count) ? lstCands[index] : null;
                if (cand != null)
                {
                    if (cand.ignore && !Globals.ChoiceScenesAllowIgnored)
                    {
                        BLSoft.ErrorLog.LogWarning("BLCgSceneCandidate::FillVoteDiffPct: Attempting to show information for a hidden candidate '" + cand.firstname + " " + cand.lastname + "'");
                    }
                    else
                    {
                        // The difference is taken before formatting. For example, votePct 42.5 and
                        // votePreviousPct 40.0 pass 2.5 to the formatter.
                        wText = GetPctStringWithDecimalPlaces(cand.votePct - cand.votePreviousPct, scene, tag);
                        if (ShowPctForTag(scene, tag))
                            wText += "%";
                    }
                }
                BLCgSceneAutoData.SetTagText(scene, tag, wText);
            }
            catch (System.Exception Ex) { BLSoft.ErrorLog.LogError("BLCgSceneCandidate::FillVoteDiffPct: " + Ex.Message); }
        }
        /// <summary>
        /// Writes the contest-level vote percentage for "eevp" and "popvotes%".
        /// </summary>
        static public void FillPopVotePct(CgTag tag, BLCg.BLCgScene scene, object dataList)
        {
            List<Candidate> lstCands = (List<Candidate>)dataList;
            int index = tag.Index < 0 ? 0 : tag.Index;
            try
            {
                string wText = "";
                Candidate cand = (lstCands != null && index < lstCands.Count) ? lstCands[index] : null;
                // There is no database fallback here. If the contest was not loaded earlier, the
                // condition fails and the tag is written empty.
                if (cand != null && cand.contest != null)
                    if (cand.ignore && !Globals.ChoiceScenesAllowIgnored)
                    {
                        BLSoft.ErrorLog.LogWarning("BLCgSceneCandidate::FillPopVotePct: Attempting to show information for a hidden candidate '" + cand.firstname + " " + cand.lastname + "'");
                    }
                    else
                    {
                        wText = GetPctStringWithDecimalPlaces(cand.contest.votePct, scene, tag);
                        if (ShowPctForTag(scene, tag))
                            wText += "%";
                    }
                BLCgSceneAutoData.SetTagText(scene, tag, wText);
            }
            catch (System.Exception Ex) { BLSoft.ErrorLog.LogError("BLCgSceneCandidate::FillPopVotePct: " + Ex.Message); }
        }
        /// <summary>
        /// Writes the contest's previous vote percentage, under the same rule that the contest must
        /// already be loaded.
        /// </summary>
        static public void FillPopVotePreviousPct(CgTag tag, BLCg.BLCgScene scene, object dataList)
        {
            List<Candidate> lstCands = (List<Candidate>)dataList;
            int index = tag.Index < 0 ? 0 : tag.Index;
            try
            {
                string wText = "";
                Candidate cand = (lstCands != null && index < lstCands.Count) ? lstCands[index] : null;
                if (cand != null && cand.contest != null)
                    if (cand.ignore && !Globals.ChoiceScenesAllowIgnored)
                    {
                        BLSoft.ErrorLog.LogWarning("BLCgSceneCandidate::FillPopVotePreviousPct: Attempting to show information for a hidden candidate '" + cand.firstname + " " + cand.lastname + "'");
                    }
                    else
                    {
                        wText = GetPctStringWithDecimalPlaces(cand.contest.votePreviousPct, scene, tag);
                        if (ShowPctForTag(scene, tag))
                            wText += "%";
                    }
                BLCgSceneAutoData.SetTagText(scene, tag, wText);
            }
            catch (System.Exception Ex) { BLSoft.ErrorLog.LogError("BLCgSceneCandidate::FillPopVotePreviousPct: " + Ex.Message); }
        }
        /// <summary>
        /// Writes the contest's eligibleVotes with VotesFmt. The warning text names the method
        /// slightly differently from the method itself.
        /// </summary>
        static public void FillVotesEligible(CgTag tag, BLCg.BLCgScene scene, object dataList)
        {
            List<Candidate> lstCands = (List<Candidate>)dataList;
            int index = tag.Index < 0 ? 0 : tag.Index;
            try
            {
                string wText = "";
                Candidate cand = (lstCands != null && index < lstCands.Count) ? lstCands[index] : null;
                if (cand != null && cand.contest != null)
                    if (cand.ignore && !Globals.ChoiceScenesAllowIgnored)
                    {
                        BLSoft.ErrorLog.LogWarning("BLCgSceneCandidate::FillVoteEligible: Attempting to show information for a hidden candidate '" + cand.firstname + " " + cand.lastname + "'");
                    }
                    else
                        wText = cand.contest.eligibleVotes.ToString(Globals.VotesFmt);
                BLCgSceneAutoData.SetTagText(scene, tag, wText);
            }
            catch (System.Exception Ex) { BLSoft.ErrorLog.LogError("BLCgSceneCandidate::FillVotesEligible: " + Ex.Message); }
        }
        /// <summary>
        /// Writes the contest's totalVotes. UpdateSceneData asks FillCandidateVotePct for totals
        /// when a "popTotalVotes" tag is present.
        /// </summary>
        static public void FillPopVote(CgTag tag, BLCg.BLCgScene scene, object dataList)
        {
            List<Candidate> lstCands = (List<Candidate>)dataList;
            int index = tag.Index < 0 ? 0 : tag.Index;
            try
            {
                string wText = "";
                Candidate cand = (lstCands != null && index < lstCands.Count) ? lstCands[index] : null;
                if (cand != null && cand.contest != null)
                    if (cand.ignore && !Globals.ChoiceScenesAllowIgnored)
                    {
                        BLSoft.ErrorLog.LogWarning("BLCgSceneCandidate::FillPopVote: Attempting to show information for a hidden candidate '" + cand.firstname + " " + cand.lastname + "'");
                    }
                    else
                        wText = cand.contest.totalVotes.ToString(Globals.VotesFmt);
                BLCgSceneAutoData.SetTagText(scene, tag, wText);
            }
            catch (System.Exception Ex) { BLSoft.ErrorLog.LogError("BLCgSceneCandidate::FillPopVote: " + Ex.Message); }
        }

        // dataList should be type: List<Candidate>
        static public void FillTotal(CgTag tag, BLCg.BLCgScene scene, object dataList)
        {
            // Writes the candidate's votes2 value, which backs the "seats" tag, using SeatsFmt.
            List<Candidate> lstCands = (List<Candidate>)dataList;
            int index = tag.Index < 0 ? 0 : tag.Index;
            try
            {
                string wText = "";
                Candidate cand = (lstCands != null && index < lstCands.Count) ? lstCands[index] : null;
                if (cand != null)
                    if (cand.ignore && !Globals.ChoiceScenesAllowIgnored)
                    {
                        BLSoft.ErrorLog.LogWarning("BLCgSceneCandidate::FillTotal: Attempting to show information for a hidden candidate '" + cand.firstname + " " + cand.lastname + "'");
                    }
                    else
                    wText = cand.votes2.ToString(Globals.SeatsFmt);
                BLCgSceneAutoData.SetTagText(scene, tag, wText);
            }
            catch (System.Exception Ex) { BLSoft.ErrorLog.LogError("BLCgSceneCandidate::FillTotal: " + Ex.Message); }
        }
        /// <summary>
        /// Writes vote2Pct through the percentage formatter, with an optional "%" sign.
        /// </summary>
        static public void FillTotalPct(CgTag tag, BLCg.BLCgScene scene, object dataList)
        {
            List<Candidate> lstCands = (List<Candidate>)dataList;
            int index = tag.Index < 0 ? 0 : tag.Index;
            try
            {
                string wText = "";
                Candidate cand = (lstCands != null && index < lstCands.Count) ? lstCands[index] : null;
                if (cand != null)
                {
                    if (cand.ignore && !Globals.ChoiceScenesAllowIgnored)
                    {
                        BLSoft.ErrorLog.LogWarning("BLCgSceneCandidate::FillTotalPct: Attempting to show information for a hidden candidate '" + cand.firstname + " " + cand.lastname + "'");
                    }
                    else
                    {
                        wText = GetPctStringWithDecimalPlaces(cand.vote2Pct, scene, tag);
                        if (ShowPctForTag(scene, tag))
                            wText += "%";
                    }
                }
                BLCgSceneAutoData.SetTagText(scene, tag, wText);
            }
            catch (System.Exception Ex) { BLSoft.ErrorLog.LogError("BLCgSceneCandidate::FillTotalPct: " + Ex.Message); }
        }
        /// <summary>
        /// Writes votes2Previous using SeatsFmt.
        /// </summary>
        static public void FillTotalPrevious(CgTag tag, BLCg.BLCgScene scene, object dataList)
        {
            List<Candidate> lstCands = (List<Candidate>)dataList;
            int index = tag.Index < 0 ? 0 : tag.Index;
            try
            {
                string wText = "";
                Candidate cand = (lstCands != null && index < lstCands.Count) ? lstCands[index] : null;
                if (cand != null)
                    if (cand.ignore && !Globals.ChoiceScenesAllowIgnored)
                    {
                        BLSoft.ErrorLog.LogWarning("BLCgSceneCandidate::FillTotalPrevious: Attempting to show information for a hidden candidate '" + cand.firstname + " " + cand.lastname + "'");
                    }
                    else
                    wText = cand.votes2Previous.ToString(Globals.SeatsFmt);
                BLCgSceneAutoData.SetTagText(scene, tag, wText);
            }
            catch (System.Exception Ex) { BLSoft.ErrorLog.LogError("BLCgSceneCandidate::FillTotalPrevious: " + Ex.Message); }
        }
        /// <summary>
        /// Writes vote2PreviousPct through the percentage formatter.
        /// </summary>
        static public void FillTotalPreviousPct(CgTag tag, BLCg.BLCgScene scene, object dataList)
        {
            List<Candidate> lstCands = (List<Candidate>)dataList;
            int index = tag.Index < 0 ? 0 : tag.Index;
            try
            {
                string wText = "";
                Candidate cand = (lstCands != null && index < lstCands.Count) ? lstCands[index] : null;
                if (cand != null)
                {
                    if (cand.ignore && !Globals.ChoiceScenesAllowIgnored)
                    {
                        BLSoft.ErrorLog.LogWarning("BLCgSceneCandidate::FillTotalPreviousPct: Attempting to show information for a hidden candidate '" + cand.firstname + " " + cand.lastname + "'");
                    }
                    else
                    {
                        wText = GetPctStringWithDecimalPlaces(cand.vote2PreviousPct, scene, tag);
                        if (ShowPctForTag(scene, tag))
                            wText += "%";
                    }
                }
                BLCgSceneAutoData.SetTagText(scene, tag, wText);
            }
            catch (System.Exception Ex) { BLSoft.ErrorLog.LogError("BLCgSceneCandidate::FillTotalPreviousPct: " + Ex.Message); }
        }
        /// <summary>
        /// Writes votes2 minus votes2Previous. For example, 5 now and 8 before give -3 before
        /// formatting.
        /// </summary>
        static public void FillTotalDiff(CgTag tag, BLCg.BLCgScene scene, object dataList)
        {
            List<Candidate> lstCands = (List<Candidate>)dataList;
            int index = tag.Index < 0 ? 0 : tag.Index;
            try
            {
                string wText = "";
                Candidate cand = (lstCands != null && index < lstCands.Count) ? lstCands[index] : null;
                if (cand != null)
                    if (cand.ignore && !Globals.ChoiceScenesAllowIgnored)
                    {
                        BLSoft.ErrorLog.LogWarning("BLCgSceneCandidate::FillTotalDiff: Attempting to show information for a hidden candidate '" + cand.firstname + " " + cand.lastname + "'");
                    }
                    else
                    wText = (cand.votes2 - cand.votes2Previous).ToString(Globals.SeatsFmt);
                BLCgSceneAutoData.SetTagText(scene, tag, wText);
            }
            catch (System.Exception Ex) { BLSoft.ErrorLog.LogError("BLCgSceneCandidate::FillTotalDiff: " + Ex.Message); }
        }
        /// <summary>
        /// Writes the change in the votes2 percentage.
        /// </summary>
        static public void FillTotalDiffPct(CgTag tag, BLCg.BLCgScene scene, object dataList)
        {
            List<Candidate> lstCands = (List<Candidate>)dataList;
            int index = tag.Index < 0 ? 0 : tag.Index;
            try
            {
                string wText = "";
                Candidate cand = (lstCands != null && index < lstCands.Count) ? lstCands[index] : null;
                if (cand != null)
                {
                    if (cand.ignore && !Globals.ChoiceScenesAllowIgnored)
                    {
                        BLSoft.ErrorLog.LogWarning("BLCgSceneCandidate::FillTotalDiffPct: Attempting to show information for a hidden candidate '" + cand.firstname + " " + cand.lastname + "'");
                    }
                    else
                    {
                        // The subtraction happens first, so 30.0 now and 27.5 before format as
                        // 2.5.
                        wText = GetPctStringWithDecimalPlaces(cand.vote2Pct - cand.vote2PreviousPct, scene, tag);
                        if (ShowPctForTag(scene, tag))
                            wText += "%";
                    }
                }
                BLCgSceneAutoData.SetTagText(scene, tag, wText);
            }
            catch (System.Exception Ex) { BLSoft.ErrorLog.LogError("BLCgSceneCandidate::FillTotalDiffPct: " + Ex.Message); }
        }

        // dataList should be type: List<Candidate>
        static public void FillHeadshot(CgTag tag, BLCg.BLCgScene scene, object dataList)
        {
            // Chooses the headshot image for the candidate and passes it to SetHeadshot.
            List<Candidate> lstCands = (List<Candidate>)dataList;
            int index = tag.Index < 0 ? 0 : tag.Index;
            try
            {
                // The literal "<blank>" is passed on when there is no candidate or the candidate
                // is hidden. It is also passed when Blade is off and neither the cache nor the
                // database changes the name.
                string wFile = "<blank>";
                Candidate cand = (lstCands != null && index < lstCands.Count) ? lstCands[index] : null;
                if (cand != null)
                    if (cand.ignore && !Globals.ChoiceScenesAllowIgnored)
                    {
                        BLSoft.ErrorLog.LogWarning("BLCgSceneCandidate::FillHeadshot: Attempting to show information for a hidden candidate '" + cand.firstname + " " + cand.lastname + "'");
                    }
                    else if (Globals.HeadshotsFromBlade)
                        wFile = GetCandHeadshotUrlFromBlade(cand.headshotMediaID);
                    else
                    {
                        // Caching is on unless Globals.CacheHeadshots is false. In that case the
                        // cache is skipped and the database is always asked.
                        bool nonCache = !Globals.CacheHeadshots;
                        wFile = Globals.GetHeadshotFilename(cand);
                        // Any cache miss below, whether a missing folder or no matching file,
                        // switches to the database path.
                        if (!nonCache)
                        {
                            System.IO.DirectoryInfo dir = new System.IO.DirectoryInfo(System.IO.Path.GetDirectoryName(wFile));
                            if (dir.Exists)
                            {
                                // Any extension is accepted for the expected base name, and the
                                // first file found is used. For example, if the expected name is
                                // "x.png" and only "x.jpg" exists, x.jpg is used.
                                System.IO.FileInfo[] files = dir.GetFiles(System.IO.Path.GetFileNameWithoutExtension(wFile) + ".*");
                                if (files.Length > 0)
                                    wFile = files[0].FullName;
                                else
                                    nonCache = true;
                            }
                            else
                                nonCache = true;
                        }

                        // This is reached either because caching is off or because the cache had
                        // no file.
                        if (nonCache)
                        {
                            DbPoolInst dbInst = Globals.DbInstMgr.GetDbInst(true, "BLCgSceneCandidate::FillHeadshot");
                            if (dbInst != null && dbInst.Db.Inited)
                            {
                                // The expected filename is passed in along with the candidate ID,
                                // and the returned value replaces wFile.
                                wFile = dbInst.Db.GetCandHeadshotFile(cand.ID, wFile);
                                Globals.DbInstMgr.FreeDbInst(dbInst);
                            }
                            else
                                BLSoft.ErrorLog.LogError("BLCgSceneCandidate::FillHeadshot: Db Instance not available.");
                        }
                    }

                // The candidate is passed too, and it may be null here when the index was out of
                // range.
                BLCgSceneAutoData.SetHeadshot(tag, scene, wFile, cand, "BLCgSceneCandidate::FillHeadshot");
            }
            catch (System.Exception Ex) { BLSoft.ErrorLog.LogError("BLCgSceneCandidate::FillHeadshot: " + Ex.Message); }
        }
        /// <summary>
        /// Shows the incumbent graphic only for a visible candidate whose incumbent flag is set.
        /// </summary>
        static public void FillIncumbentLogo(CgTag tag, BLCg.BLCgScene scene, object dataList)
        {
            List<Candidate> lstCands = (List<Candidate>)dataList;
            int index = tag.Index < 0 ? 0 : tag.Index;
            try
            {
                // Starting from false means a missing or hidden candidate hides the graphic
                // instead of leaving its earlier state.
                bool wVisible = false;
                Candidate cand = (lstCands != null && index < lstCands.Count) ? lstCands[index] : null;
                if (cand != null)
                {
                    if (cand.ignore && !Globals.ChoiceScenesAllowIgnored)
                    {
                        BLSoft.ErrorLog.LogWarning("BLCgSceneCandidate::FillIncumbentLogo: Attempting to show information for a hidden candidate '" + cand.firstname + " " + cand.lastname + "'");
                    }
                    else
                        wVisible = cand.incumbent;
                }
                BLCgSceneAutoData.SetTagVisible(scene, tag, wVisible);
            }
            catch (System.Exception Ex) { BLSoft.ErrorLog.LogError("BLCgSceneCandidate::FillIncumbentLogo: " + Ex.Message); }
        }
        /// <summary>
        /// Shows the acclaimed graphic from the candidate's acclaimed flag, and is hidden by
        /// default.
        /// </summary>
        static public void FillAcclaimedLogo(CgTag tag, BLCg.BLCgScene scene, object dataList)
        {
            List<Candidate> lstCands = (List<Candidate>)dataList;
            int index = tag.Index < 0 ? 0 : tag.Index;
            try
            {
                bool wVisible = false;
                Candidate cand = (lstCands != null && index < lstCands.Count) ? lstCands[index] : null;
                if (cand != null)
                {
                    if (cand.ignore && !Globals.ChoiceScenesAllowIgnored)
                    {
                        BLSoft.ErrorLog.LogWarning("BLCgSceneCandidate::FillAcclaimedLogo: Attempting to show information for a hidden candidate '" + cand.firstname + " " + cand.lastname + "'");
                    }
                    else
                        wVisible = cand.acclaimed;
                }
                BLCgSceneAutoData.SetTagVisible(scene, tag, wVisible);
            }
            catch (System.Exception Ex) { BLSoft.ErrorLog.LogError("BLCgSceneCandidate::FillAcclaimedLogo: " + Ex.Message); }
        }
        /// <summary>
        /// Shows the winner graphic from the candidate's elected flag, and is hidden by default.
        /// </summary>
        static public void FillElectedLogo(CgTag tag, BLCg.BLCgScene scene, object dataList)
        {
            List<Candidate> lstCands = (List<Candidate>)dataList;
            int index = tag.Index < 0 ? 0 : tag.Index;
            try
            {
                bool wVisible = false;
                Candidate cand = (lstCands != null && index < lstCands.Count) ? lstCands[index] : null;
                if (cand != null)
                {
                    if (cand.ignore && !Globals.ChoiceScenesAllowIgnored)
                    {
                        BLSoft.ErrorLog.LogWarning("BLCgSceneCandidate::FillElectedLogo: Attempting to show information for a hidden candidate '" + cand.firstname + " " + cand.lastname + "'");
                    }
                    else
                        wVisible = cand.elected;
                }
                BLCgSceneAutoData.SetTagVisible(scene, tag, wVisible);
            }
            catch (System.Exception Ex) { BLSoft.ErrorLog.LogError("BLCgSceneCandidate::FillElectedLogo: " + Ex.Message); }
        }
        /// <summary>
        /// Picks a party logo by party code for the "party.media" tag.
        /// </summary>
        static public void FillPartyLogo(CgTag tag, BLCg.BLCgScene scene, object dataList)
        {
            List<Candidate> lstCands = (List<Candidate>)dataList;
            int index = tag.Index < 0 ? 0 : tag.Index;
            try
            {
                string wLogo = "";
                Candidate cand = (lstCands != null && index < lstCands.Count) ? lstCands[index] : null;
                if (cand != null)
                {
                    if (cand.ignore && !Globals.ChoiceScenesAllowIgnored)
                    {
                        BLSoft.ErrorLog.LogWarning("BLCgSceneCandidate::FillPartyLogo: Attempting to show information for a hidden candidate '" + cand.firstname + " " + cand.lastname + "'");
                    }
                    else
                    {
                        // The same main-party rule as FillPartyCode applies, so minor parties can
                        // share the OtherPartyCode logo.
                        wLogo = cand.partyCode;
                        if (Globals.SetNonMainPartyCandAsOther && !string.IsNullOrEmpty(wLogo) &&
                            !BLCgSceneAutoData.IsPartyMain(wLogo))
                            wLogo = Globals.OtherPartyCode;
                    }
                }
                // An empty code is passed on when there is no candidate or the candidate is
                // hidden.
                BLCgSceneAutoData.SetTagPartyLogo(scene, tag, wLogo);
            }
            catch (System.Exception Ex) { BLSoft.ErrorLog.LogError("BLCgSceneCandidate::FillPartyLogo: " + Ex.Message); }
        }
        /// <summary>
        /// Sets a Material tag to the party colour.
        /// </summary>
        static public void FillPartyColour(CgTag tag, BLCg.BLCgScene scene, object dataList)
        {
            List<Candidate> lstCands = (List<Candidate>)dataList;
            int index = tag.Index < 0 ? 0 : tag.Index;
            try
            {
                string wColour = "";
                Candidate cand = (lstCands != null && index < lstCands.Count) ? lstCands[index] : null;
                if (cand != null)
                {
                    if (cand.ignore && !Globals.ChoiceScenesAllowIgnored)
                    {
                        BLSoft.ErrorLog.LogWarning("BLCgSceneCandidate::FillPartyColour: Attempting to show information for a hidden candidate '" + cand.firstname + " " + cand.lastname + "'");
                    }
                    else
                    {
                        string code = cand.partyCode;
                        if (Globals.SetNonMainPartyCandAsOther && !string.IsNullOrEmpty(code) &&
                            !BLCgSceneAutoData.IsPartyMain(code))
                            wColour = Globals.OtherPartyColour;
                        else
                        {

                            // Without a loaded party object, the colour is looked up by party
                            // code. This differs from the name methods, which look up by partyID.
                            if (cand.party != null)
                                wColour = cand.party.colour;
                            else
                                wColour = BLCgSceneAutoData.GetPartyColourFromCode(code);
                        } 
                    }
                }

                // A collapsed minor party gets Globals.OtherPartyColour.
                BLCgSceneAutoData.SetTagPartyColour(scene, tag, wColour);
            }
            catch (System.Exception Ex) { BLSoft.ErrorLog.LogError("BLCgSceneCandidate::FillPartyColour: " + Ex.Message); }
        }
        /// <summary>
        /// Uses the same colour choice as FillPartyColour but writes the colour string as plain
        /// text.
        /// </summary>
        static public void FillPartyColourValue(CgTag tag, BLCg.BLCgScene scene, object dataList)
        {
            List<Candidate> lstCands = (List<Candidate>)dataList;
            int index = tag.Index < 0 ? 0 : tag.Index;
            try
            {
                string wColour = "";
                Candidate cand = (lstCands != null && index < lstCands.Count) ? lstCands[index] : null;
                if (cand != null)
                {
                    if (cand.ignore && !Globals.ChoiceScenesAllowIgnored)
                    {
                        BLSoft.ErrorLog.LogWarning("BLCgSceneCandidate::FillPartyColourValue: Attempting to show information for a hidden candidate '" + cand.firstname + " " + cand.lastname + "'");
                    }
                    else
                    {
                        string code = cand.partyCode;
                        if (Globals.SetNonMainPartyCandAsOther && !string.IsNullOrEmpty(code) &&
                            !BLCgSceneAutoData.IsPartyMain(code))
                            wColour = Globals.OtherPartyColour;
                        else
                        {

                            if (cand.party != null)
                                wColour = cand.party.colour;
                            else
                                wColour = BLCgSceneAutoData.GetPartyColourFromCode(code);
                        } 
                    }
                }

                // Writing the colour through SetTagText is the only difference from
                // FillPartyColour.
                BLCgSceneAutoData.SetTagText(scene, tag, wColour);
            }
            catch (System.Exception Ex) { BLSoft.ErrorLog.LogError("BLCgSceneCandidate::FillPartyColourValue: " + Ex.Message); }
        }

        /// <summary>
        /// After the first UpdateSceneData call with data, this refers to the caller's list object
        /// rather than a private copy.
        /// </summary>
        protected List<Candidate> m_lstInfo = new List<Candidate>();

        /// <summary>
        /// All scene and info handling is done by the base constructor.
        /// </summary>
        public BLCgSceneCandidate(BLCg.BLCgScene scene, List<object> lstInfos = null) : base(scene, lstInfos) { }
        /// <summary>
        /// Replaces the scene's candidates and captions, loads the extra data the scene's tags
        /// need, then fills every tag.
        /// </summary>
        public void UpdateSceneData(List<Candidate> lstCands, List<Caption> lstCaptions) 
        {
            // Because m_lstInfo may point to the list from the previous call, this Clear also
            // empties that earlier list.
            m_lstInfo.Clear();
            m_lstCaptions.Clear();
            if ((lstCands != null) && (lstCands.Count > 0))
            {
                // m_lstInfo now shares the caller's list, so the in-place refreshes below are seen
                // by the fill callbacks through getDataListObject.
                m_lstInfo = lstCands;

                // 'Refresh' candidate from db in case candidate is ignored or other fields changed
                DbPoolInst dbInst = Globals.DbInstMgr.GetDbInst(true, "BLCgSceneCandidate::UpdateSceneData");
                if (dbInst != null && dbInst.Db.Inited)
                {
                    // One pooled database instance serves the whole update and is returned near
                    // the end.
                    for (int i = 0; i < lstCands.Count; i++)
                    {
                        if (lstCands[i] != null && lstCands[i].ID > 0)
                        {
                            // Each candidate with a positive ID is replaced in the list by a fresh
                            // copy. If GetCandidate returns null, that slot becomes null and its
                            // tags fill empty.
                            lstCands[i] = dbInst.Db.GetCandidate(lstCands[i].ID);
                            // The district is loaded for each refreshed candidate, so the area
                            // tags usually need no extra lookup.
                            if (lstCands[i] != null)
                                lstCands[i].district = dbInst.Db.GetDistrict(lstCands[i].areaID);
                        } 
                    }
                }
                else
                    BLSoft.ErrorLog.LogError("BLCgSceneCandidate::UpdateSceneData: Db Instance not available.");

                // Check to see if any of the tags need vote percentages, total votes or contest details.
                bool bPctNeeded = false;
                // These flags are set from the subclass names of the scene's "^choice" tags, so
                // only data that some tag actually shows is loaded.
                bool bPctPrevNeeded = false;
                bool bTotalVotesNeeded = false;
                List<CgTag> lstTags = TagsList;
                for (int i = 0; i < lstTags.Count; i++)
                {
                    if (lstTags[i].RefTag.Class.Equals("^choice"))
                    {
                        string subClass = lstTags[i].RefTag.SubClass.ToLower();
                        // For example, "votesdiff%", "seatsprevious%" and "percentagetext" set
                        // bPctNeeded, while "popvotes%" does not, because it starts with "pop".
                        if (!bPctNeeded && ((subClass.EndsWith("%") && (subClass.StartsWith("vote") || subClass.StartsWith("seats")))
                                || subClass.StartsWith("percentage")))
                            bPctNeeded = true;
                        // Only the exact subclass "poptotalvotes" asks for contest vote totals.
                        if (!bTotalVotesNeeded && subClass.Equals("poptotalvotes"))
                            bTotalVotesNeeded = true;
                        // Any of these subclasses needs cand.contest, which their fill methods do
                        // not load themselves.
                        if (!bPctPrevNeeded && (subClass.StartsWith("polls") || subClass.StartsWith("popvotes")
                                || subClass.StartsWith("eevp") || subClass.StartsWith("eligiblevotes") || subClass.Equals("poptotalvotes")))
                            bPctPrevNeeded = true;

                        // The scan stops early once all three flags are set, because nothing more
                        // can change.
                        if (bPctPrevNeeded && bPctNeeded && bTotalVotesNeeded)
                            break;
                    }
                }

                // If the database was not available at the start, contests and percentages are not
                // loaded, and those tags end up empty.
                if (dbInst != null && dbInst.Db.Inited)
                {
                    if (bPctPrevNeeded)
                    {
                        // Retrieve complete contest details
                        Dictionary<int, ContestInfo> contestDict = new Dictionary<int, ContestInfo>();
                        // Candidates that share a contest ID share one ContestInfo object, and
                        // each contest is fetched only once. For example, three candidates in
                        // contest 7 cause a single GetContest call.
                        for (int i = 0; i < lstCands.Count; i++)
                        {
                            Candidate cand = lstCands[i];
                            if(cand != null && cand.contestID > 0)
                            {
                                // If GetContest returned null, that null is cached, so later
                                // candidates in the same contest also get null.
                                if (!((IEnumerable<int>)contestDict.Keys).Contains(cand.contestID))
                                {
                                    cand.contest = dbInst.Db.GetContest(cand.contestID, true);
                                    contestDict.Add(cand.contestID, cand.contest);
                                }
                                else
                                    cand.contest = contestDict[cand.contestID];
                            }     
                        }
                    }
                    // The flags tell FillCandidateVotePct which of percentages and totals to
                    // compute for the current list.
                    if (bPctNeeded || bTotalVotesNeeded)
                        dbInst.Db.FillCandidateVotePct(m_lstInfo, bPctNeeded, bTotalVotesNeeded);
                }
                // The instance borrowed above is returned here, after all database work for this
                // update.
                Globals.DbInstMgr.FreeDbInst(dbInst);
            }

            // Captions are copied into the base list, so later changes to the caller's list do not
            // affect the scene.
            if (lstCaptions != null && lstCaptions.Count > 0)
            {
                m_lstCaptions.AddRange(lstCaptions.ToArray());
            }

            // Tags are filled only after the candidates, contests and captions are all in place.
            FillSceneTags();
        }
        /// <summary>
        /// Instances use the same static table that InitClass builds.
        /// </summary>
        protected override List<CgRefTag> getAllowedTagsList() { return ms_lstRefTags; }
        /// <summary>
        /// This is the list every fill callback casts from its dataList argument.
        /// </summary>
        protected override object getDataListObject() { return m_lstInfo; }
        /// <summary>
        /// Static and shared by every instance. It stays empty until InitClass runs.
        /// </summary>
        protected static List<CgRefTag> ms_lstRefTags = new List<CgRefTag>();
    }
}
