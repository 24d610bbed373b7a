/*
 * Drives the scene playout controls of the main form. A Take, Preview or Cue click goes through
 * showSceneAsync, which marks the chosen board as cueing, sets the LED and queues a cue command.
 * cueScnItem then refreshes the scene data and, unless the item was cancelled or is cue-only,
 * sends a continuation command that ends up in showSceneCont or showScenePvwCont on the UI thread.
 * The Tag of each button holds the item last taken, previewed or cued, and form fields track the
 * pending items until their continuation runs. The rest loads contests, candidates and parties
 * through pooled database instances and fills and reads the scene and contest combos. It also
 * steps the choice index that pages candidates or parties across repeated takes, and two timers
 * drive auto-update and the all-contests loop.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

using MySql.Data;
using MySql.Data.MySqlClient;

using Telerik.WinControls;
using Telerik.WinControls.UI;
using Telerik.WinControls.UI.Docking;

using BLSoft;
using ReaderUtils;
using Newtonsoft.Json;
using SocketMessaging;
using Chameleon.API;


namespace ElectionsPlayer
{
    public partial class FormMain : Telerik.WinControls.UI.RadForm
    {
        #region SceneScene Controls Methods

        /// <summary>
        /// Runs the cue stage for an item built by showSceneAsync. The cancel flag is checked
        /// before refreshScnData and again after it, because a cancel can be set while the refresh
        /// runs. Either cancel hands off to cancelCueScnItem and returns false. On success it marks
        /// the scene data as cued and sets the board status and LED. It then re-enables the Cue
        /// button for cue-only items, or sends the program or preview show continuation. Failures
        /// that reach the end send CancelCueScnItem instead.
        /// </summary>
        private bool cueScnItem(PlaylistItem objScnItem)
        {
            if (objScnItem != null && objScnItem.scene != null)
            {
                if (objScnItem.scene.cancel)
                {
                    cancelCueScnItem(objScnItem, false);
                    return false;
                }

                // Re-enables the Cue or Preview button up front. The Take button is not re-enabled
                // here; showSceneCont does that.
                if (objScnItem.scene.cueOnly)
                {
                    enableSceneBtn(PlayoutType.CueOnly);
                }
                else if (objScnItem.scene.isPreview)
                {
                    enableSceneBtn(PlayoutType.Preview);
                }

                // The preview flag also picks which scene data object is read next: PvwSceneTag
                // for preview items, SceneTag for program and cue-only items.
                if (refreshScnData(objScnItem.scene.isPreview, objScnItem.scene))
                {
                    BLCgSceneAutoData curSceneData = objScnItem.scene.isPreview ? objScnItem.scene.PvwSceneTag : objScnItem.scene.SceneTag;
                    if (objScnItem.scene.cancel)
                    {
                        cancelCueScnItem(objScnItem, false);
                        return false;
                    }

                    if (curSceneData != null)
                    {   // Cue Scene
                        if (Globals.DebugLog)
                        {
                            ErrorLog.LogDebug(String.Format("Cue Scene Item [{0}:{1}] Preview={2} CueOnly={3}", objScnItem.scene.ID, objScnItem.scene.name, objScnItem.scene.isPreview, objScnItem.scene.cueOnly));
                        }

                        // Marks the data cued before any show command is sent. The board status
                        // moves from the Cueing set in showSceneAsync to Cued.
                        curSceneData.IsCued = true;
                        setBoardCued(objScnItem.scene, PlayStatus.Cued);

                        // Set Output Cued LED State (ok if PvwOnly)
                        if (!objScnItem.scene.isPreview)
                        {
                            // The LED shows plain Cued unless the item held on the Take button is
                            // still on air, in which case it shows both states at once. Preview
                            // items skip this block, so the program LED is left as it was.
                            PlayStatus eScnPlayStatus = PlayStatus.Cued;
                            if (BtnScnTake.Tag != null)
                            {
                                PlaylistItem objTakeScnItem = BtnScnTake.Tag as PlaylistItem;
                                PlayStatus eStatus = getStatusCodeFromBoard(objTakeScnItem.scene);
                                if (isStatusOnAir(eStatus))
                                {   // A Take Item is active, so set new LED display to indicate both are active...
                                    eScnPlayStatus = PlayStatus.CuedAndOnAir;
                                }
                            }
                            setLEDState(objScnItem.scene.outputType, eScnPlayStatus);
                        }

                        // Cue-only items stop here, left cued with the button re-enabled. Program
                        // items continue to showSceneCont and preview items to showScenePvwCont
                        // through the command engine.
                        if (objScnItem.scene.cueOnly)
                        {
                            enableSceneBtn(PlayoutType.CueOnly);
                        }
                        else if (!objScnItem.scene.isPreview)
                        {
                            Globals.XPrCmdEng.SendXPrCmd(XPrCmdType.ShowSceneCont, objScnItem);
                        }
                        else
                        {
                            Globals.XPrCmdEng.SendXPrCmd(XPrCmdType.ShowScenePvwCont, objScnItem);
                        }
                        return true;
                    }
                }
            }
            // Reached when the item or its scene is null, when the refresh fails, or when no scene
            // data exists for the chosen output.
            Globals.XPr3CmdEng.SendXPrCmd(XPrCmdType.CancelCueScnItem, objScnItem, true);
            return false;
        }

        /// <summary>
        /// Starts a Take (the default), a Preview or a Cue-only of the scene selected in
        /// CboScnScene. It returns false without queuing anything when no scene boards are loaded,
        /// the selected index is below 1 or no board matches it. The Take and Cue paths have
        /// already stopped the timers by that point. On success the pressed button is disabled
        /// until a later stage re-enables it, and the new PlaylistItem is queued as CueScnItem.
        /// </summary>
        private bool showSceneAsync(bool bPreview = false, bool bCueOnly = false)
        {
            // A program Take or Cue stops both auto-update timers and clears the all-contests loop
            // state, so a loop tick cannot replace the scene being cued. Previews leave the timers
            // running.
            if (!bPreview)
            {
                TmrScnAutoUpdate.Stop();
                TmrScnAllContest.Stop();
                m_bScnAllContestRestart = false;
                m_bScnAllContestQuickTimer = false;
                m_objScnCurContest = null;
            }

            if (Globals.LstSceneBoards.Count < 1 || CboScnScene.SelectedIndex < 1)
            {
                return false;
            }

            Board objScnBoard = getBoardFromCombo(CboScnScene, true, OutputSceneType.Scene);
            if (objScnBoard == null)
            {
                return false;
            }

            // These flags travel with the board into cueScnItem and the continuations, which
            // branch on them.
            objScnBoard.cueOnly = bCueOnly;
            objScnBoard.isPreview = bPreview;
            if (bCueOnly)
            {
                // Refresh repaints the disabled button at once, before the queued work starts.
                BtnScnCue.Enabled = false;
                BtnScnCue.Refresh();
            }
            else if (bPreview)
            {
                BtnScnPreview.Enabled = false;
                BtnScnPreview.Refresh();
            }
            else
            {
                BtnScnTake.Enabled = false;
                BtnScnTake.Refresh();
            }

            // The background board may be null; later stages check backgroundScene before using
            // it.
            Board objBkgScnBoard = getBoardFromCombo(CboScnBkgScene, false, OutputSceneType.Scene);

            PlaylistItem objScnItem = new PlaylistItem();
            objScnItem.backgroundScene = objBkgScnBoard;
            objScnItem.scene = objScnBoard;

            // Preview and program Takes keep the pending item in separate fields, and the matching
            // continuation clears its field when it runs. A Cue-only item is kept on BtnScnCue.Tag
            // instead and does not touch m_objScnCurAsyncItem.
            if (bPreview)
            {
                m_objScnCurPvwAsyncItem = objScnItem;
            }
            else
            {
                // Sets the associated Take LED To Yellow
                PlayStatus eScnPlayStatus = PlayStatus.Cueing;
                // Example: if the item on BtnScnTake.Tag is on air when a Cue-only starts, the LED
                // is set to CueingAndOnAir. A program Take, or a Cue-only with nothing on air,
                // leaves it at Cueing.
                if (bCueOnly)
                {
                    // This Stores the item that is being cued...
                    BtnScnCue.Tag = objScnItem;

                    // If there's already a scene being taken...
                    PlaylistItem objLastScnItem = (PlaylistItem)BtnScnTake.Tag;
                    if (objLastScnItem != null)
                    {
                        PlayStatus eStatus = getStatusCodeFromBoard(objLastScnItem.scene);
                        if (isStatusOnAir(eStatus))
                        {   // Another Item is Showing! (LED to Cueing and On Air)
                            eScnPlayStatus = PlayStatus.CueingAndOnAir;
                        }
                    }
                }
                else
                {
                    m_objScnCurAsyncItem = objScnItem;
                }

                // Set Cued
                setBoardCued(objScnBoard, PlayStatus.Cueing);
                setLEDState(objScnBoard.outputType, eScnPlayStatus);
            }

            // The command is queued, and the pressed button stays disabled until a later stage
            // re-enables it.
            Globals.XPr3CmdEng.InsertXPrCmd(XPrCmdType.CueScnItem, objScnItem);

            return true;
        }

        /// <summary>
        /// Can be reached off the UI thread, so it re-posts itself with BeginInvoke and returns;
        /// the posted call then finds InvokeRequired false and sets the button. TakeTo enables
        /// Take, Preview enables Preview and CueOnly enables Cue. Any other type changes nothing.
        /// </summary>
        private void enableSceneBtn(PlayoutType eType)
        {   // ASYNC CALLBACK - POSSIBLE CROSS THREAD ERROR
            if (InvokeRequired)
            {
                BeginInvoke((MethodInvoker)delegate ()
                {
                    enableSceneBtn(eType);
                });
                return;
            }

            if (eType == PlayoutType.TakeTo)
            {
                BtnScnTake.Enabled = true;
            }
            else if (eType == PlayoutType.Preview)
            {
                BtnScnPreview.Enabled = true;
            }
            else if (eType == PlayoutType.CueOnly)
            {
                BtnScnCue.Enabled = true;
            }
        }

        /// <summary>
        /// UI-thread continuation of a preview. It clears the pending preview item and, on cancel,
        /// restores the Preview button and cancels the cued board. Otherwise it hides what the
        /// previous preview left on the preview output, then shows the new scene and its background
        /// through showOutputItem.
        /// </summary>
        private void showScenePvwCont(PlaylistItem objScnItem)
        {   // ASYNC CALLBACK - POSSIBLE CROSS THREAD ERROR
            if (InvokeRequired)
            {
                BeginInvoke((MethodInvoker)delegate ()
                {
                    showScenePvwCont(objScnItem);
                });
                return;
            }

            if (objScnItem != null && objScnItem.scene != null)
            {
                // Cleared before any early return, so the preview is no longer pending whatever
                // happens next.
                m_objScnCurPvwAsyncItem = null;

                if (objScnItem.scene.cancel)
                {
                    if (Globals.DebugLog)
                    {
                        ErrorLog.LogDebug(String.Format("Preview Scene Item [{0}:{1}] - cancelled", objScnItem.scene.ID, objScnItem.scene.name));
                    }
                    BtnScnPreview.Enabled = true;
                    setButtonState(BtnScnPreview, true);
                    cancelCuedBoard(objScnItem, true, false);
                    return;
                }

                setButtonState(BtnScnPreview, true);

                // Auto Take Background
                if (Globals.MainBkgAutoShow && BtnBkgPreview.Text.StartsWith("Show"))
                {
                    // Auto-shows the main background by calling its click handler directly. The
                    // caption check keeps this from running when the caption does not begin with
                    // Show.
                    BtnBkgPreview_Click(null, null);
                }

                // See if fore/background are in use in preview...
                if (objScnItem.backgroundScene != null && BtnBkgPreview.Tag != null)
                {
                    // If the scene's background is the same board, by ID, as the one already shown
                    // from the background Preview button, it is dropped from the item so it is not
                    // shown a second time.
                    Board bkgBoard = (Board)BtnBkgPreview.Tag;
                    if (bkgBoard != null && bkgBoard.ID == objScnItem.backgroundScene.ID)
                    {
                        objScnItem.backgroundScene = null;
                    }
                }

                // Check for Same Item to skip InstantOff
                bool bInstantOff = false;
                // BtnScnPreview.Tag holds the item last shown on preview. It is compared with the
                // new item to decide how the old one leaves.
                PlaylistItem objLastScnItem = (PlaylistItem)BtnScnPreview.Tag;
                if (objLastScnItem != null)
                {
                    // Without a CG manager for the previous item's output nothing can be hidden or
                    // shown, so the method stops.
                    WebCG cgMgr = getCGMgr(objLastScnItem.scene.outputType, objLastScnItem.scene.isPreview, false);
                    if (cgMgr == null)
                    {
                        return;
                    }

                    if (objLastScnItem.backgroundScene != null)
                    {
                        // True when the new item keeps the same background ID. HideBackground
                        // receives this as its skip-exit-data-instant-off flag for a background
                        // that stays.
                        bool bSkipExitDataInstantOff = objScnItem.backgroundScene != null && objScnItem.backgroundScene.ID == objLastScnItem.backgroundScene.ID;
                        cgMgr.HideBackground(OutputSceneType.Scene, objLastScnItem.backgroundScene, true, bSkipExitDataInstantOff);
                    }

                    // Skip if using same item and NOT UseUpdateIfSameSceneItem
                    bInstantOff = hideOutputItemIfNotUseUpdate(BtnScnPreview, true, objLastScnItem, objScnItem, ChkScnUseUpdateIfSameScene, false);
                    // When the helper reports instant off, the old board is hidden at once. For
                    // XPression-format scenes the flag is then cleared, so showOutputItem receives
                    // false.
                    if (bInstantOff)
                    {
                        cgMgr.HideBoard(objLastScnItem.scene, true, true, false);
                        if (Globals.IsSceneFmtXPression)
                        {
                            bInstantOff = false;
                        }
                    }
                }

                showOutputItem(BtnScnPreview, objScnItem.scene, objScnItem.backgroundScene, true, bInstantOff, false);
            }
        }

        /// <summary>
        /// UI-thread continuation of a program Take. It clears the pending item, reverts the LED on
        /// cancel and starts the background Take if none exists. It then hides the previous item
        /// and shows the new one, advances the candidate or party choice index and reloads
        /// candidates when paging restarts. Finally it starts either the all-contests loop timer or
        /// the single-scene auto-update timer. Every path that runs on the UI thread re-enables
        /// BtnScnTake.
        /// </summary>
        private void showSceneCont(PlaylistItem objScnItem)
        {   // ASYNC CALLBACK - POSSIBLE CROSS THREAD ERROR
            if (InvokeRequired)
            {
                BeginInvoke((MethodInvoker)delegate ()
                {
                    showSceneCont(objScnItem);
                });
                return;
            }

            if (objScnItem != null && objScnItem.scene != null)
            {
                m_objScnCurAsyncItem = null;

                if (objScnItem.scene.cancel)
                {
                    if (Globals.DebugLog)
                    {
                        ErrorLog.LogDebug(String.Format("Show Scene Item [{0}:{1}] - cancelled", objScnItem.scene.ID, objScnItem.scene.name));
                    }
                    BtnScnTake.Enabled = true;
                    // On cancel the LED falls back to the status of the item held on
                    // BtnScnCue.Tag, or to None when nothing is cued.
                    PlayStatus ePlayStatus = PlayStatus.None;
                    if (BtnScnCue.Tag != null)
                    {   // Revert LED to last Cued (cue only)
                        PlaylistItem objCueScnItem = BtnScnCue.Tag as PlaylistItem;
                        ePlayStatus = getStatusCodeFromBoard(objCueScnItem.scene);
                    }
                    setLEDState(OutputSceneType.Scene, ePlayStatus);
                    cancelCuedBoard(objScnItem, true, false);
                    return;
                }

                if (Globals.DebugLog)
                {
                    ErrorLog.LogDebug(String.Format("Show Scene Item [{0}:{1}]", objScnItem.scene.ID, objScnItem.scene.name));
                }

                // Auto Take Background (if none previously Taken...)
                if (Globals.MainBkgAutoShow && BtnBkgTake.Tag == null)
                {
                    BtnBkgTake_Click(null, null);
                }

                // Make sure fore/background are not in use in take...
                if (objScnItem.backgroundScene != null && BtnBkgTake.Tag != null)
                {
                    // Same background check as in preview, but against the board taken from the
                    // background Take button.
                    Board bkgBoard = (Board)BtnBkgTake.Tag;
                    if (bkgBoard != null && bkgBoard.ID == objScnItem.backgroundScene.ID)
                    {
                        objScnItem.backgroundScene = null;
                    }
                }

                // Check for Same Item to skip InstantOff
                bool bInstantOff = false;
                PlaylistItem objLastScnItem = (PlaylistItem)BtnScnTake.Tag;
                if (objLastScnItem != null)
                {
                    WebCG cgMgr = getCGMgr(objLastScnItem.scene.outputType, objLastScnItem.scene.isPreview, false);
                    if (cgMgr == null)
                    {
                        // Take is re-enabled before this early return, so the button is not left
                        // disabled.
                        BtnScnTake.Enabled = true;
                        return;
                    }

                    if (objLastScnItem.backgroundScene != null)
                    {
                        // Same background-reuse check as in preview, with the preview flag false
                        // for HideBackground.
                        bool bSkipExitDataInstantOff = objScnItem.backgroundScene != null && objScnItem.backgroundScene.ID == objLastScnItem.backgroundScene.ID;
                        cgMgr.HideBackground(OutputSceneType.Scene, objLastScnItem.backgroundScene, false, bSkipExitDataInstantOff);
                    }

                    // Skip if using same item and NOT UseUpdateIfSameSceneItem
                    bInstantOff = hideOutputItemIfNotUseUpdate(BtnScnTake, false, objLastScnItem, objScnItem, ChkScnUseUpdateIfSameScene, false);
                    // hideOutputItemIfNotUseUpdate compares the new item with the one on
                    // BtnScnTake, using the same-scene checkbox. A true result hides the previous
                    // board before the new one is shown.
                    if (bInstantOff)
                    {
                        cgMgr.HideBoard(objLastScnItem.scene, false, true, false);
                        if (Globals.IsSceneFmtXPression)
                        {
                            bInstantOff = false;
                        }
                    }

                }

                // Unlike the preview path, this passes the whole item rather than the scene and
                // background separately.
                showOutputItem(BtnScnTake, objScnItem, false, bInstantOff, false);

                // Only area and party boards page through choices; other board types go straight
                // to the timer checks.
                bool bAreaType = Board.IsTypeArea(objScnItem.scene);
                // Auto-update means the all-contests loop will run. The choice index is then
                // advanced without wrapping, and candidates and the hint label are not refreshed
                // here.
                bool bAutoUpdate = bAreaType && RdoScnAllContests.IsChecked;   // the radio is shown for area scenes only

                if (bAreaType || Board.IsTypeParty(objScnItem.scene))
                {
                    // Example: an area board showing 4 candidates moves ChoiceIndex from 0 to 4.
                    // With bAutoUpdate false, an index that reaches the limit wraps to 0.
                    updateScnChoiceIndex(objScnItem.scene, bAutoUpdate);

                    if (!bAutoUpdate)
                    {
                        // ChoiceIndex 0 here means paging has just started or just wrapped. The
                        // contest's candidates are fetched again in the configured results order,
                        // and CandidatesVisible is rebuilt as a copy with hidden candidates
                        // removed.
                        if (bAreaType && m_objScnPlayInfo.ChoiceIndex == 0 && m_objScnPlayInfo.Contest != null)
                        {   // RESET CANDIDATES
                            m_objScnPlayInfo.Candidates = getCandidatesForContest(m_objScnPlayInfo.Contest, Globals.ScnResultsSortType);
                            if (m_objScnPlayInfo.Candidates != null)
                            {
                                if (m_objScnPlayInfo.CandidatesVisible == null)
                                {
                                    m_objScnPlayInfo.CandidatesVisible = new List<Candidate>();
                                }
                                else
                                {
                                    m_objScnPlayInfo.CandidatesVisible.Clear();
                                }
                                m_objScnPlayInfo.CandidatesVisible.AddRange(m_objScnPlayInfo.Candidates);
                                // Remove Hidden Candidates
                                Globals.RemoveHiddenCandidates(m_objScnPlayInfo.CandidatesVisible, false);
                            }
                        }

                        // Refreshes the label that tells the operator what the next Take will
                        // show.
                        updateScnCandOthers(objScnItem.scene, m_objScnPlayInfo);
                    }
                }

                if (bAreaType && bAutoUpdate)
                {
                    // Disable Btns
                    CboScnBkgScene.Enabled = false;
                    CboScnScene.Enabled = false;

                    // AutoUpdateSceneall contests
                    Globals.ScnAllContestTimer = (double)UpdScnAllContestTimer.Value;
                    // The spinner value is in seconds and the timer interval in milliseconds, so
                    // 2.5 becomes 2500. The value is also kept in Globals.
                    TmrScnAllContest.Interval = (int)(Globals.ScnAllContestTimer * 1000);
                    TmrScnAllContest.Start();
                }
                else if (PnlScnAutoUpdate.Visible && ChkScnAutoUpdate.Checked)
                {
                    // AutoUpdateScene
                    Globals.ScnAutoUpdateTimer = (double)UpdScnAutoUpdate.Value;
                    // Single-scene auto-update runs only when its panel is visible and checked. It
                    // uses the same seconds-to-milliseconds conversion, e.g. 30 becomes 30000.
                    TmrScnAutoUpdate.Interval = (int)(Globals.ScnAutoUpdateTimer * 1000);
                    TmrScnAutoUpdate.Start();
                }
            }
            BtnScnTake.Enabled = true;
        }

        /// <summary>
        /// Builds the contest list for the scene's contest combo from either the selected event or
        /// the selected contest playlist. The sort radios choose alphabetic or ID order; with
        /// neither checked the order is None.
        /// </summary>
        private List<ContestInfo> getScnContests()
        {
            ElectionSortOrder eOrder = ElectionSortOrder.None;
            if (RdoScnAllContestSortAlpha.IsChecked)
            {
                eOrder = ElectionSortOrder.ALPHA;
            }
            else if (RdoScnAllContestSortID.IsChecked)
            {
                eOrder = ElectionSortOrder.ID;
            }

            List<ContestInfo> lstContests = null;
            if (RdoScnEvent.IsChecked)
            {   // Election Night
                EventInfo objEvent = getCboEvent(CboScnEvent);
                lstContests = getContestsForEvent(objEvent, eOrder);
            }
            else
            {   // Playlist
                ContestPlaylist objConPls = getCboContestPlaylist(CboScnPlaylist);
                lstContests = getContestsForPlaylist(objConPls, eOrder);
            }
            return lstContests;
        }

        /// <summary>
        /// Loads contests for one event, or for all events when objEvent is null or has ID 0. The
        /// all-events result is cached in Globals.LstAllEventsContests; once the cache is filled,
        /// later all-events calls return a sorted copy from memory without a query. A database
        /// instance is borrowed from the pool only when the caller passed none, and only a borrowed
        /// one is freed. Returns null when no initialised instance is available.
        /// </summary>
        private List<ContestInfo> getContestsForEvent(EventInfo objEvent, ElectionSortOrder eOrder = ElectionSortOrder.ALPHA, DbPoolInst objDbInst = null)
        {
            List<ContestInfo> lstContests = null;

            // Get all contest lists for events (optimization), only bypass gets when an event is supplied or no all events contests list has been gotten
            if (objEvent == null || objEvent.ID == 0)
            {
                if (Globals.LstAllEventsContests != null)
                {
                    // A fresh list is returned so callers can reorder it without changing the
                    // cache. An empty cache gives an empty list, not null.
                    lstContests = new List<ContestInfo>();
                    if (Globals.LstAllEventsContests.Count > 0)
                    {
                        lstContests.AddRange(Globals.LstAllEventsContests);
                        // The first contest's District decides whether the list is sorted at all.
                        // ALPHA sorts by district name; any other order, None and ID included,
                        // sorts by DistrictNum. Both sorts use AlphanumComparator.
                        if (lstContests[0].District != null)
                        {
                            if (eOrder == ElectionSortOrder.ALPHA)
                            {
                                lstContests = lstContests.OrderBy(x => x.District.name, new AlphanumComparator()).ToList();
                            }
                            else
                            {
                                lstContests = lstContests.OrderBy(x => x.District.DistrictNum, new AlphanumComparator()).ToList();
                            }
                        }
                    }
                    return lstContests;
                }
            }

            bool bNewInst = objDbInst == null;
            if (bNewInst)
            {
                objDbInst = Globals.DbInstMgr.GetDbInst(true, "GetContestsForEvent");
                if (objDbInst == null || !objDbInst.Db.Inited)
                {
                    ErrorLog.LogError("GetContestsForEvent failed. Reason: Db Instance not available.");
                    return null;
                }
            }

            // A specific event skips the cache and queries the database on each call.
            lstContests = objDbInst.Db.GetContests(objEvent, eOrder, false, Globals.AreaIgnoreSummaries);

            if (bNewInst)
            {
                Globals.DbInstMgr.FreeDbInst(objDbInst);
            }

            // Fills the cache after an all-events load. A null or empty result leaves an empty
            // cache, which then answers later all-events calls without a new query.
            if (objEvent == null || objEvent.ID == 0)
            {
                Globals.LstAllEventsContests = new List<ContestInfo>();
                if (lstContests != null && lstContests.Count > 0)
                {
                    Globals.LstAllEventsContests.AddRange(lstContests);
                }
            }

            return lstContests;
        }

        /// <summary>
        /// Loads the playlist's items into objConPls and then the contests they reference. Returns
        /// null when the playlist is null or has ID 0 or less, when its items are null after the
        /// load, or when no database instance is available. It follows the same borrow-and-free
        /// rule for the pooled instance as the other loaders.
        /// </summary>
        private List<ContestInfo> getContestsForPlaylist(ContestPlaylist objConPls, ElectionSortOrder eOrder = ElectionSortOrder.ALPHA, DbPoolInst objDbInst = null)
        {
            bool bNewInst = objDbInst == null;
            if (bNewInst)
            {
                objDbInst = Globals.DbInstMgr.GetDbInst(true, "GetContestsForPlaylist");
                if (objDbInst == null || !objDbInst.Db.Inited)
                {
                    ErrorLog.LogError("GetContestsForPlaylist failed. Reason: Db Instance not available.");
                    return null;
                }
            }

            List<ContestInfo> lstContests = null;
            if (objConPls != null && objConPls.ID > 0)
            {
                objDbInst.Db.GetContestPlaylistItems(objConPls, true);
                if (objConPls.items != null)
                {
                    lstContests = objDbInst.Db.GetContests(objConPls.items, eOrder, false);
                }
            }

            if (bNewInst)
            {
                Globals.DbInstMgr.FreeDbInst(objDbInst);
            }

            return lstContests;
        }

        /// <summary>
        /// Gets a contest's candidates in the given results order. A null contest gives null, but
        /// the pooled instance is still borrowed and freed.
        /// </summary>
        private List<Candidate> getCandidatesForContest(ContestInfo objContest, ResultsSortTypeInfo objResSortOrder = null, DbPoolInst objDbInst = null)
        {
            bool bNewInst = objDbInst == null;
            if (bNewInst)
            {
                objDbInst = Globals.DbInstMgr.GetDbInst(true, "GetCandidatesForContest");
                if (objDbInst == null || !objDbInst.Db.Inited)
                {
                    ErrorLog.LogError("GetCandidatesForContest failed. Reason: Db Instance not available.");
                    return null;
                }
            }

            List<Candidate> lstCands = null;
            if (objContest != null)
            {
                lstCands = objDbInst.Db.GetCandidates(objContest, objResSortOrder);
            }

            if (bNewInst)
            {
                Globals.DbInstMgr.FreeDbInst(objDbInst);
            }

            return lstCands;
        }

        /// <summary>
        /// Gets party totals across the given contests. A null or empty contest list gives null
        /// without a query.
        /// </summary>
        private List<Party> getPartiesForContests(List<ContestInfo> lstContests, ResultsSortTypeInfo objResSortOrder = null, DbPoolInst objDbInst = null)
        {
            bool bNewInst = objDbInst == null;
            if (bNewInst)
            {
                objDbInst = Globals.DbInstMgr.GetDbInst(true, "GetPartiesForContests");
                if (objDbInst == null || !objDbInst.Db.Inited)
                {
                    ErrorLog.LogError("GetPartiesForContests failed. Reason: Db Instance not available.");
                    return null;
                }
            }

            List<Party> lstParties = null;
            if (lstContests != null && lstContests.Count > 0)
            {
                lstParties = objDbInst.Db.GetPartyTotals(lstContests, objResSortOrder);
            }

            if (bNewInst)
            {
                Globals.DbInstMgr.FreeDbInst(objDbInst);
            }

            return lstParties;
        }

        // Scene
        private ContestInfo getCboContest(RadDropDownList cboContest)
        {
            ContestInfo objContest = null;
            List<ContestInfo> lstContests = (List<ContestInfo>)cboContest.Tag;
            if (lstContests != null && lstContests.Count > 0)
            {
                int iIndx = cboContest.SelectedIndex;
                if (iIndx >= 0 && iIndx < lstContests.Count)
                {
                    objContest = lstContests[iIndx];
                }
            }
            return objContest;
        }

        /// <summary>
        /// Indexes Globals.LstEvents directly with the combo's selected index, so the combo items
        /// and that list must share one order. A negative index or a null entry falls back to
        /// Globals.CurrentEvent.
        /// </summary>
        private EventInfo getCboEvent(RadDropDownList cboEvent)
        {
            EventInfo objEvent = null;

            // Account for All Events Now first item...
            int iIndx = cboEvent.SelectedIndex;
            if (iIndx >= 0 && iIndx <= cboEvent.Items.Count)
            {
                objEvent = Globals.LstEvents[iIndx];
            }

            // Default is Current Event
            if (objEvent == null)
            {
                objEvent = Globals.CurrentEvent;
            }

            return objEvent;
        }

        /// <summary>
        /// Same Tag-based lookup as getCboContest, for contest playlists. Returns null when the Tag
        /// is null or the index lies outside the list.
        /// </summary>
        private ContestPlaylist getCboContestPlaylist(RadDropDownList cboConPls)
        {
            ContestPlaylist objConPls = null;
            List<ContestPlaylist> lstPlaylists = (List<ContestPlaylist>)cboConPls.Tag;
            if (lstPlaylists != null)
            {
                int iIndx = cboConPls.SelectedIndex;
                if (iIndx >= 0 && iIndx < lstPlaylists.Count)
                {
                    objConPls = lstPlaylists[iIndx];
                }
            }
            return objConPls;
        }

        /// <summary>
        /// Schedules the all-contests loop to fire after one second. m_bScnAllContestRestart is
        /// cleared only when the contest selected in the combo is the very same object as
        /// m_objScnCurContest, a reference comparison. An equal contest held in a different object
        /// still counts as a restart.
        /// </summary>
        private void restartLoopFromCurrentContest()
        {
            // Restart AutoLoop Timer
            bool bRestart = true;

            // Check that the current selected contest is the current running one...
            ContestInfo objSelCntst = getCboContest(CboScnContest);
            if (objSelCntst != null)
            {
                if (m_objScnCurContest == objSelCntst)
                {
                    bRestart = false;
                }
            }

            m_bScnAllContestRestart = bRestart;
            m_bScnAllContestQuickTimer = true;
            TmrScnAllContest.Interval = 1000;
            TmrScnAllContest.Start();
        }

        /// <summary>
        /// Rebuilds CboScnContest for the current scene and restores the previous selection by
        /// contest ID, or by the persisted Globals.ScnSceneCurContest during initialisation. When
        /// the Take button holds an item and the all-contests loop is selected, the loop timer is
        /// stopped for the rebuild and rescheduled afterwards, unless bUpdateContestsOnly is set.
        /// The count label shows the 1-based position, e.g. "3 of 12".
        /// </summary>
        private void fillScnContestsCombo(bool bUpdateContestsOnly = false)
        {
            // Check if fillCombo from AutoLoop...
            bool bAutoLoop = BtnScnTake.Tag != null && RdoScnAllContests.IsChecked;

            // Stop AutoLoop Timer
            if (bAutoLoop && !bUpdateContestsOnly)
            {
                TmrScnAllContest.Stop();
            }

            // Get the currently selected contest to restore...
            ContestInfo objSelCntst = getCboContest(CboScnContest);

            // Holds a contest ID, matched against ContestInfo.ID below; 0 turns the restore off. A
            // persisted value that fails to parse also leaves 0.
            int iRestCntstIndx = objSelCntst != null ? objSelCntst.ID : 0;
            if (m_bIniting && !string.IsNullOrEmpty(Globals.ScnSceneCurContest))
            {
                int.TryParse(Globals.ScnSceneCurContest, out iRestCntstIndx);
            }

            CboScnContest.BeginUpdate();
            CboScnContest.Items.Clear();
            // With no scene selected, the combo is left empty, its Tag is cleared and the loop
            // timer is not rescheduled.
            if (getBoardFromCombo(CboScnScene, false, OutputSceneType.None) == null)
            {
                CboScnContest.SelectedIndex = -1;
                CboScnContest.Tag = null;
                CboScnContest.EndUpdate();
                return;
            }

            List<ContestInfo> lstContests = null;
            // Contests are loaded only when party or district controls are shown for the scene;
            // otherwise no items are added.
            if (m_bScnPartyCtrlsVisible || m_bScnDistrictCtrlsVisible)
            {
                lstContests = getScnContests();
                CboScnContest.Tag = lstContests;
            }

            if (lstContests != null)
            {
                int iFillIndx = -1;
                bool bUseRestIndx = iRestCntstIndx > 0;

                // Playlist mode sets the flag. Event mode sets it only when there is no event or
                // the event's ID is below 1.
                bool bForceOEIndx = true;
                if (RdoScnEvent.IsChecked)
                {
                    EventInfo objEvent = getCboEvent(CboScnEvent);
                    bForceOEIndx = objEvent == null || objEvent.ID < 1;	// If No Event or EventId not Set then ForceOEIndx
                }

                for (int j = 0; j < lstContests.Count; j++)
                {
                    string sDsp = ContestInfo.MakeComboBoxDisplayName(lstContests[j], bForceOEIndx, false);
                    CboScnContest.Items.Add(sDsp);

                    // Check Restore Contest if don't have yet...
                    if (iFillIndx < 0)
                    {
                        if (bUseRestIndx && iRestCntstIndx == lstContests[j].ID)
                        {
                            iFillIndx = j;
                        }
                    }
                }

                // With no match the first contest is selected; an empty list leaves -1, and the
                // label reads "0 of 0".
                if (iFillIndx < 0)
                {
                    iFillIndx = lstContests.Count > 0 ? 0 : -1;
                }

                CboScnContest.SelectedIndex = iFillIndx;
                LblScnContestCount.Text = String.Format("{0} of {1}", (iFillIndx + 1), lstContests.Count);
            }
            CboScnContest.EndUpdate();

            // During initialisation the selection handler is called directly after the fill.
            if (m_bIniting)
            {
                selChangeScnContest();
            }

            if (bAutoLoop && !bUpdateContestsOnly)
            {   // Restart AutoLoop Timer
                restartLoopFromCurrentContest();
            }
        }

        /// <summary>
        /// Reports whether another page of choices remains for the board held in m_objScnPlayInfo.
        /// It returns false for a different board ID, or for a board that is neither area nor
        /// party, because iChoiceCount then stays 0. The limit comes from getPlsSameItemChoiceLimit
        /// with the configured maximum, the board's per-page count and the number of candidates or
        /// parties actually available.
        /// </summary>
        private bool checkScnChoiceIndex(Board objBoard)
        {
            if (m_objScnPlayInfo == null)
            {
                return false;
            }

            if (objBoard.ID != m_objScnPlayInfo.Board.ID)
            {
                return false;
            }

            int iChoiceCount = 0;
            m_objScnPlayInfo.MaxChoiceCount = Globals.GetMaxChoiceCount(Globals.ScnCandsShowType, Globals.ScnCandsShowMaxCand);

            if (Board.IsTypeArea(objBoard))
            {   // AREA
                // Visible candidates take priority over the full list. With neither loaded, the
                // board's own candidate count is used as the available total.
                List<Candidate> lstCands = m_objScnPlayInfo.CandidatesVisible != null ? m_objScnPlayInfo.CandidatesVisible : m_objScnPlayInfo.Candidates;
                int iCandMaxCnt = lstCands != null ? lstCands.Count : objBoard.candidates;
                iChoiceCount = getPlsSameItemChoiceLimit(m_objScnPlayInfo.MaxChoiceCount, objBoard.candidates, iCandMaxCnt);
            }
            else if (Board.IsTypeParty(objBoard))
            {   // PARTY
                // The party tag count is worked out once, as the scene's highest party tag index
                // plus one, and cached in MaxPartyTags; e.g. a highest index of 5 gives 6 tags.
                int iPrtyCnt = m_objScnPlayInfo.MaxPartyTags;
                if (iPrtyCnt < 1)
                {
                    iPrtyCnt = BLCgSceneAutoData.GetMaxPartyTagIndex(objBoard.project, objBoard.scene) + 1;
                    m_objScnPlayInfo.MaxPartyTags = iPrtyCnt;
                }
                int iPrtyMaxCnt = m_objScnPlayInfo.Parties != null ? m_objScnPlayInfo.Parties.Count : iPrtyCnt;
                iChoiceCount = getPlsSameItemChoiceLimit(m_objScnPlayInfo.MaxChoiceCount, iPrtyCnt, iPrtyMaxCnt);
            }

            if (m_objScnPlayInfo.ChoiceIndex >= iChoiceCount)
            {   // No More Choices
                return false;
            }

            return true;
        }

        /// <summary>
        /// Advances ChoiceIndex by one page: the board's candidate count for area boards, the party
        /// tag count for party boards. Other types leave it unchanged. Once the result reaches
        /// getPlsPlaySameItemChoiceLimit it wraps to 0 only when bLoop is false; with bLoop true
        /// the index stays past the limit. Example: 4 per page, limit 10, index 8 becomes 12, then
        /// 0 if not looping.
        /// </summary>
        private void updateScnChoiceIndex(Board objBoard, bool bLoop = true)
        {
            if (m_objScnPlayInfo == null)
            {
                return;
            }

            int iChoiceIndex = 0;
            int iChoiceLimit = getPlsPlaySameItemChoiceLimit(m_objScnPlayInfo);

            if (Board.IsTypeArea(objBoard))
            {   // AREA
                iChoiceIndex = m_objScnPlayInfo.ChoiceIndex + objBoard.candidates;
            }
            else if (Board.IsTypeParty(objBoard))
            {   // PARTY
                int iPrtyCnt = m_objScnPlayInfo.MaxPartyTags;
                if (iPrtyCnt < 1)
                {
                    iPrtyCnt = BLCgSceneAutoData.GetMaxPartyTagIndex(objBoard.project, objBoard.scene) + 1;
                    m_objScnPlayInfo.MaxPartyTags = iPrtyCnt;
                }
                iChoiceIndex = m_objScnPlayInfo.ChoiceIndex + iPrtyCnt;
            }
            else
            {
                return;
            }

            m_objScnPlayInfo.ChoiceIndex = iChoiceIndex;
            if (iChoiceIndex >= iChoiceLimit)
            {
                if (!bLoop)
                {
                    m_objScnPlayInfo.ChoiceIndex = 0;
                }
            }
        }

        /// <summary>
        /// Builds the hint label under the candidate or party lines. It says how many entries lie
        /// beyond the top five and what the next Take will show, either as a range or as a page
        /// number. An area or party board with no entries gets an empty label.
        /// </summary>
        private void updateScnCandOthers(Board objBoard, PlayoutInfo objPlayInfo)
        {
            if (objPlayInfo == null)
            {
                LblScnCandOthers.Text = "";
                return;
            }

            String sCandOthers = "";
            int iCandTop = 5;

            if (Board.IsTypeArea(objBoard))
            {   // AREA
                List<Candidate> lstCands = objPlayInfo.CandidatesVisible != null ? objPlayInfo.CandidatesVisible : objPlayInfo.Candidates;
                if (lstCands != null && lstCands.Count > 0)
                {
                    // iCandTop is the number of result lines shown, at most 5, and it also places
                    // the label. Example: 12 visible candidates give iCandTop 5 and "+ 7 other
                    // candidates; ".
                    iCandTop = lstCands.Count < 5 ? lstCands.Count : 5;
                    if (lstCands.Count > iCandTop)
                    {
                        int iRem = lstCands.Count - iCandTop;
                        sCandOthers = String.Format("+ {0}", iRem) + " other candidate" + (iRem > 1 ? "s" : "");
                    }

                    if (sCandOthers.Length > 0)
                    {
                        sCandOthers += "; ";
                    }

                    // The last reachable index is the smaller of the entry count and
                    // MaxChoiceLimit, minus one, and the next range is clipped to it. Example: 12
                    // candidates, limit 10, ChoiceIndex 4 and 4 per board give iChceLmt 9 and
                    // iNxtIndx 7, so the label reads "Next: Candidates 5 to 8."
                    int iChceLmt = (lstCands.Count < objPlayInfo.MaxChoiceLimit ? lstCands.Count : objPlayInfo.MaxChoiceLimit) - 1;
                    int iNxtIndx = objPlayInfo.ChoiceIndex + objBoard.candidates - 1;

                    if (iNxtIndx > iChceLmt)
                    {
                        iNxtIndx = iChceLmt;
                    }

                    // When ChoiceIndex is already past the clipped limit, nothing is added, and
                    // the label shows only the others count.
                    if (objPlayInfo.ChoiceIndex <= iNxtIndx)
                    {
                        if (Globals.AreaShowCandPages)
                        {   // Show Pages...
                            // Both page numbers are rounded-up divisions by the play-info board's
                            // candidate count. With the numbers above, 10 reachable entries at 4
                            // per page make 3 pages, and position 5 falls on page 2: "Next: Page 2
                            // of 3". A zero count leaves "Page 1 of 0".
                            int nCurPage = 1;
                            int nMaxPages = 0;
                            if (objPlayInfo.Board.candidates > 0)
                            {
                                int iMaxChceLmt = (iChceLmt + 1);
                                int iCurChceIndx = objPlayInfo.ChoiceIndex + 1;
                                if (iMaxChceLmt > 0)
                                {   // Round Up...
                                    nMaxPages = iMaxChceLmt / objPlayInfo.Board.candidates;
                                    if ((iMaxChceLmt % objPlayInfo.Board.candidates) > 0)
                                    {
                                        nMaxPages++;
                                    }
                                }
                                if (iCurChceIndx >= 0)
                                {
                                    nCurPage = iCurChceIndx / objPlayInfo.Board.candidates;
                                    if ((iCurChceIndx % objPlayInfo.Board.candidates) > 0)
                                    {
                                        nCurPage++;
                                    }
                                }
                            }
                            sCandOthers += String.Format("Next: Page {0} of {1}", nCurPage, nMaxPages);
                        }
                        else
                        {
                            if (objPlayInfo.ChoiceIndex < iNxtIndx)
                            {
                                sCandOthers += String.Format("Next: Candidates {0} to {1}.", objPlayInfo.ChoiceIndex + 1, iNxtIndx + 1);
                            }
                            else
                            {
                                sCandOthers += String.Format("Next: Candidate {0}.", objPlayInfo.ChoiceIndex + 1);
                            }
                        }
                    }
                }
            }
            else if (Board.IsTypeParty(objBoard))
            {   // PARTY
                if (objPlayInfo.Parties != null && objPlayInfo.Parties.Count > 0)
                {
                    iCandTop = objPlayInfo.Parties.Count < 5 ? objPlayInfo.Parties.Count : 5;
                    if (objPlayInfo.Parties.Count > iCandTop)
                    {
                        int iRem = objPlayInfo.Parties.Count - iCandTop;
                        sCandOthers = String.Format("+ {0}", iRem) + " other " + (iRem > 1 ? "parties" : "party");
                    }

                    if (sCandOthers.Length > 0)
                    {
                        sCandOthers += "; ";
                    }

                    // Unlike the area branch, the limit is MaxChoiceLimit alone, not clipped by
                    // the party count, and a page is MaxPartyTags wide. Example: limit 8,
                    // ChoiceIndex 3 and 3 tags give iChceLmt 7 and iNxtIndx 5, so the label reads
                    // "Next: Parties 4 to 6."
                    int iChceLmt = objPlayInfo.MaxChoiceLimit - 1;
                    int iNxtIndx = objPlayInfo.ChoiceIndex + objPlayInfo.MaxPartyTags - 1;

                    if (iNxtIndx > iChceLmt)
                    {
                        iNxtIndx = iChceLmt;
                    }

                    if (objPlayInfo.ChoiceIndex <= iNxtIndx)
                    {
                        if (Globals.AreaShowCandPages)
                        {   // Show Pages...
                            int nCurPage = 1;
                            int nMaxPages = 0;
                            // Same rounded-up arithmetic with MaxPartyTags as the page size: 8
                            // reachable entries at 3 per page make 3 pages.
                            if (objPlayInfo.MaxPartyTags > 0)
                            {
                                int iMaxChceLmt = (iChceLmt + 1);
                                int iCurChceIndx = objPlayInfo.ChoiceIndex + 1;
                                if (iMaxChceLmt > 0)
                                {   // Round Up...
                                    nMaxPages = iMaxChceLmt / objPlayInfo.MaxPartyTags;
                                    if ((iMaxChceLmt % objPlayInfo.MaxPartyTags) > 0)
                                    {
                                        nMaxPages++;
                                    }
                                }
                                if (iCurChceIndx >= 0)
                                {
                                    nCurPage = iCurChceIndx / objPlayInfo.MaxPartyTags;
                                    if ((iCurChceIndx % objPlayInfo.MaxPartyTags) > 0)
                                    {
                                        nCurPage++;
                                    }
                                }
                            }
                            sCandOthers += String.Format("Next: Page {0} of {1}", nCurPage, nMaxPages);
                        }
                        else
                        {
                            if (objPlayInfo.ChoiceIndex < iNxtIndx)
                            {
                                sCandOthers += String.Format("Next: Parties {0} to {1}.", objPlayInfo.ChoiceIndex + 1, iNxtIndx + 1);
                            }
                            else
                            {
                                sCandOthers += String.Format("Next: Party {0}.", objPlayInfo.ChoiceIndex + 1);
                            }
                        }
                    }
                }
            }

            // Places the label one pixel below the last shown result line, using the gap between
            // the first two candidate labels as the row height. Example: first label at 100,
            // second at 120, five lines gives 100 + 20 * 5 + 1 = 201. Top is set only when it
            // changes.
            if (!String.IsNullOrEmpty(sCandOthers))
            {
                // Create Top position for Others Candidates based on result ordinal height +1
                int iSpacing = LblScnCand2.Top - LblScnCand1.Top;
                int iTop = LblScnCand1.Top + (iSpacing * iCandTop) + 1;
                if (LblScnCandOthers.Top != iTop)
                {
                    LblScnCandOthers.Top = iTop;
                }
            }

            LblScnCandOthers.Text = sCandOthers;
        }

        // Background
        private void fillBkgSceneCombo()
        {
            // Re-posts itself to the UI thread when called off it, then fills the main background
            // combo from the background list with the configured main background name.
            if (InvokeRequired)
            {
                BeginInvoke((MethodInvoker)delegate ()
                {
                    fillBkgSceneCombo();
                });
                return;
            }
            fillSceneComboFromList(Globals.LstBackgrounds, CboBkgScene, Globals.ScnSceneNameMainBack);
        }

        private void fillSceneSceneCombo()
        {
            // Marshals to the UI thread like fillBkgSceneCombo, then fills the scene tab's
            // background and foreground combos. The background combo reads the same background
            // list as the main background combo, each with its own configured name.
            if (InvokeRequired)
            {
                BeginInvoke((MethodInvoker)delegate ()
                {
                    fillSceneSceneCombo();
                });
                return;
            }
            fillSceneComboFromList(Globals.LstBackgrounds, CboScnBkgScene, Globals.ScnSceneNameBack);
            fillSceneComboFromList(Globals.LstSceneBoards, CboScnScene, Globals.ScnSceneNameFore);
        }
        #endregion




    }
}
