/*
 * Handles the per-rundown playlist buttons (preview, cue, take, play-rundown toggle and clear),
 * the startup sequence that connects to the database and fills the scene controls, and the
 * keyboard shortcuts for the rundown and scene tabs. Each rundown handler first maps its sender
 * button to a rundown tab index through a find helper and stops on a negative index. It then works
 * on parallel per-tab arrays of buttons, grids, timers, flags and pending async items, all
 * addressed by that index. The hotkey handlers call the click handlers directly, passing the
 * matching button as sender and null event args. initSceneControls uses the Globals.DbMgr that
 * init creates.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Collections.Generic;
using System.Windows.Forms;
using Telerik.WinControls;
using Telerik.WinControls.UI;
using Telerik.WinControls.Primitives;
using Chameleon.API;
using Newtonsoft.Json;
using ReaderUtils;
using BLSoft;

namespace ElectionsPlayer
{
    public partial class FormMain : RadForm
    {
        /// <summary>
        /// The button toggles on its own caption. Text starting with "Show" means nothing is
        /// previewing, so it asks showPlsCurrent for a preview (second argument true). Any other
        /// caption cancels the previewed item and any pending async preview, then hides the preview
        /// output.
        /// </summary>
        private void BtnPlsPreview_Click(object sender, EventArgs e)
        {
            RadButton btn = sender as RadButton;

            // A negative index means the sender is not a known preview button, and the handler
            // does nothing.
            int nPlsTabNdx = findBtnPlsPreviewIndex(btn);
            if (nPlsTabNdx < 0)
                return;

            if (btn.Text.StartsWith("Show"))
            {
                // The state is switched and repainted before showPlsCurrent runs, so the change
                // shows at once even if the call takes time; on failure the next lines switch it
                // back.
                setButtonState(btn, true);
                btn.Refresh();
                if (!showPlsCurrent(nPlsTabNdx, true, -1))
                {
                    setButtonState(btn, false);
                    return;
                }
            }
            else
            {
                setButtonState(btn, false);
                // The button's Tag holds the item being previewed; setting scene.cancel flags it
                // to stop.
                PlaylistItem objItm0 = btn.Tag as PlaylistItem;
                if (objItm0 != null)
                    objItm0.scene.cancel = true;

                // The pending async slot is cleared before its item is cancelled, so the array no
                // longer points at an item whose cued board is being cancelled.
                if (m_aobjPlsCurPvwAsyncItem[nPlsTabNdx] != null)
                {
                    PlaylistItem objItm = m_aobjPlsCurPvwAsyncItem[nPlsTabNdx];
                    m_aobjPlsCurPvwAsyncItem[nPlsTabNdx] = null;
                    objItm.scene.cancel = true;
                    cancelCuedBoard(objItm, true, false);
                }

                hideOutputItem(btn, true, false);
            }
        }

        /// <summary>
        /// Builds a cue-only PlaylistItem from the grid's current row and hands it to the command
        /// engine with XPr3CmdEng.InsertXPrCmd. The row's status is updated before the command is
        /// inserted.
        /// </summary>
        private void BtnPlsCue_Click(object sender, EventArgs e)
        {
            RadButton btn = sender as RadButton;
            // Hotkeys call this handler directly, so a hidden cue button has to be filtered out
            // here as well.
            if (!btn.Visible)
                return;

            int nPlsTabNdx = findBtnPlsIndex(btn, m_abtnPlsCueSelect);
            if (nPlsTabNdx < 0)
                return;

            // The button is disabled for the work and enabled again at the end, also when no row
            // is current.
            btn.Enabled = false;
            btn.Refresh();
            if (m_adgvPlsItems[nPlsTabNdx].CurrentRow != null)
            {
                RadGridView dgv = m_adgvPlsItems[nPlsTabNdx];
                int nRowNdx = dgv.CurrentRow.Index;

                // The row Tag is expected to be a PlaylistItemGroup; the new item is built from
                // its SourceItem and stamped with the row index and this tab's scene type.
                PlaylistItemGroup objItmGrp = dgv.CurrentRow.Tag as PlaylistItemGroup;
                PlaylistItem objItm = new PlaylistItem(objItmGrp.SourceItem);
                objItm.sceneNdx = nRowNdx;
                objItm.sceneNdx = nRowNdx;
                objItm.scene.outputType = Globals.GetPlsSceneType(nPlsTabNdx);
                objItm.scene.cueOnly = true;

                // The group keeps a reference to the cue-only item it produced.
                objItmGrp.CueOnlyItem = objItm;

                // The row shows Cueing, or CueingAndOnAir when the item on the Show button has the
                // same ID and its board status counts as on air, so one row can report both
                // states.
                PlayStatus eStatus = PlayStatus.Cueing;
                PlaylistItem objItmOn = m_abtnPlsShow[nPlsTabNdx].Tag as PlaylistItem;
                if (objItmOn != null && objItmOn.ID == objItm.ID)
                {
                    PlayStatus eStatusOn = getStatusCodeFromBoard(objItmOn.scene);
                    if (isStatusOnAir(eStatusOn))
                        eStatus = PlayStatus.CueingAndOnAir;
                }
                setPlsItemState(nPlsTabNdx, nRowNdx, eStatus);

                Globals.XPr3CmdEng.InsertXPrCmd(XPrCmdType.CuePlsItem, new object[] { objItm });
            }

            btn.Enabled = true;
        }

        /// <summary>
        /// A manual take stops the rundown, on-state and selection-change timers first so none of
        /// them fire during the take. If showPlsCurrent succeeds, only the on-state check timer is
        /// restarted; the other two stay stopped.
        /// </summary>
        private void BtnPlsTake_Click(object sender, EventArgs e)
        {
            RadButton btn = sender as RadButton;

            int nPlsTabNdx = findBtnPlsTakeIndex(btn);
            if (nPlsTabNdx < 0)
                return;

            m_atmrPlsTimer[nPlsTabNdx].Stop();
            m_atmrPlsCheckOnState[nPlsTabNdx].Stop();
            m_atmrPlsSelChange[nPlsTabNdx].Stop();
            ErrorLog.Log(String.Format("UI Rundown Show - Rundown [{0}]", nPlsTabNdx));
            btn.Enabled = false;
            btn.Refresh();
            if (m_abtnPlsPlayList[nPlsTabNdx].IsChecked)
            {
                // The self-change flag is set around the uncheck so
                // BtnPlsPlayList_ToggleStateChanged only updates the caption and stops the timer,
                // and does not treat it as a user stop that resets playout info.
                m_abPlsSelfChange[nPlsTabNdx] = true;
                m_abtnPlsPlayList[nPlsTabNdx].IsChecked = false;
                m_abPlsSelfChange[nPlsTabNdx] = false;
            }

            if (showPlsCurrent(nPlsTabNdx, false, -1))
                m_atmrPlsCheckOnState[nPlsTabNdx].Start();

            btn.Enabled = true;
        }

        /// <summary>
        /// Updates the toggle's caption and colour, then acts only on user changes. Changes made
        /// while the tab's self-change flag is set fall through to the end, where an uncheck just
        /// stops the rundown timer.
        /// </summary>
        private void BtnPlsPlayList_ToggleStateChanged(object sender, StateChangedEventArgs args)
        {
            RadToggleButton btn = sender as RadToggleButton;

            int nPlsTabNdx = findBtnPlsPlayListIndex(btn);
            if (nPlsTabNdx < 0)
                return;

            if (btn.IsChecked)
            {
                btn.Text = "Stop Rundown";
                btn.BackColor = Color.PeachPuff;
            }
            else
            {
                btn.Text = "Play Rundown";
                btn.BackColor = Color.FromArgb(233, 240, 249);
            }
            btn.Refresh();

            // This branch handles only changes that the code did not make itself.
            if (!m_abPlsSelfChange[nPlsTabNdx])
            {
                m_atmrPlsTimer[nPlsTabNdx].Stop();
                ErrorLog.Log(String.Format("UI {0} Rundown [{1}]", (btn.IsChecked ? "Start" : "Stop"), nPlsTabNdx));
                if (btn.IsChecked)
                {
                    // If an item is already on the Show button, no new show is started. The
                    // quick-timer flag is set and the timer interval becomes 1000 ms, so the next
                    // rundown step comes after one second.
                    if (m_abtnPlsShow[nPlsTabNdx].Tag != null)
                    {
                        setButtonState(m_abtnPlsShow[nPlsTabNdx], false);
                        m_abPlsQuickTimer[nPlsTabNdx] = true;
                        m_atmrPlsTimer[nPlsTabNdx].Interval = 1000;
                    }
                    else if (setPlsItemWithOutputOn(nPlsTabNdx, false) && showPlsCurrent(nPlsTabNdx, false, -1))
                        m_atspPlsItemShow[nPlsTabNdx] = new TimeSpan(DateTime.Now.Ticks);

                    // The timer is started in both cases, including when no item could be shown.
                    m_atmrPlsTimer[nPlsTabNdx].Start();
                }
                else
                {
                    // A user stop resets this tab's playout info; the self-change path at the end
                    // skips this.
                    resetPlsPlayoutInfo(nPlsTabNdx);
                }
                return;
            }

            if (!btn.IsChecked)
                m_atmrPlsTimer[nPlsTabNdx].Stop();
        }

        /// <summary>
        /// Clears a rundown. It stops its timers, turns off autoplay without the user-stop path,
        /// cancels any pending async item and hides the shown output and main background. It then
        /// resets the show indices to -1 and downgrades live row statuses.
        /// </summary>
        private void BtnPlsClear_Click(object sender, EventArgs e)
        {
            RadButton btn = sender as RadButton;

            int nPlsTabNdx = findBtnPlsClearIndex(btn);
            if (nPlsTabNdx < 0)
                return;

            m_atmrPlsTimer[nPlsTabNdx].Stop();
            m_atmrPlsCheckOnState[nPlsTabNdx].Stop();
            ErrorLog.Log(String.Format("UI Hide Rundown [{0}]", nPlsTabNdx));
            btn.Enabled = false;
            btn.Refresh();
            RadGridView dgv;

            if (m_abtnPlsPlayList[nPlsTabNdx].IsChecked)
            {
                m_abPlsSelfChange[nPlsTabNdx] = true;
                m_abtnPlsPlayList[nPlsTabNdx].IsChecked = false;
                m_abPlsSelfChange[nPlsTabNdx] = false;
                // The show start time is reset to zero only when autoplay was on.
                m_atspPlsItemShow[nPlsTabNdx] = new TimeSpan(0);
            }

            if (m_aobjPlsCurAsyncItem[nPlsTabNdx] != null)
            {
                PlaylistItem objItm = m_aobjPlsCurAsyncItem[nPlsTabNdx];
                m_aobjPlsCurAsyncItem[nPlsTabNdx] = null;
                objItm.scene.cancel = true;
                cancelCuedBoard(objItm, true, false);
            }

            if (m_abtnPlsShow[nPlsTabNdx].Tag != null)
                hideOutputItem(m_abtnPlsShow[nPlsTabNdx], false, false);

            if (m_abtnPlsUpdateList[nPlsTabNdx].Tag != null)
                hideMainBackground(m_abtnPlsUpdateList[nPlsTabNdx], false);

            // -1 marks that no row is shown for this tab, now or previously.
            m_anPlsShowNdx[nPlsTabNdx] = -1;
            m_anPlsPrvShowNdx[nPlsTabNdx] = -1;
            resetPlsPlayoutInfo(nPlsTabNdx);

            dgv = m_adgvPlsItems[nPlsTabNdx];
            // Only OnAir, CueingAndOnAir and Cueing become None. For example, a Cueing row ends as
            // None, and rows with any other status keep it, though each row is still written back
            // through setPlsItemState.
            for (int nNdx = 0; nNdx < dgv.Rows.Count; nNdx++)
            {
                PlayStatus eStatus = getPlsItemStatusCode(nPlsTabNdx, nNdx);
                switch (eStatus)
                {
                    case PlayStatus.OnAir:
                    case PlayStatus.CueingAndOnAir:
                    case PlayStatus.Cueing:
                        eStatus = PlayStatus.None;
                        break;
                    default:
                        break;
                }
                setPlsItemState(nPlsTabNdx, nNdx, eStatus);
            }

            btn.Enabled = true;
        }

        /// <summary>
        /// Tries to reconnect the engine of one output's CG manager. It returns true only when
        /// Reconnect succeeds and the projects have been added to that manager again.
        /// </summary>
        private bool reconnectOutput(WebOutputType eOutType)
        {
            if (eOutType == WebOutputType.None)
                return false;

            // The enum's integer value is used directly as the index into Globals.LstCGMgrs, so
            // the enum order must match the list order.
            int nNdx = (int)eOutType;
            if (Globals.LstCGMgrs[nNdx] != null && Globals.LstCGMgrs[nNdx].Engine != null)
            {
                string sOutName = eOutType.ToString();
                statusMsg("Attempting to reconnect to " + sOutName + "...");
                // The calling thread pauses half a second after the status message and before the
                // reconnect attempt.
                Thread.Sleep(500);
                if (Globals.LstCGMgrs[nNdx].Engine.Reconnect())
                {
                    // If no projects are loaded yet, initCGMgr is called before the project list
                    // is added to the manager.
                    if (Globals.LstProjects.Count < 1)
                        initCGMgr();
                    Globals.LstCGMgrs[nNdx].AddProjects(Globals.LstProjects);
                    statusMsg("Connected to " + sOutName);
                    return true;
                }
                else
                {
                    statusMsg("Unable to reconnect to " + sOutName);
                }
            }

            return false;
        }

        /// <summary>
        /// Sets a spin editor to an interval, with decimals or as whole seconds depending on
        /// Globals.TimersAllowDecimals. bInit additionally sets the decimal places and step, so
        /// later calls only change the value.
        /// </summary>
        private void setUpdTimerValue(RadSpinEditor updTimer, double rInterval, bool bInit = false)
        {
            if (Globals.TimersAllowDecimals)
            {
                if (bInit)
                {
                    updTimer.DecimalPlaces = 1;
                    updTimer.Increment = 0.1M;
                }
                updTimer.Value = (decimal)rInterval;
            }
            else
            {
                if (bInit)
                {
                    updTimer.DecimalPlaces = 0;
                    updTimer.Increment = 1.0M;
                }
                // Math.Round uses banker's rounding here: 2.5 becomes 2 and 3.5 becomes 4, while
                // 2.6 becomes 3.
                updTimer.Value = (decimal)(int)Math.Round(rInterval, 0);
            }
        }

        /// <summary>
        /// Loads UI settings from Globals, then builds the database managers and loads the
        /// reference data in dependency order. The settings block is in its own try, so a failure
        /// there is logged and the database steps still run.
        /// </summary>
        private void init()
        {
            try
            {
                setupHSMenus();
                setupTimers(true);

                // A None sort order also selects alphabetical here, unlike the ticker radios
                // below, where None leaves both unchecked.
                RdoScnAllContestSortAlpha.IsChecked = (Globals.ScnAllContestsSortOrder == ElectionSortOrder.ALPHA || Globals.ScnAllContestsSortOrder == ElectionSortOrder.None);
                RdoScnAllContestSortID.IsChecked = (Globals.ScnAllContestsSortOrder == ElectionSortOrder.ID);

                RdoTckRdgResultsSortAlpha.IsChecked = (Globals.TckRdgResultsContestSortOrder == ElectionSortOrder.ALPHA);
                RdoTckRdgResultsSortID.IsChecked = (Globals.TckRdgResultsContestSortOrder == ElectionSortOrder.ID);

                updateLblCandOrPartyPages(Globals.TckRdgResultsCandsShowType, Globals.TckRdgResultsCandsShowMaxCand, LblTckRdgResultsCandPages, false);
                updateLblCandOrPartyPages(Globals.TckTtlPartyShowPartiesType, Globals.TckTtlPartyShowMaxParty, LblTckTtlPartyPages, true);
                updateLblCandOrPartyPages(Globals.TckUtlPartyShowPartiesType, Globals.TckUtlPartyShowMaxParty, LblTckUtlPartyPages, true);

                ChkTckBkg.Checked = Globals.GrpSelTckBkg;
                ChkTckTtlParty.Checked = Globals.GrpSelTckTtlParty;
                ChkTckRdgResults.Checked = Globals.GrpSelTckRdgResults;
                ChkTckBrkNews.Checked = Globals.GrpSelTckBrkNews;
                ChkTckNews.Checked = Globals.GrpSelTckNews;
                ChkTckBug.Checked = Globals.GrpSelTckBug;
                ChkTckUtlParty.Checked = Globals.GrpSelTckUtlParty;
                ChkTckSponsor.Checked = Globals.GrpSelTckSponsor;
                ChkTckTimer.Checked = Globals.GrpSelTckTimer;
                ChkTckWidget.Checked = Globals.GrpSelTckWidget;

                ChkBkgLinkedShow.Checked = Globals.MainBkgAutoShow;
                ChkTckBkgLinkedShow.Checked = Globals.TckBkgAutoShow;

                ChkPls1AutoUpdList.Checked = Globals.Rdn1UseAutoUpdList;
                ChkPls2AutoUpdList.Checked = Globals.Rdn2UseAutoUpdList;
                ChkPls3AutoUpdList.Checked = Globals.Rdn3UseAutoUpdList;
                ChkPls4AutoUpdList.Checked = Globals.Rdn4UseAutoUpdList;
            }
            catch (Exception ex)
            {
                ErrorLog.Log("Init UI exception. Reason: " + ex.Message);
            }

            ErrorLog.Log("Connecting to Database");
            startupMsg1("Connecting to Database");

            Globals.DbMgr = new DbPoolMgr(4);
            Globals.DbInstMgr = new DbInstMgr(2);
            if (Globals.DbMgr.Inited)
            {
                int nPort;
                // If the port string does not parse, TryParse leaves nPort at 0 and that is passed
                // on.
                Int32.TryParse(Globals.MySQLPort, out nPort);
                m_objAgentStatus = new AgentStatus(Globals.MySQLServer, nPort, Globals.DatabaseName, Globals.MySQLUserid, Globals.MySQLPassword);
                m_objAgentStatus.ModuleName = "Elections";
                // The tick handler is called once right away so the agent status is reported
                // before the timer's first interval.
                TmrAgentStatus_Tick(null, null);
                TmrAgentStatus.Start();

                ErrorLog.Log("Acquiring Scene info from Database");
                startupMsg1("Acquiring Scene info from Database...");
                // Each of the four workers gets its own index 0 to 3 as its argument.
                BgwrkrDb1.RunWorkerAsync(0);
                BgwrkrDb2.RunWorkerAsync(1);
                BgwrkrDb3.RunWorkerAsync(2);
                BgwrkrDb4.RunWorkerAsync(3);

                // Wait for all in parallel to finish
                {
                    bool bDone = false;
                    // Polls m_abInitDBDone every 20 ms until every flag is true. There is no
                    // timeout, so the loop only ends once all flags are set.
                    while (!bDone)
                    {
                        int nDoneCnt = 0;

                        for (int nNdx = 0; nNdx < m_abInitDBDone.Length; nNdx++)
                        {
                            if (m_abInitDBDone[nNdx])
                                nDoneCnt++;
                        }

                        if (nDoneCnt < m_abInitDBDone.Length)
                        {
                            Thread.Sleep(20);
                            continue;
                        }

                        bDone = true;
                    }
                }

                // Hubs must be fully loaded before the scene-type and other initialisations are
                // issued.
                DbCmdInfo.GetDbCmdEngResultsWait(
                        Globals.DbMgr.InitHubs()
                        );

                // Wait for those that needed to be done before the following 
                // can run
                DbCmdInfo objDone1 = Globals.DbMgr.InitDbSceneTypes();
                // These four are issued without waiting. Only the scene-type command is then
                // waited on before InitBoards, so events, bins and playlists may still be loading
                // when boards start, until WaitAllDone.
                Globals.DbMgr.InitResultsSortTypes();
                Globals.DbMgr.InitEvents();
                Globals.DbMgr.InitPlaylistBins();
                Globals.DbMgr.InitContestPlaylists();
                DbCmdInfo.GetDbCmdEngResultsWait(objDone1);

                Globals.DbMgr.InitBoards();

                Globals.DbMgr.WaitAllDone();
            }
            else
            {
                ErrorLog.LogError("Unable to connect to database.");
                startupMsg("Unable to connect to database!");
            }
        }

        /// <summary>
        /// Loads offices, districts and parties, then fills the scene, ticker and rundown combos
        /// for the tabs that are visible. Each combo fill is in its own try, so one failure is
        /// logged and the others still run. m_bInitDBDone is set only after the last wait.
        /// </summary>
        private void initSceneControls()
        {
            startupMsg1("Scene info acquired from Database");
            ErrorLog.Log("Scene info acquired from Database");

            updateHubEventStatus();

            Globals.DbMgr.InitOffices();
            Globals.DbMgr.InitDistricts();
            Globals.DbMgr.InitParties();

            Globals.DbMgr.WaitAllDone();

            // A null or zero-ID current event is treated as no event selected, and contests for
            // all events are loaded instead; the null test comes first, so the ID is never read
            // from null.
            if (Globals.CurrentEvent == null
                || Globals.CurrentEvent.ID == 0)
            {
                startupMsg1("Acquiring Contests for All Events");
                fillAllEventsContests();
            }

            if (Globals.TabScnVisible)
            {
                startupMsg1("Setting up Background Scene Controls");
                try { fillBkgSceneCombo(); }
                catch (Exception ex) { ErrorLog.LogError("Fill Background Scene Combo failed. Reason: " + ex.Message); }

                startupMsg1("Setting up Fullscreen Scene Controls");
                try { fillSceneSceneCombo(); }
                catch (Exception ex) { ErrorLog.LogError("Fill Scene Scene Combo failed. Reason: " + ex.Message); }
            }

            if (Globals.TabTckVisible)
            {
                // The last argument is false for the race results combo and true for the two party
                // combos.
                Globals.FillResultSortTypeCombo(CboTckRdgResultsSortResType, Globals.TckRdgResultsResultsSortType, false);
                Globals.FillResultSortTypeCombo(CboTckTtlPartySortResType, Globals.TckTtlPartyResultsSortType, true);
                Globals.FillResultSortTypeCombo(CboTckUtlPartySortResType, Globals.TckUtlPartyResultsSortType, true);

                fillTckSceneCombos(true);
            }

            // Covers rundowns 0 to 3 and fills only those whose tab is visible; status text
            // numbers them from 1.
            for (int nPlsNdx = 0; nPlsNdx < 4; nPlsNdx++)
            {
                if (Globals.IsPlsTabVisible(nPlsNdx))
                {
                    startupMsg1("Setting up Rundown " + (nPlsNdx + 1).ToString() + " Controls");
                    try { fillPlaylistSceneCombo(nPlsNdx); }
                    catch (Exception ex) { ErrorLog.LogError("Fill Rundown " + (nPlsNdx + 1).ToString() + " Scene Combo failed. Reason: " + ex.Message); }
                }
            }
            // Waits for any database commands the combo fills queued before the startup text is
            // cleared.
            Globals.DbMgr.WaitAllDone();

            startupMsg1("");
            m_bInitDBDone = true;

            if (Globals.DebugLog)
                ErrorLog.LogDebug("** Controls Setup Completed **");
        }

        /// <summary>
        /// Handles keys for one rundown tab. Numpad Add, Subtract, Divide, Decimal and Multiply are
        /// checked against the configured take, hide and cue hotkeys and always return here. The
        /// remaining branches handle combo focus, grid navigation, prefix selection on Enter and
        /// opening dropdowns.
        /// </summary>
        private void handleKeyDownPlayLists(int nPlsTabNdx, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Add
                    || e.KeyCode == Keys.Subtract
                    || e.KeyCode == Keys.Divide
                    || e.KeyCode == Keys.Decimal
                    || e.KeyCode == Keys.Multiply)
            {
                // Take is checked before hide and cue, so if two actions share a key only the
                // first fires. With UseControl set, the plain key is left unhandled and only Ctrl
                // plus the key acts.
                if (Globals.PlaylistTakeBaseHotKey == e.KeyCode)
                {
                    if (!Globals.PlaylistTakeKeyUseControl
                            || e.Modifiers == Keys.Control)
                    {
                        BtnPlsTake_Click(m_abtnPlsShow[nPlsTabNdx], null);
                        e.Handled = true;
                    }
                }
                else if (Globals.PlaylistHideBaseHotKey == e.KeyCode)
                {
                    if (!Globals.PlaylistHideKeyUseControl
                            || e.Modifiers == Keys.Control)
                    {
                        BtnPlsClear_Click(m_abtnPlsHide[nPlsTabNdx], null);
                        e.Handled = true;
                    }
                }
                else if (Globals.PlaylistCueBaseHotKey == e.KeyCode)
                {
                    if (!Globals.PlaylistCueKeyUseControl
                            || e.Modifiers == Keys.Control)
                    {
                        BtnPlsCue_Click(m_abtnPlsCueSelect[nPlsTabNdx], null);
                        e.Handled = true;
                    }
                }
                // Records whether the key was consumed, also when a numpad key matched no action.
                m_bPlsKeyEventHandled = e.Handled;
                return;
            }

            // Ctrl+1 and Ctrl+2 focus the bin and list drop-downs and select their text for
            // typing.
            if (e.KeyCode == Keys.D1
                    && e.Modifiers == Keys.Control)
            {   // Focus on Cued Bin Drop-down
                m_acboPlsBin[nPlsTabNdx].Focus();
                m_acboPlsBin[nPlsTabNdx].SelectAllText();
                e.Handled = true;
            }
            else if (e.KeyCode == Keys.D2
                    && e.Modifiers == Keys.Control)
            {   // Focus on Cued List Drop-down
                m_acboPlsListID[nPlsTabNdx].Focus();
                m_acboPlsListID[nPlsTabNdx].SelectAllText();
                e.Handled = true;
            }
            else if (e.KeyCode == Keys.Down
                    || e.KeyCode == Keys.Up
                    || e.KeyCode == Keys.PageDown
                    || e.KeyCode == Keys.PageUp)
            {
                RadGridView dgv = m_adgvPlsItems[nPlsTabNdx];
                // Navigation acts only when the grid is not focused yet. It focuses the grid and
                // performs the move itself; when the grid already has focus, the key is left
                // unhandled for the grid's own navigation.
                if (!dgv.Focused)
                {
                    dgv.Focus();
                    switch (e.KeyCode)
                    {
                        case Keys.Down:
                            movePlsSelection(nPlsTabNdx, true, false);
                            break;
                        case Keys.Up:
                            movePlsSelection(nPlsTabNdx, false, false);
                            break;
                        case Keys.PageUp:
                            // Shift+PageUp jumps to row 0 and Shift+PageDown to the last row, for
                            // example index 9 of 10 rows. Plain PageUp and PageDown move a page,
                            // and other modifiers move nothing though the key is still marked
                            // handled.
                            if (e.Modifiers == Keys.Shift)
                                movePlsSelection(nPlsTabNdx, 0);
                            else if (e.Modifiers == Keys.None)
                                movePlsSelectionPage(nPlsTabNdx, false);
                            break;
                        case Keys.PageDown:
                            if (e.Modifiers == Keys.Shift)
                                movePlsSelection(nPlsTabNdx, dgv.Rows.Count - 1);
                            else if (e.Modifiers == Keys.None)
                                movePlsSelectionPage(nPlsTabNdx, true);
                            break;
                    }
                    e.Handled = true;
                }
            }
            else if (e.KeyCode == Keys.Enter
                    && e.Modifiers == Keys.None)
            {
                if (m_acboPlsListID[nPlsTabNdx].Focused)
                {
                    // Typing a prefix ending in "/" and pressing Enter selects the first item
                    // whose text starts with it; typing "12/" picks the first item beginning
                    // "12/".
                    if (m_acboPlsListID[nPlsTabNdx].Text.EndsWith("/"))
                    {
                        RadDropDownList cbo = m_acboPlsListID[nPlsTabNdx];
                        for (int nNdx = 0; nNdx < cbo.Items.Count; nNdx++)
                        {
                            if (cbo.Items[nNdx].Text.StartsWith(cbo.Text))
                            {
                                // If that item is already selected, setting SelectedIndex would
                                // not raise a change, so the list-ID selection logic is called
                                // directly.
                                if (cbo.SelectedIndex != nNdx)
                                    cbo.SelectedIndex = nNdx;
                                else
                                    selChangePlsListID(nPlsTabNdx);
                                e.Handled = true;
                                break;
                            }
                        }
                    }
                }
                else if (m_acboPlsBin[nPlsTabNdx].Focused)
                {
                    if (m_acboPlsBin[nPlsTabNdx].Text.EndsWith("/"))
                    {
                        RadDropDownList cbo = m_acboPlsBin[nPlsTabNdx];
                        for (int nNdx = 0; nNdx < cbo.Items.Count; nNdx++)
                        {
                            if (cbo.Items[nNdx].Text.StartsWith(cbo.Text))
                            {
                                // Same rule for the bin list: an already-selected match reruns the
                                // bin handler directly.
                                if (cbo.SelectedIndex != nNdx)
                                    cbo.SelectedIndex = nNdx;
                                else
                                    CboPlsListBin_SelectedIndexChanged(cbo, null);
                                e.Handled = true;
                                break;
                            }
                        }
                    }
                }
            }
            else if (e.Control && e.Shift)
            {
                if (m_acboPlsBin[nPlsTabNdx].Focused
                        || m_acboPlsBin[nPlsTabNdx].DropDownListElement.ContainsFocus)
                {
                    m_acboPlsBin[nPlsTabNdx].DropDownListElement.ArrowButton.PerformClick();
                    e.Handled = true;
                }
                else if (m_acboPlsListID[nPlsTabNdx].Focused
                        || m_acboPlsListID[nPlsTabNdx].DropDownListElement.ContainsFocus)
                {
                    m_acboPlsListID[nPlsTabNdx].DropDownListElement.ArrowButton.PerformClick();
                    e.Handled = true;
                }
            }

            m_bPlsKeyEventHandled = e.Handled;
        }

        /// <summary>
        /// Handles scene-tab keys, and only while that tab is visible. Numpad keys trigger take,
        /// clear and cue. Ctrl+1 to Ctrl+3 focus the selection combos, Ctrl+Shift opens the focused
        /// drop-down, and Enter moves focus towards the take button.
        /// </summary>
        private void handleKeyDownScenes(KeyEventArgs e)
        {
            if (!Globals.TabScnVisible)
                return;

            switch (e.KeyCode)
            {
                case Keys.Add:
                    // With Ctrl, Add and Subtract act on the background; without it, on the scene.
                    // The action runs only if its button is enabled, but the key is marked handled
                    // either way.
                    if (e.Control)
                    {
                        if (BtnBkgTake.Enabled)
                            BtnBkgTake_Click(null, null);
                    }
                    else
                    {
                        if (BtnScnTake.Enabled)
                            BtnScnTake_Click(null, null);
                    }
                    e.Handled = true;
                    break;
                case Keys.Subtract:
                    if (e.Control)
                    {
                        if (BtnBkgClear.Enabled)
                            BtnBkgClear_Click(null, null);
                    }
                    else
                    {
                        if (BtnScnClear.Enabled)
                            BtnScnClear_Click(null, null);
                    }
                    e.Handled = true;
                    break;
                case Keys.Decimal:
                    // Ctrl+Decimal does nothing but is still swallowed as handled.
                    if (!e.Control)
                    {
                        if (BtnScnCue.Enabled)
                            BtnScnCue_Click(null, null);
                    }
                    e.Handled = true;
                    break;
            }
            if (e.Handled)
                return;

            // Each focus shortcut applies only while its combo is visible; the text is selected
            // only if key entry into drop-down lists is allowed.
            if (e.KeyCode == Keys.D1
                    && e.Modifiers == Keys.Control)
            {
                if (CboScnPlaylist.Visible)
                {
                    CboScnPlaylist.Focus();
                    if (Globals.DDListsAllowKeyEntry)
                        CboScnPlaylist.SelectAllText();
                    e.Handled = true;
                    return;
                }
            }
            else if (e.KeyCode == Keys.D2
                    && e.Modifiers == Keys.Control)
            {
                if (CboScnEvent.Visible)
                {
                    CboScnEvent.Focus();
                    if (Globals.DDListsAllowKeyEntry)
                        CboScnEvent.SelectAllText();
                    e.Handled = true;
                    return;
                }
            }
            else if (e.KeyCode == Keys.D3
                    && e.Modifiers == Keys.Control)
            {
                if (CboScnContest.Visible)
                {
                    CboScnContest.Focus();
                    if (Globals.DDListsAllowKeyEntry)
                        CboScnContest.SelectAllText();
                    e.Handled = true;
                    return;
                }
            }
            else if (e.Control && e.Shift)
            {
                // The array order decides precedence: the first visible combo holding focus gets
                // its drop-down opened.
                RadDropDownList[] acboScnSel = new RadDropDownList[]
                {
                    CboScnEvent,
                    CboScnPlaylist,
                    CboScnContest,
                    CboBkgScene,
                    CboScnBkgScene,
                    CboScnScene,
                    CboScnSortResType,
                };

                foreach (RadDropDownList cbo in acboScnSel)
                {
                    if (cbo.Visible)
                    {
                        if (cbo.Focused || cbo.DropDownListElement.ContainsFocus)
                        {
                            cbo.DropDownListElement.ArrowButton.PerformClick();
                            e.Handled = true;
                            return;
                        }
                    }
                }
            }
            else if (e.KeyCode == Keys.Enter
                    && e.Modifiers == Keys.None)
            {
                // Enter moves focus from event or playlist to contest, and from contest to the
                // take button.
                if (CboScnContest.Focused || CboScnContest.DropDownListElement.ContainsFocus)
                {
                    BtnScnTake.Focus();
                    e.Handled = true;
                }
                else if (CboScnEvent.Focused || CboScnEvent.DropDownListElement.ContainsFocus)
                {
                    CboScnContest.Focus();
                    e.Handled = true;
                }
                else if (CboScnPlaylist.Focused || CboScnPlaylist.DropDownListElement.ContainsFocus)
                {
                    CboScnContest.Focus();
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Maps a key to its ticker scene type through m_dctTckSceneTypeHotKeys and returns
        /// OutputSceneType.None for keys with no mapping.
        /// </summary>
        private OutputSceneType getTckKeyDownInfo(Keys eKeyCode)
        {
            if (m_dctTckSceneTypeHotKeys.ContainsKey(eKeyCode))
                return m_dctTckSceneTypeHotKeys[eKeyCode];
            return OutputSceneType.None;
        }
    }
}
