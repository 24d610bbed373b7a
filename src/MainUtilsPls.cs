/*
 * Drives the playlist tabs of the main form: it finds each tab's caption controls, shows the
 * selected item's captions, loads scene data from the database into the CG scene objects, cues
 * items, moves the grid selection and sets row on-air states. Each tab index (0 to 3) selects a
 * grid in m_adgvPlsItems whose Tag holds the Playlist, and grid row indexes are used directly as
 * indexes into that playlist's items. A refresh runs in a fixed order: the row-based
 * refreshPlsData finds the selected item, the item-based overload prepares the board and gets its
 * scene tag through getPlsSceneTag, and then one type-specific refresher fills that tag. Cueing
 * reuses that refresh and then updates the row's status, using the item stored on the tab's show
 * button to tell whether it is also on air. Selection moves share the per-tab m_abPlsUpdate flag
 * and the extra-top-rows scroll offset, and the on-air update keeps the current and previous shown
 * row indexes for each tab.
 */
using BLSoft;
using ReaderUtils;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Net.Sockets;
using System.Windows.Forms;
using Telerik.WinControls.UI;
using Telerik.WinControls.UI.Data;

namespace ElectionsPlayer
{
    public partial class FormMain : RadForm
    {
        #region Playlist captions functions

        /// <summary>
        /// Maps a tab index to that tab's three caption text boxes, three caption labels, the
        /// shown-range box and the caption-count box. Indexes 0 to 3 return true; any other index
        /// sets every out value to null and returns false, so callers must test the result before
        /// using the controls. The arrays are built anew on each call, but they hold the same form
        /// controls every time.
        /// </summary>
        private bool getPlsCaptionCtrls(int nPlsTabNdx, out RadTextBox[] arrTbxCaptions, out RadLabel[] arrLblCaptions,
            out RadTextBox tbxPlsCaptionsShown, out RadTextBox tbxPlsNumCaptions)
        {
            switch (nPlsTabNdx)
            {
                case 0:
                    arrTbxCaptions = new RadTextBox[3] { TbxPls1Label1, TbxPls1Label2, TbxPls1Label3 };
                    arrLblCaptions = new RadLabel[3] { LblPls1Label1, LblPls1Label2, LblPls1Label3 };
                    tbxPlsCaptionsShown = TbxPls1CaptionsShown;
                    tbxPlsNumCaptions = TbxPls1NumCaptions;
                    break;
                case 1:
                    arrTbxCaptions = new RadTextBox[3] { TbxPls2Label1, TbxPls2Label2, TbxPls2Label3 };
                    arrLblCaptions = new RadLabel[3] { LblPls2Label1, LblPls2Label2, LblPls2Label3 };
                    tbxPlsCaptionsShown = TbxPls2CaptionsShown;
                    tbxPlsNumCaptions = TbxPls2NumCaptions;
                    break;
                case 2:
                    arrTbxCaptions = new RadTextBox[3] { TbxPls3Label1, TbxPls3Label2, TbxPls3Label3 };
                    arrLblCaptions = new RadLabel[3] { LblPls3Label1, LblPls3Label2, LblPls3Label3 };
                    tbxPlsCaptionsShown = TbxPls3CaptionsShown;
                    tbxPlsNumCaptions = TbxPls3NumCaptions;
                    break;
                case 3:
                    arrTbxCaptions = new RadTextBox[3] { TbxPls4Label1, TbxPls4Label2, TbxPls4Label3 };
                    arrLblCaptions = new RadLabel[3] { LblPls4Label1, LblPls4Label2, LblPls4Label3 };
                    tbxPlsCaptionsShown = TbxPls4CaptionsShown;
                    tbxPlsNumCaptions = TbxPls4NumCaptions;
                    break;
                default:
                    arrTbxCaptions = null;
                    arrLblCaptions = null;
                    tbxPlsCaptionsShown = null;
                    tbxPlsNumCaptions = null;
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Resets one tab's caption area: the count box reads "0" and every caption box, caption
        /// label and the shown-range box become empty. An unknown tab index changes nothing.
        /// </summary>
        private void clearPlsCaptions(int nPlsTabNdx)
        {
            RadTextBox tbxPlsCaptionsShown;
            RadTextBox tbxPlsNumCaptions;
            RadTextBox[] arrTbxCaptions;
            RadLabel[] arrLblCaptions;

            if (!getPlsCaptionCtrls(nPlsTabNdx, out arrTbxCaptions, out arrLblCaptions,
                out tbxPlsCaptionsShown, out tbxPlsNumCaptions))
            {
                return;
            }

            tbxPlsNumCaptions.Text = "0";
            for (int i = 0; i < arrTbxCaptions.Length; i++)
            {
                arrTbxCaptions[i].Text = "";
                arrLblCaptions[i].Text = "";
                tbxPlsCaptionsShown.Text = "";
            }
        }

        /// <summary>
        /// Shows or hides the shown-range label and box and the up and down buttons of one tab's
        /// captions together, so the four controls always share the same visibility. An unknown tab
        /// index returns without changing anything.
        /// </summary>
        private void showPlsCaptionCtrls(int nPlsTabNdx, bool bVisible)
        {
            RadTextBox tbxCaptionsShown;
            RadButton btnCaptionsUp;
            RadButton btnCaptionsDown;
            RadLabel lblCaptionsShown;

            switch (nPlsTabNdx)
            {
                case 0:
                    tbxCaptionsShown = TbxPls1CaptionsShown;
                    btnCaptionsUp = BtnPls1CaptionsUp;
                    btnCaptionsDown = BtnPls1CaptionsDown;
                    lblCaptionsShown = LblPls1CaptionsShown;
                    break;
                case 1:
                    tbxCaptionsShown = TbxPls2CaptionsShown;
                    btnCaptionsUp = BtnPls2CaptionsUp;
                    btnCaptionsDown = BtnPls2CaptionsDown;
                    lblCaptionsShown = LblPls2CaptionsShown;
                    break;
                case 2:
                    tbxCaptionsShown = TbxPls3CaptionsShown;
                    btnCaptionsUp = BtnPls3CaptionsUp;
                    btnCaptionsDown = BtnPls3CaptionsDown;
                    lblCaptionsShown = LblPls3CaptionsShown;
                    break;
                case 3:
                    tbxCaptionsShown = TbxPls4CaptionsShown;
                    btnCaptionsUp = BtnPls4CaptionsUp;
                    btnCaptionsDown = BtnPls4CaptionsDown;
                    lblCaptionsShown = LblPls4CaptionsShown;
                    break;
                default:
                    return;
            }

            // Each chained assignment gives both controls the same bVisible value.
            lblCaptionsShown.Visible = tbxCaptionsShown.Visible = bVisible;
            btnCaptionsUp.Visible = btnCaptionsDown.Visible = bVisible;
        }
        #endregion

        #region Playlist candidates functions

        /// <summary>
        /// Maps a tab index to that tab's five candidate text boxes in order. Indexes 0 to 3 return
        /// true; any other index returns false with a null array.
        /// </summary>
        private bool getPlsCandCtrls(int nPlsTabNdx, out RadTextBox[] arrTbxCands)
        {
            switch (nPlsTabNdx)
            {
                case 0:
                    arrTbxCands = new RadTextBox[5] { TbxPls1Cand1, TbxPls1Cand2, TbxPls1Cand3, TbxPls1Cand4, TbxPls1Cand5 };
                    break;
                case 1:
                    arrTbxCands = new RadTextBox[5] { TbxPls2Cand1, TbxPls2Cand2, TbxPls2Cand3, TbxPls2Cand4, TbxPls2Cand5 };
                    break;
                case 2:
                    arrTbxCands = new RadTextBox[5] { TbxPls3Cand1, TbxPls3Cand2, TbxPls3Cand3, TbxPls3Cand4, TbxPls3Cand5 };
                    break;
                case 3:
                    arrTbxCands = new RadTextBox[5] { TbxPls4Cand1, TbxPls4Cand2, TbxPls4Cand3, TbxPls4Cand4, TbxPls4Cand5 };
                    break;
                default:
                    arrTbxCands = null;
                    return false;
            }

            return true;
        }
        #endregion

        #region Playlist preview/program update functions

        /// <summary>
        /// Fills the three visible caption slots of a tab from the selected playlist item: the
        /// labels get the board's caption names and the text boxes get the item's caption values.
        /// The slots work as a window over the board's captions, and the shown-range box reports
        /// which captions are in view. A missing playlist, row, item or scene clears the caption
        /// area instead.
        /// </summary>
        private void showPlsCaptions(int nPlsTabNdx, bool bUp)
        {
            RadGridView dgvPlsItems = m_adgvPlsItems[nPlsTabNdx];
            Playlist pls = (Playlist)dgvPlsItems.Tag;
            if (pls == null || dgvPlsItems.CurrentRow == null)
            {
                clearPlsCaptions(nPlsTabNdx);
                return;
            }

            // The row index is used as a position in pls.items, so it is checked against the item
            // count before the item is read.
            int nCurSel = dgvPlsItems.CurrentRow != null ? dgvPlsItems.CurrentRow.Index : -1;
            if (nCurSel < 0 || nCurSel >= pls.items.Count)
            {
                clearPlsCaptions(nPlsTabNdx);
                return;
            }

            PlaylistItem item = pls.items[nCurSel];
            if (item == null || item.scene == null)
            {
                clearPlsCaptions(nPlsTabNdx);
                return;
            }

            Board board = item.scene;
            // With no captions the area is cleared, but execution goes on, and the code below
            // rewrites it: the count becomes "0", every slot stays blank, and the range box reads
            // "1".
            if (board.captionCount < 1)
            {
                clearPlsCaptions(nPlsTabNdx);
            }

            RadTextBox tbxPlsNumCaptions;
            RadTextBox tbxPlsCaptionsShown;
            RadTextBox[] arrTbxCaptions;
            RadLabel[] arrLblCaptions;

            if (!getPlsCaptionCtrls(nPlsTabNdx, out arrTbxCaptions, out arrLblCaptions, out tbxPlsCaptionsShown, out tbxPlsNumCaptions))
            {
                return;
            }

            tbxPlsNumCaptions.Text = board.captionCount.ToString();
            // When bUp is false and the board has 4 or 5 captions, the window shows the last
            // three. Every other case, including bUp true and more than 5 captions, shows the
            // first three.
            if (board.captionCount > 3 && board.captionCount <= 5 && !bUp)
            {
                if (board.captionCount == 4)
                {
                    // For 4 captions the loop index runs from 1 to 3, so slots 0 to 2 show
                    // captions 1 to 3 (the 2nd to 4th).
                    for (int i = 1; i < arrLblCaptions.Length + 1; i++)
                    {
                        // The board's count and the item's count are tested separately, because
                        // the item may hold fewer caption values than the board has names.
                        arrLblCaptions[i - 1].Text = board.captionCount > i ? board.captions[i] : "";
                    }
                    for (int i = 1; i < arrTbxCaptions.Length + 1; i++)
                    {
                        arrTbxCaptions[i - 1].Text = item.captionCount > i ? item.captions[i] : "";
                    }
                    tbxPlsCaptionsShown.Text = "2 - 4";
                }
                else if (board.captionCount == 5)
                {
                    // For 5 captions the index runs from 2 to 4, so slots 0 to 2 show captions 2
                    // to 4 (the 3rd to 5th), and the range reads "3 - 5".
                    for (int i = 2; i < arrLblCaptions.Length + 2; i++)
                    {
                        arrLblCaptions[i - 2].Text = board.captionCount > i ? board.captions[i] : "";
                    }
                    for (int i = 2; i < arrTbxCaptions.Length + 2; i++)
                    {
                        arrTbxCaptions[i - 2].Text = item.captionCount > i ? item.captions[i] : "";
                    }
                    tbxPlsCaptionsShown.Text = "3 - 5";
                }
            }
            else
            {
                for (int i = 0; i < arrLblCaptions.Length; i++)
                {
                    arrLblCaptions[i].Text = board.captionCount > i ? board.captions[i] : "";
                }
                for (int i = 0; i < arrTbxCaptions.Length; i++)
                {
                    arrTbxCaptions[i].Text = item.captionCount > i ? item.captions[i] : "";
                }
                // The range text depends on the count: 0 or 1 gives "1", 2 gives "1 - 2", and 3 or
                // more gives "1 - 3".
                tbxPlsCaptionsShown.Text = board.captionCount < 2 ? "1" : "1 - " + (board.captionCount >= 3 ? "3" : board.captionCount.ToString());
            }
        }

        /// <summary>
        /// Gets the CG scene-data object for a board and playout type. It picks the CG manager for
        /// the tab's output type, using the preview and thumbnail flags, and has FillBoardSceneTags
        /// fill the matching tag on the board. It then returns that tag: PvwSceneTag for preview,
        /// SceneTag for program, and ThumbSceneTag for every other playout type. The result can be
        /// null, and refreshPlsData checks for that.
        /// </summary>
        private BLCgSceneAutoData getPlsSceneTag(int nPlsTabNdx, PlayoutType ePlayoutType, Board objBoard, bool bNewScene, bool bCueing)
        {
            BLCgSceneAutoData objBaseTags = null;
            OutputSceneType outputType = Globals.GetPlsSceneType(nPlsTabNdx);
            WebCG webCG = getCGMgr(outputType, ePlayoutType == PlayoutType.Preview, 
                ePlayoutType == PlayoutType.ThumbnailRender);

            if (ePlayoutType == PlayoutType.Preview)
            {
                // A board with no tag yet for this playout type is always filled as a new scene.
                // bNewScene is passed by value, so forcing it here affects only this call.
                if (objBoard.PvwSceneTag == null)
                {
                    bNewScene = true;
                }
                // Preview filling always passes false for cueing; only program and thumbnail
                // filling pass bCueing through.
                BLWebGlobals.FillBoardSceneTags(webCG, objBoard, PlayoutType.Preview, bNewScene, false, false);
                objBaseTags = objBoard.PvwSceneTag;
            }
            else if (ePlayoutType == PlayoutType.Program)
            {
                if (objBoard.SceneTag == null)
                {
                    bNewScene = true;
                }
                BLWebGlobals.FillBoardSceneTags(webCG, objBoard, PlayoutType.Program, bNewScene, bCueing, false);
                objBaseTags = objBoard.SceneTag;
            }
            else
            {
                if (objBoard.ThumbSceneTag == null)
                {
                    bNewScene = true;
                }
                BLWebGlobals.FillBoardSceneTags(webCG, objBoard, PlayoutType.ThumbnailRender, bNewScene, bCueing, false);
                objBaseTags = objBoard.ThumbSceneTag;
            }

            return objBaseTags;
        }

        /// <summary>
        /// Updates a choice scene: it collects the choice IDs of the item's choices, loads the
        /// matching candidates, and passes them with the captions to the tag as a
        /// BLCgSceneCandidate. If no usable database instance is available, the error is logged and
        /// the scene is updated with an empty candidate list. The explicit cast throws
        /// InvalidCastException if the tag is of another type.
        /// </summary>
        private void refreshPlsChoiceData(int nPlsTabNdx, PlaylistItem objItem, BLCgSceneAutoData objBaseTags,
            List<Caption> lstCaptions)
        {
            // Setup item for CG
            //

            List<Candidate> lstAllCandidates = new List<Candidate>();
            DbPoolInst dbInst = Globals.DbInstMgr.GetDbInst(true, string.Format("RefreshPlsChoiceData[{0}]: GetCandidates()", nPlsTabNdx));
            if (dbInst == null || !dbInst.Db.Inited)
            {
                ErrorLog.LogError(string.Format("RefreshPlsChoiceData[{0}]: GetCandidates() failed. Reason: Db Instance not available.",
                    nPlsTabNdx));
            }
            else
            {
                List<int> lstChoiceIDs = new List<int>();
                for (int i = 0; i < objItem.choices.Count; i++)
                {
                    lstChoiceIDs.Add(objItem.choices[i].choiceID);
                }
                lstAllCandidates = dbInst.Db.GetCandidatesFromChoiceIDs(lstChoiceIDs, true);
            }
            // FreeDbInst is reached on both paths, including the one where dbInst is null.
            Globals.DbInstMgr.FreeDbInst(dbInst);

            BLCgSceneCandidate objCandBaseTags = (BLCgSceneCandidate)objBaseTags;
            objCandBaseTags.UpdateSceneData(lstAllCandidates, lstCaptions);
        }

        /// <summary>
        /// Updates an area (contest) scene. The item's contest is loaded only when it has a contest
        /// ID and none is cached, and it is then kept on the item for later refreshes. The
        /// candidates are fetched in the board's results sort order, the playout info is filled,
        /// and the result is passed to the tag as a BLCgSceneDistrict.
        /// </summary>
        private void refreshPlsContestData(int nPlsTabNdx, PlaylistItem objItem, BLCgSceneAutoData objBaseTags,
            List<Caption> lstCaptions)
        {
            ContestInfo objContest = objItem.contest;
            Board objBoard = objItem.scene;

            DbPoolInst dbInst = Globals.DbInstMgr.GetDbInst(true, string.Format("RefreshPlsContestData[{0}]: GetContest({1})", nPlsTabNdx,
                objItem.contestID));
            if (dbInst == null || !dbInst.Db.Inited)
            {
                ErrorLog.LogError(string.Format("RefreshPlsContestData[{0}]: GetContest({1}) failed. Reason: Db Instance not available.",
                    nPlsTabNdx, objItem.contestID));
            }
            else
            {
                // A contest ID of 0 or less never loads a contest, so objContest keeps whatever
                // the item already held, which may be null.
                if (objItem.contestID > 0 && objItem.contest == null)
                {
                    objItem.contest = dbInst.Db.GetContest(objItem.contestID, true);
                    objContest = objItem.contest;
                }
            }

            PlayoutInfo objPlayoutInfo = newPlsPlayoutInfoFromItem(objItem);
            if (dbInst != null)
            {
                objPlayoutInfo.Candidates = dbInst.Db.GetCandidates(objContest, objBoard.resultsSortType);
                if (objPlayoutInfo.Candidates != null)
                {
                    objPlayoutInfo.CandidatesVisible = new List<Candidate>();
                    // The visible list is a separate copy, so removing hidden candidates leaves
                    // Candidates complete.
                    objPlayoutInfo.CandidatesVisible.AddRange(objPlayoutInfo.Candidates);
                    Globals.RemoveHiddenCandidates(objPlayoutInfo.CandidatesVisible, false);
                }
            }
            Globals.DbInstMgr.FreeDbInst(dbInst);

            objPlayoutInfo.Board = objBoard;
            objPlayoutInfo.ResSortType = objBoard.resultsSortType;
            objPlayoutInfo.MaxChoiceCount = Globals.GetMaxChoiceCount(objItem.candPageShowType, objItem.maxChoiceCount);
            // MaxChoiceIndex comes from MaxChoiceLimit, not from the MaxChoiceCount set just
            // above. For example, a limit of 8 gives an index of 7.
            objPlayoutInfo.MaxChoiceIndex = objPlayoutInfo.MaxChoiceLimit - 1;
            objPlayoutInfo.Updated = true;
            objPlayoutInfo.HasDBData = true;

            BLCgSceneDistrict objDistBaseTags = (BLCgSceneDistrict)objBaseTags;
            objDistBaseTags.UpdateSceneData(objPlayoutInfo, lstCaptions);
        }

        /// <summary>
        /// Updates a party scene. It gathers contests from the item's contest playlist, or else
        /// from its event, and takes parties from the item or works them out from those contests.
        /// It then passes the playout info with the captions to the tag as a BLCgSceneParty. The
        /// contest playlist and its items are loaded lazily and cached on the item.
        /// </summary>
        private void refreshPlsPartyData(int nPlsTabNdx, PlaylistItem objItem, BLCgSceneAutoData objBaseTags,
            List<Caption> lstCaptions)
        {
            Board objBoard = objItem.scene;
            EventInfo objEvent = null;

            DbPoolInst dbInst = Globals.DbInstMgr.GetDbInst(true, string.Format("RefreshPlsPartyData[{0}]: GetContestPlaylist({1})", nPlsTabNdx,
                objItem.contestListID));
            if (dbInst == null || !dbInst.Db.Inited)
            {
                ErrorLog.LogError(string.Format("RefreshPlsPartyData[{0}]: GetContestPlaylist({1}) failed. Reason: Db Instance not available.",
                    nPlsTabNdx, objItem.contestListID));
            }
            else
            {
                if (objItem.contestListID > 0)
                {
                    if (objItem.contestPlaylist == null)
                    {
                        objItem.contestPlaylist = dbInst.Db.GetContestPlaylist(objItem.contestListID, true);
                    }
                    // The playlist's items are fetched only while its item list is empty, so a
                    // playlist that was already filled is not loaded again.
                    if (objItem.contestPlaylist != null && objItem.contestPlaylist.items.Count == 0)
                    {
                        dbInst.Db.GetContestPlaylistItems(objItem.contestPlaylist, true);
                    }
                }

                if (objItem.eventID > 0)
                {
                    objEvent = dbInst.Db.GetEvent(objItem.eventID);
                }
            }

            PlayoutInfo objPlayoutInfo = newPlsPlayoutInfoFromItem(objItem);
            objPlayoutInfo.Event = objEvent;

            // A contest playlist ID takes precedence over an event ID. When both are 0 or less,
            // Contests stays as newPlsPlayoutInfoFromItem set it.
            if (objItem.contestListID > 0)
            {
                // A playlist with no fixed items still counts when it has a dynamic playlist ID.
                if (objItem.contestPlaylist != null && (objItem.contestPlaylist.items.Count > 0 || objItem.contestPlaylist.dynamicPlaylistId > 0))
                {
                    objPlayoutInfo.Contests = getContestsForPlaylist(
                        objItem.contestPlaylist, ElectionSortOrder.ID, dbInst);
                }
            }
            else if (objItem.eventID > 0)
            {
                objPlayoutInfo.Contests = getContestsForEvent(objEvent, ElectionSortOrder.ID, dbInst);
            }

            // Parties already on the item are used as they are; only when none are set are they
            // derived from the contests, using the same database instance.
            if (objItem.parties != null)
            {
                objPlayoutInfo.Parties = objItem.parties;
            }
            else
            {
                objPlayoutInfo.Parties = getPartiesForContests(objPlayoutInfo.Contests,
                    objBoard.resultsSortType, dbInst);
            }
            // The instance is freed only after every helper that receives dbInst has returned.
            Globals.DbInstMgr.FreeDbInst(dbInst);

            objPlayoutInfo.Board = objBoard;
            objPlayoutInfo.ResSortType = objBoard.resultsSortType;

            BLCgSceneParty objPartyBaseTags = (BLCgSceneParty)objBaseTags;
            objPlayoutInfo.MaxChoiceCount = Globals.GetMaxChoiceCount(objItem.candPageShowType, objItem.maxChoiceCount);
            // The tag count is one more than the highest party tag index; for example, index 9
            // gives 10 tags.
            objPlayoutInfo.MaxPartyTags = objPartyBaseTags.MaxPartyTagIndex + 1;
            objPlayoutInfo.HasDBData = true;

            objPartyBaseTags.UpdateSceneData(objPlayoutInfo, lstCaptions);
        }

        /// <summary>
        /// Updates a scene of any other board type; only the caption values go to the tag, with no
        /// database reads.
        /// </summary>
        private void refreshPlsOtherData(BLCgSceneAutoData objBaseTags, List<Caption> lstCaptions)
        {
            BLWebSceneOther objOtherBaseTags = (BLWebSceneOther)objBaseTags;
            objOtherBaseTags.UpdateSceneData(lstCaptions);
        }

        /// <summary>
        /// Refreshes the CG data for one playlist item and returns its board, or null when no scene
        /// tag could be got. The board's output type and results sort type are set from the tab and
        /// the item before the tag is fetched, because the type-specific refreshers read them from
        /// the board. After the data update, the tag's IsCued becomes true only when the tab has
        /// its on-take setting and bCueing is set.
        /// </summary>
        private Board refreshPlsData(int nPlsTabNdx, PlayoutType ePlayoutType, PlaylistItem objItem,
            bool bNewScene = true, bool bCueing = false)
        {
            Board objBoard = objItem.scene;

            bool bOnTake = false;
            // Reads this tab's on-take setting into bOnTake, which starts as false.
            Globals.GetPlsOnTakeVars(nPlsTabNdx, ref bOnTake);
            objBoard.outputType = Globals.GetPlsSceneType(nPlsTabNdx);
            objBoard.resultsSortType = objItem.resultsSortType;

            BLCgSceneAutoData objBaseTags = getPlsSceneTag(nPlsTabNdx, ePlayoutType, objBoard, bNewScene, bCueing);
            if (objBaseTags == null)
            {
                return null;
            }

            // Refresh playlist scene data
            //
            if (Globals.DebugLog)
            {
                ErrorLog.LogDebug(string.Format("RefreshPlsData[{0}]: Start - Scene='{1}' PlayoutType={2} IsNewScene={3}",
                    nPlsTabNdx, objBoard.name, ePlayoutType, bNewScene));
            }

            List<Caption> lstCaptions = new List<Caption>();
            if (objBoard.captionCount > 0)
            {
                for (int i = 0; i < objBoard.captionCount; i++)
                {
                    // Board caption names and item caption values are paired by position, so the
                    // item must hold at least the board's caption count of values, or the indexer
                    // goes past the end.
                    lstCaptions.Add(new Caption(objBoard.captions[i], objItem.captions[i]));
                }
            }

            // The checks run in order: choice, then area, then party. Any other board type gets a
            // captions-only update.
            if (Board.IsTypeChoice(objBoard))
            {
                refreshPlsChoiceData(nPlsTabNdx, objItem, objBaseTags, lstCaptions);
            }
            else if (Board.IsTypeArea(objBoard))
            {
                refreshPlsContestData(nPlsTabNdx, objItem, objBaseTags, lstCaptions);
            }
            else if (Board.IsTypeParty(objBoard))
            {
                refreshPlsPartyData(nPlsTabNdx, objItem, objBaseTags, lstCaptions);
            }
            else
            {
                refreshPlsOtherData(objBaseTags, lstCaptions);
            }

            bool bCueFailed = false;
            if (bOnTake && bCueing)
            {
                try
                {
                    objBaseTags.IsCued = true;
                }
                catch (Exception ex)
                {
                    // A failure while setting IsCued is logged with the exception message, and the
                    // flag is set back to false. bCueFailed then suppresses the "Done" debug line.
                    ErrorLog.LogError(string.Format("RefreshPlsData[{0}]: Scene='{1}' PlayoutType={2} IsNewScene={3} - Cueing failed. Reason: ",
                        nPlsTabNdx, objBoard.name, ePlayoutType, bNewScene) + ex.Message);
                    objBaseTags.IsCued = false;
                    bCueFailed = true;
                }
            }
            else
            {
                objBaseTags.IsCued = false;
            }

            if (Globals.DebugLog && !bCueFailed)
            {
                string strMsg = string.Format("RefreshPlsData[{0}]: Done - Scene='{1}' PlayoutType={2} IsNewScene={3}",
                    nPlsTabNdx, objBoard.name, ePlayoutType, bNewScene);
                if (bCueing)
                {
                    // IsCued is added to the debug message only when a cue was asked for.
                    strMsg += string.Format(" IsCued={0}", objBaseTags.IsCued);
                }
                ErrorLog.LogDebug(strMsg);
            }

            return objBoard;
        }

        /// <summary>
        /// Refreshes the item on the tab's currently selected row. It returns null when there is no
        /// playlist or current row, when a preview is requested while preview is disabled, when the
        /// row falls outside the items, or when the item or its scene is missing.
        /// </summary>
        private Board refreshPlsData(int nPlsTabNdx, PlayoutType ePlayoutType, bool bNewScene = true,
            bool bCueing = false)
        {
            // Pre-conditions
            RadGridView dgvPlsItems = m_adgvPlsItems[nPlsTabNdx];
            Playlist pls = (Playlist)dgvPlsItems.Tag;
            if (pls == null || dgvPlsItems.CurrentRow == null || (ePlayoutType == PlayoutType.Preview && !Globals.EnablePreview))
            {
                return null;
            }

            int nCurSel = dgvPlsItems.CurrentRow != null ? dgvPlsItems.CurrentRow.Index : -1;
            if (nCurSel < 0 || nCurSel >= pls.items.Count)
            {
                return null;
            }

            PlaylistItem item = pls.items[nCurSel];
            if (item == null || item.scene == null)
            {
                return null;
            }

            if (Globals.DebugLog)
            {
                // The logged scene number is one-based (nCurSel + 1), while every index used in
                // code is zero-based.
                ErrorLog.LogDebug(string.Format("RefreshPlsData[{0}]: Scene[{1}]='{2}' PlayoutType={3} IsNewScene={4} IsCueing={5}",
                    nPlsTabNdx, nCurSel + 1, item.scene.name, ePlayoutType, bNewScene, bCueing));
            }

            return refreshPlsData(nPlsTabNdx, ePlayoutType, item, bNewScene, bCueing);
        }
        #endregion

        #region Playlist cue functions

        /// <summary>
        /// Undoes a cue for one item. It clears the scene's on-air, cued and cueing flags and, for
        /// program output only, resets the row's status. It then hands the board to
        /// cancelCuedBoard. The tab and row come from the scene's output type and the item's
        /// sceneNdx, not from the current grid selection.
        /// </summary>
        private void cancelCuePlsItem(PlaylistItem objPlsItem, bool bFromError = false)
        {
            int nPlsTabNdx = Globals.GetPlsTabNdxFromSceneType(objPlsItem.scene.outputType);
            int nTabRowNdx = objPlsItem.sceneNdx;

            if (Globals.DebugLog)
            {
                ErrorLog.LogDebug(string.Format("Cue {0} Preview={1} - {2}",
                    objPlsItem.DisplayName, objPlsItem.scene.isPreview, bFromError ? "failed" : "cancelled"));
            }

            // The chained assignment sets all three flags to false.
            objPlsItem.scene.onair = objPlsItem.scene.cued = objPlsItem.scene.cueing = false;
            if (!objPlsItem.scene.isPreview)
            {
                PlayStatus ePlayStatus = PlayStatus.None;
                // The show button's Tag holds the item played on that tab. Items are matched by
                // ID, so the row takes its status from the board only when the cancelled item is
                // the played one; otherwise the status is None.
                PlaylistItem objPlsItemPlayed = m_abtnPlsShow[nPlsTabNdx].Tag as PlaylistItem;
                if (objPlsItemPlayed != null && objPlsItemPlayed.ID == objPlsItem.ID)
                {
                    ePlayStatus = getStatusCodeFromBoard(objPlsItemPlayed.scene);
                }

                // What should playlist item status be now?
                setPlsItemState(nPlsTabNdx, nTabRowNdx, ePlayStatus);
            }

            cancelCuedBoard(objPlsItem, true, false);
        }

        /// <summary>
        /// Cues one playlist item and returns true on success. It refreshes the item's data as a
        /// new scene for preview or program, marks the tag and board as cued, and for program
        /// updates the row to Cued or CuedAndOnAir. Unless the scene is cue-only, it then sends a
        /// show-continue command. A missing item or scene, a failed refresh or a missing tag each
        /// send CancelCuePlsItem through XPr3CmdEng instead; a set cancel flag calls
        /// cancelCuePlsItem directly.
        /// </summary>
        private bool cuePlsItem(PlaylistItem objPlsItem)
        {
            // Preconditions
            //
            if (objPlsItem == null || objPlsItem.scene == null)
            {
                Globals.XPr3CmdEng.SendXPrCmd(XPrCmdType.CancelCuePlsItem, new object[] { objPlsItem, true });
                return false;
            }
            else if (objPlsItem.scene.cancel)
            {
                cancelCuePlsItem(objPlsItem);
                return false;
            }

            int nPlsTabNdx = Globals.GetPlsTabNdxFromSceneType(objPlsItem.scene.outputType);
            bool bIsPreview = objPlsItem.scene.isPreview;
            PlayoutType ePlayoutType = bIsPreview ? PlayoutType.Preview : PlayoutType.Program;

            if (refreshPlsData(nPlsTabNdx, ePlayoutType, objPlsItem, true, objPlsItem.scene.cueOnly) == null)
            {
                Globals.XPr3CmdEng.SendXPrCmd(XPrCmdType.CancelCuePlsItem, new object[] { objPlsItem, true });
                return false;
            }

            // The cancel flag is read again after the refresh, so a cancel set during the database
            // work still stops the cue before the item is marked cued.
            if (objPlsItem.scene.cancel)
            {
                cancelCuePlsItem(objPlsItem);
                return false;
            }

            // The tag read back matches the playout type that was refreshed: the preview tag for
            // preview, the program tag otherwise.
            BLCgSceneAutoData objSceneData = bIsPreview ? objPlsItem.scene.PvwSceneTag : objPlsItem.scene.SceneTag;
            if (objSceneData != null)
            {
                if (Globals.DebugLog)
                {
                    ErrorLog.LogDebug(string.Format("Cued {0} Preview={1} CueOnly={2} ChoiceIndex={3}",
                        objPlsItem.DisplayName, bIsPreview, objPlsItem.scene.cueOnly, objPlsItem.choiceIndex));
                }

                objSceneData.IsCued = true;
                setBoardCued(objPlsItem.scene, PlayStatus.Cued);
                if (!bIsPreview)
                {
                    // What should playlist item status be now?
                    PlayStatus ePlayStatus = PlayStatus.Cued;
                    PlaylistItem objPlsItemPlayed = m_abtnPlsShow[nPlsTabNdx].Tag as PlaylistItem;
                    // If the cued item is also the one on the tab's show button and its board
                    // reports an on-air status, the row shows both states as CuedAndOnAir.
                    if (objPlsItemPlayed != null && objPlsItemPlayed.ID == objPlsItem.ID)
                    {
                        PlayStatus ePlayStatusPlayed = getStatusCodeFromBoard(objPlsItemPlayed.scene);
                        if (isStatusOnAir(ePlayStatusPlayed))
                        {
                            ePlayStatus = PlayStatus.CuedAndOnAir;
                        }
                    }

                    setPlsItemState(nPlsTabNdx, objPlsItem.sceneNdx, ePlayStatus);
                }

                if (!objPlsItem.scene.cueOnly)
                {
                    // The show-continue command goes through XPrCmdEng, a different engine object
                    // from the XPr3CmdEng used for cancel commands.
                    Globals.XPrCmdEng.SendXPrCmd(XPrCmdType.ShowPlsItemCont, new object[] { objPlsItem });
                }
                return true;
            }
            else
            {
                Globals.XPr3CmdEng.SendXPrCmd(XPrCmdType.CancelCuePlsItem, new object[] { objPlsItem, true });
            }
            return false;
        }
        #endregion

        #region Playlist scene navigation functions

        /// <summary>
        /// Moves a tab's selection one row forward or back, wrapping when bLoop is set. When called
        /// off the UI thread it queues itself with BeginInvoke and returns before the move happens.
        /// A grid with fewer than 2 rows is left alone. Example: with 5 rows and row 4 current,
        /// next gives row 0 when looping; without looping there is no move.
        /// </summary>
        private void movePlsSelection(int nPlsTabNdx, bool bNext, bool bLoop)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(() =>
                {
                    movePlsSelection(nPlsTabNdx, bNext, bLoop);
                }));
                return;
            }

            RadGridView dgvPlsItems = m_adgvPlsItems[nPlsTabNdx];
            if (dgvPlsItems.Rows.Count < 2)
            {
                return;
            }

            bool bValid = true;
            int nNewSel = 0;
            if (bNext)
            {
                if (dgvPlsItems.CurrentRow != null)
                {
                    nNewSel = dgvPlsItems.CurrentRow.Index + 1;
                    if (nNewSel >= dgvPlsItems.Rows.Count)
                    {
                        if (bLoop)
                        {
                            nNewSel = 0;
                        }
                        else
                        {
                            bValid = false;
                        }
                    }
                }
                else
                {
                    nNewSel = 0;
                }
            }
            else
            {
                if (dgvPlsItems.CurrentRow == null)
                {
                    nNewSel = dgvPlsItems.Rows.Count - 1;
                }
                else
                {
                    nNewSel = dgvPlsItems.CurrentRow.Index - 1;
                    if (nNewSel < 0)
                    {
                        if (bLoop)
                        {
                            nNewSel = dgvPlsItems.Rows.Count - 1;
                        }
                        else
                        {
                            bValid = false;
                        }
                    }
                }
            }

            if (bValid)
            {
                // The update flag is raised only while the row is changed in code and is cleared
                // before the selection handler is called directly with a null event, so that call
                // runs with the flag clear.
                m_abPlsUpdate[nPlsTabNdx] = true;
                selectAndScrollToGridRowIndex(nPlsTabNdx, dgvPlsItems, nNewSel);
                m_abPlsUpdate[nPlsTabNdx] = false;
                DgvPlsItems_SelectionChanged(dgvPlsItems, null);
            }
        }

        /// <summary>
        /// Selects a given row on a tab's grid, marshalling to the UI thread like the stepping
        /// overload. Nothing happens when that row is already current. nNdx is not range-checked
        /// here and goes straight to Rows[] in selectAndScrollToGridRowIndex.
        /// </summary>
        private void movePlsSelection(int nPlsTabNdx, int nNdx)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(() =>
                {
                    movePlsSelection(nPlsTabNdx, nNdx);
                }));
                return;
            }

            RadGridView dgvPlsItems = m_adgvPlsItems[nPlsTabNdx];
            if (dgvPlsItems.Rows.Count < 2)
            {
                return;
            }

            if (dgvPlsItems.CurrentRow == null || dgvPlsItems.CurrentRow.Index != nNdx)
            {
                m_abPlsUpdate[nPlsTabNdx] = true;
                selectAndScrollToGridRowIndex(nPlsTabNdx, dgvPlsItems, nNdx);
                m_abPlsUpdate[nPlsTabNdx] = false;
                DgvPlsItems_SelectionChanged(dgvPlsItems, null);
            }
        }

        /// <summary>
        /// Moves a tab's selection by one page, meaning the number of rows the grid reports as
        /// displayed, and clamps the result to the first or last row. Example: 50 rows, row 45
        /// current and 10 rows displayed give 55, which is clamped to 49. With no current row the
        /// page is counted from row 0. The handler runs only when the row actually changes.
        /// </summary>
        private void movePlsSelectionPage(int nPlsTabNdx, bool bNext)
        {
            RadGridView dgvPlsItems = m_adgvPlsItems[nPlsTabNdx];
            if (dgvPlsItems.Rows.Count < 2)
            {
                return;
            }

            int nOldSel = dgvPlsItems.CurrentRow != null ? dgvPlsItems.CurrentRow.Index : -1;
            int nNewSel = nOldSel < 0 ? 0 : nOldSel;
            if (bNext)
            {
                nNewSel += dgvPlsItems.DisplayedRowCount(true);
                if (nNewSel >= dgvPlsItems.Rows.Count)
                {
                    nNewSel = dgvPlsItems.Rows.Count - 1;
                }
            }
            else
            {
                nNewSel -= dgvPlsItems.DisplayedRowCount(true);
                if (nNewSel < 0)
                {
                    nNewSel = 0;
                }
            }

            // nOldSel is -1 when no row is current, so paging back from no selection still selects
            // row 0.
            if (nNewSel != nOldSel)
            {
                m_abPlsUpdate[nPlsTabNdx] = true;
                selectAndScrollToGridRowIndex(nPlsTabNdx, dgvPlsItems, nNewSel);
                m_abPlsUpdate[nPlsTabNdx] = false;
                DgvPlsItems_SelectionChanged(dgvPlsItems, null);
            }
        }

        #endregion

        #region Generic grid selection functions

        /// <summary>
        /// Makes a row current and selected without scrolling it into view.
        /// </summary>
        private void selectGridRowIndex(RadGridView dgvPlsItems, int nRowNdx)
        {
            dgvPlsItems.CurrentRow = dgvPlsItems.Rows[nRowNdx];
            dgvPlsItems.CurrentRow.IsSelected = true;
        }

        /// <summary>
        /// Scrolls a tab's grid so that the given row has that tab's count of extra top rows above
        /// it, never going above row 0. Example: row 10 with 3 extra rows scrolls to row 7, and row
        /// 2 scrolls to row 0. An index at or past RowCount does nothing.
        /// </summary>
        private void scrollToGridRowIndex(int nPlsTabNdx, RadGridView dgvPlsItems, int nRowNdx)
        {
            if (nRowNdx < dgvPlsItems.RowCount)
            {
                GridViewRowInfo rowInfo = dgvPlsItems.Rows[nRowNdx];
                GridTableElement curView = dgvPlsItems.CurrentView as GridTableElement;
                if (curView != null && rowInfo != null)
                {
                    // Scroll down by subtracting extra top rows
                    //
                    int nScrollRowNdx = rowInfo.Index;
                    int nExtraTopRows = m_anPlsExtraTopRows[nPlsTabNdx];
                    int nTestRowNdx = nScrollRowNdx - nExtraTopRows;
                    if (nTestRowNdx >= 0)
                    {
                        nScrollRowNdx = nTestRowNdx;
                    }
                    else
                    {
                        nScrollRowNdx = 0;
                    }

                    // The row object is looked up again only when the offset changed the index.
                    if (nScrollRowNdx != rowInfo.Index)
                    {
                        rowInfo = dgvPlsItems.Rows[nScrollRowNdx];
                    }
                    curView.ScrollToRow(rowInfo);
                }
            }
        }

        /// <summary>
        /// Makes a row current and selected and then scrolls to it with the tab's top-row offset.
        /// The row index must be valid for the grid's Rows.
        /// </summary>
        private void selectAndScrollToGridRowIndex(int nPlsTabNdx, RadGridView dgvPlsItems, int nRowNdx)
        {
            dgvPlsItems.CurrentRow = dgvPlsItems.Rows[nRowNdx];
            dgvPlsItems.CurrentRow.IsSelected = true;
            scrollToGridCurrentRow(nPlsTabNdx, dgvPlsItems);
        }

        /// <summary>
        /// Applies the same extra-top-rows scrolling as scrollToGridRowIndex, but to the grid's
        /// current row. Nothing happens when there is no current row or the view is not a table
        /// view.
        /// </summary>
        private void scrollToGridCurrentRow(int nPlsTabNdx, RadGridView dgvPlsItems)
        {
            GridViewRowInfo rowInfo = dgvPlsItems.CurrentRow;
            GridTableElement curView = dgvPlsItems.CurrentView as GridTableElement;
            if (curView != null && rowInfo != null)
            {
                // Scroll down by subtracting extra top rows
                //
                int nScrollRowNdx = rowInfo.Index;
                int nExtraTopRows = m_anPlsExtraTopRows[nPlsTabNdx];
                int nTestRowNdx = nScrollRowNdx - nExtraTopRows;
                if (nTestRowNdx >= 0)
                {
                    nScrollRowNdx = nTestRowNdx;
                }
                else
                {
                    nScrollRowNdx = 0;
                }

                if (nScrollRowNdx != rowInfo.Index)
                {
                    rowInfo = dgvPlsItems.Rows[nScrollRowNdx];
                }
                curView.ScrollToRow(rowInfo);
            }
        }
        #endregion

        #region Playlist program output functions

        /// <summary>
        /// Marks one row of a tab as on air and takes the on-air part off every other row. It also
        /// stores the playlist as the tab's current one when its ID differs. Finally it shifts the
        /// per-tab indexes so that the previous shown index takes the old shown index and the shown
        /// index becomes nSceneNdx. A negative nSceneNdx leaves no row on air.
        /// </summary>
        private void setPlsOnAir(int nPlsTabNdx, int nSceneNdx, Playlist objPls, PlaylistItem objItem)
        {
            if (m_aobjPlsCur[nPlsTabNdx] == null || m_aobjPlsCur[nPlsTabNdx].ID != objPls.ID)
            {
                m_aobjPlsCur[nPlsTabNdx] = objPls;
            }

            int nPlsPrvShowNdx = m_anPlsPrvShowNdx[nPlsTabNdx];
            RadGridView dgvPlsItems = m_adgvPlsItems[nPlsTabNdx];
            for (int i = 0; i < dgvPlsItems.Rows.Count; i++)
            {
                // The row shown before, when it differs from the new row, gets its grid
                // description reset and its status set to None, so the code below sees None for
                // it.
                if (nSceneNdx >= 0 && i != nSceneNdx && nPlsPrvShowNdx == i)
                {
                    PlaylistItemGroup grpPlsItem;
                    grpPlsItem = dgvPlsItems.Rows[i].Tag as PlaylistItemGroup;
                    if (grpPlsItem != null)
                    {
                        updatePlsGridItemDesc(nPlsTabNdx, objPls, grpPlsItem.SourceItem, null, null, null);
                        grpPlsItem.Status = PlayStatus.None;
                    }
                }

                if (i == nSceneNdx)
                {
                    setPlsItemState(nPlsTabNdx, i, PlayStatus.OnAir);
                }
                else
                {
                    PlayStatus ePlayStatus = PlayStatus.None;
                    PlaylistItemGroup grpPlsItem;
                    grpPlsItem = dgvPlsItems.Rows[i].Tag as PlaylistItemGroup;
                    if (grpPlsItem != null)
                    {
                        ePlayStatus = grpPlsItem.Status;
                        // On-air is removed without losing the cue state: OnAir becomes None,
                        // CueingAndOnAir becomes Cueing and CuedAndOnAir becomes Cued. Any other
                        // status is kept and shown again.
                        if (ePlayStatus == PlayStatus.OnAir)
                        {
                            ePlayStatus = PlayStatus.None;
                            grpPlsItem.Status = ePlayStatus;
                        }
                        else if (ePlayStatus == PlayStatus.CueingAndOnAir)
                        {
                            ePlayStatus = PlayStatus.Cueing;
                            grpPlsItem.Status = ePlayStatus;
                        }
                        else if (ePlayStatus == PlayStatus.CuedAndOnAir)
                        {
                            ePlayStatus = PlayStatus.Cued;
                            grpPlsItem.Status = ePlayStatus;
                        }
                    }
                    setPlsItemState(nPlsTabNdx, i, ePlayStatus);
                }
            }
            // The previous index must take the old shown value before the shown value is
            // overwritten.
            m_anPlsPrvShowNdx[nPlsTabNdx] = m_anPlsShowNdx[nPlsTabNdx];
            m_anPlsShowNdx[nPlsTabNdx] = nSceneNdx;
        }
        #endregion

        #region Misc other functions

        /// <summary>
        /// Picks the status LED image: red for on air, yellow for cued, blue for cueing, purple for
        /// cueing and on air, orange for cued and on air. Black is used for None and for any other
        /// status.
        /// </summary>
        private Image getLEDForStatusCode(PlayStatus eStatus)
        {
            Image imgLed = Properties.Resources.LED_Black;
            switch (eStatus)
            {
                case PlayStatus.OnAir:
                    imgLed = Properties.Resources.LED_Red;
                    break;
                case PlayStatus.Cued:
                    imgLed = Properties.Resources.LED_Yellow;
                    break;
                case PlayStatus.Cueing:
                    imgLed = Properties.Resources.LED_Blue;
                    break;
                case PlayStatus.CueingAndOnAir:
                    imgLed = Properties.Resources.LED_Purple;
                    break;
                case PlayStatus.CuedAndOnAir:
                    imgLed = Properties.Resources.LED_Orange;
                    break;
            }
            return imgLed;
        }

        #endregion
    }
}
