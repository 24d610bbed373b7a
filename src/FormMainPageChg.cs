/*
 * Handles the main window's menu actions and the tab controls for rundown info, background and
 * fullscreen scenes. Menu handlers mostly pass the work to helpers elsewhere in FormMain, such as
 * reconnectOutput, fillPlaylistSceneCombo and showSceneAsync, and then refresh menu state. On the
 * scene tab, CboScnScene_SelectedIndexChanged sets three flags (district, candidate, party) from
 * the chosen board, and those flags decide which panels, labels and groups are shown. m_bIniting
 * and m_bScnSelfChange are set around combo and contest updates so that code run by those updates
 * can tell a programmatic change from a user change. The scene auto-update timer is stopped before
 * each change and restarted only when its panel is visible and checked, the Take button has a Tag
 * and a real scene is selected.
 */
using System;
using System.Windows.Forms;
using Telerik.WinControls;
using Telerik.WinControls.UI;
using BLSoft;
using ReaderUtils;
using SocketMessaging;

namespace ElectionsPlayer {
    public partial class FormMain {

        /// <summary>
        /// This routine supports the main menu Files-TabSetup-Click action.
        /// It shows the tab setup dialog and, when confirmed, hides the rundown tabs, saves the preferences and
        /// fills the scene combos for the scene, ticker and rundown tabs that have become visible.
        /// A pause of 0.5s is made before closing the splash screen to ensure that any GPU based display changes are settled.
        /// </summary>
        private void MenuFileTabsSetup_Click(object sender, EventArgs e)
        {
            // Visibility is recorded before the dialog so that afterwards only tabs that have just
            // become visible get their combos filled; tabs that were already visible keep their
            // contents.
            bool bScnTabWasViz = Globals.TabScnVisible;
            bool bTckTabWasViz = Globals.TabTckVisible;
            // Entries 0 to 3 stand for rundowns 1 to 4 and are compared with
            // Globals.IsPlsTabVisible(i) in the loop below.
            bool[] abPlsTabWereViz = { Globals.TabRdn1Visible, Globals.TabRdn2Visible, Globals.TabRdn3Visible, Globals.TabRdn4Visible };

            var f = new FormTabs();
            // Cancelling the dialog changes nothing here: preferences are not written and no
            // combos are refilled.
            if (f.ShowDialog() == DialogResult.OK)
            {
                setupAllTabs(false);    // hide all 4 rundown tabs before any potentially slow activity

                // The new tab choices are written to preferences before any combo fill starts.
                Globals.WritePreferences();
                m_bInitDoneMsgShown = false; // DoCgTrackerInit will suppress messages during rundown CG sceneData access changes
                SplashScreen.ShowSplashScreen();
                startupMsg("Setting up Tab Controls");

                // A tab is filled only when it was hidden before and is visible now. A tab that
                // stays visible, or one that was just hidden, is skipped.
                if (Globals.TabScnVisible && !bScnTabWasViz)
                {
                    startupMsg1("Setting up Background Scene Controls");
                    // Each fill has its own try block, so a failure in the background combo is
                    // only logged and the fullscreen combo is still filled.
                    try { 
                        fillBkgSceneCombo();  
                    }
                    catch (Exception ex) { 
                        ErrorLog.LogError("Fill Background Scene Combo failed. Reason: " + ex.Message); 
                    }

                    startupMsg1("Setting up Fullscreen Scene Controls");
                    try {
                        fillSceneSceneCombo();
                    } catch (Exception ex) {
                        ErrorLog.LogError("Fill Scene Scene Combo failed. Reason: " + ex.Message);
                    }
                }

                if (Globals.TabTckVisible && !bTckTabWasViz)
                {
                    startupMsg1("Setting up Ticker Scene Controls");
                    fillTckSceneCombos(true);
                }

                // The rundown index is zero-based, but user-facing text adds one, so i = 2 is
                // shown and logged as "Rundown 3". A failed fill is logged and the loop goes on to
                // the next rundown.
                for (int i = 0; i < 4; i++)
                {
                    bool bTabNow = Globals.IsPlsTabVisible(i);
                    bool bTabWas = abPlsTabWereViz[i];
                    if (bTabNow && !bTabWas)
                    {
                        startupMsg1("Setting up Rundown " + (i + 1).ToString() + " Controls");
                        try
                        {
                            fillPlaylistSceneCombo(i);
                        } 
                        catch (Exception ex)
                        {
                            ErrorLog.LogError("Fill Rundown " + (i + 1).ToString() + " Scene Combo failed. Reason: " + ex.Message);
                        }
                    }
                }
                // Message display returns to normal once every newly visible tab has been set up.
                m_bInitDoneMsgShown = true;

                // The sleep runs on the UI thread, so the window stays unresponsive for this half
                // second while the splash screen is still up.
                System.Threading.Thread.Sleep(500);    // allow AV any GPU based display changes to settle
                SplashScreen.CloseForm();

            }
        }

        /// <summary>
        /// This routine supports the main menu Files-Exit-Click action.
        /// </summary>
        private void MenuFileExit_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// This routine supports the main menu dropdown opening of web outputs.
        /// Enabling of actions on dependent web outputs is based on dependent state.
        /// </summary>
        private void MenuWeb_DropDownOpening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            setupWebMenus();
        }

        /// <summary>
        /// This routine supports the main menu Web-ReconnectAll-Click action.
        /// It reconnects each web output that has a CG manager.
        /// </summary>
        private void MenuWebReconnectAll_Click(object sender, EventArgs e)
        {
            // Indexes 0 to 4 are cast to WebOutputType for the five outputs. Outputs without a CG
            // manager in Globals.LstCGMgrs are skipped, not reconnected.
            for (int i = 0; i < 5; i++)
            {
                if (Globals.LstCGMgrs[i] != null) reconnectOutput((WebOutputType)i);
            }
            setupWebMenus();
            // This status text is fixed and is shown whatever the individual reconnect results
            // were.
            showWebOutputsStatus("All Outputs are connected");
        }

        /// <summary>
        /// This routine supports the main menu Web-ReconnectOut1-Click action.
        /// It reconnects web output 1.
        /// </summary>
        private void MenuWebReconnectOut1_Click(object sender, EventArgs e)
        {
            // Each single-output handler reconnects one output and then rebuilds the web menu, so
            // its enabled items match the new connection state.
            reconnectOutput(WebOutputType.Output1);
            setupWebMenus();
        }

        /// <summary>
        /// This routine supports the main menu Web-ReconnectOut2-Click action.
        /// It reconnects web output 2.
        /// </summary>
        private void MenuWebReconnectOut2_Click(object sender, EventArgs e)
        {
            reconnectOutput(WebOutputType.Output2);
            setupWebMenus();
        }

        /// <summary>
        /// This routine supports the main menu Web-ReconnectOut3-Click action.
        /// It reconnects web output 3.
        /// </summary>
        private void MenuWebReconnectOut3_Click(object sender, EventArgs e)
        {
            reconnectOutput(WebOutputType.Output3);
            setupWebMenus();
        }

        /// <summary>
        /// This routine supports the main menu Web-ReconnectOut4-Click action.
        /// It reconnects web output 4.
        /// </summary>
        private void MenuWebReconnectOut4_Click(object sender, EventArgs e)
        {
            reconnectOutput(WebOutputType.Output4);
            setupWebMenus();
        }

        /// <summary>
        /// This routine supports the main menu Web-ReconnectOut5-Click action.
        /// It reconnects web output 5.
        /// </summary>
        private void MenuWebReconnectOut5_Click(object sender, EventArgs e)
        {
            reconnectOutput(WebOutputType.Output5);
            setupWebMenus();
        }

        /// <summary>
        /// This routine setup the main menu Headshots dependent state.
        /// </summary>
        private void setupHSMenus()
        {
            // Taking headshots from the blade and caching them on access are shown as exclusive
            // options. Caching all now is enabled only when headshots do not come from the blade.
            if (Globals.HeadshotsFromBlade)
            {
                MenuHSFromBlade.IsChecked = true;
                MenuHSCacheOnAccess.IsChecked = false;
                MenuHSCacheAllNow.Enabled = false;
            }
            else
            {
                MenuHSFromBlade.IsChecked = false;
                MenuHSCacheOnAccess.IsChecked = Globals.CacheHeadshots;
                MenuHSCacheAllNow.Enabled = true;
            }
        }

        /// <summary>
        /// This routine supports the main menu Headshots-FromBlade-Click action.
        /// </summary>
        private void MenuHSFromBlade_Click(object sender, EventArgs e)
        {
            // The menu item's check state, read at click time, becomes the new global setting.
            Globals.HeadshotsFromBlade = MenuHSFromBlade.IsChecked;
            if (Globals.HeadshotsFromBlade)
            {
                // Turning on blade sourcing also turns caching off, keeping the two settings
                // exclusive. setupHSMenus then shows both in the menu.
                Globals.CacheHeadshots = false;
            }
            setupHSMenus();
        }

        /// <summary>
        /// This routine supports the main menu Headshots-CacheOnAccess-Click action.
        /// </summary>
        private void MenuHSCacheOnAccess_Click(object sender, EventArgs e)
        {
            // This mirrors the blade handler: turning caching on turns blade sourcing off before
            // the menu is refreshed.
            Globals.CacheHeadshots = MenuHSCacheOnAccess.IsChecked;
            if (Globals.CacheHeadshots)
            {
                Globals.HeadshotsFromBlade = false;
            }
            setupHSMenus();
        }

        /// <summary>
        /// This routine supports the main menu Headshots-CacheAllNow-Click action.
        /// It shows the Headshot Cache form as a modal dialog.
        /// </summary>
        private void MenuHSCacheAllNow_Click(object sender, EventArgs e)
        {

            var f = new FormHSCache();
            // Passing this window as owner makes the cache dialog modal to the main form.
            f.ShowDialog(this);  

        }

        /// <summary>
        /// This routine supports the main menu Headshots-Flush-Click action.
        /// </summary>
        private void MenuHSFlush_Click(object sender, EventArgs e)
        {
            // Button2 (No) is the default, so pressing Enter on the prompt does not flush the
            // cache.
            if (RadMessageBox.Show("Flush all cached Headshots?", "Flush Headshots Cache",
                                    System.Windows.Forms.MessageBoxButtons.YesNo, RadMessageIcon.Question,
                                    System.Windows.Forms.MessageBoxDefaultButton.Button2) == System.Windows.Forms.DialogResult.Yes)
            {
                flushHeadshotCache(false);
            }
        }

        /// <summary>
        /// This routine supports the main menu Help-Online-Click action.
        /// It invokes a browser page for more info online.
        /// </summary>
        private void MenuHelpOnline_Click(object sender, EventArgs e)
        {
            // The online help page is opened through Utilities.StartProcess with the same false
            // flag used by the other launches in this file.
            Utilities.StartProcess("https://wiki.vendor.example/help/player", false);
        }

        /// <summary>
        /// This routine supports the main menu Help-ReleaseNotes-Click action.
        /// It invokes a browser page with release notes for the currently installed version of Player.
        /// The URL is dependent on the installed version number(BLS-913).
        /// </summary>
        private void MenuHelpNotes_Click(object sender, EventArgs e)
        {
            try
            {
                // The release notes URL is looked up by product name. A null or empty result
                // counts as "no notes" and is shown as information, not as an error.
                string strURL = CheckForUpdates.GetReleaseNotesURL(Application.ProductName);
                if (string.IsNullOrEmpty(strURL))
                {
                    RadMessageBox.Show("There are no release notes available.\n\nPlease contact Elrofen Lake for more information.", "Release Notes",
                                        MessageBoxButtons.OK, RadMessageIcon.Info);
                }
                else
                {
                    Utilities.StartProcess(strURL, false);
                }
            }
            catch (Exception ex)
            {
                // Any exception from the lookup or the launch is shown to the user and written to
                // the log with the same reason text.
                string reason = ex.Message;
                RadMessageBox.Show("Show Release Notes failed.\nReason: " + reason, "Release Notes", MessageBoxButtons.OK, RadMessageIcon.Error);
                ErrorLog.Log("Show Release Notes failed. Reason: " + reason);
            }

        }

        /// <summary>
        /// This routine supports the main menu Help-CheckForUpdates-Click action.
        /// It shows a message whether or not an update is avaiable for the installed product(fsBuilder or Player).
        /// If there is an update, a download option is given.
        /// </summary>
        private void MenuHelpCheckForUpdates_Click(object sender, EventArgs e)
        {
            try
            {
                // IsUpToDate gives the quick answer. When it says no, the database version is
                // fetched to choose between three cases: not listed, a newer version exists, or
                // the installed version is in fact current.
                bool bDone = CheckForUpdates.IsUpToDate(Application.ProductName, Application.ProductVersion);
                if (!bDone)
                {
                    string strVersion = CheckForUpdates.GetCurrentVersion(Application.ProductName);
                    if (string.IsNullOrEmpty(strVersion))
                    {
                        RadMessageBox.Show(Application.ProductName + " is not in the Check for Updates database." +
                                            "\n\nPlease contact Elrofen Lake for more information.",
                                            "Check for Updates", MessageBoxButtons.OK, RadMessageIcon.Info);
                    }
                    else
                    {
                        // Version.Parse throws on a malformed string; the catch below reports that
                        // as a failed check. The comparison is numeric per component, so 2.10.0
                        // counts as newer than 2.9.5.
                        Version vDatabase = Version.Parse(strVersion);
                        Version vComputer = Version.Parse(Application.ProductVersion);
                        // A database version equal to or older than the installed one falls to the
                        // else branch, which sets bDone so the up-to-date message appears.
                        if (vDatabase > vComputer)
                        {
                            if (RadMessageBox.Show("Version " + strVersion + " is available for " + Application.ProductName + ".\n\nDownload it now?",
                                    "Check for Updates", MessageBoxButtons.YesNo, RadMessageIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
                            {
                                string strURL = CheckForUpdates.GetInstallerURL(Application.ProductName);
                                // A null, empty or whitespace-only installer URL counts as
                                // undefined; it is reported and logged instead of being launched.
                                if (!string.IsNullOrWhiteSpace(strURL))
                                {
                                    Utilities.StartProcess(strURL, false);
                                }
                                else
                                {
                                    RadMessageBox.Show("Download update for " + Application.ProductName + " failed." +
                                                        "\nReason: URL not defined.", "Check for Updates", MessageBoxButtons.OK, RadMessageIcon.Error);
                                    ErrorLog.Log("Download update failed. Reason: URL not defined");
                                }
                            }
                        }
                        else
                        {
                            bDone = true;
                        }
                    }
                }

                // bDone is true only when IsUpToDate returned true or the database version was not
                // newer. The not-listed and update-offered paths leave it false, so the user sees
                // one message.
                if (bDone)
                {
                    RadMessageBox.Show(Application.ProductName + " is up-to-date", "Check for Updates", MessageBoxButtons.OK, RadMessageIcon.Info);
                }
            }
            catch (Exception ex)
            {
                string reason = ex.Message;
                RadMessageBox.Show("Check for Updates failed.\nReason: " + reason, "Check for Updates", MessageBoxButtons.OK, RadMessageIcon.Error);
                ErrorLog.Log("Check for Updates failed. Reason: " + reason);
            }

        }

        /// <summary>
        /// This routine supports the main menu Help-SupportInfo-Click action.
        /// </summary>
        private void MenuHelpSupport_Click(object sender, EventArgs e)
        {
            Utilities.StartProcessSupport();
        }

        /// <summary>
        /// This routine supports the main menu Help-ContactUs-Click action.
        /// </summary>
        private void MenuHelpContact_Click(object sender, EventArgs e)
        {
            Utilities.StartProcessContactUs();
        }

        /// <summary>
        /// This routine supports the main menu Help-About-Click action.
        /// </summary>
        private void MenuHelpAbout_Click(object sender, EventArgs e)
        {
            var f = new FormAbout();
            f.ShowDialog();
        }

        /// <summary>
        /// This routine supports the main menu Help-Logs-Show-Click action.
        /// It shows the current fsPlayer log in the default editor.
        /// </summary>
        private void MenuHelpShowLogs_Click(object sender, EventArgs e)
        {
            ErrorLog.ShowCurrentLogInDefaultEditor();
        }

        /// <summary>
        /// This routine supports the main menu Help-Logs-Clear-Click action.
        /// It clears the current fsPlayer log.
        /// </summary>
        private void MenuHelpClearLogs_Click(object sender, EventArgs e)
        {
            ErrorLog.ClearCurrentLog();
        }

        /// <summary>
        /// This routine will resize any of the scene content tab info thumbnails to match the height of its parent
        /// PageTab panel and adjust the width of the image to the aspect ratio. The label and notes positions relative to the
        /// thumbnail is adjusted as well.
        /// </summary>
        private void TabsPlsInfo_Resize(object sender, EventArgs e)
        {
            // This handler is shared by the four rundown info page views. It is also called
            // directly with a view and null arguments by the tab-change handlers below.
            RadPageView v = sender as RadPageView;

            RadPageViewPage pageThumb = null;
            RadLabel lblNotes = null;
            RadTextBox tbxNotes = null;
            PictureBox pbxThumb = null;

            // The sender is matched to its rundown's controls. An unknown sender returns before
            // any of the still-null control references is used.
            if (v == TabsPls1Info)
            {
                pageThumb = TbpgPls1Thumb;
                lblNotes = LblPls1Notes;
                tbxNotes = TbxPls1Notes;
                pbxThumb = PbxPls1Img;
            }
            else if (v == TabsPls2Info)
            {
                pageThumb = TbpgPls2Thumb;
                lblNotes = LblPls2Notes;
                tbxNotes = TbxPls2Notes;
                pbxThumb = PbxPls2Img;
            }
            else if (v == TabsPls3Info)
            {
                pageThumb = TbpgPls3Thumb;
                lblNotes = LblPls3Notes;
                tbxNotes = TbxPls3Notes;
                pbxThumb = PbxPls3Img;
            }
            else if (v == TabsPls4Info)
            {
                pageThumb = TbpgPls4Thumb;
                lblNotes = LblPls4Notes;
                tbxNotes = TbxPls4Notes;
                pbxThumb = PbxPls4Img;
            }
            else
            {
                return;
            }

            // The thumbnail takes the full page height, and its width follows from the aspect
            // ratio. If the ratio were 1.5, a height of 200 would give a width of 300; the cast
            // drops any fraction.
            pbxThumb.Height = pageThumb.ClientRectangle.Height;
            pbxThumb.Width = (int)(pbxThumb.Height * IMG_ASPECT_RATIO);

            // The notes label and text box both start 20 pixels to the right of the thumbnail's
            // right edge.
            lblNotes.Left = tbxNotes.Left = pbxThumb.Left + pbxThumb.Width + 20;
            // Forty pixels are taken off for margins. For example, a page 800 wide with a
            // thumbnail 300 wide gives a notes box 460 wide.
            tbxNotes.Width = pageThumb.ClientRectangle.Width - pbxThumb.Width - 40;
            // The notes box is kept 40 pixels shorter than the page's client height.
            tbxNotes.Height = pageThumb.ClientRectangle.Height - 40;

        }

        /// <summary>Toggle rundown info panel vertical size, collapse to hide, maximize to show</summary>
        private void BtnPlsShowHideInfo_Click(object sender, EventArgs e)
        {
            // One handler serves all four show/hide buttons. The clicked button picks the
            // rundown's top split panel and its zero-based index.
            RadButton b = sender as RadButton;
            SplitPanel p = null;
            int nRundownNdx = -1;

            if (b == BtnPls1ShowHideInfo)
            {
                p = spnlPls1Top;
                nRundownNdx = 0;
            }
            else if (b == BtnPls2ShowHideInfo)
            {
                p = spnlPls2Top;
                nRundownNdx = 1;
            }
            else if (b == BtnPls3ShowHideInfo)
            {
                p = spnlPls3Top;
                nRundownNdx = 2;
            }
            else if (b == BtnPls4ShowHideInfo)
            {
                p = spnlPls4Top;
                nRundownNdx = 3;
            }
            else
            {
                return;
            }

            // The button toggles: a collapsed panel is shown, and an expanded panel is hidden.
            bool vis = p.Collapsed;
            showPlsInfoTab(vis, nRundownNdx);
        }

        /// <summary>Tab page changed from one rundown tab to another</summary>
        private void TabsMain_SelectedPageChanged(object sender, EventArgs e)
        {
            // When a rundown tab is selected, its info thumbnail layout is recalculated for the
            // page now on screen. Other pages need no resize here.
            if (TabsMain.SelectedPage == TbpgRundown1)
            {
                TabsPlsInfo_Resize(TabsPls1Info, null);
            }
            else if (TabsMain.SelectedPage == TbpgRundown2)
            {
                TabsPlsInfo_Resize(TabsPls2Info, null);
            }
            else if (TabsMain.SelectedPage == TbpgRundown3)
            {
                TabsPlsInfo_Resize(TabsPls3Info, null);
            }
            else if (TabsMain.SelectedPage == TbpgRundown4)
            {
                TabsPlsInfo_Resize(TabsPls4Info, null);
            }
        }

        private void TabsPlsInfo_SelectedPageChanged(object sender, EventArgs e)
        {
            RadPageView v = sender as RadPageView;
            // Only the page whose name ends in "Thumb" holds the thumbnail layout, so only that
            // page triggers a resize.
            string s = v.SelectedPage.Name;

            if (s.EndsWith("Thumb"))
            {
                TabsPlsInfo_Resize(v, null);
            }
        }

        // show/hide scene image and info (collapse or expand the info areas, update its arrow button)
        private void showPlsInfoTab(bool bShow, int nRundownNdx)
        {
            // Indexes 0 to 3 map to rundowns 1 to 4; any other value leaves every panel unchanged.
            switch (nRundownNdx)
            {
                case 0:
                    {
                        // Scene tab control info visible
                        spnlPls1Top.Collapsed = !bShow;
                        // Image index 3 is used while the info area is shown and 2 while it is
                        // collapsed.
                        BtnPls1ShowHideInfo.ImageIndex = bShow ? 3 : 2;
                        break;
                    }
                case 1:
                    {
                        spnlPls2Top.Collapsed = !bShow;
                        BtnPls2ShowHideInfo.ImageIndex = bShow ? 3 : 2;
                        break;
                    }
                case 2:
                    {
                        spnlPls3Top.Collapsed = !bShow;
                        BtnPls3ShowHideInfo.ImageIndex = bShow ? 3 : 2;
                        break;
                    }
                case 3:
                    {
                        spnlPls4Top.Collapsed = !bShow;
                        BtnPls4ShowHideInfo.ImageIndex = bShow ? 3 : 2;
                        break;
                    }
            }
        }

        private void ChkBkgLinkedShow_CheckStateChanged(object sender, EventArgs e)
        {
            // The checkbox state is copied straight into the global setting, with no further
            // action here.
            Globals.MainBkgAutoShow = ChkBkgLinkedShow.Checked;
        }

        private void CboBkgScene_SelectedIndexChanged(object sender, Telerik.WinControls.UI.Data.PositionChangedEventArgs e)
        {
            // Selection events that isWeirdCboSelNdxChangedEvent flags are ignored, so the
            // thumbnail is not redrawn for them.
            if (isWeirdCboSelNdxChangedEvent(CboBkgScene, e))
            {
                return;
            }
            showThumbnail(PbxBkgImg, null, CboBkgScene, null, true);
        }

        private void CboBkgScene_ToolTipTextNeeded(object sender, ToolTipTextNeededEventArgs e)
        {
            setSceneComboToolTip(CboBkgScene, e);
        }

        private void BtnBkgPreview_Click(object sender, EventArgs e)
        {

            // The button caption holds the state. A caption starting with "Show" starts a preview;
            // any other caption hides the preview.
            if (BtnBkgPreview.Text.StartsWith("Show"))
            {
                // Index 0 is the blank entry, so a preview needs a loaded background list and a
                // selection at index 1 or higher.
                if ((Globals.LstBackgrounds.Count < 1) || (CboBkgScene.SelectedIndex < 1))
                {
                    return;
                }
                setButtonState(BtnBkgPreview, true);
                Board singleBoard = getBoardFromCombo(CboBkgScene, false, OutputSceneType.MainBkg);
                if (singleBoard != null)
                {
                    showMainBackground(BtnBkgPreview, singleBoard, true);
                }
            } else
            {
                setButtonState(BtnBkgPreview, false);
                hideMainBackground(BtnBkgPreview, true);
            }
        }

        private void BtnBkgTake_Click(object sender, EventArgs e)
        {

            // These are the same guards as the preview: nothing is taken when no backgrounds are
            // loaded or the blank entry is selected.
            if ((Globals.LstBackgrounds.Count < 1) || (CboBkgScene.SelectedIndex < 1))
            {
                return;
            }

            // The button is disabled and repainted at once so it looks disabled while the take
            // runs synchronously; it is enabled again afterwards.
            BtnBkgTake.Enabled = false;
            BtnBkgTake.Refresh();

            Board singleBoard = getBoardFromCombo(CboBkgScene, false, OutputSceneType.MainBkg);
            if (singleBoard != null)
            {
                showMainBackground(BtnBkgTake, singleBoard, false);
            }

            BtnBkgTake.Enabled = true;
        }

        private void BtnBkgClear_Click(object sender, EventArgs e)
        {

            // The same disable-and-repaint pattern as Take is used while the background is hidden.
            BtnBkgClear.Enabled = false;
            BtnBkgClear.Refresh();

            hideMainBackground(BtnBkgTake, false);

            BtnBkgClear.Enabled = true;

        }

        private void ChkScnAutoUpdate_CheckStateChanged(object sender, EventArgs e)
        {
            // The timer's running state is saved before it is stopped, because it decides below
            // whether to use a short restart interval.
            bool timerWasRunning = TmrScnAutoUpdate.Enabled;

            TmrScnAutoUpdate.Stop();

            if (PnlScnAutoUpdate.Visible && ChkScnAutoUpdate.Checked)
            {
                // Cue is disabled whenever auto update is active on a visible panel, and enabled
                // again in every other case.
                BtnScnCue.Enabled = false;
                if ((BtnScnTake.Tag != null) && (CboScnScene.SelectedIndex > 0))
                {
                    // If the timer was already running, the next tick comes after 100 ms so the
                    // update follows almost at once. Otherwise the interval already set is used.
                    if (timerWasRunning) 
                        TmrScnAutoUpdate.Interval = 100;
                    TmrScnAutoUpdate.Start();
                }
            } else
            {
                BtnScnCue.Enabled = true;
            }

        }

        private void TmrScnAutoUpdate_Tick(object sender, EventArgs e)
        {
            // Stopping first makes each tick a one-shot; the timer runs again only when some code
            // starts it.
            TmrScnAutoUpdate.Stop();

            // The start conditions are checked again because the panel, checkbox, take state or
            // selection may have changed since the timer started.
            if (PnlScnAutoUpdate.Visible && ChkScnAutoUpdate.Checked && (BtnScnTake.Tag != null) && (CboScnScene.SelectedIndex > 0))
            {
                showSceneAsync(false, false);
            }
        }

        private void TmrScnSettingsChanged_Tick(object sender, EventArgs e)
        {

            // The timer is also stopped here so its work runs once. m_bScnSelfChange is set only
            // for the length of selChangeScnContest, so the contest change it causes is marked as
            // self-made.
            TmrScnSettingsChanged.Stop();

            m_bScnSelfChange = true;
            selChangeScnContest();
            m_bScnSelfChange = false;

        }

        private void UpdScnAutoUpdate_ValueChanged(object sender, EventArgs e)
        {
            // While initialising, the control is being loaded from the global value, so the global
            // is not overwritten. The interval is always recalculated from seconds: 2.5 becomes
            // 2500 ms.
            if (!m_bIniting)
            {
                Globals.ScnAutoUpdateTimer = (double)UpdScnAutoUpdate.Value;
            }
            TmrScnAutoUpdate.Interval = (int)(Globals.ScnAutoUpdateTimer * 1000);
        }

        private void CboScnScene_ToolTipTextNeeded(object sender, ToolTipTextNeededEventArgs e)
        {
            setSceneComboToolTip(CboScnScene, e);
        }
        private void CboScnScene_SelectedIndexChanged(object sender, Telerik.WinControls.UI.Data.PositionChangedEventArgs e)
        {
            if (isWeirdCboSelNdxChangedEvent(CboScnScene, e))
            {
                return;
            }
            // There are six caption slots. Empty defaults mean labels with no caption are hidden
            // later, and a blank selection clears all of them.
            string[] acaptions = { "", "", "", "", "", "" };
            int captionCount = 0;
            string strType = "";
            bool bUsePlaylistID = false;

            // Auto update is stopped while the scene tab is being reconfigured, so no tick runs
            // against half-updated controls.
            TmrScnAutoUpdate.Stop();

            // Index 0 is the blank entry. It skips the board setup and clears all three control
            // flags in the else branch.
            if (CboScnScene.SelectedIndex > 0)
            {
                Board board = getBoardFromCombo(CboScnScene, false, OutputSceneType.Scene);
                // If the selected item gives no board, the handler returns early and the controls
                // keep their previous layout, with the timer stopped.
                if (board == null) { return; }

                for (int i = 0; i < acaptions.Length; i++)
                {
                    // A caption is used only when both board.captionCount and the captions list go
                    // beyond index i. For example, captionCount 4 with three captions fills slots
                    // 0 to 2.
                    acaptions[i] = ((board.captionCount > i) && (board.captions.Count > i)) ? board.captions[i] : "";
                }
                captionCount = board.captionCount;
                strType = board.type.TypeString;
                m_bScnDistrictCtrlsVisible = Board.IsTypeArea(board);
                m_bScnCandCtrlsVisible = Board.IsTypeChoice(board);
                m_bScnPartyCtrlsVisible = Board.IsTypeParty(board);
                // Party boards fill the sort combo with true and area boards with false; candidate
                // boards leave it as it was.
                if (m_bScnPartyCtrlsVisible)
                {
                    Globals.FillResultSortTypeCombo(CboScnSortResType, Globals.ScnResultsSortType, true);
                } else if (m_bScnDistrictCtrlsVisible)
                {
                    Globals.FillResultSortTypeCombo(CboScnSortResType, Globals.ScnResultsSortType, false);
                }

                if (m_bScnCandCtrlsVisible || m_bScnDistrictCtrlsVisible || m_bScnPartyCtrlsVisible)
                {
                    RadTextBox[] atbxCands = { TbxScnCand1, TbxScnCand2, TbxScnCand3, TbxScnCand4, TbxScnCand5 };
                    RadLabel[] alblCands = { LblScnCand1, LblScnCand2, LblScnCand3, LblScnCand4, LblScnCand5 };
                    RadButton[] abtnGets = { BtnScnGetCand1, BtnScnGetCand2, BtnScnGetCand3, BtnScnGetCand4, BtnScnGetCand5 };

                    if (m_bScnPartyCtrlsVisible)
                    {
                        BLCgSceneAutoData.GetMaxPartyTagIndex(board.project, board.scene);
                    }

                    for (int i = 0; i < atbxCands.Length; i++)
                    {
                        // Area and party boards show all five rows. Candidate boards show only the
                        // rows below board.candidates, so 3 candidates show rows 1 to 3. The get
                        // buttons appear only for candidate boards.
                        bool bVisible = (m_bScnDistrictCtrlsVisible || (m_bScnCandCtrlsVisible && (i < board.candidates)) || m_bScnPartyCtrlsVisible);
                        alblCands[i].Visible = bVisible;
                        atbxCands[i].Visible = bVisible;
                        abtnGets[i].Visible = (m_bScnCandCtrlsVisible && (i < board.candidates));
                        if (bVisible)
                        {
                            // Row labels read "Party1:" to "Party5:" for party boards and
                            // "Candidate1:" onward for the others.
                            alblCands[i].Text = m_bScnPartyCtrlsVisible ? string.Format("Party{0}:", i + 1) : string.Format("Candidate{0}:", i + 1);
                        }
                    }
                }

                if (m_bScnDistrictCtrlsVisible || m_bScnCandCtrlsVisible || m_bScnPartyCtrlsVisible)
                {
                    // Candidate&Results data
                    LblScnCandOthers.Text = "";

                    if (m_bScnPartyCtrlsVisible || m_bScnDistrictCtrlsVisible)
                    {
                        // scene contest controls

                        string strLoopPlaylist = null;
                        // During initialisation the saved selection is restored. A stored value of
                        // 0 means the playlist, and the flag marks the combo change that follows
                        // as self-made.
                        if (m_bIniting)
                        {
                            if (Globals.ScnScenePlaylistOrEvent == 0)
                            {
                                bUsePlaylistID = true;
                                strLoopPlaylist = Globals.ScnSceneCurPlaylist;
                            }
                            m_bScnSelfChange = true;
                        }
                        setContestPlaylistCombo(CboScnPlaylist, false, strLoopPlaylist);
                        if (m_bIniting) { m_bScnSelfChange = false; }
                    }

                    EventInfo pEvent = null;
                    if (m_bIniting)
                    {
                        // The saved event is restored only when the playlist was not chosen;
                        // otherwise the event combo is set with null.
                        if (!bUsePlaylistID) { pEvent = Globals.ScnSceneCurEvent; }
                        m_bScnSelfChange = true;
                    }
                    setEventCombo(CboScnEvent, pEvent != null ? pEvent.name : null);
                    if (m_bIniting) { m_bScnSelfChange = false; }

                    setUpdTimerValue(UpdScnAllContestTimer, Globals.ScnAllContestTimer, false);
                    setUpdTimerValue(UpdScnAutoUpdate, Globals.ScnAutoUpdateTimer, false);

                    // Party boards hide the single or all-contest choice, the loop group and the
                    // contest fields. The sort order group is shown for both party and area
                    // boards.
                    LblScnContestShow.Visible = !m_bScnPartyCtrlsVisible;
                    LblScnContestCount.Visible = !m_bScnPartyCtrlsVisible;
                    RdoScnAllContests.Visible = !m_bScnPartyCtrlsVisible;
                    RdoScnContest.Visible = !m_bScnPartyCtrlsVisible;
                    GrpScnContestLoop.Visible = !m_bScnPartyCtrlsVisible;
                    GrpScnSortOrder.Visible = m_bScnPartyCtrlsVisible || m_bScnDistrictCtrlsVisible;
                    CboScnContest.Visible = !m_bScnPartyCtrlsVisible;
                    TbxScnContest.Visible = !m_bScnPartyCtrlsVisible;

                    if (m_bScnCandCtrlsVisible)
                    {
                        // init names and photoIDs (empty photoID means show empty headshot)
                        TbxScnCand1.Text = ""; TbxScnCand1.Tag = null;
                        TbxScnCand2.Text = ""; TbxScnCand2.Tag = null;
                        TbxScnCand3.Text = ""; TbxScnCand3.Tag = null;
                        TbxScnCand4.Text = ""; TbxScnCand4.Tag = null;
                        TbxScnCand5.Text = ""; TbxScnCand5.Tag = null;
                    }

                    if (m_bScnDistrictCtrlsVisible)
                    {
                        // country template; room for contest name (2 extra lines)
                        PnlScnCands.Top = (PnlScnContest.Top + PnlScnContest.Height + 6);
                    } else if (m_bScnPartyCtrlsVisible)
                    {
                        // pivot template; room for contest name
                        PnlScnCands.Top = PnlScnContest.Top + 100;
                    } else
                    {
                        // candidate template; room for single contest
                        PnlScnCands.Top = PnlScnContest.Top;
                    }

                    TabsScnInfo.SelectedPage = TabsScnInfo.Pages[0];    // triggers resize

                } else
                {
                    // not an auto-update scene; use Controls tab
                    TabsScnInfo.SelectedPage = TabsScnInfo.Pages[1];
                }
            }
            else
            {
                // none (blank)
                m_bScnDistrictCtrlsVisible = false;
                m_bScnCandCtrlsVisible = false;
                m_bScnPartyCtrlsVisible = false;
            }

            // final placement of controls...
            PnlScnAutoUpdate.Visible = m_bScnPartyCtrlsVisible || m_bScnCandCtrlsVisible || (m_bScnDistrictCtrlsVisible && !RdoScnAllContests.IsChecked);

            // The results paging group applies only to area and party boards.
            GrpScnResPages.Visible = m_bScnDistrictCtrlsVisible || m_bScnPartyCtrlsVisible;

            // Each caption label and its text box are shown only when that caption is not empty,
            // so a board with two captions shows only the first two rows.
            LblScnLabel1.Text = acaptions[0];
            LblScnLabel1.Visible = TbxScnLabel1.Visible = !string.IsNullOrEmpty(acaptions[0]);
            LblScnLabel2.Text = acaptions[1];
            LblScnLabel2.Visible = TbxScnLabel2.Visible = !string.IsNullOrEmpty(acaptions[1]);
            LblScnLabel3.Text = acaptions[2];
            LblScnLabel3.Visible = TbxScnLabel3.Visible = !string.IsNullOrEmpty(acaptions[2]);
            LblScnLabel4.Text = acaptions[3];
            LblScnLabel4.Visible = TbxScnLabel4.Visible = !string.IsNullOrEmpty(acaptions[3]);
            LblScnLabel5.Text = acaptions[4];
            LblScnLabel5.Visible = TbxScnLabel5.Visible = !string.IsNullOrEmpty(acaptions[4]);
            LblScnLabel6.Text = acaptions[5];
            LblScnLabel6.Visible = TbxScnLabel6.Visible = !string.IsNullOrEmpty(acaptions[5]);

            // For the blank entry this shows 0 captions and an empty type.
            TbxScnNumCaptions.Text = captionCount.ToString();
            TbxScnType.Text = strType;

            PnlScnCands.Visible = m_bScnCandCtrlsVisible || m_bScnDistrictCtrlsVisible || m_bScnPartyCtrlsVisible;
            PnlScnContest.Visible = (m_bScnDistrictCtrlsVisible || m_bScnPartyCtrlsVisible);
            LblScnCandOthers.Visible = (m_bScnDistrictCtrlsVisible || m_bScnPartyCtrlsVisible);
            LblScnRdgLoopNote.Visible = (m_bScnDistrictCtrlsVisible && !m_bScnPartyCtrlsVisible); // BLS-1534

            // The background image handler is called with null arguments to refresh the scene info
            // area after the layout changes above.
            ChkScnBkgImg_CheckStateChanged(null, null);

            if (m_bScnDistrictCtrlsVisible || m_bScnCandCtrlsVisible || m_bScnPartyCtrlsVisible)
            {
                if (m_bScnPartyCtrlsVisible || m_bScnDistrictCtrlsVisible)
                {
                    if (m_bScnDistrictCtrlsVisible)
                    {
                        BtnScnResPages.Text = "Candidate Paging Settings";
                    }
                    else if (m_bScnPartyCtrlsVisible)
                    {
                        BtnScnResPages.Text = "Party Paging Settings";
                    }
                    // The paging summary is built from the global show type and maximum candidate
                    // count; the party flag switches its wording.
                    updateLblCandOrPartyPages(Globals.ScnCandsShowType, Globals.ScnCandsShowMaxCand, LblScnResPages, m_bScnPartyCtrlsVisible);
                }
            }

            // Setting IsChecked to its current value would not change its state, so the handler is
            // called directly to make sure the combo is refreshed.
            if (bUsePlaylistID)
            {
                if (!RdoScnPlaylist.IsChecked)
                    RdoScnPlaylist.IsChecked = true;
                else
                    RdoScnPlaylist_CheckStateChanged(RdoScnPlaylist, null); // update the combo
            }
            else
            {
                if (!RdoScnEvent.IsChecked)
                    RdoScnEvent.IsChecked = true;
                else
                    RdoScnEvent_CheckStateChanged(RdoScnEvent, null); // update the combo
            }

            // The scene combo selection handler runs from here only during initialisation, to
            // resize the Scene tab's auto info.
            if (m_bIniting)
                selChangeScnCombo();    // resize Scene tab auto info

        }

        private void CboScnBkgScene_SelectedIndexChanged(object sender, Telerik.WinControls.UI.Data.PositionChangedEventArgs e)
        {
            if (isWeirdCboSelNdxChangedEvent(CboScnBkgScene, e))
            {
                return;
            }
            ChkScnBkgImg_CheckStateChanged(null, null);    // update scene info region
        }

        private void CboScnBkgScene_ToolTipTextNeeded(object sender, ToolTipTextNeededEventArgs e)
        {
            setSceneComboToolTip(CboScnBkgScene, e);
        }

        private void CboScnEvent_Enter(object sender, EventArgs e)
        {
            // Entering a combo selects its radio button, whose check-state handler then switches
            // the source.
            if (!RdoScnEvent.IsChecked)
                RdoScnEvent.IsChecked = true;   // turn on state change event
        }

        private void CboScnPlaylist_Enter(object sender, EventArgs e)
        {
            // Entering the playlist combo likewise selects the playlist radio button, so its
            // handler switches the source to playlist.
            if (!RdoScnPlaylist.IsChecked)
                RdoScnPlaylist.IsChecked = true;   // turn on state change event
        }
    }
}
