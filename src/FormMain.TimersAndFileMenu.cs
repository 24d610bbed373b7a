/*
 * Runs the main window's lifecycle: a staged startup timer, periodic clock, heartbeat and restart
 * timers, keyboard routing, and the File menu handlers for preferences and election settings.
 * TmrInit_Tick advances an init phase counter across ticks until the CG manager, database and UI
 * init flags are all set, then enables the menu and tabs and clears m_bIniting. Many handlers read
 * m_bIniting to skip work while startup or the first preferences dialog is still in progress. The
 * preferences and election handlers snapshot Globals before a dialog, compare afterwards and
 * rebuild only what changed, deferring a full restart to TmrRestart. FormMain_FormClosed saves the
 * UI state back to Globals, signals the background workers and waits briefly for them before
 * releasing outputs.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;

using BLSoft;

using Telerik.WinControls;
using Telerik.WinControls.UI;
using ReaderUtils;

namespace ElectionsPlayer
{
    public partial class FormMain : RadForm
    {
		private void FormMain_FormClosed(object sender, FormClosedEventArgs e)
		{
			// Timers are stopped first so no tick fires against controls and managers that are
			// being torn down during the rest of the close.
			TmrAgentStatus.Stop();
			TmrClock.Stop();
			TmrIPCmdClearStatus.Stop();
			TmrIPCmdConnect.Stop();

			// While m_bIniting is still set, nothing is saved and no workers are signalled; the
			// handler only logs and returns.
			if (m_bIniting)
			{
				ErrorLog.Log(this.Text + " close on Preferences cancelled");
				return;
			}

			// UI selections are copied back into Globals and written out only when the database
			// manager is initialized.
			if (Globals.DbMgr.Inited)
			{
				Globals.MainBkgAutoShow = ChkBkgLinkedShow.Checked;
				Globals.ScnSceneNameFore = CboScnScene.Text;
				Globals.ScnSceneNameBack = CboScnBkgScene.Text;
				Globals.ScnSceneNameMainBack = CboBkgScene.Text;
				Globals.TckBkgScene = CboTckBkgScene.Text;
				Globals.TckTtlPartyScene = CboTckTtlPartyScene.Text;
				Globals.TckBrkNewsScene = CboTckBrkNewsScene.Text;
				Globals.TckNewsScene = CboTckNewsScene.Text;
				Globals.TckRdgResultsScene = CboTckRdgResultsScene.Text;
				Globals.TckBugScene = CboTckBugScene.Text;
				Globals.TckSponsorScene = CboTckSponsorScene.Text;
				Globals.TckUtlPartyScene = CboTckUtlPartyScene.Text;
				Globals.TckTimerScene = CboTckTimerScene.Text;
				Globals.GrpSelTckBkg = ChkTckBkg.Checked;
				Globals.GrpSelTckTtlParty = ChkTckTtlParty.Checked;
				Globals.GrpSelTckRdgResults = ChkTckRdgResults.Checked;
				Globals.GrpSelTckBrkNews = ChkTckBrkNews.Checked;
				Globals.GrpSelTckNews = ChkTckNews.Checked;
				Globals.GrpSelTckBug = ChkTckBug.Checked;
				Globals.GrpSelTckSponsor = ChkTckSponsor.Checked;
				Globals.GrpSelTckTimer = ChkTckTimer.Checked;
				Globals.GrpSelTckUtlParty = ChkTckUtlParty.Checked;
				Globals.HeadshotsFromBlade = MenuHSFromBlade.IsChecked;
				Globals.CacheHeadshots = MenuHSCacheOnAccess.IsChecked;
				Globals.Rdn1BinName = CboPls1ListBin.Text;
				Globals.Rdn2BinName = CboPls2ListBin.Text;
				Globals.Rdn3BinName = CboPls3ListBin.Text;
				Globals.Rdn4BinName = CboPls4ListBin.Text;
				Globals.Rdn1ListName = CboPls1ListID.Text;
				Globals.Rdn2ListName = CboPls2ListID.Text;
				Globals.Rdn3ListName = CboPls3ListID.Text;
				Globals.Rdn4ListName = CboPls4ListID.Text;
				Globals.Rdn1UseAutoUpdList = ChkPls1AutoUpdList.Checked;
				Globals.Rdn2UseAutoUpdList = ChkPls2AutoUpdList.Checked;
				Globals.Rdn3UseAutoUpdList = ChkPls3AutoUpdList.Checked;
				Globals.Rdn4UseAutoUpdList = ChkPls4AutoUpdList.Checked;
				Globals.OutputUseUpdateScene = ChkScnUseUpdateIfSameScene.Checked;
				Globals.OutputUseUpdateRundown1 = ChkPls1UseUpdateIfSameScene.Checked;
				Globals.OutputUseUpdateRundown2 = ChkPls2UseUpdateIfSameScene.Checked;
				Globals.OutputUseUpdateRundown3 = ChkPls3UseUpdateIfSameScene.Checked;
				Globals.OutputUseUpdateRundown4 = ChkPls4UseUpdateIfSameScene.Checked;
				Globals.OutputUseUpdateTckTtlParty = ChkTckTtlPartyUseUpdate.Checked;
				Globals.OutputUseUpdateTckUtlParty = ChkTckUtlPartyUseUpdate.Checked;
				Globals.OutputUseUpdateTckRdgResults = ChkTckRdgResultsUseUpdate.Checked;
				Globals.OutputUseUpdateTckRdgResults = ChkTckRdgResultsUseUpdate.Checked;
				Globals.OutputUseUpdateTckBrkNews = ChkTckBrkNewsUseUpdate.Checked;
				Globals.OutputUseUpdateTckNews = ChkTckNewsUseUpdate.Checked;
				// Scene source mode is stored as 0 for playlist and 1 for event. Only the field
				// for the active mode keeps a value: the playlist text becomes "" in event mode,
				// and the event becomes null in playlist mode.
				Globals.ScnScenePlaylistOrEvent = RdoScnPlaylist.IsChecked ? 0 : 1;
				Globals.ScnSceneCurPlaylist = (Globals.ScnScenePlaylistOrEvent == 0) ? CboScnPlaylist.Text : "";
				if (Globals.ScnScenePlaylistOrEvent != 0)
					Globals.ScnSceneCurEvent = getCboEvent(CboScnEvent);
				else
					Globals.ScnSceneCurEvent = null;

				ContestInfo ci = getCboContest(CboScnContest);
				// The contest is persisted as its numeric ID in string form, or "" when the combo
				// has no contest selected.
				Globals.ScnSceneCurContest = (ci != null) ? ci.ID.ToString() : "";

				Globals.WritePreferences();
				Globals.SaveNewsSourceList(Globals.NewsSourceInfoFile, Globals.LstNewsSources);
			}

			// The closing flags are raised before CancelAsync so that workers and database
			// managers checking them can stop taking new work.
			Globals.IsClosing = true;
			Globals.DbMgr.Closing = true;
			Globals.DbInstMgr.Closing = true;

			BgwrkrXpr.CancelAsync();
			BgwrkrUICmd.CancelAsync();
			BgwrkrDb1.CancelAsync();
			BgwrkrDb2.CancelAsync();
			BgwrkrDb3.CancelAsync();
			BgwrkrDb4.CancelAsync();

			// Polls up to 10 times for all worker-stopped flags, sleeping 500 ms between checks
			// but not after the last, so the wait is at most about 4.5 seconds. The loop exits
			// early once the XPR, XPR2 and UI workers and every DB worker report stopped; after a
			// timeout, shutdown continues regardless.
			for (int i = 0; i < 10; i++)
			{
				if (m_bXprWorkerStopped && m_bXpr2WorkerStopped && m_bUIWorkerStopped)
				{
					int iDBStopped = 0;
					for (int j = 0; j < m_abDBWorkerStopped.Length; j++)
					{
						if (m_abDBWorkerStopped[j])
							iDBStopped++;
					}
					// A DB worker counts only when its entry in m_abDBWorkerStopped is set, so the
					// break needs every element of that array to be true.
					if (iDBStopped >= m_abDBWorkerStopped.Length)
						break;
				}

				if (i < 9)
					Thread.Sleep(500);
			}

			// Rundown grids that were never created are null and are skipped.
			for (int i = 0; i < m_adgvPlsItems.Length; i++)
			{
				if (m_adgvPlsItems[i] != null)
					clearRundownSceneTags(m_adgvPlsItems[i]);
			}

			// Closes the first five CG managers. The try also covers the list index, so a missing
			// entry or a failing Close is swallowed and the remaining managers are still closed.
			for (int n = 0; n < 5; n++)
			{
				try
				{
					if (Globals.LstCGMgrs[n] != null)
						Globals.LstCGMgrs[n].Close();
				}
				catch { }
			}

			GC.Collect();

			// Gives the closed outputs and the collector time to settle before the final heartbeat
			// is sent.
			Thread.Sleep(1500);

			// Sends a final heartbeat marking the application as closed, which differs from the
			// periodic online/offline beat sent by TmrAgentStatus_Tick.
			if (m_objAgentStatus != null)
				m_objAgentStatus.HeartBeat(false, "Application Closed", 0);

			ErrorLog.Log(this.Text + " closed");

			// During a restart the splash is left alone; TmrRestart_Tick sets m_bRestarting before
			// calling Application.Restart.
			if (!m_bRestarting)
				SplashScreen.CloseForm();
		}

		private void FormMain_KeyDown(object sender, KeyEventArgs e)
		{
			// Function keys are handled globally only without modifiers; any key pressed with
			// Shift, Ctrl or Alt goes straight to the current tab's handler below.
			if (e.Modifiers == Keys.None)
			{
				// F1 to F6 map to tab indexes 0 to 5, so F3 selects the third tab. A key with no
				// matching tab is still marked handled and changes nothing.
				if (e.KeyCode >= Keys.F1 && e.KeyCode <= Keys.F6)
				{
					int iKey = 0;

					switch (e.KeyCode)
					{
						case Keys.F1:
							iKey = 0;
							break;
						case Keys.F2:
							iKey = 1;
							break;
						case Keys.F3:
							iKey = 2;
							break;
						case Keys.F4:
							iKey = 3;
							break;
						case Keys.F5:
							iKey = 4;
							break;
						case Keys.F6:
							iKey = 5;
							break;
					}

					if (TabsMain.Pages.Count > iKey)
						TabsMain.SelectedPage = TabsMain.Pages[iKey];

					e.Handled = true;
					return;
				}
				else if (e.KeyCode == Keys.F12)
				{
					// F12 runs the same clear-all-output path as the toolbar button, passing null
					// sender and args.
					BtnClearOutput_Click(null, null);

					e.Handled = true;
					return;
				}
			}

			if (TabsMain.SelectedPage != null)
			{
				string strName = TabsMain.SelectedPage.Name;
				if (strName.StartsWith("TbpgRundown"))
				{
					int iRdn = 0;
					// Rundown tab names are "TbpgRundown" (11 characters) followed by a digit, so
					// the character at index 11 is the rundown number. For example, "TbpgRundown3"
					// gives 3, which becomes index 2. If the character is not a digit, iRdn stays
					// 0 and -1 is passed.
					int.TryParse(TabsMain.SelectedPage.Name.Substring(11, 1), out iRdn);

					handleKeyDownPlayLists(iRdn - 1, e);
				}
				else if (strName == "TbpgScenes")
				{
					handleKeyDownScenes(e);
				}
				else if (strName == "TbpgTickers")
				{
					handleKeyDownTickers(e);
				}
			}
		}

		/// <summary>
		/// Each tick does at most one init step. The first tick only shows the splash. Later ticks,
		/// once the CG manager is ready, move m_nInitPhase from 0 to 1 by calling init(), then from
		/// 1 to 2 once every DB pool connection is free, then from 2 to 3 once the CG scenes are
		/// done. Ticks return early until all four done flags are set.
		/// </summary>
		private void TmrInit_Tick(object sender, EventArgs e)
        {
			if (!m_bInitCGMgrDone || !m_bInitCGMgr2Done || !m_bInitDBDone || !m_bInitUIMgrDone)
			{
				if (!m_bSplashShown)
				{
					m_bSplashShown = true;
					SplashScreen.ShowSplashScreen(Application.ProductName + " " + Application.ProductVersion);
					SplashScreen.SetStatus("Initializing. Please wait...");
				}
				else
				{
					if (m_bInitCGMgrDone)
					{
						if (m_nInitPhase < 1)
						{
							m_nInitPhase++;
							init();
						}
						else
						{
							if (m_nInitPhase < 2)
							{
								// Phase 2 waits until the DB manager reports all connections free
								// before sending InitCGManager and fixing election events.
								if (Globals.DbMgr.AllFree())
								{
									m_nInitPhase++;

									ErrorLog.LogDebug("TmrInit_Tick: Sending InitCGManager cmd");
									// Each step has its own try block, so a failed InitCGManager
									// send is logged and fixElectionEvents still runs, and the
									// phase counter has already moved on either way.
									try
									{
										Globals.XPrCmdEng.SendXPrCmd(XPrCmdType.InitCGManager);
									}
									catch (Exception ex)
									{
										ErrorLog.LogError("TmrInit_Tick: Send InitCGManager cmd failed. Reason: " + ex.Message);
									}
									ErrorLog.LogDebug("TmrInit_Tick: FixElectionEvents()");
									try
									{
										fixElectionEvents();
									}
									catch (Exception ex)
									{
										ErrorLog.LogError("TmrInit_Tick: FixElectionEvents failed. Reason: " + ex.Message);
									}
								}
							}
							else
							{
								// The update check and scene control setup wait for
								// m_bInitCGScenesDone; the phase guard makes them run only once.
								if (m_bInitCGScenesDone && m_nInitPhase < 3)
								{
									try
									{
										Globals.XPrCmdEng.SendXPrCmd(XPrCmdType.CheckForUpdates);
									}
									catch { }
									m_nInitPhase++;
									initSceneControls();
								}
							}
						}
					}
				}

				return;
			}

			// All four init flags are set here, so the timer is stopped first to keep this
			// completion block from running again.
			TmrInit.Stop();
 
            startupMsg("Initialization complete");
			Thread.Sleep(500);
			m_bInitDoneMsgShown = true;
			SplashScreen.CloseForm();

			setupWebMenus();
			setupWebOutputLabels();

			MenuMain.Enabled = true;
			TabsMain.Enabled = true;

			// Live thumbnails run only when they are enabled and also have an output type other
			// than None; the same test recurs in the preferences handler.
			bool bEnableLiveThumb = (Globals.EnableLiveThumbnails && Globals.OutTypeLiveThumbnail != WebOutputType.None);
			enableLiveThumbnailTimer(bEnableLiveThumb);

			setupIPCmds();

			if (!Globals.DbMgr.Inited)
			{
				RadMessageBox.Show("Unable to connect to database.",
							"Database Connection",
							MessageBoxButtons.OK,
							RadMessageIcon.Error);
			}
			else
			{
				string strVersion = Globals.FlowVersionCurrent;
				string strTheme = Globals.FlowTheme;
				string strFlowDBVersion = Globals.Flow_Version;
				string strVers = "";

				// When Globals holds no current Flow version, the version and theme are read from
				// the database instead and compared against the DB schema minimum. strVers then
				// adds " schema" to every message.
				if (string.IsNullOrWhiteSpace(strVersion) && Globals.DbInstMgr.Inited)
				{
					DbPoolInst con = Globals.DbInstMgr.GetDbInst(true, "");
					if (con != null)
					{
						strVersion = con.Db.GetFlowVersion();
						strTheme = con.Db.GetFlowTheme();
						strFlowDBVersion = Globals.Flow_Db_Version;
						strVers = " schema";
					}
					Globals.DbInstMgr.FreeDbInst(con);
				}

				// A version that is missing or fails the check only produces a log entry, a
				// message box and a status message; startup still completes and m_bIniting is
				// cleared.
				if (!Globals.IsFlowVersionValid(strVersion, strFlowDBVersion))
				{
					// With no theme known, messages use the name "Flow".
					if (string.IsNullOrEmpty(strTheme))
						strTheme = "Flow";

					if (string.IsNullOrWhiteSpace(strVersion))
					{
						ErrorLog.LogError("Unknown " + strTheme + strVers + " version. " + strTheme + " version " + Globals.Flow_Version + " or newer is required.");

						RadMessageBox.Show("Warning! Unknown " + strTheme + strVers + " version found.\nPlease verify that your " + strTheme + " version is " + Globals.Flow_Version + " or newer.\n\nIf out of date, please contact support to update your " + strTheme + " version.",
							Application.ProductName,
							MessageBoxButtons.OK,
							RadMessageIcon.Error);

						statusMsg("Unknown " + strTheme + strVers + " version. Please verify your " + strTheme + " version.");
					}
					else
					{
						ErrorLog.LogError("Invalid " + strTheme + strVers + " version " + strVersion + ". " + strTheme + " version " + Globals.Flow_Version + " or newer is required.");

						RadMessageBox.Show("Error! " + strTheme + strVers + " version is out of date.\n" + strTheme + " version " + Globals.Flow_Version + " or newer is required.\n\nPlease contact support to update your " + strTheme + " version.",
							Application.ProductName,
							MessageBoxButtons.OK,
							RadMessageIcon.Error);

						statusMsg("Out of date " + strTheme + strVers + " version found. Please update your " + strTheme + " version.");
					}
				}
			}

			// Clearing this flag last lets the close and preferences handlers treat the form as
			// fully started.
			m_bIniting = false;
		}

        private void TmrClock_Tick(object sender, EventArgs e)
        {
            DateTime dtCurr = DateTime.Now;

            // Uses a 12-hour format with AM/PM, so 14:05 shows as "02:05 PM". The label and status
            // bar are repainted only when that text changes, which is about once a minute.
            string strLbl = dtCurr.ToString("hh:mm tt");
            if (!StatusLblClock.Text.Equals(strLbl))
            {
                StatusLblClock.Text = strLbl;
                StatusMain.Refresh();
            }

			// When the hour rolls over and live thumbnails are active, a garbage collection is
			// forced; the first tick can also trigger it if m_dtCurTime starts in a different
			// hour.
			if (m_dtCurTime.Hour != dtCurr.Hour)
			{
				if (Globals.EnableLiveThumbnails && Globals.OutTypeLiveThumbnail != WebOutputType.None)
				{
					GC.Collect();
				}
			}
			m_dtCurTime = dtCurr;
		}

        private void TmrAgentStatus_Tick(object sender, EventArgs e)
        {
            // The heartbeat status reflects whether the DB manager is initialized. With no agent
            // object the timer stops itself and sends no further beats.
            if (m_objAgentStatus != null)
                m_objAgentStatus.HeartBeat(true, (Globals.DbMgr.Inited ? "Online" : "Offline"), 5);
            else
                TmrAgentStatus.Stop();
        }

		private void TmrRestart_Tick(object sender, EventArgs e)
		{
			// Restart takes two ticks: the first sets m_bRestarting and posts the status message,
			// so the form can show it before the next tick calls Application.Restart. The flag
			// also tells FormMain_FormClosed not to close the splash.
			if (!m_bRestarting)
			{
				m_bRestarting = true;

				statusMsg("Restarting application. Please wait...");
			}
			else
			{
				try
				{
					Application.Restart();
				}
				catch { }
			}
		}

		private void TmrCheckFillScenes_Tick(object sender, EventArgs e)
		{
			// Only scans pending scene-fill queries, collecting the keys whose command engine
			// already reports results.
			if (m_dctFillScenes.Count < 1)
				return;

			List<string> lstRemoveKeys = new List<string>();

			foreach (KeyValuePair<string, DbCmdInfo> infoQry in m_dctFillScenes)
			{
				DbCmdInfo cmdScnData = infoQry.Value;
				if (Globals.DbMgr.GetCmdEngine(cmdScnData.EngineID).HasResults(cmdScnData))
					lstRemoveKeys.Add(infoQry.Key);
			}
		}

		private void MenuFilePrefs_Click(object sender, EventArgs e)
		{
			// Captures every setting whose change needs follow-up work, so the values can be
			// compared with Globals after the dialog has written the new ones.
			string strFlowURL = Globals.FlowURL;
			string strFlowUserid = Globals.FlowUserid;
			string strFlowPassword = Globals.FlowPassword;
			string strScenesFormat = Globals.SceneFormat;
			bool bDbgLog = Globals.DebugLog;
			bool bShowRdnInfoTabs = Globals.RdnShowInfoTab;
			bool bHSFromBlade = Globals.HeadshotsFromBlade;
			bool bFilterPartyID = Globals.ContestNamesIDFirst;
			bool bHideCandsWVotes = Globals.ContestHideCandsWithNoVotes;
			bool bHideCandsWSeats = Globals.ContestHideCandsWithNoSeats;
			string strHSFolder = Globals.HeadshotsFolder;
			WebOutputType outType = Globals.OutTypePreview;

			string[] strChameleonServers = new string[] {Globals.ChameleonServer, Globals.ChameleonServer2, Globals.ChameleonServer3, Globals.ChameleonServer4, Globals.ChameleonServer5};
			int[] nChameleonPorts = new int[] { Globals.ChameleonPort, Globals.ChameleonPort2, Globals.ChameleonPort3, Globals.ChameleonPort4, Globals.ChameleonPort5 };
			// Output 1 is always treated as connected, so only outputs 2 to 5 can change by being
			// switched on or off.
			bool[] bChamServConnect = new bool[] { true, Globals.UseChameleonServer2, Globals.UseChameleonServer3, Globals.UseChameleonServer4, Globals.UseChameleonServer5 };

			bool bEnableLiveThumb = (Globals.EnableLiveThumbnails && Globals.OutTypeLiveThumbnail != WebOutputType.None);
			string strLiveThumbFolder = Globals.LiveThumbFolder;

			bool bIPCmds = Globals.EnableIPCmds;

			// The live thumbnail timer is paused while the dialog is open. Each early return below
			// starts it again, except during init, where TmrInit_Tick enables it later.
			if (Globals.EnableLiveThumbnails)
				enableLiveThumbnailTimer(false);

			FormPrefs fm = new FormPrefs();
			fm.Init = m_bIniting;
			if (fm.ShowDialog() != System.Windows.Forms.DialogResult.OK)
			{
				if (!m_bIniting)
					enableLiveThumbnailTimer(bEnableLiveThumb);
				return;
			}

			// During init, or with no DB instance manager, the new settings are kept but none of
			// the follow-up rebuilding below runs.
			if (m_bIniting || Globals.DbInstMgr == null)
			{
				if (!m_bIniting)
					enableLiveThumbnailTimer(Globals.EnableLiveThumbnails && Globals.OutTypeLiveThumbnail != WebOutputType.None);
				return;
			}

			DbPoolInst con = Globals.DbInstMgr.GetDbInst(true, "MenuFilePrefs_Click");
			if (con == null || !con.Db.Inited)
			{
				Globals.DbInstMgr.FreeDbInst(con);
				enableLiveThumbnailTimer(Globals.EnableLiveThumbnails && Globals.OutTypeLiveThumbnail != WebOutputType.None);
				return;
			}

			bool bDBOutputReset = false;

			// A change to the URL, user ID or password triggers validation of the credentials and
			// then re-initialization of the pooled DB connection. Only a successful re-init sets
			// bDBOutputReset and refreshes the hub event status.
			if (!strFlowURL.Equals(Globals.FlowURL, StringComparison.OrdinalIgnoreCase) ||
				!strFlowUserid.Equals(Globals.FlowUserid, StringComparison.OrdinalIgnoreCase) ||
				!strFlowPassword.Equals(Globals.FlowPassword, StringComparison.OrdinalIgnoreCase))
			{
				string strMsg = "";
				if (!Globals.ValidateFlowCredentials(out strMsg))
				{
					RadMessageBox.Show("Flow Credentials are invalid.\n\nReason: " + strMsg,
										"Database Connection",
										MessageBoxButtons.OK,
										RadMessageIcon.Exclamation);
				}
				else if (con.Db.Init(ref strMsg))
				{
					bDBOutputReset = true;
					updateHubEventStatus();
				}
				else
				{
					string strText = "Unable to connect to database.";
					if (!string.IsNullOrEmpty(strMsg))
						strText += "\nReason: " + strMsg;

					RadMessageBox.Show(strText,
										"Database Connection",
										MessageBoxButtons.OK,
										RadMessageIcon.Error);
				}
			}
			// The pooled connection is returned here whether validation or re-init failed or
			// succeeded.
			Globals.DbInstMgr.FreeDbInst(con);
			con = null;

			// A new headshots folder also forces the headshot cache to be rebuilt, the same as a
			// DB reconnect.
			if (!strHSFolder.Equals(Globals.HeadshotsFolder, StringComparison.OrdinalIgnoreCase))
				bDBOutputReset = true;

			if (bDbgLog != Globals.DebugLog)
			{
				// Turning on the debug log adds Debug to the log filter; turning it off leaves
				// Error, Info and Status.
				if (Globals.DebugLog)
					ErrorLog.SetLogFilter(ErrorLogType.Error | ErrorLogType.Info | ErrorLogType.Status | ErrorLogType.Debug);
				else
					ErrorLog.SetLogFilter(ErrorLogType.Error | ErrorLogType.Info | ErrorLogType.Status);
			}

			// Contest name and candidate filter options change how results are listed, so visible
			// scene, ticker and rundown selections are re-run. The self-change flags are set
			// around each call so the selection handlers treat it as a programmatic change.
			if (bFilterPartyID != Globals.ContestNamesIDFirst || bHideCandsWSeats != Globals.ContestHideCandsWithNoSeats || bHideCandsWVotes != Globals.ContestHideCandsWithNoVotes)
			{
				if (Globals.TabScnVisible)
				{
					m_bScnSelfChange = true;
					selChangeScnCombo();
					m_bScnSelfChange = false;
				}

				if (Globals.TabTckVisible && Globals.TabTckRdgResultsVisible)
				{
					m_bTckRdgResultsSelfChange = true;
					selChangeTckRdgResultsCombo();
					m_bTckRdgResultsSelfChange = false;
				}

				bool[] abRdnVis = new bool[] { Globals.TabRdn1Visible, Globals.TabRdn2Visible, Globals.TabRdn3Visible, Globals.TabRdn4Visible };
				for (int n = 0; n < abRdnVis.Length; n++)
				{
					if (abRdnVis[n] && (m_adgvPlsItems[n].RowCount > 0) && m_adgvPlsItems[n].CurrentRow != null)
					{
						PlaylistItemGroup plsItemGrp = m_adgvPlsItems[n].CurrentRow.Tag as PlaylistItemGroup;
						if (plsItemGrp != null)
						{
							// For area-type scenes, the event box tag is dropped if it holds
							// PlayoutInfo before the rundown reselect timer is started for the
							// current row.
							if (Board.IsTypeArea(plsItemGrp.SourceItem.scene) && m_atbxPlsEvent[n].Tag is PlayoutInfo)
								m_atbxPlsEvent[n].Tag = null;

							startPlsSelChangeTimer(n, plsItemGrp.SourceItem);
						}
					}
				}
			}

			if (bDBOutputReset)
				setupHeadshotCache();

			setupDDListsAllowKeyEntry();

			setupTimers(true);

			setupPlsCueButtons();

			setupPlsHotKeys();

			if (!strLiveThumbFolder.Equals(Globals.LiveThumbFolder, StringComparison.OrdinalIgnoreCase))
				setupLiveThumbnails();

			if (!m_bIniting && (bHSFromBlade != Globals.HeadshotsFromBlade))
				setupHSMenus();

			bool bEnableLiveThumb2 = (Globals.EnableLiveThumbnails && Globals.OutTypeLiveThumbnail != WebOutputType.None);
			// When live thumbnails are switched on or off, pending render requests on the CG
			// manager are cleared before the timer state changes.
			if (bEnableLiveThumb2 != bEnableLiveThumb)
			{
				WebCG cgMgr = getCGMgr(OutputSceneType.None, false, true);
				if (cgMgr != null)
					cgMgr.ClearAllRenderRequests();
			}
			enableLiveThumbnailTimer(bEnableLiveThumb2);

			if (bIPCmds != Globals.EnableIPCmds)
				setupIPCmds();

			Globals.LstNewsSources = Globals.LoadNewsSourceList(Globals.NewsSourceInfoFile);

			if (Globals.TabTckVisible)
			{
				if (Globals.TabTckBrkNewsVisible)
					clearTckBrkNewsData(false);

				if (Globals.TabTckNewsVisible)
					clearTckNewsData(false);
			}

			if (outType != Globals.OutTypePreview)
				showPreviewButtons(Globals.OutTypePreview != WebOutputType.None);

			setupWebMenus();
			setupWebOutputLabels();

			bool bLastChanceToRestart = false;
			string strChamRestart = "";

			// Restart reasons are checked in order: scene format, then output server connections,
			// then rundown info tabs. The first match wins, so only one reason appears in the
			// prompt.
			if (!strScenesFormat.Equals(Globals.SceneFormat, StringComparison.OrdinalIgnoreCase))
			{
				bLastChanceToRestart = true;
				strChamRestart = "A restart of the application is needed as the Scene Format has changed.";
			}

			if (!bLastChanceToRestart)
			{
				string[] strNewChameleonServers = new string[] { Globals.ChameleonServer, Globals.ChameleonServer2, Globals.ChameleonServer3, Globals.ChameleonServer4, Globals.ChameleonServer5 };
				int[] nNewChameleonPorts = new int[] { Globals.ChameleonPort, Globals.ChameleonPort2, Globals.ChameleonPort3, Globals.ChameleonPort4, Globals.ChameleonPort5 };
				bool[] bNewChamServConnect = new bool[] { true, Globals.UseChameleonServer2, Globals.UseChameleonServer3, Globals.UseChameleonServer4, Globals.UseChameleonServer5 };
				for (int n = 0; n < strNewChameleonServers.Length; n++)
				{
					// Any output slot whose enabled flag, host (compared case-insensitively) or
					// port differs counts as a change; a port going from 8000 to 8001 on output 3
					// is enough.
					if (bNewChamServConnect[n] != bChamServConnect[n] || !strNewChameleonServers[n].Equals(strChameleonServers[n], StringComparison.OrdinalIgnoreCase) || nNewChameleonPorts[n] != nChameleonPorts[n])
					{
						bLastChanceToRestart = true;
						strChamRestart = "A restart of the application is needed as the Outputs connection information has changed.";
						break;
					}
				}
			}

			if (!bLastChanceToRestart && (bShowRdnInfoTabs != Globals.RdnShowInfoTab))
			{
				bLastChanceToRestart = true;
				strChamRestart = "A restart of the application is needed as the showing of Rundown Information tabs has changed.";
			}

			if (bLastChanceToRestart)
			{
				if (RadMessageBox.Show(strChamRestart + "\n\nDo you wish to restart the application?",
										"Preference Settings",
										  MessageBoxButtons.YesNo,
										  RadMessageIcon.Question) == DialogResult.Yes)
				{
					// The restart is left to TmrRestart so the current handler and dialog can
					// finish first.
					TmrRestart.Start();
				}
			}
		}

		private void fillAllEventsContests()
		{
			// Contests for all events are loaded only when there is no current event (null or ID
			// 0); otherwise the list is set to null. In that case Globals.CurrentEvent, possibly
			// null, is passed to GetContests.
			if (Globals.CurrentEvent == null || Globals.CurrentEvent.ID == 0)
			{
				DbPoolInst con = Globals.DbInstMgr.GetDbInst(true, "FillAllEventsContests");
				if (con != null)
				{
					Globals.LstAllEventsContests = con.Db.GetContests(Globals.CurrentEvent, ElectionSortOrder.ID, false, Globals.AreaIgnoreSummaries);
					Globals.DbInstMgr.FreeDbInst(con);
				}
			}
			else
				Globals.LstAllEventsContests = null;
		}

		/// <summary>
		/// Shows a splash while it re-reads election data from the database. Events are loaded
		/// first and waited on, because fixElectionEvents runs against them. Bins, contest
		/// playlists, offices, districts and parties are then queued together and waited on with
		/// WaitAllDone.
		/// </summary>
		private void reloadDBs(bool reloadBoards = false)
		{
			SplashScreen.ShowSplashScreen(Application.ProductName + " " + Application.ProductVersion);
			SplashScreen.SetStatus("Reloading. Please wait...");

			updateHubEventStatus();

			if (Globals.DebugLog)
				ErrorLog.LogDebug("Election Settings Update starting");

			// pull in events
			DbCmdInfo cmdEvents = Globals.DbMgr.InitEvents();
			if (Globals.DebugLog)
				ErrorLog.LogDebug("Election Settings Update - Waiting for Events");
			DbCmdInfo.GetDbCmdEngResultsWait(cmdEvents);

			fixElectionEvents();

			// pull in bins & playlists
			if (Globals.DebugLog)
				ErrorLog.LogDebug("Election Settings Update - Acquiring Bins, Contest Playlists, Areas, Offices & Parties data");
			Globals.DbMgr.InitPlaylistBins();
			Globals.DbMgr.InitContestPlaylists();
			Globals.DbMgr.InitOffices();
			Globals.DbMgr.InitDistricts();
			Globals.DbMgr.InitParties();

			Globals.DbMgr.WaitAllDone();

			if (Globals.CurrentEvent == null || Globals.CurrentEvent.ID == 0)
			{
				if (Globals.DebugLog)
					ErrorLog.LogDebug("Election Settings Update - Acquiring Contests for All Events");

				fillAllEventsContests();
			}

			// Boards, the CG manager and the scene and ticker combos are rebuilt only when the
			// caller asks; MenuFileElections_Click asks only when the hub changed.
			if (reloadBoards)
			{
				if (Globals.DebugLog)
					ErrorLog.LogDebug("Election Settings Update - Refreshing Boards");
				DbCmdInfo.GetDbCmdEngResultsWait(Globals.DbMgr.InitBoards());
				initCGMgr();

				if (Globals.TabScnVisible)
				{
					startupMsg1("Setting up Background Scene Controls");
					// Each combo fill is wrapped separately, so a failure is logged and the next
					// control is still set up.
					try
					{
						fillBkgSceneCombo();
					}
					catch (Exception ex)
					{
						ErrorLog.LogError("Fill Background Scene Combo failed. Reason: " + ex.Message);
					}

					startupMsg1("Setting up Fullscreen Scene Controls");
					try
					{
						fillSceneSceneCombo();
					}
					catch (Exception ex)
					{
						ErrorLog.LogError("Fill Scene Scene Combo failed. Reason: " + ex.Message);
					}
				}

				if (Globals.TabTckVisible)
				{
					startupMsg1("Setting up Ticker Scene Controls");
					Globals.FillResultSortTypeCombo(CboTckRdgResultsSortResType, Globals.TckRdgResultsResultsSortType, false);
					Globals.FillResultSortTypeCombo(CboTckTtlPartySortResType, Globals.TckTtlPartyResultsSortType, true);
					Globals.FillResultSortTypeCombo(CboTckUtlPartySortResType, Globals.TckUtlPartyResultsSortType, true);
					fillTckSceneCombos(true);
				}
			}

			if (Globals.DebugLog)
				ErrorLog.LogDebug("Election Settings Update - Updating Rundown Controls");

			// All four rundown tabs have their bins and lists refreshed, whether or not they are
			// visible.
			for (int i = 0; i < 4; i++)
				updatePlsBinsAndLists(i);

			if (Globals.DebugLog)
				ErrorLog.LogDebug("Election Settings Update - Updating Ticker Controls");

			// update scene static areas that use contests - that is, if they are showing
			if (m_bScnDistrictCtrlsVisible || m_bScnCandCtrlsVisible || m_bScnPartyCtrlsVisible)
			{
				if (m_bScnPartyCtrlsVisible || m_bScnDistrictCtrlsVisible)
				{
					if (Globals.DebugLog)
						ErrorLog.LogDebug("Election Settings Update - Updating Scene Contest Playlist Controls");
					setContestPlaylistCombo(CboScnPlaylist, false);
				}

				if (Globals.DebugLog)
					ErrorLog.LogDebug("Election Settings Update - Updating Scene Event Controls");
				setEventCombo(CboScnEvent);
			}

			if (Globals.DebugLog)
				ErrorLog.LogDebug("Election Settings Update - Completed");

			Thread.Sleep(500);
			SplashScreen.CloseForm();
		}

		private void MenuFileElections_Click(object sender, EventArgs e)
		{
			FormDates fm = new FormDates();
			fm.DateSelected = Globals.CurrentDate;
			fm.HubSelected = Globals.HubSelected;
			fm.EventSelected = Globals.CurrentEvent;
			if (fm.ShowDialog() != System.Windows.Forms.DialogResult.OK)
				return;

			// Changing election settings with output on air requires clearing all output first;
			// Cancel leaves both the output and the settings unchanged.
			if (isAnyOutputOn())
			{
				if (RadMessageBox.Show("Warning! There is output showing. To effect the changes made in the Elections Settings dialog, all output will have to be cleared first.\n\nClear All Output now?",
					"Election Settings",
						MessageBoxButtons.OKCancel,
						RadMessageIcon.Question) == DialogResult.Cancel)
				{
					return;
				}
				BtnClearOutput_Click(null, null);
				Thread.Sleep(500);
			}

			int iReloadDBs = 1;
			// Hub change test: both null means unchanged, exactly one null means changed,
			// otherwise IDs are compared. For example, hub 4 to hub 7 is a change, but null to
			// null is not.
			bool bChangedHubs = (Globals.HubSelected == null || fm.HubSelected == null)
				? (Globals.HubSelected != fm.HubSelected)
				: (Globals.HubSelected.ID != fm.HubSelected.ID);

			Globals.HubSelected = fm.HubSelected;
			// With no hub selected, the stored name is "<Global>".
			Globals.HubSelectedName = (fm.HubSelected != null) ? fm.HubSelected.name : "<Global>";
			Globals.CurrentEvent = fm.EventSelected;
			Globals.CurrentDate = fm.DateSelected;

			// The preferences are written before the reload, so the new hub, event and date are
			// saved even if the reload does not finish.
			Globals.WritePreferences();

			// The database reload also rebuilds boards and scene controls when the hub changed.
			if (iReloadDBs != 0)
				reloadDBs(bChangedHubs);
		}
	}
}
