/*
 * Runs a background command loop for the main form and keeps the graphics outputs in step with the
 * UI. BgwrkrXpr_DoWork first builds one WebCG manager entry for each of five configured Chameleon
 * server slots. It then pulls XPrCmd objects from Globals.XPrCmdEng and hands each to a
 * thread-pool thread, keeping no more than Globals.MaxXPrCmdThreads at once through a
 * lock-protected counter. doXPrCommand switches on the command type to a cmd handler. Each handler
 * unpacks positional ArrayList arguments, picks a manager with getCGMgr, shows or hides boards and
 * backgrounds, and updates LEDs, status and the log. initCGMgr, sent as a command, groups boards
 * into projects and preloads scenes to record the original text of percentage tags.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;
using Timer = System.Windows.Forms.Timer;

using Telerik.WinControls;
using Telerik.WinControls.UI;
using Telerik.WinControls.Primitives;
using Newtonsoft.Json;

using MySql.Data;
using MySql.Data.MySqlClient;

using BLSoft;
using ReaderUtils;
using Chameleon.API;
using SocketMessaging;

namespace ElectionsPlayer
{
    /// <summary>
    /// Main form.
    /// </summary>
    public partial class FormMain : RadForm
    {









        /// <summary>
        /// Rebuilds the event combo from Globals.LstEvents and keeps the earlier selection when an
        /// item with the same display text is still listed. A call from a worker thread posts
        /// itself to the UI thread and returns at once.
        /// </summary>
        private void fillSceneElectionDateCombo()
        {
            if (this.InvokeRequired)
            {
                // BeginInvoke does not wait, so a caller on another thread may continue before the
                // combo is refilled.
                this.BeginInvoke(new MethodInvoker(() => this.fillSceneElectionDateCombo()));
                return;
            }
            // The current text is read before Items.Clear, because clearing the items wipes the
            // selection.
            string strCboText = CboScnEvent.Text;
            CboScnEvent.BeginUpdate();
            CboScnEvent.Items.Clear();
            int nIndex = -1;
            // The loop starts at index 1, so the first entry of Globals.LstEvents is never listed.
            for (int i = 1; i < Globals.LstEvents.Count; i++)
            {
                EventInfo eInfo = Globals.LstEvents[i];
                string strItem = EventInfo.MakeDisplayName(eInfo);
                CboScnEvent.Items.Add(strItem);
                // check for cbo state change
                if ((nIndex < 0) && !string.IsNullOrEmpty(strCboText) && strCboText.Equals(strItem))
                    nIndex = CboScnEvent.Items.Count - 1;
            }
            // Selection is chosen like this. If the old text matched the third item added, nIndex
            // is 2. If nothing matched and the list has items, index 0 is selected. If the list is
            // empty, nIndex stays -1 and nothing is selected.
            CboScnEvent.SelectedIndex = ((nIndex < 0) && (CboScnEvent.Items.Count > 0)) ? 0 : nIndex;
            CboScnEvent.EndUpdate();
        }

        /// <summary>
        /// Acts only when the current scene play info has a board of area or party type. It
        /// recomputes the maximum number of choices from the global show type and max-candidate
        /// settings, then refreshes the other candidate data for that board.
        /// </summary>
        private void updateScnCandInfoOnCandChanges()
        {
            if ((m_objScnPlayInfo != null) && (m_objScnPlayInfo.Board != null) && 
                (Board.IsTypeArea(m_objScnPlayInfo.Board) || Board.IsTypeParty(m_objScnPlayInfo.Board)))
            {
                m_objScnPlayInfo.MaxChoiceCount = Globals.GetMaxChoiceCount(Globals.ScnCandsShowType, Globals.ScnCandsShowMaxCand);
                updateScnCandOthers(m_objScnPlayInfo.Board, m_objScnPlayInfo);
            }
        }

        // === Event Handlers ===

        private void BtnClearOutput_Click(object sender, EventArgs e)
        {
            // The button is disabled for the whole clear sequence and re-enabled at the end.
            BtnClearOutput.Enabled = false;
            // Timers are stopped before any graphic is cleared, so a tick cannot take a graphic
            // back on air partway through.
            TmrScnAllContest.Stop();
            TmrTckRdgResultsTimer.Stop();
            TmrTckTtlPartyTimer.Stop();

            // There are four playlist slots, and each has its own program timer and preview timer
            // at indexes 0 to 3.
            for (int i = 0; i < 4; i++)
            {
                m_atmrPlsTimer[i].Stop();
                m_atmrPlsPvwTimer[i].Stop();
            }
            ErrorLog.Log("UI ClearAllOutput");
            // The clear handlers run only after initDone or the progress callback has marked the
            // CG managers as set up. Before that, only the timers are stopped.
            if (m_bInitCGMgrDone)
            {
                for (int i = 0; i < 4; i++)
                {
                    // The slot's hide button is passed as the sender, the same object a real click
                    // on it would supply.
                    BtnPlsClear_Click(m_abtnPlsHide[i], null); // no preview
                }
                BtnTckBrkNewsClear_Click(null, null); // no preview
                BtnTckNewsClear_Click(null, null); // no preview
                BtnTckRdgResultsClear_Click(null, null); // no preview
                BtnTckTtlPartyClear_Click(null, null); // no preview
                BtnTckUtlPartyClear_Click(null, null); // no preview
                BtnTckSponsorClear_Click(null, null); // no preview
                BtnTckTimerClear_Click(null, null); // no preview
                BtnTckBugClear_Click(null, null); // no preview
                BtnTckBkgClear_Click(null, null); // no preview

                // Hide preview Foregrounds
                if (BtnTckPreview.Text.StartsWith("Hide"))
                    BtnTckPreview_Click(null, null); // tckr
                // Each ticker element is hidden in preview only when its clear button's Tag is
                // set. The true argument is passed to every hide call.
                if (BtnTckBrkNewsClear.Tag != null)
                    hideTckBrkNews(true); // tckr
                if (BtnTckNewsClear.Tag != null)
                    hideTckNews(true); // tckr
                if (BtnTckRdgResultsClear.Tag != null)
                    hideTckRdgResults(true); // tckr
                if (BtnTckTtlPartyClear.Tag != null)
                    hideTckTtlParty(true); // tckr
                if (BtnTckUtlPartyClear.Tag != null)
                    hideTckUtlParty(true); // tckr
                if (BtnTckSponsorClear.Tag != null)
                    hideTckSponsor(true); // tckr
                if (BtnTckTimerClear.Tag != null)
                    hideTckTimer(true, true); // tckr
                if (BtnTckBugClear.Tag != null)
                    hideTckBug(true); // tckr
                if (BtnTckBkgClear.Tag != null)
                    hideTckBkg(true); // tckr

                // The main scene and background are cleared after all ticker elements and before
                // their previews are hidden.
                BtnScnClear_Click(null, null); // no preview
                BtnBkgClear_Click(null, null); // no preview


                // Hide preview backgrounds
                if (BtnScnPreview.Text.StartsWith("Hide"))
                    BtnScnPreview_Click(null, null); // scn
                // A preview button whose text starts with "Hide" means that preview is showing, so
                // clicking it through code toggles the preview off.
                if (BtnBkgPreview.Text.StartsWith("Hide"))
                    BtnBkgPreview_Click(null, null); // bkg
                for (int i = 0; i < 4; i++)
                {
                    if ((m_abtnPlsPreview[i] != null) && m_abtnPlsPreview[i].Text.StartsWith("Hide"))
                        BtnPlsPreview_Click(m_abtnPlsPreview[i], null); // hide preview scene
                }
            }
            BtnClearOutput.Enabled = true;
        }

        /// <summary>
        /// Runs on a pool thread as the InitCGManager command, after initCGMgrBgWorker has filled
        /// Globals.LstCGMgrs. It does work only when at least one manager has a valid engine and at
        /// least one board exists. Either way, it sets m_bInitCGScenesDone at the end, including
        /// after a failure.
        /// </summary>
        private void initCGMgr()
        {
            startupMsg1("Initializing CG Manager...");
            bool bCGMgrCreated = false;
            // Stops at the first manager whose engine is valid. Null entries stand for disabled
            // slots.
            for (int i = 0; i < Globals.LstCGMgrs.Count; i++)
            {
                if (Globals.LstCGMgrs[i] != null && Globals.LstCGMgrs[i].Engine.IsValid)
                {
                    bCGMgrCreated = true;
                    break;
                }
            }
            if (bCGMgrCreated && (Globals.LstBoards.Count > 0))
            {
                // get project boards
                Dictionary<string, List<Board>> dctPrjBrds = new Dictionary<string, List<Board>>();
                for (int i = 0; i < Globals.LstBoards.Count; i++)
                {
                    Board brd = Globals.LstBoards[i];
                    // The project name comes from the lowercased board name. Boards that yield an
                    // empty project name are left out of every project.
                    string strProj = Globals.GetProjectNameFromBoardName(brd.name.ToLower());

                    if (!string.IsNullOrEmpty(strProj))
                    {
                        List<Board> lstBrds = null;
                        // Two boards whose names map to the same project end up in one list under
                        // that key. The first board creates the list, and later boards are
                        // appended to it.
                        if (!dctPrjBrds.TryGetValue(strProj, out lstBrds))
                        {
                            lstBrds = new List<Board>();
                            lstBrds.Add(brd);
                            dctPrjBrds.Add(strProj, lstBrds);
                        }
                        else
                        {
                            lstBrds.Add(brd);
                        }
                    }
                }

                Globals.LstProjects.Clear();
                Globals.LstProjects.AddRange(dctPrjBrds.Keys);

                // load projects
                string strProjs = "";
                // Builds a quoted, comma-separated list of project names for the log, for example
                // 'a', 'b'.
                for (int i = 0; i < Globals.LstProjects.Count; i++)
                {
                    if (strProjs.Length > 0)
                        strProjs += ", ";
                    strProjs += "'" + Globals.LstProjects[i] + "'";
                }
                ErrorLog.Log("Loading Projects " + strProjs);
                statusMsg("Loading Projects'. Please wait...");
                startupMsg1("Loading Projects");
                // Every valid manager receives the same project list. Scene loading below uses
                // only manager 0.
                for (int j = 0; j < Globals.LstCGMgrs.Count; j++)
                {
                    if (Globals.LstCGMgrs[j] != null && Globals.LstCGMgrs[j].Engine.IsValid)
                    {
                        Globals.LstCGMgrs[j].AddProjects(Globals.LstProjects);
                    }
                }

                statusMsg("Initializing Scenes...");
                // The {0} placeholder takes the count of scenes processed so far. Boards with an
                // empty scene name are skipped before counting, so the last number shown can be
                // lower than the total.
                string strMsg = "Initializing Scenes...{0}/" + Globals.LstBoards.Count.ToString();
                try
                {
                    int nBrdCnt = 0;

                    // load internal scenes
                    foreach (string strPrj in Globals.LstProjects)
                    {
                        List<Board> lstSceneBoards = null;
                        // LstProjects was filled from this dictionary's keys, so this lookup fails
                        // only if the global list changed in between.
                        if (!dctPrjBrds.TryGetValue(strPrj, out lstSceneBoards))
                        {
                            ErrorLog.LogError("Init Scenes for project '" + strPrj + "' failed. Reason: List of project scene boards not found.");
                            continue;
                        }
                        if (Globals.DebugLog)
                            ErrorLog.LogDebug("Init Scenes for project '" + strPrj + "'");

                        // look for web project
                        BLWebProject webProj = Globals.LstCGMgrs[0].GetLoadedProject(strPrj);

                        // load internal boards
                        foreach (Board brd in lstSceneBoards)
                        {
                            string strPrjScene = Globals.GetProjectAndSceneNames(brd.name)[0];
                            if (string.IsNullOrEmpty(strPrjScene))
                                continue; // created dynamically
                            // Scenes are loaded through manager 0 only, even when other managers
                            // are valid.
                            BLWebScene scn = Globals.LstCGMgrs[0].GetScene(brd, true, false, false, false);
                            startupMsg1(string.Format(strMsg, ++nBrdCnt));
                            if (scn != null)
                            {
                                if (Globals.DebugLog)
                                    ErrorLog.LogDebug("Init Scene '" + brd.name + "' Type '" + brd.type.TypeString + "'");

                                // add to project
                                if (webProj != null)
                                    webProj.Scenes.Add(scn);

                                // add original text to auto data tags
                                if (Board.IsTypeParty(brd) || Board.IsTypeArea(brd) || Board.IsTypeChoice(brd))
                                {
                                    // setup tags to save
                                    List<CgRefTag> lstTagSaving = null;
                                    // Only party boards build a BLCgSceneParty object here, and
                                    // the object is not stored.
                                    if (Board.IsTypeParty(brd))
                                    {
                                        lstTagSaving = BLCgSceneParty.GetAllowedTagsList();
                                        new BLCgSceneParty(scn);    // keeps the scene's party page size (its highest party tag index)
                                    }
                                    else if (Board.IsTypeArea(brd))
                                        lstTagSaving = BLCgSceneDistrict.GetAllowedTagsList();
                                    else if (Board.IsTypeChoice(brd))
                                        lstTagSaving = BLCgSceneCandidate.GetAllowedTagsList();
                                    // add original text
                                    for (int j = 0; j < scn.TagCount; j++)
                                    {
                                        BLWebTag tag = scn.Tags[j];
                                        // A tag is picked when its name contains "%" or ends with
                                        // "percentage" in any letter case, for example "Vote%" or
                                        // "VotePercentage". Null tags are skipped.
                                        if (tag != null && (tag.Name.Contains("%") || tag.Name.EndsWith("percentage", StringComparison.OrdinalIgnoreCase)))
                                        {
                                            BLCg.BLCgTag cgTag = new BLCg.BLCgTag(tag.Name, tag);
                                            BLCgSceneAutoData.AddTagOrgText(scn, cgTag, lstTagSaving);
                                        }
                                    }
                                }
                            }
                        }
                        // After each project, the scenes loaded into manager 0's engine are
                        // released, so this preload does not keep them resident.
                        Globals.LstCGMgrs[0].Engine.FreeAllScenes();

                        if (Globals.DebugLog)
                            ErrorLog.LogDebug("Init Scenes completed for project '" + strPrj + "'");
                    }
                }
                catch (Exception exc)
                {
                    // One exception ends the loop, so the remaining projects are not initialized.
                    // The done flag below is still set.
                    ErrorLog.LogError("Initializing Scenes failed. Reason: " + exc.Message);
                }
            }
            m_bInitCGScenesDone = true;
            startupMsg1("");
        }

        /// <summary>
        /// Command procedure.
        /// </summary>
        private void cmdCheckForUpdates()
        {
            // A newer build is reported only when the published version is strictly greater.
            // Version compares each part as a number, so 1.2.10 is greater than 1.2.9. A malformed
            // version string makes Version.Parse throw, and doXPrCommand's catch logs it.
            if (!BLSoft.CheckForUpdates.IsUpToDate(Application.ProductName, Application.ProductVersion))
            {
                string strVersion = BLSoft.CheckForUpdates.GetCurrentVersion(Application.ProductName);
                if (!string.IsNullOrEmpty(strVersion))
                {
                    Version cVer = Version.Parse(strVersion);
                    Version pVer = Version.Parse(Application.ProductVersion);
                    if (cVer > pVer)
                        statusMsg("Newer build " + strVersion + " is available.");
                }
            }
        }

        /// <summary>
        /// Argument 0 must be the PlaylistItem. A missing or wrongly typed argument raises an
        /// exception that is caught and logged here. The other single-item command wrappers below
        /// follow the same pattern.
        /// </summary>
        private void cmdStartTckTimer(ArrayList alsArgs)
        {
            try
            {
                PlaylistItem item = (PlaylistItem)alsArgs[0];
                startTckTimerItem(item, true);
            }
            catch (Exception e)
            {
                ErrorLog.LogError("StartTckTimerItem Cmd failed. Reason: " + e.Message);
            }
        }

        private void cmdStopTckTimer(ArrayList alsArgs)
        {
            try
            {
                PlaylistItem item = (PlaylistItem)alsArgs[0];
                // The optional second argument chooses whether to save. It defaults to false when
                // only the item is passed.
                bool bSave = alsArgs.Count > 1 ? (bool)alsArgs[1] : false;
                stopTckTimerItem(item, bSave);
            }
            catch (Exception e)
            {
                ErrorLog.LogError("StopTckTimerItem Cmd failed. Reason: " + e.Message);
            }
        }

        private void cmdShowTckTimer(ArrayList alsArgs)
        {
            try
            {
                PlaylistItem item = (PlaylistItem)alsArgs[0];
                showTckTimerItem(item);
            }
            catch (Exception e)
            {
                ErrorLog.LogError("ShowTckTimerItem Cmd failed. Reason: " + e.Message);
            }
        }

        private void cmdShowPlsItemCont(ArrayList alsArgs)
        {
            try
            {
                PlaylistItem item = (PlaylistItem)alsArgs[0];
                showPlsItemCont(item);
            }
            catch (Exception e)
            {
                ErrorLog.LogError("ShowPlsItemCont Cmd failed. Reason: " + e.Message);
            }
        }

        private void cmdShowTckTtlPartyCont(ArrayList alsArgs)
        {
            try
            {
                PlaylistItem item = (PlaylistItem)alsArgs[0];
                showTckTtlPartyCont(item);
            }
            catch (Exception e)
            {
                ErrorLog.LogError("ShowTckTtlPartyCont Cmd failed. Reason: " + e.Message);
            }
        }

        private void cmdShowTckUtlPartyCont(ArrayList alsArgs)
        {
            try
            {
                PlaylistItem item = (PlaylistItem)alsArgs[0];
                showTckUtlPartyCont(item);
            }
            catch (Exception e)
            {
                ErrorLog.LogError("ShowTckUtlPartyCont Cmd failed. Reason: " + e.Message);
            }
        }

        private void cmdShowTckRdgResultsCont(ArrayList alsArgs)
        {
            try
            {
                PlaylistItem item = (PlaylistItem)alsArgs[0];
                showTckRdgResultsCont(item);
            }
            catch (Exception e)
            {
                ErrorLog.LogError("ShowTckRdgResultsCont Cmd failed. Reason: " + e.Message);
            }
        }

        private void cmdShowTckBrkNewsCont(ArrayList alsArgs)
        {
            try
            {
                PlaylistItem item = (PlaylistItem)alsArgs[0];
                showTckBrkNewsCont(item);
            }
            catch (Exception e)
            {
                ErrorLog.LogError("ShowTckBrkNewsCont Cmd failed. Reason: " + e.Message);
            }
        }

        private void cmdShowTckNewsCont(ArrayList alsArgs)
        {
            try
            {
                PlaylistItem item = (PlaylistItem)alsArgs[0];
                showTckNewsCont(item);
            }
            catch (Exception e)
            {
                ErrorLog.LogError("ShowTckNewsCont Cmd failed. Reason: " + e.Message);
            }
        }

        private void cmdShowSceneCont(ArrayList alsArgs)
        {
            try
            {
                PlaylistItem item = (PlaylistItem)alsArgs[0];
                showSceneCont(item);
            }
            catch (Exception e)
            {
                ErrorLog.LogError("ShowSceneCont Cmd failed. Reason: " + e.Message);
            }
        }

        private void cmdShowScenePvwCont(ArrayList alsArgs)
        {
            try
            {
                PlaylistItem item = (PlaylistItem)alsArgs[0];
                showScenePvwCont(item);
            }
            catch (Exception e)
            {
                ErrorLog.LogError("ShowScenePvwCont Cmd failed. Reason: " + e.Message);
            }
        }

        /// <summary>
        /// Expects arguments in this order: [0] PlaylistItem, [1] OutputSceneType, [2] preview
        /// flag, [3] optional no-background flag, [4] optional skip-log flag. Both optional flags
        /// default to false.
        /// </summary>
        private void cmdShowOutputItem(ArrayList alsArgs)
        {
            try
            {
                PlaylistItem item = (PlaylistItem)alsArgs[0];
                OutputSceneType sceneType = (OutputSceneType)alsArgs[1];
                bool bPvw = (bool)alsArgs[2];
                bool bNoBkg = alsArgs.Count > 3 ? (bool)alsArgs[3] : false;
                bool bSkipLog = alsArgs.Count > 4 ? (bool)alsArgs[4] : false;

                // check for cancel
                if (item.scene.cancel)
                {
                    // A cancelled item is never shown. Its cue is cancelled and a delayed hide is
                    // queued, which also covers a second cancel arriving during the clear gap.
                    if (!bSkipLog && Globals.DebugLog)
                        ErrorLog.LogDebug(string.Format("ShowOutputItem Cmd: Ignored, cancelled - SceneType='{0}' Board='{1}' BgBoard='{2}' TabBoard='{3}' Pvw={4}",
                            sceneType, dbgGetBoardName(item.scene), dbgGetBoardName(item.backgroundScene), dbgGetBoardName(item.tabScene), bPvw));
                    cancelCueOutputItem(item, sceneType);
                    hideOutputItemDelayed(item, sceneType);  // in case double cancel occur before the clear gap
                    return;
                }

                // A null manager for this scene type and preview mode ends the command without
                // logging.
                WebCG cgMgr = getCGMgr(sceneType, bPvw, false);
                if (cgMgr == null) return;

                bool bOnAir = false;
                // The item's background is shown before the board itself.
                cgMgr.ShowBackground(sceneType, item.backgroundScene, false, bPvw);

                // The LED and status bar change only for program output. Preview results update
                // only the scene flags below.
                if (cgMgr.ShowBoard(sceneType, item.scene, bPvw, bNoBkg, bSkipLog))
                {
                    if (!bPvw)
                    {
                        setLEDState(sceneType, PlayStatus.OnAir);
                        statusMsg(string.Format("{0} Take {1} Board {2} succeeded", cgMgr.Name, sceneType, dbgGetBoardName(item.scene)));
                    }
                    bOnAir = true;
                }
                else if (!bPvw)
                {
                    statusMsg(string.Format("{0} Take {1} Board {2} failed", cgMgr.Name, sceneType, dbgGetBoardName(item.scene)));
                }
                // After a successful take, the scene is marked on air and no longer cued. The
                // IsCued flag is cleared only on the tag for the output that was used, preview or
                // program.
                if (bOnAir && (item.scene != null))
                {
                    item.scene.onair = true;
                    item.scene.cued = false;
                    item.scene.cueing = false;
                    if (bPvw)
                    {
                        if (item.scene.PvwSceneTag != null)
                            item.scene.PvwSceneTag.IsCued = false;
                    }
                    else
                    {
                        if (item.scene.SceneTag != null)
                            item.scene.SceneTag.IsCued = false;
                    }
                }
                if (!bSkipLog)
                    ErrorLog.Log(string.Format("ShowOutputItem Cmd: SceneType='{0}' Board='{1}' BgBoard='{2}' TabBoard='{3}' Pvw={4}",
                        sceneType, dbgGetBoardName(item.scene), dbgGetBoardName(item.backgroundScene), dbgGetBoardName(item.tabScene), bPvw));
            }
            catch (Exception e)
            {
                ErrorLog.LogError("ShowOutputItem Cmd failed. Reason: " + e.Message);
            }
        }

        /// <summary>
        /// Expects [item, sceneType, preview]. Hiding runs in the reverse order of showing: tab
        /// scene first, then the main board, then the background.
        /// </summary>
        private void cmdHideOutputItem(ArrayList alsArgs)
        {
            try
            {
                PlaylistItem item = (PlaylistItem)alsArgs[0];
                OutputSceneType sceneType = (OutputSceneType)alsArgs[1];
                bool bPvw = (bool)alsArgs[2];

                WebCG cgMgr = getCGMgr(sceneType, bPvw, false);
                if (cgMgr == null) return;

                if (cgMgr.HideBoard(item.tabScene, bPvw, false, false))
                    ErrorLog.LogDebug("HideOutputItem Cmd: HideForeground Board=" + dbgGetBoardName(item.tabScene));
                if (cgMgr.HideBoard(item.scene, bPvw, false, false))
                {
                    ErrorLog.LogDebug("HideOutputItem Cmd: Board=" + dbgGetBoardName(item.scene));
                    if (!bPvw)
                    {
                        setLEDState(sceneType, PlayStatus.None);
                        statusMsg(string.Format("{0} Clear {1} Board {2} succeeded", cgMgr.Name, sceneType, dbgGetBoardName(item.scene)));
                    }
                }
                else if (!bPvw)
                {
                    statusMsg(string.Format("{0} Clear {1} Board {2} failed", cgMgr.Name, sceneType, dbgGetBoardName(item.scene)));
                }

                if (cgMgr.HideBackground(sceneType, item.backgroundScene, bPvw, false))
                    ErrorLog.LogDebug("HideOutputItem Cmd: HideBackground Board=" + dbgGetBoardName(item.backgroundScene));

                // onair is cleared even when HideBoard reported failure.
                if (item.scene != null)
                    item.scene.onair = false;

                ErrorLog.Log(string.Format("HideOutputItem Cmd: SceneType='{0}' Board='{1}' BgBoard='{2}' TabBoard='{3}' Pvw={4}",
                    sceneType, dbgGetBoardName(item.scene), dbgGetBoardName(item.backgroundScene), dbgGetBoardName(item.tabScene), bPvw));
            }
            catch (Exception e)
            {
                ErrorLog.LogError("HideOutputItem Cmd failed. Reason: " + e.Message);
            }
        }

        /// <summary>
        /// Expects [sceneType, board, preview]. The LED is set on air only for a successful program
        /// take.
        /// </summary>
        private void cmdShowBoard(ArrayList alsArgs)
        {
            try
            {
                OutputSceneType sceneType = (OutputSceneType)alsArgs[0];
                Board brd = (Board)alsArgs[1];
                bool bPvw = (bool)alsArgs[2];

                WebCG cgMgr = getCGMgr(sceneType, bPvw, false);
                if (cgMgr == null) return;

                if (cgMgr.ShowBoard(sceneType, brd, bPvw, false, false))
                {
                    if (!bPvw)
                        setLEDState(sceneType, PlayStatus.OnAir);
                }
            }
            catch (Exception e)
            {
                ErrorLog.LogError("ShowBoard Cmd failed. Reason: " + e.Message);
            }
        }

        /// <summary>
        /// Expects [sceneType, board, preview, noBkg]. All four arguments are required here, unlike
        /// cmdHideForeground where the fourth is optional.
        /// </summary>
        private void cmdHideBoard(ArrayList alsArgs)
        {
            try
            {
                OutputSceneType sceneType = (OutputSceneType)alsArgs[0];
                Board brd = (Board)alsArgs[1];
                bool bPvw = (bool)alsArgs[2];
                bool bNoBkg = (bool)alsArgs[3];

                WebCG cgMgr = getCGMgr(sceneType, bPvw, false);
                if (cgMgr == null) return;

                if (cgMgr.HideBoard(brd, bPvw, bNoBkg, false))
                {
                    ErrorLog.LogDebug("UI Hide: Board=" + dbgGetBoardName(brd));
                    if (!bPvw)
                        setLEDState(sceneType, PlayStatus.None);
                }
            }
            catch (Exception e)
            {
                ErrorLog.LogError("HideBoard Cmd failed. Reason: " + e.Message);
            }
        }

        /// <summary>
        /// Expects [sceneType, board, noTrans, preview]. The preview flag comes after noTrans here,
        /// but it is third in the hide commands.
        /// </summary>
        private void cmdShowBackground(ArrayList alsArgs)
        {
            try
            {
                OutputSceneType sceneType = (OutputSceneType)alsArgs[0];
                Board brd = (Board)alsArgs[1];
                bool bNoTrans = (bool)alsArgs[2];
                bool bPvw = (bool)alsArgs[3];

                WebCG cgMgr = getCGMgr(sceneType, bPvw, false);
                if (cgMgr == null) return;

                cgMgr.ShowBackground(sceneType, brd, bNoTrans, bPvw);
                if (!bPvw)
                    setLEDState(sceneType, PlayStatus.OnAir);
            }
            catch (Exception e)
            {
                ErrorLog.LogError("ShowBackground Cmd failed. Reason: " + e.Message);
            }
        }

        /// <summary>
        /// Expects [sceneType, board, preview]. HideBackground's return value is not checked.
        /// </summary>
        private void cmdHideBackground(ArrayList alsArgs)
        {
            try
            {
                OutputSceneType sceneType = (OutputSceneType)alsArgs[0];
                Board brd = (Board)alsArgs[1];
                bool bPvw = (bool)alsArgs[2];

                WebCG cgMgr = getCGMgr(sceneType, bPvw, false);
                if (cgMgr == null) return;

                cgMgr.HideBackground(sceneType, brd, bPvw, false);
                if (!bPvw)
                    setLEDState(sceneType, PlayStatus.OnAir);
            }
            catch (Exception e)
            {
                ErrorLog.LogError("HideBackground Cmd failed. Reason: " + e.Message);
            }
        }

        /// <summary>
        /// Expects [sceneType, board, noTrans, preview].
        /// </summary>
        private void cmdShowForeground(ArrayList alsArgs)
        {
            try
            {
                OutputSceneType sceneType = (OutputSceneType)alsArgs[0];
                Board brd = (Board)alsArgs[1];
                bool bNoTrans = (bool)alsArgs[2];
                bool bPvw = (bool)alsArgs[3];

                WebCG cgMgr = getCGMgr(sceneType, bPvw, false);
                if (cgMgr == null) return;

                cgMgr.ShowBoard(sceneType, brd, bPvw, false, false);
            }
            catch (Exception e)
            {
                ErrorLog.LogError("ShowForeground Cmd failed. Reason: " + e.Message);
            }
        }

        private void cmdHideForeground(ArrayList alsArgs)
        {
            try
            {
                OutputSceneType sceneType = (OutputSceneType)alsArgs[0];
                Board brd = (Board)alsArgs[1];
                bool bPvw = (bool)alsArgs[2];
                // The optional fourth argument defaults to false when the caller passes only three
                // arguments.
                bool bNoBkg = (bool)(alsArgs.Count > 3 ? alsArgs[3] : false);

                WebCG cgMgr = getCGMgr(sceneType, bPvw, false);
                if (cgMgr == null) return;

                cgMgr.HideBoard(brd, bPvw, bNoBkg, false);
            }
            catch (Exception e)
            {
                ErrorLog.LogError("HideForeground Cmd failed. Reason: " + e.Message);
            }
        }

        // === Background Procedures ===

        private bool checkProjFileExists(string strFile)
        {
            // Returns true only for a non-empty name of a file that exists under
            // Globals.ProjectsPath.
            return !string.IsNullOrEmpty(strFile) &&
                File.Exists(Path.Combine(Globals.ProjectsPath, strFile));
        }

        /// <summary>
        /// Initialize CG Manager procedure.
        /// </summary>
        private bool initCGMgrBgWorker(BackgroundWorker bgWorker)
        {
            // Creates one LstCGMgrs entry for each of the five server slots, in slot order, and
            // reports progress 1 when done. It returns true if at least one engine is valid.
            // Failures are shown in a message box, the log and both status lines.
            statusMsg("Setting up Chameleon Ticker Engines. Please wait...");
            startupMsg1("Setting up Chameleon Ticker Engines");
            string[] astrChamServers = new string[] { Globals.ChameleonServer, Globals.ChameleonServer2, Globals.ChameleonServer3, Globals.ChameleonServer4, Globals.ChameleonServer5 };
            int[] anChamPorts = new int[] { Globals.ChameleonPort, Globals.ChameleonPort2, Globals.ChameleonPort3, Globals.ChameleonPort4, Globals.ChameleonPort5 };
            // Slot 1 is always in use. Slots 2 to 5 depend on their Use flags.
            bool[] abUse = new bool[] { true, Globals.UseChameleonServer2, Globals.UseChameleonServer3, Globals.UseChameleonServer4, Globals.UseChameleonServer5 };
            bool bOneValid = false;
            for (int i = 0; i < astrChamServers.Length; i++)
            {
                WebCG cgMgr = null;
                // A disabled or blank slot still adds a null entry, so index i always matches
                // Output{i+1}. For example, if slot 2 is disabled, LstCGMgrs[1] is null and
                // Output3 sits at index 2.
                if (!abUse[i] || string.IsNullOrEmpty(astrChamServers[i]))
                {
                    Globals.LstCGMgrs.Add(null);
                    continue;
                }
                string strName = string.Format("Output{0}", i + 1);
                cgMgr = new WebCG(astrChamServers[i], anChamPorts[i], strName);
                if (!cgMgr.Engine.IsValid)
                {
                    string strMsg = string.Format("Failed to setup {0} at '{1}' and port {2}.", strName, astrChamServers[i], anChamPorts[i]);
                    RadMessageBox.Show(strMsg, this.Text, MessageBoxButtons.OK, RadMessageIcon.Error);
                    ErrorLog.LogError(strMsg);
                    statusMsg("Error: " + strMsg);
                    startupMsg1("Error: " + strMsg);
                }
                else
                {
                    bOneValid = true;
                    ErrorLog.Log(string.Format("Successfully setup {0} at '{1}' and port {2}", strName, astrChamServers[i], anChamPorts[i]));
                }
                // A manager with an invalid engine is still added, which is why later code checks
                // Engine.IsValid before use.
                Globals.LstCGMgrs.Add(cgMgr);
            }
            // The default manager is slot 1's entry, which can be null or hold an invalid engine.
            Globals.CGMgr = Globals.LstCGMgrs[0];
            // Progress value 1 runs BgwrkrXpr_ProgressChanged on the UI thread. ReportProgress
            // throws if the worker was not set up to report progress.
            bgWorker.ReportProgress(1);
            return bOneValid;
        }

        /// <summary>
        /// Reads the count of running command threads under the same lock that changes it.
        /// </summary>
        private int getXPrCmdThreadUsage()
        {
            int nRetVal = 0;
            lock (m_objXPrCmdThreadLock)
                nRetVal = m_nXPrCmdThreadsInUse;
            return nRetVal;
        }


        /// <summary>
        /// Adds or removes one running command thread under m_objXPrCmdThreadLock.
        /// </summary>
        private void changeXPrCmdThreadUsage(bool bIncrement)
        {
            lock (m_objXPrCmdThreadLock)
            {
                if (bIncrement)
                    m_nXPrCmdThreadsInUse++;
                else
                    m_nXPrCmdThreadsInUse--;
            }
        }

        /// <summary>
        /// Runs one command on a thread-pool thread. It raises the running-thread count on entry
        /// and lowers it at the end. The catch takes every exception, so the decrement always runs
        /// after the increment. If the app is closing, it returns before counting. Null commands
        /// and unhandled types do nothing apart from the count change.
        /// </summary>
        private void doXPrCommand(object objCmd)
        {
            if (Globals.IsClosing)
                return;
            Thread objCmdThread = Thread.CurrentThread;
            changeXPrCmdThreadUsage(true);
            XPrCmd xprCmd = objCmd as XPrCmd;
            if ((xprCmd != null) && (xprCmd.Type != XPrCmdType.None))
            {
                try
                {
                    switch (xprCmd.Type)
                    {
                        case XPrCmdType.InitCGManager:
                            // Scene initialization finishes before the output status is set to
                            // Ready.
                            initCGMgr();
                            showWebOutputsStatus("Ready");
                            break;
                        case XPrCmdType.CheckForUpdates:
                            cmdCheckForUpdates();
                            break;
                        case XPrCmdType.TckTimerShow:
                            cmdShowTckTimer(xprCmd.Args);
                            break;
                        case XPrCmdType.TckTimerStart:
                            cmdStartTckTimer(xprCmd.Args);
                            break;
                        case XPrCmdType.TckTimerStop:
                            cmdStopTckTimer(xprCmd.Args);
                            break;
                        case XPrCmdType.ShowPlsItemCont:
                            cmdShowPlsItemCont(xprCmd.Args);
                            break;
                        case XPrCmdType.ShowTckTtlPartyCont:
                            cmdShowTckTtlPartyCont(xprCmd.Args);
                            break;
                        case XPrCmdType.ShowTckUtlPartyCont:
                            cmdShowTckUtlPartyCont(xprCmd.Args);
                            break;
                        case XPrCmdType.ShowTckRdgResultsCont:
                            cmdShowTckRdgResultsCont(xprCmd.Args);
                            break;
                        case XPrCmdType.ShowTckBrkNewsCont:
                            cmdShowTckBrkNewsCont(xprCmd.Args);
                            break;
                        case XPrCmdType.ShowTckNewsCont:
                            cmdShowTckNewsCont(xprCmd.Args);
                            break;
                        case XPrCmdType.ShowSceneCont:
                            cmdShowSceneCont(xprCmd.Args);
                            break;
                        case XPrCmdType.ShowScenePvwCont:
                            cmdShowScenePvwCont(xprCmd.Args);
                            break;
                        case XPrCmdType.ShowOutputItem:
                            cmdShowOutputItem(xprCmd.Args);
                            break;
                        case XPrCmdType.HideOutputItem:
                            cmdHideOutputItem(xprCmd.Args);
                            break;
                        case XPrCmdType.ShowBoard:
                            cmdShowBoard(xprCmd.Args);
                            break;
                        case XPrCmdType.HideBoard:
                            cmdHideBoard(xprCmd.Args);
                            break;
                        case XPrCmdType.ShowBackground:
                            cmdShowBackground(xprCmd.Args);
                            break;
                        case XPrCmdType.HideBackground:
                            cmdHideBackground(xprCmd.Args);
                            break;
                        case XPrCmdType.ShowForeground:
                            cmdShowForeground(xprCmd.Args);
                            break;
                        case XPrCmdType.HideForeground:
                            cmdHideForeground(xprCmd.Args);
                            break;
                    }
                }
                catch (Exception e)
                {
                    // The log includes the managed thread ID, so failures can be matched to the
                    // pool thread that ran the command.
                    ErrorLog.LogError(string.Format("Cmd: Exception occurred while attempting the {0} command on Thread ID: {1}. Reason: ", xprCmd.Type, objCmdThread.ManagedThreadId) + e.Message);
                }
            }
            changeXPrCmdThreadUsage(false);
        }

        /// <summary>
        /// Worker loop. It sets up the managers, marks init done, then keeps fetching commands
        /// until cancellation or app close. m_bXprWorkerStopped is false while the loop runs and
        /// true once it exits. The result of initCGMgrBgWorker is not used, so the loop starts even
        /// when no engine is valid.
        /// </summary>
        private void BgwrkrXpr_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker bgWorker = (BackgroundWorker)sender;
            m_bXprWorkerStopped = false;
            initCGMgrBgWorker(bgWorker);
            
            initDone();

            // The no-command flag and its start ticks live across loop passes and are updated by
            // GetNextCmd through ref.
            bool bNoCmd = false;
            long lNoCmdStartTicks = 0;

            // command threads usage
            int nMaxXPrCmdThreadsUsed = 0;

            Globals.XPrCmdEng.Name = "BgwrkrXPr";
            while (!bgWorker.CancellationPending && !Globals.IsClosing)
            {
                // Get the next command that has to be executed

                XPrCmd xpr = Globals.XPrCmdEng.GetNextCmd(ref bNoCmd, ref lNoCmdStartTicks);

                // Closing is checked again after the fetch, because GetNextCmd may return after
                // the app started closing.
                if (Globals.IsClosing)
                    break;

                if ((xpr != null) && (xpr.Type != XPrCmdType.None))
                {
                    int nThreadUsage = getXPrCmdThreadUsage();
                    // Throttle: if MaxXPrCmdThreads is 4 and 4 commands are running, the loop
                    // polls every 100 ms until one ends. The count rises only when doXPrCommand
                    // starts, so items queued but not yet started are not counted yet.
                    while (nThreadUsage >= Globals.MaxXPrCmdThreads && !Globals.IsClosing)
                    {
                        Thread.Sleep(100);
                        nThreadUsage = getXPrCmdThreadUsage();
                    }
                    try
                    {
                        // QueueUserWorkItem returning false is logged and not retried, so that
                        // command is dropped.
                        if (!ThreadPool.QueueUserWorkItem(new WaitCallback(doXPrCommand), xpr))
                            ErrorLog.LogError(string.Format("XPrCmd: Failed to Queue work for {0} command", xpr.Type));
                    }
                    catch (Exception exc)
                    {
                        ErrorLog.LogError(string.Format("XPrCmd: Exception occurred while attempting the {0} command. Reason: ", xpr.Type) + exc.Message);
                    }
                    // Records the highest running count seen before each queue, for the debug log
                    // at shutdown.
                    if (nThreadUsage > nMaxXPrCmdThreadsUsed)
                        nMaxXPrCmdThreadsUsed = nThreadUsage;
                }
                else
                    Thread.Sleep(100);
            }

            if (Globals.DebugLog)
                ErrorLog.LogDebug(string.Format("XPrCmd: Max Command Threads used = {0}", nMaxXPrCmdThreadsUsed));

            m_bXprWorkerStopped = true;
        }

        /// <summary>
        /// Sets the init-done flag and brings the form forward on the UI thread, posting itself
        /// there when called from the worker.
        /// </summary>
        private void initDone()
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new MethodInvoker(() => this.initDone()));
                return;
            }
            m_bInitCGMgrDone = true;
            this.BringToFront();
        }

        private void BgwrkrXpr_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Only progress value 1 is handled. It repeats initDone's work on the UI thread.
            if (e.ProgressPercentage == 1)
            {
                m_bInitCGMgrDone = true;
                this.BringToFront();
            }
        }

        /// <summary>
        /// Nothing is done when the worker completes. Stop state is tracked through
        /// m_bXprWorkerStopped instead.
        /// </summary>
        private void BgwrkrXpr_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
        }
    }
}
