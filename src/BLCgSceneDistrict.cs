/*
 * Fills the tags of a graphics scene with results for one election contest. InitClass builds a
 * static table that pairs each tag class and subclass with an object type and a fill delegate.
 * Each static filler reads a shared PlayoutInfo and writes text, visibility, an image, a material
 * or a colour to one tag. UpdateSceneData builds that PlayoutInfo from the caller's copy, the
 * contest's district and database reads. It scans the scene's tags to decide which costly setup
 * steps to run, then calls FillSceneTags, while the two overrides hand the tag table and the
 * PlayoutInfo to the base class. Fillers that read a candidate use the tag index plus ChoiceIndex,
 * bounded by MaxChoiceIndex and the list size; a tag with no matching candidate gets empty text or
 * is hidden.
 */
using System;
using System.Collections.Generic;
using System.IO;

using BLSoft;
using BLCg;

namespace ElectionsPlayer {

    /// <summary>
    /// Scene that fills its tags from one contest's data. The tag table is static, so every
    /// instance shares it; the PlayoutInfo is built per instance by UpdateSceneData.
    /// </summary>
    public class BLCgSceneDistrict : BLCgSceneAutoData {

        /// <summary>
        /// Returns the static list itself, not a copy, so any later InitClass call changes what
        /// earlier callers hold.
        /// </summary>
        public static List<CgRefTag> GetAllowedTagsList() {
            return ms_lstRefTags;
        }

        /// <summary>
        /// The field starts as an empty list and this method fills it. Clearing first means a
        /// repeated call rebuilds the table instead of adding each entry twice.
        /// </summary>
        public static void InitClass() {
            ms_lstRefTags.Clear();
            // The caption tag uses the base class filler; every other entry below is in the
            // "^choice" class and uses a filler from this class.
            ms_lstRefTags.Add(new CgRefTag("^caption", BLCGObjectType.Text, new DlgtFillAutoData(BLCgSceneAutoData.FillCaption), true, false, false, false));

            // Throughout the table, a longer subclass comes before any shorter subclass that it
            // starts with: "event.date" before "event", "votesPrevious%" before "votesPrevious"
            // before "votes", "party.colourvalue" before "party.colour". Keep that order when
            // adding entries.
            ms_lstRefTags.Add(new CgRefTag("^choice", "event.date", BLCGObjectType.Text, new DlgtFillAutoData(FillEventDate), false, false, false, false));
            ms_lstRefTags.Add(new CgRefTag("^choice", "event.year", BLCGObjectType.Text, new DlgtFillAutoData(FillEventYear), false, false, false, false));
            ms_lstRefTags.Add(new CgRefTag("^choice", "event.shortname", BLCGObjectType.Text, new DlgtFillAutoData(FillEventShortName), true, false, false, false));
            ms_lstRefTags.Add(new CgRefTag("^choice", "event.details", BLCGObjectType.Text, new DlgtFillAutoData(FillEventNotes), true, false, false, false));
            ms_lstRefTags.Add(new CgRefTag("^choice", "event.name", BLCGObjectType.Text, new DlgtFillAutoData(FillEventName), false, false, false, false));
            // The bare "event" subclass shares the filler of "event.name", so both show the
            // event's full name.
            ms_lstRefTags.Add(new CgRefTag("^choice", "event", BLCGObjectType.Text, new DlgtFillAutoData(FillEventName), false, false, false, false));

            // "region" shows the district name, the same value that a plain "area" tag gets from
            // FillDistrict.
            ms_lstRefTags.Add(new CgRefTag("^choice", "region", BLCGObjectType.Text, new DlgtFillAutoData(FillRegion), false, false, false, false));

            ms_lstRefTags.Add(new CgRefTag("^choice", "office.positions", BLCGObjectType.Text, new DlgtFillAutoData(FillOfficePositions), false, false, false, false));
            ms_lstRefTags.Add(new CgRefTag("^choice", "office.shortname", BLCGObjectType.Text, new DlgtFillAutoData(FillOfficeShortName), false, false, false, false));
            // "office.code" is an alias that shows the office's short name through the same filler
            // as "office.shortname".
            ms_lstRefTags.Add(new CgRefTag("^choice", "office.code", BLCGObjectType.Text, new DlgtFillAutoData(FillOfficeShortName), false, false, false, false));
            ms_lstRefTags.Add(new CgRefTag("^choice", "office.details", BLCGObjectType.Text, new DlgtFillAutoData(FillOfficeNotes), false, false, false, false));
            // "office.type", "office.name" and "office" all show the office's full name through
            // FillOffice.
            ms_lstRefTags.Add(new CgRefTag("^choice", "office.type", BLCGObjectType.Text, new DlgtFillAutoData(FillOffice), false, false, false, false));
            ms_lstRefTags.Add(new CgRefTag("^choice", "office.name", BLCGObjectType.Text, new DlgtFillAutoData(FillOffice), false, false, false, false));
            ms_lstRefTags.Add(new CgRefTag("^choice", "office", BLCGObjectType.Text, new DlgtFillAutoData(FillOffice), false, false, false, false));

            ms_lstRefTags.Add(new CgRefTag("^choice", "area.details", BLCGObjectType.Text, new DlgtFillAutoData(FillDistrictNotes), false, false, false, false));
            ms_lstRefTags.Add(new CgRefTag("^choice", "area.code", BLCGObjectType.Text, new DlgtFillAutoData(FillDistrictShortName), false, false, false, false));
            ms_lstRefTags.Add(new CgRefTag("^choice", "area.ID", BLCGObjectType.Text, new DlgtFillAutoData(FillDistrictID), false, false, false, false));
            // All four area name subclasses share FillDistrict, which reads the end of the tag
            // text to pick line one, line two or the full name.
            ms_lstRefTags.Add(new CgRefTag("^choice", "area.nameline1", BLCGObjectType.Text, new DlgtFillAutoData(FillDistrict), false, false, false, false));
            ms_lstRefTags.Add(new CgRefTag("^choice", "area.nameline2", BLCGObjectType.Text, new DlgtFillAutoData(FillDistrict), false, false, false, false));
            ms_lstRefTags.Add(new CgRefTag("^choice", "area.name", BLCGObjectType.Text, new DlgtFillAutoData(FillDistrict), false, false, false, false));
            ms_lstRefTags.Add(new CgRefTag("^choice", "area", BLCGObjectType.Text, new DlgtFillAutoData(FillDistrict), false, false, false, false));

            // Both spellings are registered for each colour tag. The "value" forms write the
            // colour as text, while "party.colour" and "party.color" are Material tags filled
            // through SetTagPartyColour.
            ms_lstRefTags.Add(new CgRefTag("^choice", "party.colourvalue", BLCGObjectType.Text, new DlgtFillAutoData(FillPartyColourValue), true, false, false, false));
            ms_lstRefTags.Add(new CgRefTag("^choice", "party.colorvalue", BLCGObjectType.Text, new DlgtFillAutoData(FillPartyColourValue), true, false, false, false));
            ms_lstRefTags.Add(new CgRefTag("^choice", "party.colour", BLCGObjectType.Material, new DlgtFillAutoData(FillPartyColour), true, false, false, false));
            ms_lstRefTags.Add(new CgRefTag("^choice", "party.color", BLCGObjectType.Material, new DlgtFillAutoData(FillPartyColour), true, false, false, false));
            // The party media tag is a Graphics object; it receives a party code, and
            // SetTagPartyLogo uses that code to set the logo.
            ms_lstRefTags.Add(new CgRefTag("^choice", "party.media", BLCGObjectType.Graphics, new DlgtFillAutoData(FillPartyLogo), true, false, true, true));
            ms_lstRefTags.Add(new CgRefTag("^choice", "party.altname", BLCGObjectType.Text, new DlgtFillAutoData(FillPartyAltName), true, false, false, false));
            ms_lstRefTags.Add(new CgRefTag("^choice", "party.name", BLCGObjectType.Text, new DlgtFillAutoData(FillPartyName), true, false, false, false));
            ms_lstRefTags.Add(new CgRefTag("^choice", "party.code", BLCGObjectType.Text, new DlgtFillAutoData(FillPartyCode), true, false, false, false));
            // A bare "party" tag shows the party code, the same as "party.code".
            ms_lstRefTags.Add(new CgRefTag("^choice", "party", BLCGObjectType.Text, new DlgtFillAutoData(FillPartyCode), true, false, false, false));

            // From here to the bare entry, every subclass reads one candidate, chosen by the tag's
            // index plus the current ChoiceIndex.
            ms_lstRefTags.Add(new CgRefTag("^choice", "details", BLCGObjectType.Text, new DlgtFillAutoData(FillCandidateInfo), true, false, false, false));
            ms_lstRefTags.Add(new CgRefTag("^choice", "firstname", BLCGObjectType.Text, new DlgtFillAutoData(FillCandidateFirstName), true, false, false, false));
            ms_lstRefTags.Add(new CgRefTag("^choice", "lastname", BLCGObjectType.Text, new DlgtFillAutoData(FillCandidateLastName), true, false, false, false));
            ms_lstRefTags.Add(new CgRefTag("^choice", "name", BLCGObjectType.Text, new DlgtFillAutoData(FillCandidate), true, false, false, false));

            // UpdateSceneData lowercases these subclasses and tests their text to decide whether
            // to load vote percentages. Renaming a subclass that ends in "%" or starts with
            // "percentage" can stop those percentages from being computed before filling.
            ms_lstRefTags.Add(new CgRefTag("^choice", "voteslead", BLCGObjectType.Text, new DlgtFillAutoData(FillVoteLead), true, false, false, false));
            ms_lstRefTags.Add(new CgRefTag("^choice", "percentagetext", BLCGObjectType.Text, new DlgtFillAutoData(FillVotePct), true, false, false, false));
            // "percentagetext", "percentage", "votes%" and "vote%" all show the candidate's
            // votePct, through FillVotePct.
            ms_lstRefTags.Add(new CgRefTag("^choice", "percentage", BLCGObjectType.Text, new DlgtFillAutoData(FillVotePct), true, false, false, false));
            ms_lstRefTags.Add(new CgRefTag("^choice", "votesPrevious%", BLCGObjectType.Text, new DlgtFillAutoData(FillVotePreviousPct), true, false, false, false));
            ms_lstRefTags.Add(new CgRefTag("^choice", "votesPrevious", BLCGObjectType.Text, new DlgtFillAutoData(FillVotePrevious), true, false, false, false));
            ms_lstRefTags.Add(new CgRefTag("^choice", "votesdiff%", BLCGObjectType.Text, new DlgtFillAutoData(FillVoteDiffPct), true, false, false, false));
            ms_lstRefTags.Add(new CgRefTag("^choice", "votesdiff", BLCGObjectType.Text, new DlgtFillAutoData(FillVoteDiff), true, false, false, false));
            ms_lstRefTags.Add(new CgRefTag("^choice", "votediff%", BLCGObjectType.Text, new DlgtFillAutoData(FillVoteDiffPct), true, false, false, false));
            ms_lstRefTags.Add(new CgRefTag("^choice", "votediff", BLCGObjectType.Text, new DlgtFillAutoData(FillVoteDiff), true, false, false, false));
            ms_lstRefTags.Add(new CgRefTag("^choice", "votes%", BLCGObjectType.Text, new DlgtFillAutoData(FillVotePct), true, false, false, false));
            ms_lstRefTags.Add(new CgRefTag("^choice", "vote%", BLCGObjectType.Text, new DlgtFillAutoData(FillVotePct), true, false, false, false));
            ms_lstRefTags.Add(new CgRefTag("^choice", "votes", BLCGObjectType.Text, new DlgtFillAutoData(FillVote), true, false, false, false));

            // The "seats" group reads the candidate's votes2 fields rather than votes, but its
            // tags are formatted the same way as the votes group.
            ms_lstRefTags.Add(new CgRefTag("^choice", "seatsPrevious%", BLCGObjectType.Text, new DlgtFillAutoData(FillTotalPreviousPct), true, false, false, false));
            ms_lstRefTags.Add(new CgRefTag("^choice", "seatsPrevious", BLCGObjectType.Text, new DlgtFillAutoData(FillTotalPrevious), true, false, false, false));
            ms_lstRefTags.Add(new CgRefTag("^choice", "seatsdiff%", BLCGObjectType.Text, new DlgtFillAutoData(FillTotalDiffPct), true, false, false, false));
            ms_lstRefTags.Add(new CgRefTag("^choice", "seatsdiff", BLCGObjectType.Text, new DlgtFillAutoData(FillTotalDiff), true, false, false, false));
            ms_lstRefTags.Add(new CgRefTag("^choice", "seats%", BLCGObjectType.Text, new DlgtFillAutoData(FillTotalPct), true, false, false, false));
            ms_lstRefTags.Add(new CgRefTag("^choice", "seats", BLCGObjectType.Text, new DlgtFillAutoData(FillTotal), true, false, false, false));

            // This is a contest-level value, so the tag's index plays no part.
            ms_lstRefTags.Add(new CgRefTag("^choice", "eligiblevotes", BLCGObjectType.Text, new DlgtFillAutoData(FillVotesEligible), false, false, false, false));

            // "eevp" and "popvotes%" share a filler. Only "popvotes%" starts with "popvotes", so
            // only it makes UpdateSceneData fetch the contest again from the database.
            ms_lstRefTags.Add(new CgRefTag("^choice", "eevp", BLCGObjectType.Text, new DlgtFillAutoData(FillPopVotePct), false, false, false, false));
            ms_lstRefTags.Add(new CgRefTag("^choice", "popvotes%", BLCGObjectType.Text, new DlgtFillAutoData(FillPopVotePct), false, false, false, false));
            ms_lstRefTags.Add(new CgRefTag("^choice", "popvotesPrevious%", BLCGObjectType.Text, new DlgtFillAutoData(FillPopVotePreviousPct), false, false, false, false));
            // UpdateSceneData computes TotalVotes only when a tag with this subclass, compared in
            // lower case, is present.
            ms_lstRefTags.Add(new CgRefTag("^choice", "popTotalVotes", BLCGObjectType.Text, new DlgtFillAutoData(FillPopVote), false, false, false, false));

            // Headshot Graphics tag. FillHeadshot works out an image path or address from several
            // sources before handing it to SetHeadshot.
            ms_lstRefTags.Add(new CgRefTag("^choice", "media", BLCGObjectType.Graphics, new DlgtFillAutoData(FillHeadshot), true, false, true, false));
            // These three Graphics tags are not given content. They are shown or hidden from a
            // boolean flag on the candidate.
            ms_lstRefTags.Add(new CgRefTag("^choice", "incumbent", BLCGObjectType.Graphics, new DlgtFillAutoData(FillIncumbentLogo), true, false, false, false));
            ms_lstRefTags.Add(new CgRefTag("^choice", "acclaimed", BLCGObjectType.Graphics, new DlgtFillAutoData(FillAcclaimedLogo), true, false, false, false));
            ms_lstRefTags.Add(new CgRefTag("^choice", "winner", BLCGObjectType.Graphics, new DlgtFillAutoData(FillElectedLogo), true, false, false, false));

            // "custom" uses FillCandidate, which tries BLCgSceneAutoData.SetCandidateCustomTag
            // first when tag.UseCustom is set. Otherwise, or when that call returns false, it
            // writes the candidate's full name.
            ms_lstRefTags.Add(new CgRefTag("^choice", "custom", BLCGObjectType.Text, new DlgtFillAutoData(FillCandidate), true, false, false, true));
            // Entry with no subclass, filled with the candidate's full name through FillCandidate.
            ms_lstRefTags.Add(new CgRefTag("^choice", BLCGObjectType.Text, new DlgtFillAutoData(FillCandidate), true, false, false, false));

            // Every subclass starting with "polls" makes UpdateSceneData fetch the contest again,
            // so these tags read the contest's polls counts from that fetch.
            ms_lstRefTags.Add(new CgRefTag("^choice", "polls.percentagetext", BLCGObjectType.Text, new DlgtFillAutoData(FillPollsReportedPct), false, false, false, false));
            ms_lstRefTags.Add(new CgRefTag("^choice", "polls.percentage", BLCGObjectType.Text, new DlgtFillAutoData(FillPollsReportedPct), false, false, false, false));
            ms_lstRefTags.Add(new CgRefTag("^choice", "polls.%", BLCGObjectType.Text, new DlgtFillAutoData(FillPollsReportedPct), false, false, false, false));
            ms_lstRefTags.Add(new CgRefTag("^choice", "polls.reported", BLCGObjectType.Text, new DlgtFillAutoData(FillPollsReported), false, false, false, false));
            ms_lstRefTags.Add(new CgRefTag("^choice", "polls.total", BLCGObjectType.Text, new DlgtFillAutoData(FillTotalPolls), false, false, false, false));
            // "polls.custom" shares FillPollsReported, which passes the clamped reported and total
            // counts to SetPollsReportedCustomTag when tag.UseCustom is set.
            ms_lstRefTags.Add(new CgRefTag("^choice", "polls.custom", BLCGObjectType.Text, new DlgtFillAutoData(FillPollsReported), false, false, false, true));
            ms_lstRefTags.Add(new CgRefTag("^choice", "polls", BLCGObjectType.Text, new DlgtFillAutoData(FillPollsReported), false, false, false, false));
        }

        // ---------------- Fillers -------------------------------------------

        // ^choice7
        public static void FillEventYear(CgTag tag, BLCgScene scene, object dataList) {
            // The cast runs before the try block, so a dataList of another type throws
            // InvalidCastException to the caller instead of being logged; a null dataList casts to
            // null and gives empty text.
            PlayoutInfo playInfo = (PlayoutInfo)dataList;
            try {
                string strVal = "";

                if (playInfo != null && playInfo.Contest != null) {
                    // Event is only read after FillData has run on the contest. Every event and
                    // office filler follows this order.
                    playInfo.Contest.FillData();

                    if (playInfo.Contest.Event != null) {
                        // Takes the first four characters of the stored date string. A date
                        // shorter than four characters, or a null one, throws. The catch logs it,
                        // and SetTagText is skipped, so the tag keeps its previous text.
                        strVal = playInfo.Contest.Event.date.Substring(0, 4);
                    }
                }

                // When there is no contest or event, an empty string is written, so the tag's old
                // text is cleared.
                BLCgSceneAutoData.SetTagText(scene, tag, strVal);

            } catch (Exception e) {
                ErrorLog.LogError("BLCgSceneDistrict::FillEventYear: " + e.Message);
            }
        }

        // ^choice7
        public static void FillEventDate(CgTag tag, BLCgScene scene, object dataList) {
            PlayoutInfo playInfo = (PlayoutInfo)dataList;
            try {
                string strVal = "";

                if (playInfo != null && playInfo.Contest != null) {
                    playInfo.Contest.FillData();

                    if (playInfo.Contest.Event != null) {
                        // The date string is shown exactly as stored, with no parsing or
                        // formatting.
                        strVal = playInfo.Contest.Event.date;
                    }
                }

                BLCgSceneAutoData.SetTagText(scene, tag, strVal);

            } catch (Exception e) {
                ErrorLog.LogError("BLCgSceneDistrict::FillEventDate: " + e.Message);
            }
        }

        // ^choice7.event.shortname
        public static void FillEventShortName(CgTag tag, BLCgScene scene, object dataList) {
            PlayoutInfo playInfo = (PlayoutInfo)dataList;
            try {
                string strVal = "";

                if (playInfo != null && playInfo.Contest != null) {
                    playInfo.Contest.FillData();

                    if (playInfo.Contest.Event != null) {
                        // Same steps as FillEventName, but reads nameShort.
                        strVal = playInfo.Contest.Event.nameShort;
                    }
                }

                BLCgSceneAutoData.SetTagText(scene, tag, strVal);

            } catch (Exception e) {
                ErrorLog.LogError("BLCgSceneDistrict::FillEventShortName: " + e.Message);
            }
        }

        // ^choice7
        public static void FillEventName(CgTag tag, BLCgScene scene, object dataList) {
            PlayoutInfo playInfo = (PlayoutInfo)dataList;
            try {
                string strVal = "";

                if (playInfo != null && playInfo.Contest != null) {
                    playInfo.Contest.FillData();

                    if (playInfo.Contest.Event != null) {
                        // Shows the event's full name; both the "event" and "event.name"
                        // subclasses come here.
                        strVal = playInfo.Contest.Event.name;
                    }
                }

                BLCgSceneAutoData.SetTagText(scene, tag, strVal);

            } catch (Exception e) {
                ErrorLog.LogError("BLCgSceneDistrict::FillEventName: " + e.Message);
            }
        }
        // ^choice7
        public static void FillEventNotes(CgTag tag, BLCgScene scene, object dataList) {
            PlayoutInfo playInfo = (PlayoutInfo)dataList;
            try {
                string strVal = "";

                if (playInfo != null && playInfo.Contest != null) {
                    playInfo.Contest.FillData();

                    if (playInfo.Contest.Event != null) {
                        // Shows the event's notes; this method backs the "event.details" subclass.
                        strVal = playInfo.Contest.Event.notes;
                    }
                }

                BLCgSceneAutoData.SetTagText(scene, tag, strVal);

            } catch (Exception e) {
                ErrorLog.LogError("BLCgSceneDistrict::FillEventNotes: " + e.Message);
            }
        }

        public static void FillRegion(CgTag tag, BLCgScene scene, object dataList) {
            PlayoutInfo playInfo = (PlayoutInfo)dataList;
            try {
                string strVal = "";

                // Reads PlayoutInfo.District, which UpdateSceneData copies from the contest's
                // District, not from the caller's PlayoutInfo.
                if (playInfo != null && playInfo.District != null) {
                    strVal = playInfo.District.name;
                }

                BLCgSceneAutoData.SetTagText(scene, tag, strVal);

            } catch (Exception e) {
                ErrorLog.LogError("BLCgSceneDistrict::FillRegion: " + e.Message);
            }
        }

        // ^choice7
        public static void FillOfficePositions(CgTag tag, BLCgScene scene, object dataList) {
            PlayoutInfo playInfo = (PlayoutInfo)dataList;
            try {
                string strVal = "";

                if (playInfo != null && playInfo.Contest != null) {
                    // Unlike the other office fillers, this does not call FillData, because
                    // positions is a field of the contest itself. A value of zero shows as "0".
                    int iPositions = playInfo.Contest.positions;
                    strVal = iPositions.ToString();
                }

                BLCgSceneAutoData.SetTagText(scene, tag, strVal);

            } catch (Exception e) {
                ErrorLog.LogError("BLCgSceneDistrict::FillOfficePositions: " + e.Message);
            }
        }

        // ^choice7
        public static void FillOfficeShortName(CgTag tag, BLCgScene scene, object dataList) {
            PlayoutInfo playInfo = (PlayoutInfo)dataList;
            try {
                string strVal = "";

                if (playInfo != null && playInfo.Contest != null) {

                    // FillData runs before Office is read, as in the event fillers, so an unloaded
                    // office is loaded first.
                    playInfo.Contest.FillData();
                    if (playInfo.Contest.Office != null) {
                        strVal = playInfo.Contest.Office.nameShort;
                    }
                }

                BLCgSceneAutoData.SetTagText(scene, tag, strVal);

            } catch (Exception e) {
                ErrorLog.LogError("BLCgSceneDistrict::FillOfficeShortName: " + e.Message);
            }
        }

        // ^choice7.
        public static void FillOffice(CgTag tag, BLCgScene scene, object dataList) {
            PlayoutInfo playInfo = (PlayoutInfo)dataList;
            try {
                string strVal = "";

                if (playInfo != null && playInfo.Contest != null) {

                    playInfo.Contest.FillData();
                    if (playInfo.Contest.Office != null) {
                        // The full office name serves the "office", "office.name" and
                        // "office.type" subclasses alike.
                        strVal = playInfo.Contest.Office.name;
                    }
                }

                BLCgSceneAutoData.SetTagText(scene, tag, strVal);

            } catch (Exception e) {
                ErrorLog.LogError("BLCgSceneDistrict::FillOffice: " + e.Message);
            }
        }

        // ^choice7
        public static void FillOfficeNotes(CgTag tag, BLCgScene scene, object dataList) {
            PlayoutInfo playInfo = (PlayoutInfo)dataList;
            try {
                string strVal = "";

                if (playInfo != null && playInfo.Contest != null) {

                    playInfo.Contest.FillData();
                    if (playInfo.Contest.Office != null) {
                        // Backs the "office.details" subclass with the office's notes.
                        strVal = playInfo.Contest.Office.notes;
                    }
                }

                BLCgSceneAutoData.SetTagText(scene, tag, strVal);

            } catch (Exception e) {
                ErrorLog.LogError("BLCgSceneDistrict::FillOfficeNotes: " + e.Message);
            }
        }

        // ^choice7.area.name
        public static void FillDistrict(CgTag tag, BLCgScene scene, object dataList) {
            PlayoutInfo playInfo = (PlayoutInfo)dataList;
            try {
                string strVal = "";

                if (playInfo != null && playInfo.District != null) {
                    // Matches on the end of the full tag text, ignoring case. A tag ending in
                    // ".NameLine2" gets lineName2; "area.name" and a bare "area" fall through to
                    // the full name.
                    if (tag.Tag.EndsWith(".nameline1", StringComparison.OrdinalIgnoreCase)) {
                        strVal = playInfo.District.lineName1;

                    } else if (tag.Tag.EndsWith(".nameline2", StringComparison.OrdinalIgnoreCase)) {
                        strVal = playInfo.District.lineName2;

                    } else {
                        strVal = playInfo.District.name;
                    }
                }

                BLCgSceneAutoData.SetTagText(scene, tag, strVal);

            } catch (Exception e) {
                ErrorLog.LogError("BLCgSceneDistrict::FillDistrict: " + e.Message);
            }
        }

        public static void FillDistrictNotes(CgTag tag, BLCgScene scene, object dataList) {
            PlayoutInfo playInfo = (PlayoutInfo)dataList;
            try {
                string strVal = "";

                if (playInfo != null && playInfo.District != null) {
                    // Backs "area.details" with the district's notes. It needs only District, not
                    // FillData.
                    strVal = playInfo.District.notes;
                }

                BLCgSceneAutoData.SetTagText(scene, tag, strVal);

            } catch (Exception e) {
                ErrorLog.LogError("BLCgSceneDistrict::FillDistrictNotes: " + e.Message);
            }
        }

        // ^choice7.area.ID
        public static void FillDistrictID(CgTag tag, BLCgScene scene, object dataList) {
            PlayoutInfo playInfo = (PlayoutInfo)dataList;
            try {
                string strVal = "";

                if (playInfo != null && playInfo.District != null) {
                    // Prefers the DistrictNum string. When that is null or empty, the numeric ID
                    // is used instead; for example, an empty DistrictNum with ID 42 gives "42".
                    if (String.IsNullOrEmpty(playInfo.District.DistrictNum)) {
                        strVal = playInfo.District.ID.ToString();
                    } else {
                        strVal = playInfo.District.DistrictNum;
                    }
                }

                BLCgSceneAutoData.SetTagText(scene, tag, strVal);

            } catch (Exception e) {
                ErrorLog.LogError("BLCgSceneDistrict::FillDistrictID: " + e.Message);
            }
        }

        // ^choice7.area.code
        public static void FillDistrictShortName(CgTag tag, BLCgScene scene, object dataList) {
            PlayoutInfo playInfo = (PlayoutInfo)dataList;
            try {
                string strVal = "";

                if (playInfo != null && playInfo.District != null) {
                    // Backs "area.code" with the district's short name.
                    strVal = playInfo.District.nameShort;
                }

                BLCgSceneAutoData.SetTagText(scene, tag, strVal);

            } catch (Exception e) {
                ErrorLog.LogError("BLCgSceneDistrict::FillDistrictShortName: " + e.Message);
            }
        }

        // ^choice7
        public static void FillCandidate(CgTag tag, BLCgScene scene, object dataList) {

            PlayoutInfo playInfo = (PlayoutInfo)dataList;
            // A negative tag index is treated as 0, so an unindexed tag reads the first candidate
            // on the current page.
            int iCandIdx = (tag.Index < 0 ? 0 : tag.Index);

            try {
                string strVal = "";

                if (playInfo != null && playInfo.Candidates != null) {
                    // The tag index is relative to the page start. For example, tag index 2 with
                    // ChoiceIndex 5 reads candidate 7.
                    iCandIdx += playInfo.ChoiceIndex;
                    // The candidate must be at or below MaxChoiceIndex, inside the list and not
                    // null. Otherwise the tag is cleared: with MaxChoiceIndex 4, index 7 gives
                    // empty text even when the list has ten entries.
                    if (iCandIdx <= playInfo.MaxChoiceIndex
                        && playInfo.Candidates.Count > iCandIdx && playInfo.Candidates[iCandIdx] != null) {

                        Candidate objCand = playInfo.Candidates[iCandIdx];
                        // A custom tag is handed to the base class first. Only when that returns
                        // true does the method stop before writing any text; otherwise it falls
                        // back to the full name.
                        if (tag.UseCustom && BLCgSceneAutoData.SetCandidateCustomTag(scene, tag, objCand)) {
                            return;
                        }

                        if (objCand != null) {
                            // First and last names are joined with one space. String concatenation
                            // treats a null part as empty, so a missing first name leaves a
                            // leading space.
                            strVal = objCand.firstname + " " + objCand.lastname;
                        }
                    }
                }

                BLCgSceneAutoData.SetTagText(scene, tag, strVal);

            } catch (Exception e) {
                ErrorLog.LogError("BLCgSceneDistrict::FillCandidate: " + e.Message);
            }
        }
        // ^choice7
        public static void FillCandidateInfo(CgTag tag, BLCgScene scene, object dataList) {

            PlayoutInfo playInfo = (PlayoutInfo)dataList;
            int iCandIdx = (tag.Index < 0 ? 0 : tag.Index);

            try {
                string strVal = "";

                if (playInfo != null && playInfo.Candidates != null) {
                    iCandIdx += playInfo.ChoiceIndex;
                    if (iCandIdx <= playInfo.MaxChoiceIndex
                        && playInfo.Candidates.Count > iCandIdx && playInfo.Candidates[iCandIdx] != null) {

                        // Uses the same index rule as FillCandidate and shows the candidate's info
                        // field; this backs the "details" subclass.
                        strVal = playInfo.Candidates[iCandIdx].info;
                    }
                }

                BLCgSceneAutoData.SetTagText(scene, tag, strVal);

            } catch (Exception e) {
                ErrorLog.LogError("BLCgSceneDistrict::FillCandidateInfo: " + e.Message);
            }
        }
        // ^choice7
        public static void FillCandidateFirstName(CgTag tag, BLCgScene scene, object dataList) {

            PlayoutInfo playInfo = (PlayoutInfo)dataList;
            int iCandIdx = (tag.Index < 0 ? 0 : tag.Index);

            try {
                string strVal = "";

                if (playInfo != null && playInfo.Candidates != null) {
                    iCandIdx += playInfo.ChoiceIndex;
                    if (iCandIdx <= playInfo.MaxChoiceIndex
                        && playInfo.Candidates.Count > iCandIdx && playInfo.Candidates[iCandIdx] != null) {

                        // Uses the same index rule as FillCandidate and shows only the first name.
                        strVal = playInfo.Candidates[iCandIdx].firstname;
                    }
                }

                BLCgSceneAutoData.SetTagText(scene, tag, strVal);

            } catch (Exception e) {
                ErrorLog.LogError("BLCgSceneDistrict::FillCandidateFirstName: " + e.Message);
            }
        }
        // ^choice7
        public static void FillCandidateLastName(CgTag tag, BLCgScene scene, object dataList) {

            PlayoutInfo playInfo = (PlayoutInfo)dataList;
            int iCandIdx = (tag.Index < 0 ? 0 : tag.Index);

            try {
                string strVal = "";

                if (playInfo != null && playInfo.Candidates != null) {
                    iCandIdx += playInfo.ChoiceIndex;
                    if (iCandIdx <= playInfo.MaxChoiceIndex
                        && playInfo.Candidates.Count > iCandIdx && playInfo.Candidates[iCandIdx] != null) {

                        // Uses the same index rule as FillCandidate and shows only the last name.
                        strVal = playInfo.Candidates[iCandIdx].lastname;
                    }
                }

                BLCgSceneAutoData.SetTagText(scene, tag, strVal);

            } catch (Exception e) {
                ErrorLog.LogError("BLCgSceneDistrict::FillCandidateLastName: " + e.Message);
            }
        }

        /// <summary>
        /// Uses the same index rule as FillCandidate. No table entry points to this filler.
        /// </summary>
        public static void FillCandidateLastFirstName(CgTag tag, BLCgScene scene, object dataList) {

            PlayoutInfo playInfo = (PlayoutInfo)dataList;
            int iCandIdx = (tag.Index < 0 ? 0 : tag.Index);

            try {
                string strVal = "";

                if (playInfo != null && playInfo.Candidates != null) {
                    iCandIdx += playInfo.ChoiceIndex;
                    if (iCandIdx <= playInfo.MaxChoiceIndex
                        && playInfo.Candidates.Count > iCandIdx && playInfo.Candidates[iCandIdx] != null) {

                        // Formats the name as the last name, a comma and a space, then the first
                        // name.
                        strVal = playInfo.Candidates[iCandIdx].lastname + ", " + playInfo.Candidates[iCandIdx].firstname;
                    }
                }

                BLCgSceneAutoData.SetTagText(scene, tag, strVal);

            } catch (Exception e) {
                ErrorLog.LogError("BLCgSceneDistrict::FillCandidateLastFirstName: " + e.Message);
            }
        }

        /// <summary>
        /// Writes only the candidate's custom content, without checking tag.UseCustom. No table
        /// entry points to this filler.
        /// </summary>
        public static void FillCandidateCustom(CgTag tag, BLCgScene scene, object dataList) {

            PlayoutInfo playInfo = (PlayoutInfo)dataList;
            int iCandIdx = (tag.Index < 0 ? 0 : tag.Index);

            try {
                if (playInfo != null && playInfo.Candidates != null) {
                    iCandIdx += playInfo.ChoiceIndex;
                    if (iCandIdx <= playInfo.MaxChoiceIndex
                        && playInfo.Candidates.Count > iCandIdx && playInfo.Candidates[iCandIdx] != null) {

                        // A true result from SetCandidateCustomTag means the tag is already set,
                        // so the method returns without clearing it.
                        if (BLCgSceneAutoData.SetCandidateCustomTag(scene, tag, playInfo.Candidates[iCandIdx])) {
                            return;
                        }
                    }
                }

                // Reached when the index is out of range or the custom call returns false; the
                // tag's text is cleared.
                BLCgSceneAutoData.SetTagText(scene, tag, "");

            } catch (Exception e) {
                ErrorLog.LogError("BLCgSceneDistrict::FillCandidateLastFirstName: " + e.Message);
            }
        }

        public static void FillPartyCode(CgTag tag, BLCgScene scene, object dataList) {

            PlayoutInfo playInfo = (PlayoutInfo)dataList;
            int iCandIdx = (tag.Index < 0 ? 0 : tag.Index);

            try {
                string strVal = "";

                if (playInfo != null && playInfo.Candidates != null) {
                    iCandIdx += playInfo.ChoiceIndex;
                    if (iCandIdx <= playInfo.MaxChoiceIndex
                        && playInfo.Candidates.Count > iCandIdx && playInfo.Candidates[iCandIdx] != null) {

                        strVal = playInfo.Candidates[iCandIdx].partyCode;
                        // When Globals.SetNonMainPartyCandAsOther is on, a non-empty code that
                        // IsPartyMain rejects is replaced by Globals.OtherPartyCode. An empty code
                        // stays empty.
                        if (Globals.SetNonMainPartyCandAsOther && !String.IsNullOrEmpty(strVal) && !BLCgSceneAutoData.IsPartyMain(strVal)) {
                            strVal = Globals.OtherPartyCode;
                        }
                    }
                }

                BLCgSceneAutoData.SetTagText(scene, tag, strVal);

            } catch (Exception e) {
                ErrorLog.LogError("BLCgSceneDistrict::FillPartyCode: " + e.Message);
            }
        }

        public static void FillPartyAltName(CgTag tag, BLCgScene scene, object dataList) {

            PlayoutInfo playInfo = (PlayoutInfo)dataList;
            int iCandIdx = (tag.Index < 0 ? 0 : tag.Index);

            try {
                string strVal = "";

                if (playInfo != null && playInfo.Candidates != null) {
                    iCandIdx += playInfo.ChoiceIndex;
                    if (iCandIdx <= playInfo.MaxChoiceIndex
                        && playInfo.Candidates.Count > iCandIdx && playInfo.Candidates[iCandIdx] != null) {

                        // set from party code first:
                        strVal = playInfo.Candidates[iCandIdx].partyCode;
                        // The party code is read only for this test, and every branch overwrites
                        // strVal. A non-main party becomes Globals.OtherPartyName when the setting
                        // is on.
                        if (Globals.SetNonMainPartyCandAsOther && !String.IsNullOrEmpty(strVal) && !BLCgSceneAutoData.IsPartyMain(strVal)) {
                            strVal = Globals.OtherPartyName;

                        } else if (playInfo.Candidates[iCandIdx].party != null) {
                            // A candidate with a loaded party object uses its partyAlt. Otherwise
                            // the alternate name is looked up by partyID.
                            strVal = playInfo.Candidates[iCandIdx].party.partyAlt;
                        } else {
                            strVal = BLCgSceneAutoData.GetPartyAltFromID(playInfo.Candidates[iCandIdx].partyID);
                        }
                    }
                }

                BLCgSceneAutoData.SetTagText(scene, tag, strVal);

            } catch (Exception e) {
                ErrorLog.LogError("BLCgSceneDistrict::FillPartyAltName: " + e.Message);
            }
        }

        public static void FillPartyName(CgTag tag, BLCgScene scene, object dataList) {

            PlayoutInfo playInfo = (PlayoutInfo)dataList;
            int iCandIdx = (tag.Index < 0 ? 0 : tag.Index);

            try {
                string strVal = "";

                if (playInfo != null && playInfo.Candidates != null) {
                    iCandIdx += playInfo.ChoiceIndex;
                    if (iCandIdx <= playInfo.MaxChoiceIndex
                        && playInfo.Candidates.Count > iCandIdx && playInfo.Candidates[iCandIdx] != null) {

                        // set from party code first:
                        strVal = playInfo.Candidates[iCandIdx].partyCode;
                        if (Globals.SetNonMainPartyCandAsOther && !String.IsNullOrEmpty(strVal) && !BLCgSceneAutoData.IsPartyMain(strVal)) {
                            strVal = Globals.OtherPartyName;

                        } else if (playInfo.Candidates[iCandIdx].party != null) {
                            // Same three-way choice as FillPartyAltName, but shows partyLong, or
                            // looks it up through GetPartyLongFromID.
                            strVal = playInfo.Candidates[iCandIdx].party.partyLong;
                        } else {
                            strVal = BLCgSceneAutoData.GetPartyLongFromID(playInfo.Candidates[iCandIdx].partyID);
                        }
                    }
                }

                BLCgSceneAutoData.SetTagText(scene, tag, strVal);

            } catch (Exception e) {
                ErrorLog.LogError("BLCgSceneDistrict::FillPartyName: " + e.Message);
            }
        }

        public static void FillVoteLead(CgTag tag, BLCgScene scene, object dataList) {
            PlayoutInfo playInfo = (PlayoutInfo)dataList;
            int iCandIdx = (tag.Index < 0 ? 0 : tag.Index);

            try {
                string strVal = "";

                if (playInfo != null && playInfo.Candidates != null) {
                    iCandIdx += playInfo.ChoiceIndex;
                    if (iCandIdx <= playInfo.MaxChoiceIndex
                        && playInfo.Candidates.Count > iCandIdx && playInfo.Candidates[iCandIdx] != null) {

                        int iVotes1 = playInfo.Candidates[iCandIdx].votes;
                        // The lead is measured against the next entry in the list, which is not
                        // bounded by MaxChoiceIndex. The last candidate's lead equals its own
                        // votes. For example, 5200 votes against 4700 for the next entry gives
                        // 500, formatted with VotesFmt.
                        int iVotes2 = (playInfo.Candidates.Count > (iCandIdx + 1) ? playInfo.Candidates[iCandIdx + 1].votes : 0);
                        // During FillSceneTags the list is the visible list, so the "next"
                        // candidate is the next visible one, in the order the database returned
                        // for ResSortType.
                        strVal = (iVotes1 - iVotes2).ToString(Globals.VotesFmt);
                    }
                }

                BLCgSceneAutoData.SetTagText(scene, tag, strVal);

            } catch (Exception e) {
                ErrorLog.LogError("BLCgSceneDistrict::FillVoteLead: " + e.Message);
            }
        }

        // ^choice7
        public static void FillVote(CgTag tag, BLCgScene scene, object dataList) {
            PlayoutInfo playInfo = (PlayoutInfo)dataList;
            int iCandIdx = (tag.Index < 0 ? 0 : tag.Index);

            try {
                string strVal = "";

                if (playInfo != null && playInfo.Candidates != null) {
                    iCandIdx += playInfo.ChoiceIndex;
                    if (iCandIdx <= playInfo.MaxChoiceIndex
                        && playInfo.Candidates.Count > iCandIdx && playInfo.Candidates[iCandIdx] != null) {

                        // Raw vote count for the indexed candidate, formatted with
                        // Globals.VotesFmt.
                        strVal = playInfo.Candidates[iCandIdx].votes.ToString(Globals.VotesFmt);
                    }
                }

                BLCgSceneAutoData.SetTagText(scene, tag, strVal);

            } catch (Exception e) {
                ErrorLog.LogError("BLCgSceneDistrict::FillVote: " + e.Message);
            }
        }

        public static void FillVotePrevious(CgTag tag, BLCgScene scene, object dataList) {
            PlayoutInfo playInfo = (PlayoutInfo)dataList;
            int iCandIdx = (tag.Index < 0 ? 0 : tag.Index);

            try {
                string strVal = "";

                if (playInfo != null && playInfo.Candidates != null) {
                    iCandIdx += playInfo.ChoiceIndex;
                    if (iCandIdx <= playInfo.MaxChoiceIndex
                        && playInfo.Candidates.Count > iCandIdx && playInfo.Candidates[iCandIdx] != null) {

                        // The previous vote count, formatted with Globals.VotesFmt like the
                        // current count.
                        strVal = playInfo.Candidates[iCandIdx].votesPrevious.ToString(Globals.VotesFmt);
                    }
                }

                BLCgSceneAutoData.SetTagText(scene, tag, strVal);

            } catch (Exception e) {
                ErrorLog.LogError("BLCgSceneDistrict::FillVotePrevious: " + e.Message);
            }
        }

        public static void FillVotePct(CgTag tag, BLCgScene scene, object dataList) {
            PlayoutInfo playInfo = (PlayoutInfo)dataList;
            int iCandIdx = (tag.Index < 0 ? 0 : tag.Index);

            try {
                string strVal = "";

                if (playInfo != null && playInfo.Candidates != null) {
                    iCandIdx += playInfo.ChoiceIndex;
                    if (iCandIdx <= playInfo.MaxChoiceIndex
                        && playInfo.Candidates.Count > iCandIdx && playInfo.Candidates[iCandIdx] != null) {

                        // The base class picks the decimal places for this scene and tag. A "%"
                        // sign is added only when ShowPctForTag returns true for the tag.
                        strVal = BLCgSceneAutoData.GetPctStringWithDecimalPlaces(playInfo.Candidates[iCandIdx].votePct, scene, tag);
                        if (BLCgSceneAutoData.ShowPctForTag(scene, tag)) { strVal += "%"; }
                    }
                }

                BLCgSceneAutoData.SetTagText(scene, tag, strVal);

            } catch (Exception e) {
                ErrorLog.LogError("BLCgSceneDistrict::FillVotePct: " + e.Message);
            }
        }

        public static void FillVotePreviousPct(CgTag tag, BLCgScene scene, object dataList) {
            PlayoutInfo playInfo = (PlayoutInfo)dataList;
            int iCandIdx = (tag.Index < 0 ? 0 : tag.Index);

            try {
                string strVal = "";

                if (playInfo != null && playInfo.Candidates != null) {
                    iCandIdx += playInfo.ChoiceIndex;
                    if (iCandIdx <= playInfo.MaxChoiceIndex
                        && playInfo.Candidates.Count > iCandIdx && playInfo.Candidates[iCandIdx] != null) {

                        // Same formatting steps as FillVotePct, applied to votePreviousPct.
                        strVal = BLCgSceneAutoData.GetPctStringWithDecimalPlaces(playInfo.Candidates[iCandIdx].votePreviousPct, scene, tag);
                        if (BLCgSceneAutoData.ShowPctForTag(scene, tag)) { strVal += "%"; }
                    }
                }

                BLCgSceneAutoData.SetTagText(scene, tag, strVal);

            } catch (Exception e) {
                ErrorLog.LogError("BLCgSceneDistrict::FillVotePreviousPct: " + e.Message);
            }
        }

        public static void FillVoteDiff(CgTag tag, BLCgScene scene, object dataList) {
            PlayoutInfo playInfo = (PlayoutInfo)dataList;
            int iCandIdx = (tag.Index < 0 ? 0 : tag.Index);

            try {
                string strVal = "";

                if (playInfo != null && playInfo.Candidates != null) {
                    iCandIdx += playInfo.ChoiceIndex;
                    if (iCandIdx <= playInfo.MaxChoiceIndex
                        && playInfo.Candidates.Count > iCandIdx && playInfo.Candidates[iCandIdx] != null) {

                        // Current votes minus previous votes, so a drop shows as negative. For
                        // example, 900 now and 1200 before gives -300, formatted with
                        // Globals.SeatsFmt.
                        strVal = (playInfo.Candidates[iCandIdx].votes - playInfo.Candidates[iCandIdx].votesPrevious).ToString(Globals.SeatsFmt);
                    }
                }

                BLCgSceneAutoData.SetTagText(scene, tag, strVal);

            } catch (Exception e) {
                ErrorLog.LogError("BLCgSceneDistrict::FillVoteDiff: " + e.Message);
            }
        }

        public static void FillVoteDiffPct(CgTag tag, BLCgScene scene, object dataList) {
            PlayoutInfo playInfo = (PlayoutInfo)dataList;
            int iCandIdx = (tag.Index < 0 ? 0 : tag.Index);

            try {
                string strVal = "";

                if (playInfo != null && playInfo.Candidates != null) {
                    iCandIdx += playInfo.ChoiceIndex;
                    if (iCandIdx <= playInfo.MaxChoiceIndex
                        && playInfo.Candidates.Count > iCandIdx && playInfo.Candidates[iCandIdx] != null) {

                        // The difference between the two percentages is formatted, not a ratio.
                        // For example, 42.5 now and 40.0 before gives 2.5, with "%" added only
                        // when the tag allows it.
                        strVal = BLCgSceneAutoData.GetPctStringWithDecimalPlaces(playInfo.Candidates[iCandIdx].votePct - playInfo.Candidates[iCandIdx].votePreviousPct, scene, tag);
                        if (BLCgSceneAutoData.ShowPctForTag(scene, tag)) { strVal += "%"; }
                    }
                }

                BLCgSceneAutoData.SetTagText(scene, tag, strVal);

            } catch (Exception e) {
                ErrorLog.LogError("BLCgSceneDistrict::FillVoteDiffPct: " + e.Message);
            }
        }

        public static void FillVotesEligible(CgTag tag, BLCgScene scene, object dataList) {
            PlayoutInfo playInfo = (PlayoutInfo)dataList;
            try {
                string strVal = "";

                // The contest is read without a null check on playInfo. With null data the
                // exception is caught and logged, and the tag keeps its text.
                ContestInfo objContest = playInfo.Contest;
                if (objContest != null) {
                    strVal = objContest.eligibleVotes.ToString(Globals.VotesFmt);
                }

                BLCgSceneAutoData.SetTagText(scene, tag, strVal);

            } catch (Exception e) {
                ErrorLog.LogError("BLCgSceneDistrict::FillVotesEligible: " + e.Message);
            }
        }

        public static void FillPopVotePct(CgTag tag, BLCgScene scene, object dataList) {
            PlayoutInfo playInfo = (PlayoutInfo)dataList;
            try {
                string strVal = "";

                ContestInfo objContest = playInfo.Contest;
                if (objContest != null) {
                    // Contest-level vote percentage. UpdateSceneData fetches the contest again
                    // only when a subclass starts with "polls" or "popvotes", so a scene whose
                    // only such tag is "eevp" reads the contest passed in.
                    strVal = BLCgSceneAutoData.GetPctStringWithDecimalPlaces(objContest.votePct, scene, tag);
                    if (BLCgSceneAutoData.ShowPctForTag(scene, tag)) { strVal += "%"; }
                }

                BLCgSceneAutoData.SetTagText(scene, tag, strVal);

            } catch (Exception e) {
                ErrorLog.LogError("BLCgSceneDistrict::FillPopVotePct: " + e.Message);
            }
        }

        public static void FillPopVote(CgTag tag, BLCgScene scene, object dataList) {
            PlayoutInfo playInfo = (PlayoutInfo)dataList;
            try {
                string strVal = "";

                if (playInfo != null) {
                    // TotalVotes is set by UpdateSceneData only when a "popTotalVotes" tag is
                    // present; otherwise it keeps the value the PlayoutInfo already held.
                    strVal = playInfo.TotalVotes.ToString(Globals.VotesFmt);
                }

                BLCgSceneAutoData.SetTagText(scene, tag, strVal);

            } catch (Exception e) {
                ErrorLog.LogError("BLCgSceneDistrict::FillPopVote: " + e.Message);
            }
        }

        public static void FillPopVotePreviousPct(CgTag tag, BLCgScene scene, object dataList) {
            PlayoutInfo playInfo = (PlayoutInfo)dataList;
            try {
                string strVal = "";

                ContestInfo objContest = playInfo.Contest;
                if (objContest != null) {
                    // Same formatting as FillPopVotePct, applied to the contest's votePreviousPct.
                    strVal = BLCgSceneAutoData.GetPctStringWithDecimalPlaces(objContest.votePreviousPct, scene, tag);
                    if (BLCgSceneAutoData.ShowPctForTag(scene, tag)) { strVal += "%"; }
                }

                BLCgSceneAutoData.SetTagText(scene, tag, strVal);

            } catch (Exception e) {
                ErrorLog.LogError("BLCgSceneDistrict::FillPopVotePreviousPct: " + e.Message);
            }
        }

        // ^choice7
        public static void FillTotal(CgTag tag, BLCgScene scene, object dataList) {
            PlayoutInfo playInfo = (PlayoutInfo)dataList;
            int iCandIdx = (tag.Index < 0 ? 0 : tag.Index);

            try {
                string strVal = "";

                if (playInfo != null && playInfo.Candidates != null) {
                    iCandIdx += playInfo.ChoiceIndex;
                    if (iCandIdx <= playInfo.MaxChoiceIndex
                        && playInfo.Candidates.Count > iCandIdx && playInfo.Candidates[iCandIdx] != null) {

                        // The "seats" subclass shows votes2 for the indexed candidate, formatted
                        // with Globals.SeatsFmt.
                        strVal = playInfo.Candidates[iCandIdx].votes2.ToString(Globals.SeatsFmt);
                    }
                }

                BLCgSceneAutoData.SetTagText(scene, tag, strVal);

            } catch (Exception e) {
                ErrorLog.LogError("BLCgSceneDistrict::FillTotal: " + e.Message);
            }
        }

        public static void FillTotalPct(CgTag tag, BLCgScene scene, object dataList) {
            PlayoutInfo playInfo = (PlayoutInfo)dataList;
            int iCandIdx = (tag.Index < 0 ? 0 : tag.Index);

            try {
                string strVal = "";

                if (playInfo != null && playInfo.Candidates != null) {
                    iCandIdx += playInfo.ChoiceIndex;
                    if (iCandIdx <= playInfo.MaxChoiceIndex
                        && playInfo.Candidates.Count > iCandIdx && playInfo.Candidates[iCandIdx] != null) {

                        // Percentage form of votes2, with the decimal places and "%" sign chosen
                        // per tag, as in FillVotePct.
                        strVal = BLCgSceneAutoData.GetPctStringWithDecimalPlaces(playInfo.Candidates[iCandIdx].vote2Pct, scene, tag);
                        if (BLCgSceneAutoData.ShowPctForTag(scene, tag)) { strVal += "%"; }
                    }
                }

                BLCgSceneAutoData.SetTagText(scene, tag, strVal);

            } catch (Exception e) {
                ErrorLog.LogError("BLCgSceneDistrict::FillTotalPct: " + e.Message);
            }
        }

        public static void FillTotalPrevious(CgTag tag, BLCgScene scene, object dataList) {
            PlayoutInfo playInfo = (PlayoutInfo)dataList;
            int iCandIdx = (tag.Index < 0 ? 0 : tag.Index);

            try {
                string strVal = "";

                if (playInfo != null && playInfo.Candidates != null) {
                    iCandIdx += playInfo.ChoiceIndex;
                    if (iCandIdx <= playInfo.MaxChoiceIndex
                        && playInfo.Candidates.Count > iCandIdx && playInfo.Candidates[iCandIdx] != null) {

                        // Previous votes2 count, formatted with Globals.SeatsFmt.
                        strVal = playInfo.Candidates[iCandIdx].votes2Previous.ToString(Globals.SeatsFmt);
                    }
                }

                BLCgSceneAutoData.SetTagText(scene, tag, strVal);

            } catch (Exception e) {
                ErrorLog.LogError("BLCgSceneDistrict::FillTotalPrevious: " + e.Message);
            }
        }

        public static void FillTotalPreviousPct(CgTag tag, BLCgScene scene, object dataList) {
            PlayoutInfo playInfo = (PlayoutInfo)dataList;
            int iCandIdx = (tag.Index < 0 ? 0 : tag.Index);

            try {
                string strVal = "";

                if (playInfo != null && playInfo.Candidates != null) {
                    iCandIdx += playInfo.ChoiceIndex;
                    if (iCandIdx <= playInfo.MaxChoiceIndex
                        && playInfo.Candidates.Count > iCandIdx && playInfo.Candidates[iCandIdx] != null) {

                        // Previous votes2 percentage, formatted like FillTotalPct.
                        strVal = BLCgSceneAutoData.GetPctStringWithDecimalPlaces(playInfo.Candidates[iCandIdx].vote2PreviousPct, scene, tag);
                        if (BLCgSceneAutoData.ShowPctForTag(scene, tag)) { strVal += "%"; }
                    }
                }

                BLCgSceneAutoData.SetTagText(scene, tag, strVal);

            } catch (Exception e) {
                ErrorLog.LogError("BLCgSceneDistrict::FillTotalPreviousPct: " + e.Message);
            }
        }

        public static void FillTotalDiff(CgTag tag, BLCgScene scene, object dataList) {
            PlayoutInfo playInfo = (PlayoutInfo)dataList;
            int iCandIdx = (tag.Index < 0 ? 0 : tag.Index);

            try {
                string strVal = "";

                if (playInfo != null && playInfo.Candidates != null) {
                    iCandIdx += playInfo.ChoiceIndex;
                    if (iCandIdx <= playInfo.MaxChoiceIndex
                        && playInfo.Candidates.Count > iCandIdx && playInfo.Candidates[iCandIdx] != null) {

                        // votes2 minus votes2Previous; it can be negative. For example, 12 now and
                        // 15 before gives -3.
                        strVal = (playInfo.Candidates[iCandIdx].votes2 - playInfo.Candidates[iCandIdx].votes2Previous).ToString(Globals.SeatsFmt);
                    }
                }

                BLCgSceneAutoData.SetTagText(scene, tag, strVal);

            } catch (Exception e) {
                ErrorLog.LogError("BLCgSceneDistrict::FillTotalDiff: " + e.Message);
            }
        }

        public static void FillTotalDiffPct(CgTag tag, BLCgScene scene, object dataList) {
            PlayoutInfo playInfo = (PlayoutInfo)dataList;
            int iCandIdx = (tag.Index < 0 ? 0 : tag.Index);

            try {
                string strVal = "";

                if (playInfo != null && playInfo.Candidates != null) {
                    iCandIdx += playInfo.ChoiceIndex;
                    if (iCandIdx <= playInfo.MaxChoiceIndex
                        && playInfo.Candidates.Count > iCandIdx && playInfo.Candidates[iCandIdx] != null) {

                        // Percentage-point change in votes2. For example, 30.0 now and 27.5 before
                        // gives 2.5.
                        strVal = BLCgSceneAutoData.GetPctStringWithDecimalPlaces(playInfo.Candidates[iCandIdx].vote2Pct - playInfo.Candidates[iCandIdx].vote2PreviousPct, scene, tag);
                        if (BLCgSceneAutoData.ShowPctForTag(scene, tag)) { strVal += "%"; }
                    }
                }

                BLCgSceneAutoData.SetTagText(scene, tag, strVal);

            } catch (Exception e) {
                ErrorLog.LogError("BLCgSceneDistrict::FillTotalDiffPct: " + e.Message);
            }
        }

        public static void FillTotalPolls(CgTag tag, BLCgScene scene, object dataList) {
            PlayoutInfo playInfo = (PlayoutInfo)dataList;

            try {
                string strVal = "";

                if (playInfo != null && playInfo.Contest != null) {
                    // Total polls from the contest, formatted with Globals.PollsFmt and
                    // independent of any candidate index.
                    strVal = playInfo.Contest.pollsTotal.ToString(Globals.PollsFmt);
                }

                BLCgSceneAutoData.SetTagText(scene, tag, strVal);

            } catch (Exception e) {
                ErrorLog.LogError("BLCgSceneDistrict::FillTotalPolls: " + e.Message);
            }
        }

        public static void FillPollsReported(CgTag tag, BLCgScene scene, object dataList) {
            PlayoutInfo playInfo = (PlayoutInfo)dataList;

            try {
                string strVal = "";
                long iPollsReported = 0;
                long iPollsTotal = 0;

                if (playInfo != null && playInfo.Contest != null) {
                    iPollsTotal = playInfo.Contest.pollsTotal;
                    iPollsReported = playInfo.Contest.pollsReported;


                    // Reported polls are capped at the total, so 120 reported out of 100 shows as
                    // 100. This also keeps a custom tag from getting a count above the total.
                    if (iPollsReported > iPollsTotal) { iPollsReported = iPollsTotal; }

                    // A custom tag receives both counts. When the base call handles it, the method
                    // returns without writing plain text.
                    if (tag.UseCustom && BLCgSceneAutoData.SetPollsReportedCustomTag(tag, scene, iPollsReported, iPollsTotal)) {
                        return;
                    }

                    // The plain tag shows only the capped reported count, formatted with
                    // Globals.PollsFmt.
                    strVal = iPollsReported.ToString(Globals.PollsFmt);
                }

                BLCgSceneAutoData.SetTagText(scene, tag, strVal);

            } catch (Exception e) {
                ErrorLog.LogError("BLCgSceneDistrict::FillPollsReported: " + e.Message);
            }
        }

        public static void FillPollsReportedPct(CgTag tag, BLCgScene scene, object dataList) {
            PlayoutInfo playInfo = (PlayoutInfo)dataList;
            try {
                string strVal = "";
                long iPollsReported = 0;
                long iPollsTotal = 0;

                if (playInfo != null && playInfo.Contest != null) {
                    iPollsTotal = playInfo.Contest.pollsTotal;
                    iPollsReported = playInfo.Contest.pollsReported;

                    // A zero total would give an infinite or undefined ratio, so either count
                    // being zero shows "0". That value skips the decimal-place formatting.
                    if (iPollsTotal == 0 || iPollsReported == 0) {
                        strVal = "0";
                    } else {
                        if (iPollsReported > iPollsTotal) { iPollsReported = iPollsTotal; }
                        // For example, 37 polls reported out of 148 gives 25.0, which is then
                        // formatted with the tag's decimal places.
                        double dPct = ((double)iPollsReported / iPollsTotal) * 100.0;
                        if (dPct > 100.0) { dPct = 100.0; }
                        strVal = BLCgSceneAutoData.GetPctStringWithDecimalPlaces(dPct, scene, tag);
                    }

                    // The "%" sign is added to the "0" shortcut as well, so an empty contest shows
                    // the same way as a computed percentage.
                    if (BLCgSceneAutoData.ShowPctForTag(scene, tag)) { strVal += "%"; }
                }

                BLCgSceneAutoData.SetTagText(scene, tag, strVal);

            } catch (Exception e) {
                ErrorLog.LogError("BLCgSceneDistrict::FillPollsReportedPct: " + e.Message);
            }
        }

        // ^choice7
        public static void FillHeadshot(CgTag tag, BLCgScene scene, object dataList) {
            PlayoutInfo playInfo = (PlayoutInfo)dataList;
            int iCandIdx = (tag.Index < 0 ? 0 : tag.Index);

            try {
                // This default is passed to SetHeadshot whenever no candidate matches the tag, or
                // no source gives a value.
                string strVal = "<blank>";

                if (playInfo != null && playInfo.Candidates != null) {
                    iCandIdx += playInfo.ChoiceIndex;
                    if (iCandIdx <= playInfo.MaxChoiceIndex
                        && playInfo.Candidates.Count > iCandIdx && playInfo.Candidates[iCandIdx] != null) {

                        // Globals.HeadshotsFromBlade chooses between an address built from the
                        // candidate's headshotMediaID and a file path looked up locally.
                        if (Globals.HeadshotsFromBlade) {
                            strVal = BLCgSceneAutoData.GetCandHeadshotUrlFromBlade(playInfo.Candidates[iCandIdx].headshotMediaID);
                        } else {
                            strVal = Globals.GetHeadshotFilename(playInfo.Candidates[iCandIdx]);
                            // With caching on, a file on disk is looked for first. With caching
                            // off, the path goes straight to the database lookup below.
                            bool bUsePath = !Globals.CacheHeadshots;
                            if (!bUsePath) {
                                // check that file exists, other extension may exist:
                                DirectoryInfo objDir = new DirectoryInfo(Path.GetDirectoryName(strVal));
                                if (objDir.Exists) {
                                    // Any extension is accepted for the same base name. For
                                    // example, an expected "12.jpg" is met by an existing
                                    // "12.png"; the first file GetFiles returns is used.
                                    FileInfo[] arrFiles = objDir.GetFiles(Path.GetFileNameWithoutExtension(strVal) + ".*");
                                    if (arrFiles.Length > 0) {
                                        strVal = arrFiles[0].FullName;
                                    } else {
                                        // A missing directory or no matching file makes the method
                                        // fall back to the database lookup.
                                        bUsePath = true;
                                    }
                                } else {
                                    bUsePath = true;
                                }
                            }

                            if (bUsePath) {
                                DbPoolInst dbInst = Globals.DbInstMgr.GetDbInst(true, "BLCgSceneDistrict::FillHeadshot");
                                if (dbInst == null || !dbInst.Db.Inited) {
                                    ErrorLog.LogError("BLCgSceneDistrict::FillHeadshot: Db Instance not available.");
                                } else {
                                    // The database is given the candidate's ID and the computed
                                    // path, and its result replaces the path. The pooled instance
                                    // is freed on this branch.
                                    strVal = dbInst.Db.GetCandHeadshotFile(playInfo.Candidates[iCandIdx].ID, strVal);
                                    Globals.DbInstMgr.FreeDbInst(dbInst);
                                }
                            }
                        }
                    }
                }

                // The candidate passed to SetHeadshot is chosen only against the list size, not
                // MaxChoiceIndex. So a candidate can be passed while the path stays at its
                // default.
                Candidate objHeadshotCand = (playInfo != null && playInfo.Candidates != null && iCandIdx < playInfo.Candidates.Count) ? playInfo.Candidates[iCandIdx] : null;
                BLCgSceneAutoData.SetHeadshot(tag, scene, strVal, objHeadshotCand, "BLCgSceneDistrict::FillHeadshot");

            } catch (Exception e) {
                ErrorLog.LogError("BLCgSceneDistrict::FillHeadshot: " + e.Message);
            }
        }

        public static void FillIncumbentLogo(CgTag tag, BLCgScene scene, object dataList) {
            PlayoutInfo playInfo = (PlayoutInfo)dataList;
            int iCandIdx = (tag.Index < 0 ? 0 : tag.Index);

            try {
                bool bValue = false;

                if (playInfo != null && playInfo.Candidates != null) {
                    iCandIdx += playInfo.ChoiceIndex;
                    if (iCandIdx <= playInfo.MaxChoiceIndex
                        && playInfo.Candidates.Count > iCandIdx && playInfo.Candidates[iCandIdx] != null) {
                        // Visibility follows the incumbent flag. An out-of-range index leaves
                        // bValue false, so the graphic is hidden.
                        bValue = playInfo.Candidates[iCandIdx].incumbent;
                    }
                }

                BLCgSceneAutoData.SetTagVisible(scene, tag, bValue);

            } catch (Exception e) {
                ErrorLog.LogError("BLCgSceneDistrict::FillIncumbentLogo: " + e.Message);
            }
        }

        public static void FillAcclaimedLogo(CgTag tag, BLCgScene scene, object dataList) {
            PlayoutInfo playInfo = (PlayoutInfo)dataList;
            int iCandIdx = (tag.Index < 0 ? 0 : tag.Index);

            try {
                bool bValue = false;

                if (playInfo != null && playInfo.Candidates != null) {
                    iCandIdx += playInfo.ChoiceIndex;
                    if (iCandIdx <= playInfo.MaxChoiceIndex
                        && playInfo.Candidates.Count > iCandIdx && playInfo.Candidates[iCandIdx] != null) {
                        // Same rule as FillIncumbentLogo, driven by the acclaimed flag.
                        bValue = playInfo.Candidates[iCandIdx].acclaimed;
                    }
                }

                BLCgSceneAutoData.SetTagVisible(scene, tag, bValue);

            } catch (Exception e) {
                ErrorLog.LogError("BLCgSceneDistrict::FillAcclaimedLogo: " + e.Message);
            }
        }

        public static void FillElectedLogo(CgTag tag, BLCgScene scene, object dataList) {
            PlayoutInfo playInfo = (PlayoutInfo)dataList;
            int iCandIdx = (tag.Index < 0 ? 0 : tag.Index);

            try {
                bool bValue = false;

                if (playInfo != null && playInfo.Candidates != null) {
                    iCandIdx += playInfo.ChoiceIndex;
                    if (iCandIdx <= playInfo.MaxChoiceIndex
                        && playInfo.Candidates.Count > iCandIdx && playInfo.Candidates[iCandIdx] != null) {
                        // Same rule as FillIncumbentLogo, driven by the elected flag; this backs
                        // the "winner" subclass.
                        bValue = playInfo.Candidates[iCandIdx].elected;
                    }
                }

                BLCgSceneAutoData.SetTagVisible(scene, tag, bValue);

            } catch (Exception e) {
                ErrorLog.LogError("BLCgSceneDistrict::FillElectedLogo: " + e.Message);
            }
        }

        public static void FillPartyLogo(CgTag tag, BLCgScene scene, object dataList) {
            PlayoutInfo playInfo = (PlayoutInfo)dataList;
            int iCandIdx = (tag.Index < 0 ? 0 : tag.Index);

            try {
                string strValue = "";

                if (playInfo != null && playInfo.Candidates != null) {
                    iCandIdx += playInfo.ChoiceIndex;
                    if (iCandIdx <= playInfo.MaxChoiceIndex
                        && playInfo.Candidates.Count > iCandIdx && playInfo.Candidates[iCandIdx] != null) {

                        strValue = playInfo.Candidates[iCandIdx].partyCode;
                        // Unlike FillPartyCode, this test does not check for an empty code, so
                        // IsPartyMain decides whether an empty code is replaced by
                        // Globals.OtherPartyCode.
                        if (Globals.SetNonMainPartyCandAsOther && !BLCgSceneAutoData.IsPartyMain(strValue)) {
                            strValue = Globals.OtherPartyCode;
                        }
                    }
                }

                // Passes the party code, or empty text when no candidate matches; the base class
                // turns it into the logo.
                BLCgSceneAutoData.SetTagPartyLogo(scene, tag, strValue);

            } catch (Exception e) {
                ErrorLog.LogError("BLCgSceneDistrict::FillPartyLogo: " + e.Message);
            }
        }

        public static void FillPartyColour(CgTag tag, BLCgScene scene, object dataList) {
            PlayoutInfo playInfo = (PlayoutInfo)dataList;
            int iCandIdx = (tag.Index < 0 ? 0 : tag.Index);

            try {
                string strColour = "";

                if (playInfo != null && playInfo.Candidates != null) {
                    iCandIdx += playInfo.ChoiceIndex;

                    Party objParty = null;

                    if (iCandIdx <= playInfo.MaxChoiceIndex
                        && playInfo.Candidates.Count > iCandIdx && playInfo.Candidates[iCandIdx] != null) {

                        objParty = playInfo.Candidates[iCandIdx].party;

                        // The code is taken from the loaded party object when there is one, and
                        // from the candidate's own partyCode otherwise.
                        string strPartyCode = objParty != null ? objParty.party : playInfo.Candidates[iCandIdx].partyCode;
                        if (Globals.SetNonMainPartyCandAsOther && !BLCgSceneAutoData.IsPartyMain(strPartyCode)) {
                            strColour = Globals.OtherPartyColour;
                        } else {
                            // A loaded party supplies its own colour. Otherwise
                            // GetPartyColourFromCode looks it up, so both sources give the same
                            // kind of colour string.
                            strColour = objParty != null ? objParty.colour : BLCgSceneAutoData.GetPartyColourFromCode(strPartyCode);
                        }
                    }
                }

                // Writes the colour to the tag's material, not to its text.
                BLCgSceneAutoData.SetTagPartyColour(scene, tag, strColour);

            } catch (Exception e) {
                ErrorLog.LogError("BLCgSceneDistrict::FillPartyColour: " + e.Message);
            }
        }

        public static void FillPartyColourValue(CgTag tag, BLCgScene scene, object dataList) {
            PlayoutInfo playInfo = (PlayoutInfo)dataList;
            int iCandIdx = (tag.Index < 0 ? 0 : tag.Index);

            try {
                string strColour = "";

                if (playInfo != null && playInfo.Candidates != null) {
                    iCandIdx += playInfo.ChoiceIndex;

                    Party objParty = null;

                    if (iCandIdx <= playInfo.MaxChoiceIndex
                        && playInfo.Candidates.Count > iCandIdx && playInfo.Candidates[iCandIdx] != null) {

                        objParty = playInfo.Candidates[iCandIdx].party;

                        // Same party-code and colour choice as FillPartyColour.
                        string strPartyCode = objParty != null ? objParty.party : playInfo.Candidates[iCandIdx].partyCode;
                        if (Globals.SetNonMainPartyCandAsOther && !BLCgSceneAutoData.IsPartyMain(strPartyCode)) {
                            strColour = Globals.OtherPartyColour; 
                        } else {
                            strColour = objParty != null ? objParty.colour : BLCgSceneAutoData.GetPartyColourFromCode(strPartyCode);
                        }

                    }
                }

                // The colour string itself is written as text, for the "colourvalue" and
                // "colorvalue" subclasses.
                BLCgSceneAutoData.SetTagText(scene, tag, strColour);

            } catch (Exception e) {
                ErrorLog.LogError("BLCgSceneDistrict::FillPartyColourValue: " + e.Message);
            }
        }

        // ---------------- Constructor etc-------------------------------------------

        public BLCgSceneDistrict(BLCgScene scene, List<object> lstInfos = null)
                : base(scene, lstInfos) {
        }

        /// <summary>
        /// Builds this scene's PlayoutInfo and captions, then fills every tag. Both fields are
        /// reset first, so a null objPlayInfo fills the tags with null data and clears them.
        /// Candidates are loaded only when the info is not Updated. The contest is fetched again
        /// only for polls tags, and vote percentages are loaded only for percentage tags.
        /// </summary>
        public void UpdateSceneData(PlayoutInfo objPlayInfo, List<Caption> lstCaptions) {

            m_objPlayInfo = null;
            m_lstCaptions.Clear();

            if (objPlayInfo != null) {

                // One pooled database instance serves the candidate load, the contest fetch and
                // the percentage fill. When it is unavailable, those steps are skipped, but the
                // tags are still filled.
                DbPoolInst dbInst = Globals.DbInstMgr.GetDbInst(true, "BLCgSceneDistrict::UpdateSceneData");
                bool bDbReady = dbInst != null && dbInst.Db.Inited;
                if (!bDbReady) {
                    ErrorLog.LogError("BLCgSceneDistrict::UpdateSceneData: Db Instance not available.");
                }

                // FillData runs only when the contest has an area ID but no District yet, so the
                // District copied below is filled in when possible.
                if (objPlayInfo.Contest != null && objPlayInfo.Contest.District == null && objPlayInfo.Contest.areaID > 0) {
                    objPlayInfo.Contest.FillData();
                }

                // The caller's object is copied through its constructor, then District and Contest
                // are set from the contest. The caller's PlayoutInfo keeps its own fields.
                m_objPlayInfo = new PlayoutInfo(objPlayInfo);
                m_objPlayInfo.District = objPlayInfo.Contest != null ? objPlayInfo.Contest.District : null;
                m_objPlayInfo.Contest = objPlayInfo.Contest;

                // setup candidate list (just in case not set):
                if (objPlayInfo.Contest != null && !m_objPlayInfo.Updated && bDbReady) {
                    // Candidates come from the database in the order given by ResSortType. Fillers
                    // that read a neighbour, such as FillVoteLead, rely on that order.
                    m_objPlayInfo.Candidates = dbInst.Db.GetCandidates(objPlayInfo.Contest, objPlayInfo.ResSortType);
                    if (m_objPlayInfo.Candidates != null) {
                        // ensure district is set (doesn't work in old version)
                        if (m_objPlayInfo.District != null) {
                            foreach (Candidate objCand in m_objPlayInfo.Candidates) {
                                // Each candidate is given this contest's district.
                                objCand.district = m_objPlayInfo.District;
                            }
                        }
                        m_objPlayInfo.CandidatesVisible = new List<Candidate>(m_objPlayInfo.Candidates);
                        // The visible list is a separate copy with hidden candidates removed, so
                        // the full list keeps every candidate.
                        Globals.RemoveHiddenCandidates(m_objPlayInfo.CandidatesVisible, false);
                    }
                    // Only this branch sets MaxChoiceIndex. For example, a MaxChoiceLimit of 5
                    // allows indices 0 to 4; an Updated info keeps the value it was copied with.
                    m_objPlayInfo.MaxChoiceIndex = m_objPlayInfo.MaxChoiceLimit - 1;

                }

                // work out if we need to do time-consuming general setup:

                bool bMustDoDbGeneralInfo = false, bGetVotePcts = false, bGetPolls = false, bGetTotalVotes = false;

                // -- scan all tags for relevant values

                List<CgTag> lstTags = this.TagsList;

                // Each tag's subclass is checked once. The scan stops early when all three flags
                // are set, and poptotalvotes is tested against the lowercased subclass.
                for (int iTagIdx = 0; iTagIdx < lstTags.Count; iTagIdx++) {
                    if (lstTags[iTagIdx].RefTag.Class.Equals("^choice")) {
                        string strSubClass = lstTags[iTagIdx].RefTag.SubClass.ToLower();

                        if (!bGetVotePcts) {
                            // && binds tighter than ||, so this reads as (ends in "%" and starts
                            // with "vote" or "seats") or starts with "percentage". "votesdiff%"
                            // matches; "popvotes%" and "polls.%" do not.
                            if (strSubClass.EndsWith("%")
                                    && (strSubClass.StartsWith("vote") || strSubClass.StartsWith("seats"))
                                    || strSubClass.StartsWith("percentage")) {
                                bGetVotePcts = true;
                            }
                        }
                        if (!bGetTotalVotes && strSubClass.Equals("poptotalvotes")) {
                            bGetTotalVotes = true;
                        }

                        if (!bGetPolls) {
                            // "popvotes%" and "popvotesPrevious%" match here, as do all "polls"
                            // subclasses; "eevp" does not.
                            if (strSubClass.StartsWith("polls") || strSubClass.StartsWith("popvotes")) {
                                bGetPolls = true;
                            }

                        }

                        if (bGetPolls && bGetVotePcts && bGetTotalVotes) { break; }
                    }
                }

                // -- start doing general setup

                // Total Votes -- does not rely on more db calls, does not rely on tags, needed for tags:

                if (bGetTotalVotes && m_objPlayInfo.Candidates != null && m_objPlayInfo.Candidates.Count > 0) {

                    // The contest's totalVotes wins when it is above zero. Otherwise the
                    // candidates' votes are summed: votes of 100, 250 and 50 give 400. This sum
                    // uses the full list, because the visible list is swapped in only later.
                    uint iVotesTotal = 0;
                    if (m_objPlayInfo.Contest != null && m_objPlayInfo.Contest.totalVotes > 0) {
                        iVotesTotal = m_objPlayInfo.Contest.totalVotes;
                    } else {
                        foreach (Candidate objCand in m_objPlayInfo.Candidates) {
                            iVotesTotal += (uint)objCand.votes;
                        }
                    }
                    m_objPlayInfo.TotalVotes = iVotesTotal;
                }

                // Polls & Vote Pcts -- both need contest db call:

                if (bDbReady) {

                    // Polls -- does not rely on candidates info, only polls related tags but within ContestInfo

                    if (bGetPolls && (m_objPlayInfo.Contest != null)) {
                        // don't trust the other source of these data: get contest again:
                        m_objPlayInfo.Contest = dbInst.Db.GetContest(m_objPlayInfo.Contest.ID, true);
                    }

                    // Vote Pcts -- needs Candidates, only relevant for vote pct tags:
                    if (bGetVotePcts && m_objPlayInfo.Candidates != null && m_objPlayInfo.Candidates.Count > 0) {
                        // Runs after the contest fetch so the candidates' percentage fields are
                        // computed against that contest.
                        dbInst.Db.FillContestCandidatesVotePcts(m_objPlayInfo.Candidates, m_objPlayInfo.Contest);
                    }
                }

                // The pooled instance is handed back once both database steps are done.
                Globals.DbInstMgr.FreeDbInst(dbInst);
            }

            if (lstCaptions != null && lstCaptions.Count > 0) {
                // The captions are copied into this scene's own list, so changes to the caller's
                // list afterwards do not reach it.
                m_lstCaptions.AddRange(lstCaptions.ToArray());
            }

            // if visible specified, always need a temporary placement of all candidates for other tags 
            // used with fillSceneTags(), which could be other pages

            List<Candidate> lstOriginal = null;
            // The visible list replaces Candidates only while the tags are filled, so candidate
            // indices count visible candidates. The full list is restored afterwards for
            // CandidatesInfo.
            if (m_objPlayInfo != null && m_objPlayInfo.CandidatesVisible != null) {
                lstOriginal = m_objPlayInfo.Candidates;
                m_objPlayInfo.Candidates = m_objPlayInfo.CandidatesVisible;
            }

            // Fills every tag while the swapped list is in place.
            FillSceneTags();

            if (lstOriginal != null) {
                m_objPlayInfo.Candidates = lstOriginal;
            }
        }

        // retrieve the candidate and district lists built for this update:

        public DistrictCands CandidatesInfo {

            // Builds a new DistrictCands on each read, holding the same contest, candidate list
            // and district references as the scene. It needs a prior UpdateSceneData call with
            // non-null info; otherwise m_objPlayInfo is null and the getter throws.
            get {
                DistrictCands objRetVal = new DistrictCands();
                objRetVal.Contest = m_objPlayInfo.Contest;
                objRetVal.Candidates = m_objPlayInfo.Candidates;
                objRetVal.District = m_objPlayInfo.District;
                return objRetVal;
            }
        }

        // ----------- Overrides ------------------

        protected override List<CgRefTag> getAllowedTagsList() {
            // Gives the base class the shared static table that InitClass builds.
            return ms_lstRefTags;
        }

        protected override object getDataListObject() {
            // This is the object each filler receives as dataList. It is null until
            // UpdateSceneData is given info, and again after a call with null.
            return m_objPlayInfo;
        }

        // --------- Fields etc.---------------

        protected static List<CgRefTag> ms_lstRefTags = new List<CgRefTag>();

        /// <summary>
        /// Set only by UpdateSceneData. Its Candidates list is swapped to the visible list while
        /// the tags are filled.
        /// </summary>
        protected PlayoutInfo m_objPlayInfo;

    } // class BLCgSceneDistrict
}
