/*
 * Translates a board's cued, cueing, on-air and cancel flags into a PlayStatus, then into LED
 * colours, status images and text, and plays rundown items through that status. Every per-rundown
 * value lives in arrays indexed by the tab index nPlsTabNdx. A take or preview starts in
 * showPlsCurrent, which either releases a pending cue-only item or calls showPlsItemAsync.
 * showPlsItemAsync marks the row Cueing, stores the item in the tab's async slot and sends a
 * CuePlsItem command. showPlsItemCont, which re-posts itself to the UI thread when needed, clears
 * that slot and puts the item to output. Area and Party boards page through their candidates or
 * parties with the ChoiceIndex of the PlayoutInfo held on the tab's event text box.
 * startPlsSelChangeTimer queues database commands for a newly selected item.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using BLSoft;
using ReaderUtils;

// Place all functions related to the functions in the 'FormPlaylist' class here.

namespace ElectionsPlayer
{
    public partial class FormMain
    {
        /// <summary>
        /// Maps a status to its LED colour. None, and any value not listed, falls back to Black.
        /// getStatusCodeFromLED reverses this mapping for the six colours used here.
        /// </summary>
        private Color getLEDColourForStatusCode(PlayStatus eStatus)
        {
            Color oStatusColour = Color.Black;
            switch (eStatus)
            {
                case PlayStatus.OnAir:
                    oStatusColour = Color.Red;
                    break;
                case PlayStatus.Cued:
                    oStatusColour = Color.Yellow;
                    break;
                case PlayStatus.Cueing:
                    oStatusColour = Color.Blue;
                    break;
                case PlayStatus.CueingAndOnAir:
                    oStatusColour = Color.Purple;
                    break;
                case PlayStatus.CuedAndOnAir:
                    oStatusColour = Color.Orange;
                    break;
            }
            return oStatusColour;
        }

        /// <summary>
        /// Same mapping as getLEDColourForStatusCode, but returns the matching STATUS_ image
        /// resource, with STATUS_Black for None or any unlisted value.
        /// </summary>
        private Image getImageForStatusCode(PlayStatus eStatus)
        {
            Image objStatusImage = Properties.Resources.STATUS_Black;
            switch (eStatus)
            {
                case PlayStatus.OnAir:
                    objStatusImage = Properties.Resources.STATUS_Red;
                    break;
                case PlayStatus.Cued:
                    objStatusImage = Properties.Resources.STATUS_Yellow;
                    break;
                case PlayStatus.Cueing:
                    objStatusImage = Properties.Resources.STATUS_Blue;
                    break;
                case PlayStatus.CueingAndOnAir:
                    objStatusImage = Properties.Resources.STATUS_Purple;
                    break;
                case PlayStatus.CuedAndOnAir:
                    objStatusImage = Properties.Resources.STATUS_Orange;
                    break;
            }
            return objStatusImage;
        }

        /// <summary>
        /// Returns null for None or any unlisted value, so callers that show the text must handle a
        /// missing description.
        /// </summary>
        private string getStatusCodeDescription(PlayStatus eStatus)
        {
            string strDescription = null;
            switch (eStatus)
            {
                case PlayStatus.OnAir:
                    strDescription = "On Air";
                    break;
                case PlayStatus.Cued:
                    strDescription = "Cued";
                    break;
                case PlayStatus.Cueing:
                    strDescription = "Cueing";
                    break;
                case PlayStatus.CueingAndOnAir:
                    strDescription = "On Air and being re-cued";
                    break;
                case PlayStatus.CuedAndOnAir:
                    strDescription = "On Air and re-cued";
                    break;
            }
            return strDescription;
        }

        /// <summary>
        /// Reads the status kept on the PlaylistItemGroup in the row's Tag rather than the status
        /// image in the cell. An out-of-range scene index, or a row whose Tag is not a group, gives
        /// None. The tab index itself is not range-checked.
        /// </summary>
        private PlayStatus getPlsItemStatusCode(int nPlsTabNdx, int nSceneNdx)
        {
            PlayStatus eStatus = PlayStatus.None;
            var dgvPlsItems = m_adgvPlsItems[nPlsTabNdx];
            if (nSceneNdx >= 0 && nSceneNdx < dgvPlsItems.RowCount)
            {
                var objPlsItemGroup = dgvPlsItems.Rows[nSceneNdx].Tag as PlaylistItemGroup;
                if (objPlsItemGroup != null)
                {
                    eStatus = objPlsItemGroup.Status;
                }
            }
            return eStatus;
        }

        private void setPlsItemState(int nPlsTabNdx, int nSceneNdx, PlayStatus eStatus)
        {
            var dgvPlsItems = m_adgvPlsItems[nPlsTabNdx];
            // Status columns are named per tab with a one-based number, so tab 0 uses
            // "ColPls1Status" and tab 2 uses "ColPls3Status".
            var strStatusCol = "ColPls" + (nPlsTabNdx+1) + "Status";
            var objStatusImage = getImageForStatusCode(eStatus);
            // Unlike getPlsItemStatusCode, this setter does no bounds check, so nSceneNdx must be
            // an existing row of this tab's grid.
            dgvPlsItems.Rows[nSceneNdx].Cells[strStatusCol].Value = objStatusImage;
            var objPlsItemGroup = dgvPlsItems.Rows[nSceneNdx].Tag as PlaylistItemGroup;
            if (objPlsItemGroup != null)
            {
                // Storing the status on the group as well as the cell keeps getPlsItemStatusCode
                // consistent with the image the operator sees.
                objPlsItemGroup.Status = eStatus;
            }
        }

        /// <summary>
        /// A null or cancelled board is always None. Cued takes precedence over cueing, and onair
        /// only picks the combined variant. For example, cued, cueing and onair all true give
        /// CuedAndOnAir, while onair alone gives OnAir.
        /// </summary>
        private PlayStatus getStatusCodeFromBoard(Board objBoard)
        {
            PlayStatus eStatus = PlayStatus.None;
            if (objBoard != null && !objBoard.cancel)
            {
                if (objBoard.cued)
                {
                    eStatus = objBoard.onair ? PlayStatus.CuedAndOnAir : PlayStatus.Cued;
                }
                else if (objBoard.cueing)
                {
                    eStatus = objBoard.onair ? PlayStatus.CueingAndOnAir : PlayStatus.Cueing;
                }
                else if (objBoard.onair)
                {
                    eStatus = PlayStatus.OnAir;
                }
            }
            return eStatus;
        }

        private Image getStatusImageFromBoard(Board objBoard)
        {
            var eStatus = getStatusCodeFromBoard(objBoard);
            return getImageForStatusCode(eStatus);
        }

        /// <summary>
        /// System.Drawing.Color equality also compares named-colour identity. A colour rebuilt from
        /// the same ARGB values as Color.Red therefore does not match and falls through to None.
        /// Only colours produced by getLEDColourForStatusCode map back reliably.
        /// </summary>
        private PlayStatus getStatusCodeFromLED(Color clrLED)
        {
            if (clrLED == Color.Black)
            {
                return PlayStatus.None;
            }
            if (clrLED == Color.Red)
            {
                return PlayStatus.OnAir;
            }
            if (clrLED == Color.Yellow)
            {
                return PlayStatus.Cued;
            }
            if (clrLED == Color.Blue)
            {
                return PlayStatus.Cueing;
            }
            if (clrLED == Color.Orange)
            {
                return PlayStatus.CuedAndOnAir;
            }
            if (clrLED == Color.Purple)
            {
                return PlayStatus.CueingAndOnAir;
            }
            return PlayStatus.None;
        }

        /// <summary>
        /// Treats the three states that include on-air as on air, even while a re-cue is in
        /// progress.
        /// </summary>
        private bool isStatusOnAir(PlayStatus eStatus)
        {
            switch (eStatus)
            {
                case PlayStatus.OnAir:
                case PlayStatus.CuedAndOnAir:
                case PlayStatus.CueingAndOnAir:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// A negative nSceneNdx means "use the grid's current row". With no current row the method
        /// returns false without doing anything. On a successful take it records the previous and
        /// current shown indices and may advance the selection. A preview only cues the item.
        /// </summary>
        private bool showPlsCurrent(int nPlsTabNdx, bool bPreview, int nSceneNdx = -1)
        {
            var dgvPlsItems = m_adgvPlsItems[nPlsTabNdx];
            if (nSceneNdx < 0)
            {
                nSceneNdx = dgvPlsItems.CurrentRow != null ? dgvPlsItems.CurrentRow.Index : -1;
            }
            if (nSceneNdx < 0)
            {
                return false;
            }

            bool bOK = false;
            if (!bPreview)
            {
                // The row index is checked against the grid here, while showPlsItemAsync checks it
                // against the playlist's item list.
                var objPlsItemGrp = nSceneNdx < dgvPlsItems.RowCount ? dgvPlsItems.Rows[nSceneNdx].Tag as PlaylistItemGroup : null;
                // A row group can hold an item that was only cued in advance. A take consumes it
                // instead of cueing the entry again, unless its scene was cancelled.
                if (objPlsItemGrp != null && objPlsItemGrp.CueOnlyItem != null && !objPlsItemGrp.CueOnlyItem.scene.cancel)
                {
                    var objCueOnlyItem = objPlsItemGrp.CueOnlyItem;
                    // Clearing the group's reference first ensures the cue-only item is consumed
                    // once. Dropping cueOnly lets the continuation treat it as a normal show.
                    objPlsItemGrp.CueOnlyItem = null;
                    objCueOnlyItem.scene.cueOnly = false;
                    // If the cue already finished, the show step is sent straight away. Otherwise
                    // the item is parked in the tab's async slot, the same slot showPlsItemAsync
                    // uses for an in-flight take.
                    if (objCueOnlyItem.scene.cued)
                    {
                        Globals.XPrCmdEng.SendXPrCmd(XPrCmdType.ShowPlsItemCont, objCueOnlyItem);
                    }
                    else
                    {
                        m_aobjPlsCurAsyncItem[nPlsTabNdx] = objCueOnlyItem;
                    }
                    bOK = true;
                }
            }
            if (!bOK && showPlsItemAsync(nPlsTabNdx, nSceneNdx, bPreview))
            {
                bOK = true;
            }

            if (bOK && !bPreview)
            {
                // The previous-shown index takes the old current index before the new scene index
                // replaces it.
                m_anPlsPrvShowNdx[nPlsTabNdx] = m_anPlsShowNdx[nPlsTabNdx];
                m_anPlsShowNdx[nPlsTabNdx] = nSceneNdx;
                var bCheckSel = true;
                var objPlayItem = m_aobjPlsCurAsyncItem[nPlsTabNdx];
                if (objPlayItem != null)
                {
                    // Area and Party items page through candidates or parties. Without PlayoutInfo
                    // holding database data, advancing would have no page count to work from, so
                    // the selection is left where it is.
                    if (Board.IsTypeArea(objPlayItem.scene) || Board.IsTypeParty(objPlayItem.scene))
                    {
                        var objPlayInfo = m_atbxPlsEvent[nPlsTabNdx].Tag as PlayoutInfo;
                        if (objPlayInfo == null || !objPlayInfo.HasDBData)
                        {
                            bCheckSel = false;
                        }
                    }
                }
                if (bCheckSel)
                {
                    // Reached only for a take that succeeded, and returns true regardless of
                    // whether the selection moved.
                    checkPlsSelection(nPlsTabNdx, nSceneNdx);
                }
                return true;
            }
            return bOK;
        }

        /// <summary>
        /// Decides what the rundown shows next after a take. Another page of the same item wins.
        /// Otherwise the selection moves to the next row found with output on. If there is none, a
        /// running 'Play Rundown' is stopped, or, when it was not running, the tab's playout info
        /// is reset.
        /// </summary>
        private void checkPlsSelection(int nPlsTabNdx, int nSceneNdx)
        {
            // checkPlsIncChoiceIndex both tests and advances the page, so calling it has the side
            // effect of moving ChoiceIndex even when it returns false.
            if (!checkPlsIncChoiceIndex(nPlsTabNdx, nSceneNdx))
            {
                int nNextNdx = findPlsNextItemWithOutputOn(nPlsTabNdx, -1);
                if (nNextNdx >= 0)
                {
                    movePlsSelection(nPlsTabNdx, nNextNdx);
                }
                else if (m_abtnPlsPlayList[nPlsTabNdx].IsChecked)
                {
                    // The self-change flag is raised only while the play button is unchecked
                    // programmatically and is lowered straight after.
                    m_abPlsSelfChange[nPlsTabNdx] = true;
                    m_abtnPlsPlayList[nPlsTabNdx].IsChecked = false;
                    m_abPlsSelfChange[nPlsTabNdx] = false;
                    if (Globals.DebugLog)
                    {
                        ErrorLog.LogDebug(string.Format("CheckPlsSelection: Rundown[{0}] SceneNdx={1} - Stop 'Play Rundown'", nPlsTabNdx, nSceneNdx));
                    }
                }
                else
                {
                    // Finished playing all items in list.
                    resetPlsPlayoutInfo(nPlsTabNdx);
                }
            }
            else if (getButtonState(m_abtnPlsPreview[nPlsTabNdx]) == 1)
            {
                // Preview - Restart play time for current item.
                m_atmrPlsPvwTimer[nPlsTabNdx].Stop();
                m_atmrPlsPvwTimer[nPlsTabNdx].Start();
            }
        }

        /// <summary>
        /// Cues one playlist entry asynchronously. It returns false only when the playlist, the
        /// index against playlist.items, the entry or its scene is missing. Once the cue command is
        /// sent it always returns true.
        /// </summary>
        private bool showPlsItemAsync(int nPlsTabNdx, int nSceneNdx, bool bPreview)
        {
            var objPlaylist = m_adgvPlsItems[nPlsTabNdx].Tag as Playlist;
            if (objPlaylist == null)
            {
                return false;
            }

            if (nSceneNdx < 0 || nSceneNdx >= objPlaylist.items.Count)
            {
                return false;
            }

            var objItem = objPlaylist.items[nSceneNdx];
            if (objItem == null || objItem.scene == null)
            {
                return false;
            }

            // The cue works on a new PlaylistItem built from the entry, carrying the scene index,
            // so the grid row can be found again when the item comes back.
            var objTmpItem = new PlaylistItem(objItem)
            {
                sceneNdx = nSceneNdx
            };
            var objBoard = objTmpItem.scene;
            // Output type and preview flag are set on the scene so that showPlsItemCont can
            // recover the tab and the take/preview mode from the scene alone.
            objBoard.outputType = Globals.GetPlsSceneType(nPlsTabNdx);
            objBoard.isPreview = bPreview;
            var objPlayInfo = m_atbxPlsEvent[nPlsTabNdx].Tag as PlayoutInfo;
            if (objPlayInfo != null)
            {
                // The page position carries over only when the event's PlayoutInfo describes this
                // same item, contest and playlist. Any mismatch restarts paging at ChoiceIndex 0.
                if (isPlsPlayoutInfoSame(objTmpItem, objPlayInfo))
                {
                    objTmpItem.choiceIndex = objPlayInfo.ChoiceIndex;
                }
                else
                {
                    objPlayInfo = null;
                }
            }
            if (objPlayInfo == null)
            {
                objTmpItem.choiceIndex = 0;
            }

            PlayStatus eState = PlayStatus.Cueing;
            // The board is flagged Cueing before the command is sent, and eState may later be
            // upgraded only for the grid row display.
            setBoardCued(objBoard, eState);

            if (Globals.DebugLog)
            {
                ErrorLog.LogDebug(string.Format("<<< Show Rundown[{0}] SceneNdx={1} Item=[{2}] Preview={3} ChoiceIndex={4}", nPlsTabNdx, nSceneNdx, objTmpItem.DisplayName, bPreview, objTmpItem.choiceIndex));
            }

            if (!bPreview)
            {
                m_aobjPlsCurAsyncItem[nPlsTabNdx] = objTmpItem;
                var objShowItem = m_abtnPlsShow[nPlsTabNdx].Tag as PlaylistItem;
                // If the Show button already holds an item with the same ID that is on air, the
                // row shows CueingAndOnAir, meaning a re-cue of what is on air. Otherwise the row
                // shows Cueing.
                if (objShowItem != null && objShowItem.ID == objTmpItem.ID)
                {
                    var eStatus = getStatusCodeFromBoard(objShowItem.scene);
                    if (isStatusOnAir(eStatus))
                    {
                        eState = PlayStatus.CueingAndOnAir;
                    }
                }
                setPlsItemState(nPlsTabNdx, nSceneNdx, eState);
            }
            else
            {
                // A preview keeps its in-flight item in a separate slot and never changes the grid
                // row status.
                m_aobjPlsCurPvwAsyncItem[nPlsTabNdx] = objTmpItem;
            }

            Globals.XPr3CmdEng.SendXPrCmd(XPrCmdType.CuePlsItem, objTmpItem);
            return true;
        }

        /// <summary>
        /// Runs on the UI thread, re-posting itself with BeginInvoke when called from another
        /// thread. The tab and mode come from the scene's outputType and isPreview, so these must
        /// have been set when the item was cued.
        /// </summary>
        private void showPlsItemCont(PlaylistItem objPlsItem)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(() => { showPlsItemCont(objPlsItem); }));
                return;
            }

            if (objPlsItem != null && objPlsItem.scene != null)
            {
                int nPlsTabNdx = Globals.GetPlsTabNdxFromSceneType(objPlsItem.scene.outputType);
                bool bPreview = objPlsItem.scene.isPreview;
                // While 'Play Rundown' is active, the tab's play timer is stopped during the show
                // and started again at the end, so it cannot fire mid-show.
                bool bChecked = !bPreview && m_abtnPlsPlayList[nPlsTabNdx].IsChecked;
                if (bChecked)
                {
                    m_atmrPlsTimer[nPlsTabNdx].Stop();
                }

                // The in-flight slot for this mode is cleared before any early return, so a
                // cancelled cue does not leave a stale pending item.
                if (!bPreview)
                {
                    m_aobjPlsCurAsyncItem[nPlsTabNdx] = null;
                }
                else
                {
                    m_aobjPlsCurPvwAsyncItem[nPlsTabNdx] = null;
                }

                if (objPlsItem.scene.cancel)
                {
                    cancelCuePlsItem(objPlsItem, false);
                    return;
                }

                if (Globals.DebugLog)
                {
                    ErrorLog.LogDebug(string.Format("ShowPlsItemCont: Start - {0} Preview={1} Cancel={2} ChoiceIndex={3}",
                        objPlsItem.DisplayName, bPreview, objPlsItem.scene.cancel, objPlsItem.choiceIndex));
                }

                if (!bPreview)
                {
                    // When automatic background showing is enabled and the background button holds
                    // nothing, the background is taken or previewed first by calling its click
                    // handler directly.
                    if (Globals.MainBkgAutoShow && BtnBkgTake.Tag == null)
                    {
                        BtnBkgTake_Click(null, null);
                    }
                }
                else
                {
                    if (Globals.MainBkgAutoShow && BtnBkgPreview.Tag == null)
                    {
                        BtnBkgPreview_Click(null, null);
                    }
                }

                var objBtn = bPreview ? m_abtnPlsPreview[nPlsTabNdx] : m_abtnPlsShow[nPlsTabNdx];
                var bHideCurrent = false;
                var objCurItem = objBtn.Tag as PlaylistItem;
                if (objCurItem != null)
                {
                    // Whether the item already on this button is hidden depends on
                    // hideOutputItemIfNotUseUpdate, which also receives the tab's 'use update if
                    // same scene' checkbox.
                    bHideCurrent = hideOutputItemIfNotUseUpdate(objBtn, bPreview, objCurItem, objPlsItem, m_achkPlsUseUpdateIfSameScene[nPlsTabNdx], false);
                    if (bHideCurrent)
                    {
                        var objLastBoard = objCurItem.scene;
                        var objCG = getCGMgr(objLastBoard.outputType, objLastBoard.isPreview, false);
                        // With no CG manager for the old board's output, the method stops here and
                        // the new item is not shown.
                        if (objCG == null)
                        {
                            return;
                        }
                        objCG.HideBoard(objLastBoard, bPreview, true, false);
                        if (Globals.IsSceneFmtXPression) // moved for XPression: to delay between hide and show
                        {
                            bHideCurrent = false;
                        }
                    }
                }

                // setPlsOnAir runs only for a take whose showOutputItem call succeeded. It
                // receives the tab's current item and the newly shown one.
                if (showOutputItem(objBtn, objPlsItem, bPreview, bHideCurrent, false) && !bPreview)
                {
                    setPlsOnAir(nPlsTabNdx, objPlsItem.sceneNdx, m_aobjPlsCur[nPlsTabNdx], objPlsItem);
                }

                if (bChecked)
                {
                    m_atmrPlsTimer[nPlsTabNdx].Start();
                }

                if (Globals.DebugLog)
                {
                    ErrorLog.LogDebug(string.Format(">>> ShowPlsItemCont: Done - {0} Preview={1} Cancel={2}",
                        objPlsItem.DisplayName, bPreview, objPlsItem.scene.cancel));
                }
            }
        }

        /// <summary>
        /// Returns how many candidates or parties the same item can page through. Area counts
        /// visible candidates, or all candidates when no visible list exists, with the board's
        /// candidates per page. Party counts parties, or MaxPartyTags when no list exists, with
        /// MaxPartyTags per page. Any other board type gives 0.
        /// </summary>
        private int getPlsPlaySameItemChoiceLimit(PlayoutInfo objPlayInfo)
        {
            if (Board.IsTypeArea(objPlayInfo.Board))
            {
                var objVisibleCands = objPlayInfo.CandidatesVisible != null ? objPlayInfo.CandidatesVisible : objPlayInfo.Candidates;
                return getPlsSameItemChoiceLimit(objPlayInfo.MaxChoiceCount, objPlayInfo.Board.candidates, (objVisibleCands != null ? objVisibleCands.Count : 0));
            }
            if (Board.IsTypeParty(objPlayInfo.Board))
            {
                return getPlsSameItemChoiceLimit(objPlayInfo.MaxChoiceCount, objPlayInfo.MaxPartyTags, (objPlayInfo.Parties != null ? objPlayInfo.Parties.Count : objPlayInfo.MaxPartyTags));
            }
            return 0;
        }

        /// <summary>
        /// A MaxChoiceCount of 0 limits paging to one board's worth. A non-negative maximum caps
        /// the count when enough candidates exist. Otherwise the candidate count is used. For
        /// example, with max 10: 12 candidates give 10 and 7 candidates give 7. Max 0 on a 4-slot
        /// board gives 4.
        /// </summary>
        private int getPlsSameItemChoiceLimit(int nMaxChoiceCount, int nBoardCandCount, int nCandCount)
        {
            if (nMaxChoiceCount == 0) // Infinite
            {
                return nBoardCandCount;
            }
            if (nMaxChoiceCount >= 0 && nCandCount >= nMaxChoiceCount)
            {
                return nMaxChoiceCount;
            }
            return nCandCount; // Minimum - nMaxChoiceCount is -1.
        }

        /// <summary>
        /// Returns true only when the tab's event PlayoutInfo belongs to this Area or Party
        /// playlist entry, with the same item ID and maximum choice count. The out parameters are
        /// filled as far as the checks got, so a false result can still leave objBoard and
        /// objPlayInfo set.
        /// </summary>
        private bool getPlsPlayoutInfoIfPlaySame(int nPlsTabNdx, int nSceneNdx, out PlayoutInfo objPlayInfo, out Board objBoard)
        {
            objPlayInfo = null;
            objBoard = null;
            var objPlaylist = m_adgvPlsItems[nPlsTabNdx].Tag as Playlist;
            if (objPlaylist == null)
            {
                return false;
            }
            if (nSceneNdx < 0 || nSceneNdx >= objPlaylist.items.Count)
            {
                return false;
            }
            var objItem = objPlaylist.items[nSceneNdx];
            if (objItem == null || objItem.scene == null)
            {
                return false;
            }
            objBoard = objItem.scene;
            if (objBoard.type.IsTypeNone || !(Board.IsTypeArea(objBoard) || Board.IsTypeParty(objBoard)))
            {
                // Paging through choices applies only to Area and Party boards, so every other
                // board type reports a different item.
                return false; // Only for Area or Party (SCOPE NEW 435)
            }
            objPlayInfo = m_atbxPlsEvent[nPlsTabNdx].Tag as PlayoutInfo;
            if (objPlayInfo == null)
            {
                return false;
            }
            if (objPlayInfo.ItemID != objItem.ID || objPlayInfo.MaxChoiceCount != objItem.maxChoiceCount)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// A read-only test that returns true when the same item still has choices left. Unlike
        /// checkPlsIncChoiceIndex, it does not move ChoiceIndex.
        /// </summary>
        private bool checkPlsPlaySameItem(int nPlsTabNdx, int nSceneNdx)
        {
            PlayoutInfo objPlayInfo;
            Board objBoard;
            if (!getPlsPlayoutInfoIfPlaySame(nPlsTabNdx, nSceneNdx, out objPlayInfo, out objBoard))
            {
                if (Globals.DebugLog)
                {
                    string strMsg = string.Format("CheckPlsPlaySameItem Rundown[{0}] SceneNdx={1} - Different Item", nPlsTabNdx, nSceneNdx);
                    // objPlayInfo can be non-null here because getPlsPlayoutInfoIfPlaySame assigns
                    // it before its ID and count comparison fails.
                    if (objPlayInfo != null) // Extra info to track down problematic cases
                    {
                        strMsg += string.Format(" Id={0} Scene='{1}'", objPlayInfo.ItemID, objPlayInfo.Board.name);
                    }
                    ErrorLog.LogDebug(strMsg);
                }
                return false;
            }
            int nMaxChoiceCount = getPlsPlaySameItemChoiceLimit(objPlayInfo);
            if (objPlayInfo.ChoiceIndex >= nMaxChoiceCount)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Advances ChoiceIndex by one page: the board's candidate slots for Area, MaxPartyTags for
        /// Party. For example, with 4 slots and a limit of 10, ChoiceIndex goes 0→4 (true), 4→8
        /// (true), then 8→12 (false).
        /// </summary>
        private bool checkPlsIncChoiceIndex(int nPlsTabNdx, int nSceneNdx)
        {
            PlayoutInfo objPlayInfo;
            Board objBoard;
            if (!getPlsPlayoutInfoIfPlaySame(nPlsTabNdx, nSceneNdx, out objPlayInfo, out objBoard))
            {
                return false;
            }
            int nChoiceIndex = 0;
            int nMaxChoiceCount = 0;
            if (Board.IsTypeArea(objBoard))
            {
                nMaxChoiceCount = getPlsPlaySameItemChoiceLimit(objPlayInfo);
                nChoiceIndex = objPlayInfo.ChoiceIndex + objBoard.candidates;
            }
            else if (Board.IsTypeParty(objBoard))
            {
                var nPartyCount = objPlayInfo.Parties != null ? objPlayInfo.Parties.Count : objPlayInfo.MaxPartyTags;
                // This computes the same Party limit as getPlsPlaySameItemChoiceLimit, written out
                // inline.
                nMaxChoiceCount = getPlsSameItemChoiceLimit(objPlayInfo.MaxChoiceCount, objPlayInfo.MaxPartyTags, nPartyCount);
                nChoiceIndex = objPlayInfo.ChoiceIndex + objPlayInfo.MaxPartyTags;
            }
            else
            {
                return false;
            }
            // The new index is written back even when it passes the limit. A later
            // checkPlsPlaySameItem on the same PlayoutInfo therefore reports no choices left.
            objPlayInfo.ChoiceIndex = nChoiceIndex;
            if (nChoiceIndex >= nMaxChoiceCount)
            {
                return false;
            }
            // Updated is set only once paging has moved past the first page, and the grid
            // description is refreshed to show the new position.
            objPlayInfo.Updated = objPlayInfo.ChoiceIndex > 0;
            updatePlsGridItemDesc(nPlsTabNdx, nSceneNdx);
            return true;
        }

        /// <summary>
        /// Captures the item's paging-relevant fields. Event, Parties and Candidates are not filled
        /// here and stay at their defaults until set elsewhere.
        /// </summary>
        private PlayoutInfo newPlsPlayoutInfoFromItem(PlaylistItem objItem)
        {
            return new PlayoutInfo()
            {
                MaxChoiceCount = objItem.maxChoiceCount,
                Board = objItem.scene,
                ChoiceIndex = objItem.choiceIndex,
                ItemID = objItem.ID,
                ResSortType = objItem.resultsSortType,
                Contest = objItem.contest,
                ContestPlaylist = objItem.contestPlaylist
            };
        }

        /// <summary>
        /// Item ID, scene ID and maximum choice count must always match. Contest, event and contest
        /// playlist count as different only when both sides have a value and the IDs differ, so a
        /// null on either side still matches. Both objItem.scene and objPlayInfo.Board must be
        /// non-null.
        /// </summary>
        private bool isPlsPlayoutInfoSame(PlaylistItem objItem, PlayoutInfo objPlayInfo)
        {
            if (objPlayInfo.ItemID != objItem.ID || objItem.scene.ID != objPlayInfo.Board.ID || objItem.maxChoiceCount != objPlayInfo.MaxChoiceCount)
            {
                return false;
            }
            if (Board.IsTypeArea(objItem.scene))
            {
                if (objItem.contest != null && objPlayInfo.Contest != null && objItem.contest.ID != objPlayInfo.Contest.ID)
                {
                    return false;
                }
            }
            else if (Board.IsTypeParty(objItem.scene))
            {
                // && binds tighter than ||, so this is two independent tests: event mismatch, or
                // contest playlist mismatch.
                if (objItem.eventID > 0 && objPlayInfo.Event != null && objItem.eventID != objPlayInfo.Event.ID ||
                    objItem.contestPlaylist != null && objPlayInfo.ContestPlaylist != null && objItem.contestPlaylist.ID != objPlayInfo.ContestPlaylist.ID)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Stops the tab's selection-change timer and replaces the stored item and its pending
        /// database commands. Calling it again before the timer fires discards the earlier item's
        /// commands. The timer is started again even when no command was added.
        /// </summary>
        private void startPlsSelChangeTimer(int nPlsTabNdx, PlaylistItem objItem)
        {
            m_atmrPlsSelChange[nPlsTabNdx].Stop();
            m_aobjPlsSelChangeItem[nPlsTabNdx] = objItem;
            m_alstPlsSelChangeDbCmdInfos[nPlsTabNdx].Clear(); //Clear all current DB commands and add again
            DbCmdInfo objDbCmdInfo = null;
            if (Board.IsTypeArea(objItem.scene))
            {
                if (objItem.contest != null)
                {
                    if (Globals.DebugLog)
                    {
                        ErrorLog.LogDebug(string.Format("PlsSelChange: Rundown[{0}] - GetCandidatesForContest {1}", nPlsTabNdx, objItem.contest.ID));
                    }
                    objDbCmdInfo = Globals.DbMgr.GetCandidatesForContest(objItem.contest, objItem.resultsSortType);
                    // Each command is tagged with the item ID and scene type so its result can be
                    // matched to the item that requested it.
                    objDbCmdInfo.ItemID = objItem.ID;
                    objDbCmdInfo.SceneType = objItem.scene.type;
                    m_alstPlsSelChangeDbCmdInfos[nPlsTabNdx].Add(objDbCmdInfo);
                }
            }
            else if (Board.IsTypeParty(objItem.scene))
            {
                // A positive contestListID selects the contest-playlist query, which needs a
                // non-empty playlist. Otherwise a positive eventID selects the event query,
                // provided Globals.GetEvent finds the event.
                if (objItem.contestListID > 0)
                {
                    if (Globals.DebugLog)
                    {
                        ErrorLog.LogDebug(string.Format("PlsSelChange: Rundown[{0}] - GetPartiesForContestPlaylist {1}", nPlsTabNdx, objItem.contestListID));
                    }
                    if (objItem.contestPlaylist != null && objItem.contestPlaylist.items.Count > 0)
                    {
                        objDbCmdInfo = Globals.DbMgr.GetPartiesForContestPlaylist(objItem.contestPlaylist, ElectionSortOrder.ID, false, objItem.resultsSortType);
                        objDbCmdInfo.ItemID = objItem.ID;
                        objDbCmdInfo.SceneType = objItem.scene.type;
                        objDbCmdInfo.CmdType = DbCmdType.GetPartiesForContestPlaylist;
                        m_alstPlsSelChangeDbCmdInfos[nPlsTabNdx].Add(objDbCmdInfo);
                    }
                }
                else if (objItem.eventID > 0)
                {
                    if (Globals.DebugLog)
                    {
                        ErrorLog.LogDebug(string.Format("PlsSelChange: Rundown[{0}] - GetPartiesForEvent {1}", nPlsTabNdx, objItem.eventID));
                    }
                    var objEvent = Globals.GetEvent(objItem.eventID);
                    if (objEvent != null)
                    {
                        objDbCmdInfo = Globals.DbMgr.GetPartiesForEvent(objEvent, ElectionSortOrder.ID, false, objItem.resultsSortType);
                        objDbCmdInfo.ItemID = objItem.ID;
                        objDbCmdInfo.SceneType = objItem.scene.type;
                        objDbCmdInfo.CmdType = DbCmdType.GetPartiesForEvent;
                        m_alstPlsSelChangeDbCmdInfos[nPlsTabNdx].Add(objDbCmdInfo);
                    }
                }
            }
            else if (Board.IsTypeChoice(objItem.scene))
            {
                //Determine query type by scene
                var objChoices = objItem.choices;
                // At most the first five choices are queried, one GetCandidate command each. Fewer
                // choices simply produce fewer commands.
                for (int nCandIdx = 0; nCandIdx < 5; nCandIdx++)
                {
                    if (nCandIdx < objChoices.Count)
                    {
                        if (Globals.DebugLog)
                        {
                            ErrorLog.LogDebug(string.Format("PlsSelChange: Rundown[{0}] - GetCandidateForChoice", nPlsTabNdx));
                        }
                        objDbCmdInfo = Globals.DbMgr.GetCandidate(objChoices[nCandIdx].ID);
                        objDbCmdInfo.ItemID = objItem.ID;
                        objDbCmdInfo.CandidateID = objChoices[nCandIdx].ID;
                        objDbCmdInfo.SceneType = objItem.scene.type;
                        m_alstPlsSelChangeDbCmdInfos[nPlsTabNdx].Add(objDbCmdInfo);
                    }
                }
            }
            m_atmrPlsSelChange[nPlsTabNdx].Start();
        }
    }
}
