/*
 * Cues and cancels TckRdgResults playlist items, steps the contest combo past boards whose
 * candidates have no votes, fills that combo, and pages the candidate choice index; it also shows
 * and hides the TckBug, TckSponsor and TckTimer outputs and computes the timer value. Cueing runs
 * from cueTckRdgResults through refreshTckRdgResultsData to setBoardCued and the LED update. Any
 * failure there sends a cancel command through Globals.XPr3CmdEng instead. A timer refresh runs
 * calcTckTimerData to derive the time or span from Globals.TckTimerInfo, then checkTckTimerChange
 * to drop refreshes whose shown value would not change, then writes the scene. m_tsTckTimerDiff
 * and m_dtTckTimerShown hold the last pushed value and are shared by these steps; resetTckTimer
 * sets both to MinValue, so the next change check passes.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Windows.Forms;
using BLSoft;
using Chameleon.API;
using System.Threading;
using MySql.Data.MySqlClient;
using System.Reflection;
using System.Linq;
using Newtonsoft.Json;
using Telerik.WinControls.UI;
using ReaderUtils;

namespace ElectionsPlayer
{
    partial class FormMain
    {

        #region Timer Results Methods

        /// <summary>
        /// Clears the onair, cued and cueing flags, updates the LED and show button for non-preview
        /// items, then releases the cued board. The second argument to cancelCuedBoard is the
        /// inverse of bFromError, so error-driven cancels pass false.
        /// </summary>
        private void cancelCueTckRdgResultsItem(PlaylistItem objTckItem, bool bFromError = false)
        {
            if (Globals.DebugLog)
                ErrorLog.LogDebug(string.Format("Cue TckRdgResults Item [{0}:{1}] Preview={2} - {3}", objTckItem.scene.ID, objTckItem.scene.name, objTckItem.scene.isPreview, (bFromError ? "failed" : "cancelled")));
            objTckItem.scene.onair = false;
            objTckItem.scene.cued = false;
            objTckItem.scene.cueing = false;
            if (!objTckItem.scene.isPreview)
            {
                // The LED falls back to None unless the item currently held in
                // BtnTckRdgResultsShow.Tag reports on air. In that case it stays OnAir, because
                // dropping this cue does not take the other item off air.
                PlayStatus status = PlayStatus.None; 

                if (BtnTckRdgResultsShow.Tag != null)
                {
                    PlaylistItem item = BtnTckRdgResultsShow.Tag as PlaylistItem;
                    PlayStatus eStatusCode = getStatusCodeFromBoard(item.scene);
                    if (isStatusOnAir(eStatusCode))
                    {
                        status = PlayStatus.OnAir;
                    }
                }
                setLEDState(objTckItem.scene.outputType, status);
                // This method can run off the UI thread, so the button is re-enabled through the
                // marshalling helper rather than directly.
                enableTckRdgResultsShowBtn();
            }
            cancelCuedBoard(objTckItem, !bFromError);
        }

        private void enableTckRdgResultsShowBtn()
        {
            // BeginInvoke only queues the call on the UI thread and returns at once. Enabled may
            // therefore still be false right after this method returns on a worker thread.
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new MethodInvoker(() => enableTckRdgResultsShowBtn()));
            }
            else
            {
                BtnTckRdgResultsShow.Enabled = true;
            }
        }

        /// <summary>
        /// Returns true only when the item and scene exist, the data refresh succeeds and the
        /// matching scene tag is present. The scene's cancel flag is checked both before and after
        /// the refresh, so a cancel raised while the refresh ran is honoured before the board is
        /// marked cued. Those two cancel paths call cancelCueTckRdgResultsItem directly and return
        /// false without sending a command.
        /// </summary>
        private bool cueTckRdgResults(PlaylistItem objTckItem)
        {
            if (objTckItem != null)
            {
                if (objTckItem.scene != null)
                {
                    if (objTckItem.scene.cancel)
                    {
                        cancelCueTckRdgResultsItem(objTckItem);
                        return false;
                    }
                    if (refreshTckRdgResultsData(objTckItem.scene, objTckItem.scene.isPreview))
                    {
                        if (objTckItem.scene.cancel)
                        {
                            cancelCueTckRdgResultsItem(objTckItem);
                            return false;
                        }
                        // Preview items are cued from PvwSceneTag and program items from SceneTag.
                        // A null tag drops through to the cancel command at the end.
                        BLCgSceneAutoData objTckAutoData = objTckItem.scene.isPreview ? objTckItem.scene.PvwSceneTag : objTckItem.scene.SceneTag;
                        if (objTckAutoData != null)
                        {
                            if (Globals.DebugLog)
                                ErrorLog.LogDebug(string.Format("Cue TckRdgResults Item [{0}] Preview={1}", objTckItem.scene.name, objTckItem.scene.isPreview));
                            objTckAutoData.IsCued = true;
                            setBoardCued(objTckItem.scene, PlayStatus.Cued);
                            if (!objTckItem.scene.isPreview)
                            {
                                // A program cue lights the LED as Cued, or as CuedAndOnAir when
                                // the item held by the show button is already on air. This mirrors
                                // the cancel path above.
                                PlayStatus status = PlayStatus.Cued;

                                if (BtnTckRdgResultsShow.Tag != null)
                                {
                                    PlaylistItem item = BtnTckRdgResultsShow.Tag as PlaylistItem;
                                    PlayStatus eStatusCode = getStatusCodeFromBoard(item.scene);
                                    if (isStatusOnAir(eStatusCode))
                                    {
                                        status = PlayStatus.CuedAndOnAir;
                                    }
                                }
                                setLEDState(objTckItem.scene.outputType, status);
                            }
                            // After a successful cue, the continuation command
                            // ShowTckRdgResultsCont is sent with the item through
                            // Globals.XPrCmdEng.
                            Globals.XPrCmdEng.SendXPrCmd(XPrCmdType.ShowTckRdgResultsCont, new object[] { objTckItem });
                            return true;
                        }
                    }
                }
            }
            // Reached when the item or scene is null, the refresh fails or no scene tag exists.
            // The item and a true flag go to CancelCueTckRdgResultsItem through Globals.XPr3CmdEng
            // rather than being cancelled inline.
            Globals.XPr3CmdEng.SendXPrCmd(XPrCmdType.CancelCueTckRdgResultsItem, new object[] { objTckItem, true });
            return false;
        }

        /// <summary>
        /// Treats a board as having zero votes whenever there is nothing to count. That covers a
        /// null board or tag, a tag that is not a BLCgSceneDistrict, a missing or empty candidate
        /// list, and a list where no candidate has votes above 0. For example, votes {0, 0, 3}
        /// returns false at the third candidate, and {0, 0} returns true.
        /// </summary>
        private bool isTckRdgResultsZeroVotesRiding(Board objBoard)
        {
            if (objBoard == null || objBoard.SceneTag == null)
                return true;
            BLCgSceneDistrict objScene = objBoard.SceneTag as BLCgSceneDistrict;
            if (objScene == null)
                return true;
            DistrictCands objCands = objScene.CandidatesInfo;
            if (objCands == null)
                return true;
            if (objCands.Candidates == null || objCands.Candidates.Count < 1)
                return true;
            foreach (Candidate objCand in objCands.Candidates)
            {
                if (objCand.votes > 0)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// If the current board has no votes, moves the contest combo forward one entry at a time,
        /// wrapping from the last index to 0, and reloads the board until one has votes. Returns
        /// false when the walk comes back to the starting index or the combo is empty, and true
        /// otherwise. Example: 4 entries, start at 2, all zero: it tries 3, 0 and 1, then reaches 2
        /// and returns false.
        /// </summary>
        private bool skipTckRdgResultsZeroVoteRiding(Board objBoard)
        {
            bool bZeroVote = isTckRdgResultsZeroVotesRiding(objBoard);
            if (bZeroVote)
            {
                int nSelIndex = CboTckRdgResultsContest.SelectedIndex;
                bZeroVote = false;
                int nOldSelIndex = nSelIndex;
                do
                {
                    if (nOldSelIndex < CboTckRdgResultsContest.Items.Count - 1)
                    {
                        nOldSelIndex++;
                    }
                    else
                    {
                        nOldSelIndex = CboTckRdgResultsContest.Items.Count > 0 ? 0 : -1;
                    }
                    // m_bTckRdgResultsSelfChange is true only while this loop assigns
                    // SelectedIndex. This marks the selection change as coming from here rather
                    // than from the user.
                    m_bTckRdgResultsSelfChange = true;
                    CboTckRdgResultsContest.SelectedIndex = nOldSelIndex;
                    m_bTckRdgResultsSelfChange = false;
                    if (nOldSelIndex == nSelIndex || nOldSelIndex < 0)
                        return false;
                    // The old tag is dropped before the reload. If the refresh leaves it null,
                    // isTckRdgResultsZeroVotesRiding reports zero votes and the loop moves on to
                    // the next contest.
                    objBoard.SceneTag = null;
                    refreshTckRdgResultsData(objBoard, false);
                    bZeroVote = isTckRdgResultsZeroVotesRiding(objBoard);
                } while (bZeroVote);
            }
            return true;
        }
        /// <summary>
        /// Forces a full restart of the contest loop unless the selected combo entry is the very
        /// ContestInfo held in m_objTckRdgResultsCurContest, compared with ==. In either case the
        /// timer is restarted in quick mode with a 1000 ms interval.
        /// </summary>
        private void restartTckRdgResultsLoopFromCurrentContest()
        {
            bool bRestart = true;
            int nSelIndex = CboTckRdgResultsContest.SelectedIndex;
            if (nSelIndex >= 0)
            {
                // The combo's Tag holds the ContestInfo list whose indexes match the combo items,
                // as fillTckRdgResultsContestCombo stores it.
                List<ContestInfo> objConestInfos = CboTckRdgResultsContest.Tag as List<ContestInfo>;
                if (objConestInfos != null)
                {
                    if (nSelIndex < objConestInfos.Count)
                    {
                        if (m_objTckRdgResultsCurContest == objConestInfos[nSelIndex])
                        {
                            bRestart = false;
                        }
                    }
                }
            }
            m_bTckRdgResultsAllRdgRestart = bRestart;
            m_bTckRdgResultsQuickTimer = true;
            TmrTckRdgResultsTimer.Interval = 1000;
            TmrTckRdgResultsTimer.Start();
        }

        /// <summary>
        /// The alphabetical sort wins if both sort radios are checked, and None is used if neither
        /// is. Contests come from the selected event in event mode, or else from the selected
        /// contest playlist.
        /// </summary>
        private List<ContestInfo> getTckRdgResultsContests()
        {
            ElectionSortOrder order = ElectionSortOrder.None;
            if (RdoTckRdgResultsSortAlpha.IsChecked)
            {
                order = ElectionSortOrder.ALPHA;
            }
            else if (RdoTckRdgResultsSortID.IsChecked)
            {
                order = ElectionSortOrder.ID;
            }
            List<ContestInfo> objConestInfos = null;
            if (RdoTckRdgResultsEvent.IsChecked)
            {
                EventInfo evInfo = getCboEvent(CboTckRdgResultsEvent);
                objConestInfos = getContestsForEvent(evInfo, order);
            }
            else
            {
                ContestPlaylist cp = getCboContestPlaylist(CboTckRdgResultsPlaylist);
                objConestInfos = getContestsForPlaylist(cp, order);
            }
            return objConestInfos;
        }
        /// <summary>
        /// Rebuilds the contest combo and tries to keep the previous selection by contest ID. If
        /// that ID is missing, it selects the first entry. An ID of 0, meaning nothing was
        /// selected, turns matching off.
        /// </summary>
        private void fillTckRdgResultsContestCombo()
        {
            ContestInfo selCon = getCboContest(CboTckRdgResultsContest);
            int nCurrCnId = selCon != null ? selCon.ID : 0;

            List<ContestInfo> objConestInfos = getTckRdgResultsContests();
            // The list is stored in Tag before the items are added, so index i in Items always
            // pairs with objConestInfos[i]. A null list leaves Tag null, the combo empty and the
            // index at -1.
            CboTckRdgResultsContest.Tag = objConestInfos;
            CboTckRdgResultsContest.BeginUpdate();
            CboTckRdgResultsContest.Items.Clear();
            int nNewSelCon = -1;
            if (objConestInfos != null)
            {
                bool bMatchContest = nCurrCnId > 0;
                // Display names include event detail flags via bNoEvent. It is true in playlist
                // mode, or when the selected event is missing or has an ID below 1.
                bool bNoEvent = true;
                if (RdoTckRdgResultsEvent.IsChecked)
                {
                    EventInfo evInfo = getCboEvent(CboTckRdgResultsEvent);
                    bNoEvent = (evInfo == null || evInfo.ID < 1);
                }
                for (int nI = 0; nI < objConestInfos.Count; nI++)
                {
                    ContestInfo cnInfo = objConestInfos[nI];
                    string displayName = ContestInfo.MakeComboBoxDisplayName(cnInfo, bNoEvent, false);
                    CboTckRdgResultsContest.Items.Add(displayName);
                    // Only the first entry with a matching ID is kept, in case the same contest
                    // appears twice.
                    if (nNewSelCon < 0 && bMatchContest && nCurrCnId == objConestInfos[nI].ID)
                    {
                        nNewSelCon = nI;
                    }
                }
            }
            if (nNewSelCon < 0 && objConestInfos != null && objConestInfos.Count > 0)
            {
                nNewSelCon = 0;
            }
            // An empty but non-null list shows a placeholder text, and the selection is set to -1.
            if (objConestInfos != null && objConestInfos.Count < 1)
            {
                CboTckRdgResultsContest.Text = @"<None available>";
            }
            CboTckRdgResultsContest.SelectedIndex = nNewSelCon;
            CboTckRdgResultsContest.EndUpdate();
        }
        /// <summary>
        /// Returns true while the current choice index is still below the limit for this board. It
        /// returns false when there is no play info or when the play info belongs to another board.
        /// The candidate count comes from CandidatesVisible when present, then from Candidates,
        /// then from the board's own candidates value.
        /// </summary>
        private bool checkTckRdgResultsChoiceIndex(Board objBoard)
        {
            if (m_objTckRdgResultsPlayInfo == null) return false;
            if (objBoard.ID != m_objTckRdgResultsPlayInfo.Board.ID) return false;
            List<Candidate> objCands = m_objTckRdgResultsPlayInfo.CandidatesVisible != null ? m_objTckRdgResultsPlayInfo.CandidatesVisible : m_objTckRdgResultsPlayInfo.Candidates;
            int nCandsCount = objCands != null ? objCands.Count : objBoard.candidates;

            // The max choice count is recomputed on every check from the global show-type
            // settings. Setting changes therefore apply without rebuilding the play info.
            m_objTckRdgResultsPlayInfo.MaxChoiceCount = Globals.GetMaxChoiceCount(Globals.TckRdgResultsCandsShowType, Globals.TckRdgResultsCandsShowMaxCand);
            int nMaxChoices = getPlsSameItemChoiceLimit(m_objTckRdgResultsPlayInfo.MaxChoiceCount, objBoard.candidates, nCandsCount);

            if (m_objTckRdgResultsPlayInfo.ChoiceIndex >= nMaxChoices) return false;
            return true;
        }
        /// <summary>
        /// Advances ChoiceIndex by one page, the board's candidates value, and returns false only
        /// when the limit is reached and bLoop is false. With bLoop, reaching the limit wraps the
        /// index to 0. Example: page 5, limit 12: 0 → 5 → 10 → 15 reaches the limit and becomes 0,
        /// or the method returns false. The count here uses Candidates, not CandidatesVisible.
        /// </summary>
        private bool updateTckRdgResultsChoiceIndex(Board objBoard, bool bLoop = false)
        {
            if (m_objTckRdgResultsPlayInfo == null) return false;
            bool bNextContest = true;
            int nCandsCount = m_objTckRdgResultsPlayInfo.Candidates != null ? m_objTckRdgResultsPlayInfo.Candidates.Count : objBoard.candidates;

            m_objTckRdgResultsPlayInfo.MaxChoiceCount = Globals.GetMaxChoiceCount(Globals.TckRdgResultsCandsShowType, Globals.TckRdgResultsCandsShowMaxCand);
            int nMaxChoices = getPlsSameItemChoiceLimit(m_objTckRdgResultsPlayInfo.MaxChoiceCount, objBoard.candidates, nCandsCount);

            m_objTckRdgResultsPlayInfo.ChoiceIndex += objBoard.candidates;
            if (m_objTckRdgResultsPlayInfo.ChoiceIndex >= nMaxChoices)
            {
                if (bLoop)
                    m_objTckRdgResultsPlayInfo.ChoiceIndex = 0;
                else
                    bNextContest = false;
            }
            return bNextContest;
        }
        /// <summary>
        /// Index 0 in the scene combo means no scene is selected, so nothing is shown. The Clear
        /// button acts as the preview button and the Show button as the program one.
        /// </summary>
        private bool showTckBug(bool bPreview)
        {
            if (CboTckBugScene.SelectedIndex > 0)
            {
                RadButton btnActive = bPreview ? BtnTckBugClear : BtnTckBugShow;
                refreshTckBugData(bPreview);
                // On program output with TckBkgAutoShow, the background is shown first through its
                // click handler, unless its show button already holds an item.
                if (!bPreview && Globals.TckBkgAutoShow)
                {
                    if (BtnTckBkgShow.Tag == null)
                        BtnTckBkgShow_Click(null, null);
                }
                // The board is fetched again from the combo rather than taken from
                // refreshTckBugData. The refresh result is not checked.
                Board objBoard = getBoardFromCombo(CboTckBugScene, false, OutputSceneType.TckBug);
                if (objBoard == null) return false;
                showOutputItem(btnActive, objBoard, (Board)null, bPreview, false, false);
                return true;
            }
            return false;
        }
        private void hideTckBug(bool bPreview)
        {
            RadButton btnActive = bPreview ? BtnTckBugClear : BtnTckBugShow;
            hideOutputItem(btnActive, bPreview);
        }

        private Board refreshTckBugData(bool bPreview)
        {
            // Returns null for no selected scene, for a preview request while preview is disabled,
            // or when the scene tags cannot be filled.
            if (CboTckBugScene.SelectedIndex < 1 || (!Globals.EnablePreview && bPreview))
                return null;

            Board objBoard = getBoardFromCombo(CboTckBugScene, false, OutputSceneType.TckBug);
            if (fillSceneTags(objBoard, bPreview) == null)
                return null;
            return objBoard;
        }
        /// <summary>
        /// Follows the same show sequence as showTckBug, but for the sponsor combo and its buttons.
        /// </summary>
        private bool showTckSponsor(bool bPreview)
        {
            if (CboTckSponsorScene.SelectedIndex > 0)
            {
                RadButton btnActive = bPreview ? BtnTckSponsorClear : BtnTckSponsorShow;
                refreshTckSponsorData(bPreview);
                if (!bPreview && Globals.TckBkgAutoShow)
                {
                    if (BtnTckBkgShow.Tag == null)
                        BtnTckBkgShow_Click(null, null);
                }
                Board objBoard = getBoardFromCombo(CboTckSponsorScene, false, OutputSceneType.TckSponsor);
                if (objBoard == null) return false;
                showOutputItem(btnActive, objBoard, (Board)null, bPreview, false, false);
                return true;
            }
            return false;
        }
        private void hideTckSponsor(bool bPreview)
        {
            RadButton btnActive = bPreview ? BtnTckSponsorClear : BtnTckSponsorShow;
            hideOutputItem(btnActive, bPreview);
        }

        private Board refreshTckSponsorData(bool bPreview)
        {
            if (CboTckSponsorScene.SelectedIndex < 1 || (!Globals.EnablePreview && bPreview))
                return null;

            Board objBoard = getBoardFromCombo(CboTckSponsorScene, false, OutputSceneType.TckSponsor);
            BLCgSceneAutoData objScene = fillSceneTags(objBoard, bPreview);
            if (objScene == null)
                return null;
            // Boards of type "Other" also get UpdateSceneData(null) once their tags are filled.
            // The cast relies on fillSceneTags producing a BLWebSceneOther for that type.
            if (objBoard.type.IsType("Other"))
            {
                ((BLWebSceneOther)objScene).UpdateSceneData(null);
            }
            return objBoard;
        }
        /// <summary>
        /// Shows the timer board. For a user putting it on air, it first decides whether to reset
        /// or resume the timer and whether it should run. Preview and automatic calls skip those
        /// decisions.
        /// </summary>
        private bool showTckTimer(bool bPreview, bool bUserAction = false)
        {
            if (CboTckTimerScene.SelectedIndex > 0)
            {
                RadButton btnActive = bPreview ? BtnTckTimerClear : BtnTckTimerShow;
                Board objBoard = getBoardFromCombo(CboTckTimerScene, true, OutputSceneType.TckTimer);
                if (objBoard == null) return false;

                bool bTimerRun = false;
                if (!bPreview && bUserAction)
                {
                    bool bCountTimer = Globals.TckTimerInfo.Type == TimerType.CountdownTimer ||
                                        Globals.TckTimerInfo.Type == TimerType.CountupTimer;

                    // A reset happens when the reset trigger is OnOnAir and the timer is not
                    // already on air (button Tag null), or when a count timer has never started
                    // (CurrentStartTime is MinValue). Otherwise a paused count timer is resumed.
                    if ((Globals.TckTimerInfo.ResetTrigger == TimerInfo.TriggerType.OnOnAir && btnActive.Tag == null) ||
                            (Globals.TckTimerInfo.CurrentStartTime == DateTime.MinValue && bCountTimer))
                    {
                        resetTckTimer();
                    }
                    else if (Globals.TckTimerInfo.IsPaused && bCountTimer)
                    {
                        resumeTckCountTimers();
                    }
                    // The timer runs after showing only for an OnOnAir start trigger or for the
                    // clock and undefined types. Other cases go on air paused.
                    if (Globals.TckTimerInfo.StartTrigger == TimerInfo.TriggerType.OnOnAir ||
                            Globals.TckTimerInfo.Type == TimerType.ClockTime ||
                            Globals.TckTimerInfo.Type == TimerType.Undefined)
                    {
                        bTimerRun = true;
                    }
                    if (Globals.DebugLog)
                        ErrorLog.LogDebug(string.Format("+++ ShowTckTimer[{0}] Paused={1} Start='{2}' End='{3}'", Globals.GetEnumDescription(Globals.TckTimerInfo.Type), Globals.TckTimerInfo.IsPaused, Globals.TckTimerInfo.StartAt, Globals.TckTimerInfo.EndAt));
                }
                // The change check runs only for automatic program refreshes, so user actions and
                // previews always push a fresh value.
                if (!refreshTckTimerData(objBoard, bPreview, !bPreview && !bUserAction))
                    return false;
                if (!bPreview && Globals.TckBkgAutoShow)
                {
                    if (BtnTckBkgShow.Tag == null)
                        BtnTckBkgShow_Click(null, null);
                }

                PlaylistItem pItem = new PlaylistItem()
                {
                    scene = objBoard,
                    backgroundScene = null
                };

                // IsPaused and the run state are set only if showOutputItem reports success. A
                // failed show still returns true because a scene was selected.
                if (showOutputItem(btnActive, pItem, bPreview, false, (!bUserAction && !Globals.DebugLogTimers)))
                {
                    Globals.TckTimerInfo.IsPaused = !bTimerRun;
                    if (bTimerRun)
                    {
                        startTckTimerItem(pItem);
                    }
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// On program output, cancels the on-air timer item and stops its updates. For user actions
        /// it then either resets the timer (OnOffAir reset trigger) or pauses a count timer
        /// (OnOffAir stop trigger), with the reset taking precedence.
        /// </summary>
        private void hideTckTimer(bool bPreview, bool bUserAction = false)
        {
            RadButton btnActive = bPreview ? BtnTckTimerClear : BtnTckTimerShow;
            if (!bPreview)
            {
                if (btnActive.Tag is PlaylistItem pItem)
                {
                    pItem.scene.cancel = true;
                    stopTckTimerItem(pItem);
                }
                if (bUserAction)
                {
                    if (Globals.TckTimerInfo.ResetTrigger == TimerInfo.TriggerType.OnOffAir)
                    {
                        resetTckTimer();
                    }
                    else if (Globals.TckTimerInfo.StopTrigger == TimerInfo.TriggerType.OnOffAir &&
                                (Globals.TckTimerInfo.Type == TimerType.CountdownTimer || Globals.TckTimerInfo.Type == TimerType.CountupTimer))
                    {
                        Globals.TckTimerInfo.IsPaused = true;
                    }
                }
            }
            hideOutputItem(btnActive, bPreview, (!bUserAction && !Globals.DebugLogTimers));
            if (Globals.DebugLog)
                ErrorLog.LogDebug("HideTckTimer: Done");
        }
        /// <summary>
        /// Hides the timer board directly through its WebCG manager, but only while BtnTckTimerShow
        /// holds no item. It returns without action when no manager exists, and hides only if
        /// AddBoardToDict succeeds.
        /// </summary>
        private void hideTckTimerDelayed(PlaylistItem objItem)
        {
            if (BtnTckTimerShow.Tag == null)
            {
                OutputSceneType oType = OutputSceneType.TckTimer;
                WebCG objWebCG = getCGMgr(oType, false);
                if (objWebCG == null) return;
                if (objWebCG.AddBoardToDict(oType, objItem.scene, false, true, !Globals.DebugLogTimers))
                {
                    objWebCG.HideBoard(objItem.scene, false, false, !Globals.DebugLogTimers);
                }
            }
        }

        /// <summary>
        /// Last span pushed to the timer scene. MinValue means nothing has been pushed since the
        /// last reset, which makes the next change check pass.
        /// </summary>
        TimeSpan m_tsTckTimerDiff = TimeSpan.MinValue;

        /// <summary>
        /// Reports whether the previously pushed span has already reached the end, so further
        /// refreshes are skipped. For a countdown, the end is EndAt's time of day when set and
        /// otherwise the caller's 0. For example, EndAt 00:00:10 with 00:00:09 last shown counts as
        /// passed. The end values are returned through the ref parameters for the caller.
        /// </summary>
        private bool checkTckTimerIsPassedEnd(TimeSpan tsDiff, ref int nEndTotalSecs, ref long nEndTicks)
        {
            bool bCurDiffPassedEnd = false;

            switch (Globals.TckTimerInfo.Type)
            {
                default:
                    break;
                case TimerType.CountdownTimer:
                    if (Globals.TckTimerInfo.EndAt > DateTime.MinValue)
                    {
                        nEndTicks = Globals.TckTimerInfo.EndAt.TimeOfDay.Ticks;
                        nEndTotalSecs = (int)Globals.TckTimerInfo.EndAt.TimeOfDay.TotalSeconds;
                    }
                    bCurDiffPassedEnd = m_tsTckTimerDiff > TimeSpan.MinValue && m_tsTckTimerDiff.Ticks <= nEndTicks;
                    break;
                // A count-up timer only has an end when UseEndTime is set. It counts as passed
                // once the last shown span reaches or exceeds EndAt's time of day.
                case TimerType.CountupTimer:
                    if (Globals.TckTimerInfo.UseEndTime)
                    {
                        nEndTicks = Globals.TckTimerInfo.EndAt.TimeOfDay.Ticks;
                        nEndTotalSecs = (int)Globals.TckTimerInfo.EndAt.TimeOfDay.TotalSeconds;
                        bCurDiffPassedEnd = m_tsTckTimerDiff > TimeSpan.MinValue && m_tsTckTimerDiff.Ticks >= nEndTicks;
                    }
                    break;
                // Counting down to a clock time ends at zero, which is where calcTckTimerData
                // clamps it.
                case TimerType.CountdownToClock:
                    bCurDiffPassedEnd = m_tsTckTimerDiff > TimeSpan.MinValue && m_tsTckTimerDiff.Ticks <= 0;
                    break;
            }
            if (bCurDiffPassedEnd && Globals.DebugLogTimers)
                ErrorLog.LogDebug("--- RefreshTckTimerData: Ignored, Passed End - CurDiff='" + tsDiff.ToString(@"hh\:mm\:ss\.fff") +
                                    "' PrvDiff='" + m_tsTckTimerDiff.ToString(@"hh\:mm\:ss\.fff") + "'");
            return bCurDiffPassedEnd;
        }
        /// <summary>
        /// Two spans count as the same output when their whole seconds match after adding 0.1 s.
        /// For example, 4.95 s and 5.02 s both give 5, while 4.85 s gives 4.
        /// </summary>
        private bool checkTckTimerIsSameOutput(TimeSpan tsDiff, TimerType eTimerType)
        {
            if ((int)(tsDiff.TotalSeconds + 0.1) == (int)(m_tsTckTimerDiff.TotalSeconds + 0.1))
            {
                if (Globals.DebugLogTimers)
                    ErrorLog.LogDebug("--- RefreshTckTimerData: Ignored, Output unchanged - CurDiff='" + tsDiff.ToString(@"hh\:mm\:ss\.fff") +
                                "' PrvDiff='" + m_tsTckTimerDiff.ToString(@"hh\:mm\:ss\.fff") + "'");
                return true;
            }
            return false;
        }
        /// <summary>
        /// Returns true when the shown clock value would change, the opposite sense of
        /// checkTckTimerIsSameOutput. It returns false when the date, hour, minute and second all
        /// match the last shown time.
        /// </summary>
        private bool checkTckTimerClockOutput(DateTime dtNow)
        {
            if (dtNow.Second == m_dtTckTimerShown.Second &&
                dtNow.Minute == m_dtTckTimerShown.Minute &&
                dtNow.Hour == m_dtTckTimerShown.Hour &&
                dtNow.Date == m_dtTckTimerShown.Date)
            {
                if (Globals.DebugLogTimers)
                    ErrorLog.LogDebug("--- RefreshTckTimerData: Ignored, Output unchanged - CurTime='" + dtNow.ToString(@"yyyy-MM-dd hh:mm:ss.fff tt") +
                                "' PrvTime='" + m_dtTckTimerShown.ToString(@"yyyy-MM-dd hh:mm:ss.fff tt") + "'");
                return false;
            }
            return true;
        }
        /// <summary>
        /// Returns true when a refresh should be pushed. For the clock type, the second must differ
        /// from the last shown time and at least 0.3 s must have passed. For span types, nothing is
        /// pushed past the end or within the same whole second. Smaller moves are also filtered to
        /// avoid jitter.
        /// </summary>
        private bool checkTckTimerChange(TimeSpan tsDiff, DateTime dtNow)
        {
            TimeSpan tsChange = TimeSpan.Zero;
            if (Globals.TckTimerInfo.Type == TimerType.ClockTime)
            {
                if (m_dtTckTimerShown > DateTime.MinValue)
                {
                    if (!checkTckTimerClockOutput(dtNow))
                        return false;

                    tsChange = new TimeSpan(dtNow.Ticks - m_dtTckTimerShown.Ticks);
                    if (tsChange.TotalSeconds < 0.3)
                    {
                        if (Globals.DebugLogTimers)
                            ErrorLog.LogDebug("--- RefreshTckTimerData: Ignored - CurTime='" + dtNow.ToString(@"yyyy-MM-dd hh:mm:ss.fff tt") +
                                            "' PrvTime='" + m_dtTckTimerShown.ToString(@"yyyy-MM-dd hh:mm:ss.fff tt") +
                                            "' Change='" + tsChange.ToString(@"hh\:mm\:ss\.fff") + "'");
                        return false;
                    }
                }
            }
            else if (m_tsTckTimerDiff > TimeSpan.MinValue)
            {
                int nEndTotalSecs = 0;
                long nEndTicks = 0;

                if (checkTckTimerIsPassedEnd(tsDiff, ref nEndTotalSecs, ref nEndTicks))
                    return false;
                if (checkTckTimerIsSameOutput(tsDiff, Globals.TckTimerInfo.Type))
                {
                    // When the value is unchanged but already at or beyond the end, the stored
                    // span is still updated. On the next call checkTckTimerIsPassedEnd then sees
                    // the end and stops refreshes.
                    if (((Globals.TckTimerInfo.Type == TimerType.CountdownTimer || Globals.TckTimerInfo.Type == TimerType.Undefined) &&
                            (int)tsDiff.TotalSeconds <= nEndTotalSecs) ||
                        (Globals.TckTimerInfo.Type == TimerType.CountupTimer && Globals.TckTimerInfo.HasValidEndAtTime() &&
                            (int)tsDiff.TotalSeconds >= nEndTotalSecs))
                    {
                        m_tsTckTimerDiff = tsDiff;
                    }
                    return false;
                }
                TimeSpan tsOldDiff = m_tsTckTimerDiff;
                bool bIgnoreChange = false;

                if (Globals.TckTimerInfo.Type == TimerType.CountdownTimer || Globals.TckTimerInfo.Type == TimerType.Undefined)
                {
                    // For countdowns the change is previous minus current, and an upward move
                    // counts as 0. Example: previous 10.050 s, current 9.400 s gives a 0.65 s
                    // change. The current value has 400 ms past the second and the change is under
                    // 0.9 s, so it is ignored.
                    tsChange = (tsDiff.Ticks <= m_tsTckTimerDiff.Ticks ?
                                        new TimeSpan(m_tsTckTimerDiff.Ticks - tsDiff.Ticks) :
                                        TimeSpan.Zero);
                    if (tsChange.TotalSeconds < 0.3 || (tsDiff.Milliseconds > 100 && tsChange.TotalSeconds < 0.9))
                    {
                        bIgnoreChange = true;
                        // During an ignored countdown change, the stored span is advanced only
                        // once it is at or below the end ticks. The jitter filter therefore cannot
                        // hide the final value.
                        if (tsDiff.Ticks <= nEndTicks)
                        {
                            m_tsTckTimerDiff = tsDiff;
                        }
                    }
                }
                else if (Globals.TckTimerInfo.Type == TimerType.CountupTimer)
                {

                    // For count-up timers the change is current minus previous, with a backward
                    // move counting as 0. Moves under 0.3 s are ignored.
                    tsChange = (tsDiff.Ticks >= m_tsTckTimerDiff.Ticks ?
                                        new TimeSpan(tsDiff.Ticks - m_tsTckTimerDiff.Ticks) :
                                        TimeSpan.Zero);
                    bIgnoreChange = tsChange.TotalSeconds < 0.3;
                }
                if (bIgnoreChange)
                {
                    if (Globals.DebugLogTimers)
                        ErrorLog.LogDebug("--- RefreshTckTimerData: Ignored - CurDiff='" + tsDiff.ToString(@"hh\:mm\:ss\.fff") +
                                        "' PrvDiff='" + tsOldDiff.ToString(@"hh\:mm\:ss\.fff") +
                                        "' Change='" + tsChange.ToString(@"hh\:mm\:ss\.fff") + "'");
                    return false;
                }
                if (Globals.DebugLogTimers)
                    ErrorLog.LogDebug("~~~ RefreshTckTimerData: CurDiff='" + tsDiff.ToString(@"hh\:mm\:ss\.fff") +
                                "' PrvDiff='" + tsOldDiff.ToString(@"hh\:mm\:ss\.fff") +
                                "' Change='" + tsChange.ToString(@"hh\:mm\:ss\.fff") + "'");
            }
            return true;
        }
        /// <summary>
        /// Derives the current output from Globals.TckTimerInfo. dtNow is the current time, shifted
        /// for the clock type. tsDiff is the span to display, or for the clock type the change
        /// since the last shown time. Types not listed leave tsDiff at zero.
        /// </summary>
        private void calcTckTimerData(out DateTime dtNow, out TimeSpan tsDiff)
        {
            dtNow = DateTime.Now;
            tsDiff = TimeSpan.Zero;
            switch (Globals.TckTimerInfo.Type)
            {
                default:
                    break;
                // A started countdown shows the time left to CurrentStopTime plus EndAt's time of
                // day. Example: StartAt 5:00 and EndAt 1:00 give a stop 4 minutes after start, so
                // one minute in it shows 3:00 + 1:00 = 4:00. After the stop it holds at EndAt.
                // Before starting it shows StartAt.
                case TimerType.CountdownTimer:
                    if (Globals.TckTimerInfo.CurrentStartTime > DateTime.MinValue)
                    {
                        if (dtNow < Globals.TckTimerInfo.CurrentStopTime)
                        {
                            tsDiff = new TimeSpan(Globals.TckTimerInfo.CurrentStopTime.Ticks - dtNow.Ticks);
                            if (Globals.TckTimerInfo.HasValidEndAtTime())
                                tsDiff = tsDiff.Add(new TimeSpan(Globals.TckTimerInfo.EndAt.TimeOfDay.Ticks));
                        }
                        else if (Globals.TckTimerInfo.HasValidEndAtTime())
                            tsDiff = new TimeSpan(Globals.TckTimerInfo.EndAt.TimeOfDay.Ticks);
                    }
                    else
                    {
                        tsDiff = new TimeSpan(Globals.TckTimerInfo.StartAt.TimeOfDay.Ticks);
                    }
                    break;
                // A started count-up shows elapsed time plus StartAt's time of day. Example:
                // StartAt 0:30 and EndAt 2:00 give a stop 90 s after start, so at 60 s it shows
                // 1:30 and after the stop 2:00. A clock earlier than CurrentStartTime leaves zero.
                case TimerType.CountupTimer:
                    if (Globals.TckTimerInfo.CurrentStartTime > DateTime.MinValue)
                    {
                        if (dtNow >= Globals.TckTimerInfo.CurrentStartTime)
                        {
                            if (!Globals.TckTimerInfo.HasValidEndAtTime())
                            {
                                tsDiff = new TimeSpan((dtNow.Ticks - Globals.TckTimerInfo.CurrentStartTime.Ticks));
                                if (Globals.TckTimerInfo.StartAt > DateTime.MinValue)
                                    tsDiff = new TimeSpan(tsDiff.Ticks + Globals.TckTimerInfo.StartAt.TimeOfDay.Ticks);
                            }
                            else
                            {
                                if (dtNow < Globals.TckTimerInfo.CurrentStopTime)
                                {
                                    tsDiff = new TimeSpan((dtNow.Ticks - Globals.TckTimerInfo.CurrentStartTime.Ticks));
                                    if (Globals.TckTimerInfo.StartAt > DateTime.MinValue)
                                        tsDiff = new TimeSpan(tsDiff.Ticks + Globals.TckTimerInfo.StartAt.TimeOfDay.Ticks);
                                }
                                else
                                    tsDiff = new TimeSpan(Globals.TckTimerInfo.EndAt.TimeOfDay.Ticks);
                            }
                        }
                    }
                    else
                    {
                        tsDiff = new TimeSpan(Globals.TckTimerInfo.StartAt.TimeOfDay.Ticks);
                    }
                    break;
                // Counts down to the full EndAt date and time, and stays at zero once it has
                // passed.
                case TimerType.CountdownToClock:
                    if (dtNow < Globals.TckTimerInfo.EndAt)
                    {
                        tsDiff = new TimeSpan(Globals.TckTimerInfo.EndAt.Ticks - dtNow.Ticks);
                    }
                    break;
                // The clock type shifts the current time by StartAt's time of day, backwards when
                // NegativeOffset is set. For example, an offset of 01:00:00 with NegativeOffset
                // shows one hour earlier.
                case TimerType.ClockTime:
                    if (Globals.TckTimerInfo.StartAt > DateTime.MinValue)
                    {
                        long nTicks = Globals.TckTimerInfo.StartAt.TimeOfDay.Ticks;
                        if (Globals.TckTimerInfo.NegativeOffset)
                            nTicks = -nTicks;
                        dtNow = dtNow.AddTicks(nTicks);
                    }
                    if (m_dtTckTimerShown > DateTime.MinValue)
                        tsDiff = new TimeSpan(dtNow.Ticks - m_dtTckTimerShown.Ticks);
                    break;
            }
        }

        /// <summary>
        /// Pushes the current timer value to the board's scene. It returns false for a null or
        /// non-timer board, a failed change check when one is requested, or scene tags that cannot
        /// be filled. The last value is recorded before the scene is filled.
        /// </summary>
        private bool refreshTckTimerData(Board objBoard, bool bPreview, bool bCheckForChange = true)
        {
            if (objBoard == null) return false;
            if (!Board.IsTypeTimer(objBoard)) return false;

            DateTime dtNow;
            TimeSpan tsDiff;
            calcTckTimerData(out dtNow, out tsDiff);
            if (bCheckForChange)
            {
                if (!checkTckTimerChange(tsDiff, dtNow))
                    return false;
            }

            m_tsTckTimerDiff = tsDiff;
            m_dtTckTimerShown = dtNow;

            if (Globals.TckTimerInfo.Type != TimerType.ClockTime)
            {
                // For span types, a fraction of 900 ms or more rounds up to the next whole second,
                // carrying into minutes and hours. For example, 00:00:59.950 becomes 00:01:00 and
                // 00:59:59.900 becomes 01:00:00. The rebuilt span has no fraction.
                if (tsDiff.Milliseconds >= 900)
                {
                    int nHH = tsDiff.Hours;
                    int nMM = tsDiff.Minutes;
                    int nSS = tsDiff.Seconds + 1;
                    if (nSS >= 60)
                    {
                        nSS = 0;
                        nMM++;
                        if (nMM >= 60)
                        {
                            nMM = 0;
                            nHH++;
                        }
                    }
                    tsDiff = new TimeSpan(nHH, nMM, nSS);
                }
            }
            // The fourth fillSceneTags argument is true only for change-checked refreshes made
            // without timer debug logging.
            bool bNoThrottle = !bCheckForChange || Globals.DebugLogTimers;
            BLCgSceneAutoData objScene = fillSceneTags(objBoard, bPreview, true, !bNoThrottle);
            if (objScene == null)
                return false;
            // The cast relies on the Board.IsTypeTimer check above, with fillSceneTags producing a
            // BLWebSceneTimer for timer boards.
            BLWebSceneTimer objTimer = (BLWebSceneTimer)objScene;
            // The clock type sends the shifted date and time, and every other type sends the span.
            TimerOutput objOut = new TimerOutput() { TimerType = Globals.TckTimerInfo.Type };
            if (Globals.TckTimerInfo.Type == TimerType.ClockTime)
            {
                objOut.OutputDateTime = dtNow;
            }
            else
            {
                objOut.OutputTimeSpan = tsDiff;
            }

            objTimer.UpdateSceneData(objOut);

            showTckTimerLabel(dtNow, tsDiff);

            if (Globals.DebugLogTimers)
            {
                if (Globals.TckTimerInfo.Type == TimerType.ClockTime)
                    ErrorLog.LogDebug("*** RefreshTckTimerData: Time='" + dtNow.ToString(@"yyyy-MM-dd hh:mm:ss.fff") +
                                    "' Diff='" + tsDiff.ToString(@"hh\:mm\:ss\.fff") + "'");
                else
                    ErrorLog.LogDebug("*** RefreshTckTimerData: Diff='" + tsDiff.ToString(@"hh\:mm\:ss\.fff") +
                                    "' CurStart='" + Globals.TckTimerInfo.CurrentStartTime.ToString(@"yyyy-MM-dd hh:mm:ss.fff") +
                                    "' CurEnd='" + Globals.TckTimerInfo.CurrentStopTime.ToString(@"yyyy-MM-dd hh:mm:ss.fff") + "'");
            }
            return true;
        }

        /// <summary>
        /// Clears the last shown values so the next refresh always passes the change check, then
        /// sets the run window from now. A countdown stops after StartAt minus EndAt, as time of
        /// day. A count-up stops after EndAt minus StartAt, or at MinValue with no valid end.
        /// Undefined stops 1 s after EndAt. Other types keep their start and stop times.
        /// </summary>
        private void resetTckTimer()
        {
            m_tsTckTimerDiff = TimeSpan.MinValue;
            m_dtTckTimerShown = DateTime.MinValue;
            if (Globals.TckTimerInfo.Type == TimerType.CountdownTimer)
            {
                long nStartEndTicks = Globals.TckTimerInfo.StartAt.TimeOfDay.Ticks;
                if (Globals.TckTimerInfo.HasValidEndAtTime())
                    nStartEndTicks = nStartEndTicks - Globals.TckTimerInfo.EndAt.TimeOfDay.Ticks;

                Globals.TckTimerInfo.CurrentStartTime = DateTime.Now;
                Globals.TckTimerInfo.CurrentStopTime = Globals.TckTimerInfo.CurrentStartTime.AddTicks(nStartEndTicks);
            }
            else if (Globals.TckTimerInfo.Type == TimerType.CountupTimer)
            {
                Globals.TckTimerInfo.CurrentStartTime = DateTime.Now;
                Globals.TckTimerInfo.CurrentStopTime = DateTime.MinValue;
                if (Globals.TckTimerInfo.HasValidEndAtTime())
                {
                    long nEndStartTicks = Globals.TckTimerInfo.EndAt.TimeOfDay.Ticks - Globals.TckTimerInfo.StartAt.TimeOfDay.Ticks;
                    Globals.TckTimerInfo.CurrentStopTime = Globals.TckTimerInfo.CurrentStartTime.AddTicks(nEndStartTicks);
                }
            }
            else if (Globals.TckTimerInfo.Type == TimerType.Undefined)
            {
                Globals.TckTimerInfo.CurrentStartTime = DateTime.Now;
                Globals.TckTimerInfo.CurrentStopTime = Globals.TckTimerInfo.EndAt.AddMilliseconds(1000);
            }
        }
       
        #endregion
    }
}
