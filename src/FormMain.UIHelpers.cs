/*
 * Serves the main form's ticker tab, rundown grids, status bar, playlist and event combos,
 * headshot cache and live thumbnails. Key presses on the ticker tab are turned into focus moves,
 * drop-down openings, or show/clear calls to the ticker button handlers. Each rundown grid's
 * layout is saved to and loaded from a file keyed by the grid's position in m_adgvPlsItems. A
 * successful save records the current implementation version, and a load is refused unless the
 * stored version matches it. Status setters that can be called off the UI thread re-post
 * themselves with BeginInvoke before touching controls.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Collections.Generic;
using Telerik.WinControls;
using Telerik.WinControls.UI;

using BLSoft;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using Chameleon.API;
namespace ElectionsPlayer
{
	public partial class FormMain : RadForm
	{
		/// <summary>
		/// Nothing happens unless the ticker tab is visible. The checks run in order: plain numpad
		/// keys, then Ctrl+digit focus keys, Ctrl+Shift drop-downs and Enter navigation, and
		/// finally a per-scene lookup. Each stage returns once e.Handled is set, so one key press
		/// triggers at most one action.
		/// </summary>
		private void handleKeyDownTickers(System.Windows.Forms.KeyEventArgs e)
		{
			if (!Globals.TabTckVisible)
			{
				return;
			}

			Keys eKey = e.KeyCode;
			bool bControl = e.Control;

			// Numpad + and - without Control show or clear the ticker as a whole; with Control
			// held they fall through to the later checks.
			if (!bControl)
			{
				// Only if no Control key pressed
				if (eKey == Keys.Add)
				{
					BtnTckShow_Click(null, null);
					e.Handled = true;
				}
				else if (eKey == Keys.Subtract)
				{
					BtnTckClear_Click(null, null);
					e.Handled = true;
				}

				if (e.Handled)
				{
					return;
				}
			}

			// Keys.Control as the exact modifier set excludes Ctrl+Shift+1, which instead reaches
			// the Ctrl+Shift branch below.
			if ((eKey == Keys.D1) && 
				(e.Modifiers == Keys.Control))
			{
				// Focus playlist combo
				if (CboTckRdgResultsPlaylist.Visible)
				{
					CboTckRdgResultsPlaylist.Focus();
					// When typing into drop-downs is allowed, selecting the existing text lets the
					// next keystrokes replace it instead of appending.
					if (Globals.DDListsAllowKeyEntry)
					{
						CboTckRdgResultsPlaylist.SelectAllText();
					}
					// The key is marked handled only when the combo is visible; otherwise it
					// continues to the scene lookup at the end.
					e.Handled = true;
				}
			}
			else if ((eKey == Keys.D2) &&
				(e.Modifiers == Keys.Control))
			{
				if (CboTckRdgResultsEvent.Visible)
				{
					CboTckRdgResultsEvent.Focus();
					if (Globals.DDListsAllowKeyEntry)
					{
						CboTckRdgResultsEvent.SelectAllText();
					}
					e.Handled = true;
				}
			}
			else if ((eKey == Keys.D3) &&
				(e.Modifiers == Keys.Control))
			{
				if (CboTckRdgResultsContest.Visible)
				{
					CboTckRdgResultsContest.Focus();
					if (Globals.DDListsAllowKeyEntry)
					{
						CboTckRdgResultsContest.SelectAllText();
					}
					e.Handled = true;
				}
			}
			else if (e.Control &&
				e.Shift)
			{
				// Show drop-down list
				RadDropDownList[] aCbos = 
				{
					CboTckRdgResultsPlaylist,
					CboTckRdgResultsEvent,
					CboTckRdgResultsContest,

					CboTckBkgScene, CboTckBugScene, CboTckSponsorScene,
					CboTckTtlPartyScene, CboTckTtlPartySortResType, CboTckUtlPartyScene, CboTckUtlPartySortResType,
					CboTckRdgResultsScene, CboTckRdgResultsSortResType,
				};
				
				// The first visible combo that owns focus gets its arrow button clicked to open
				// the list; if none has focus, the key stays unhandled and falls through to the
				// scene lookup.
				foreach (RadDropDownList cbo in aCbos)
				{
					if (cbo.Visible &&
						(cbo.Focused || cbo.DropDownListElement.ContainsFocus))
					{
						cbo.DropDownListElement.ArrowButton.PerformClick();
						e.Handled = true;
						break;
					}
				}
			}
			else if ((eKey == Keys.Enter) &&
				(e.Modifiers == Keys.None))
			{
				// Enter with no modifiers steps focus forward. Both the playlist and the event
				// combo jump to the contest combo, and the contest combo moves on to the Show
				// button, so Enter twice from the playlist reaches Show.
				if (CboTckRdgResultsPlaylist.Focused ||
					CboTckRdgResultsPlaylist.DropDownListElement.ContainsFocus)
				{
					CboTckRdgResultsContest.Focus();
					e.Handled = true;
				}
				else if (CboTckRdgResultsEvent.Focused ||
						 CboTckRdgResultsEvent.DropDownListElement.ContainsFocus)
				{
					CboTckRdgResultsContest.Focus();
					e.Handled = true;
				}
				else if (CboTckRdgResultsContest.Focused ||
						 CboTckRdgResultsContest.DropDownListElement.ContainsFocus)
				{
					BtnTckRdgResultsShow.Focus();
					e.Handled = true;
				}
			}

			if (e.Handled)
			{
				return;
			}

			// getTckKeyDownInfo maps the key to a ticker scene type; None means the key has no
			// ticker scene binding and the method stops here.
			OutputSceneType eType = getTckKeyDownInfo(eKey);
			if (eType == OutputSceneType.None)
			{
				return;
			}

			// Each case acts only if that sub-tab is visible. bControl is taken from e.Control, so
			// Control held with any other modifiers selects Clear, and without Control the scene
			// is shown.
			switch (eType)
			{
				case OutputSceneType.TckBackground:
					if (Globals.TabTckBackgroundVisible)
					{
						if (bControl)			BtnTckBkgClear_Click(null, null);
						else					BtnTckBkgShow_Click(null, null);
						e.Handled = true;
					}
					break;

				case OutputSceneType.TckTtlParty:
					if (Globals.TabTckTtlPartyVisible)
					{
						if (bControl)			BtnTckTtlPartyClear_Click(null, null);
						else					BtnTckTtlPartyShow_Click(null, null);
						e.Handled = true;
					}
					break;

				case OutputSceneType.TckBrkNews:
					if (Globals.TabTckBrkNewsVisible)
					{
						if (bControl)			BtnTckBrkNewsClear_Click(null, null);
						else					BtnTckBrkNewsShow_Click(null, null);
						e.Handled = true;
					}
					break;

				case OutputSceneType.TckNews:
					if (Globals.TabTckNewsVisible)
					{
						if (bControl)			BtnTckNewsClear_Click(null, null);
						else					BtnTckNewsShow_Click(null, null);
						e.Handled = true;
					}
					break;

				case OutputSceneType.TckSponsor:
					if (Globals.TabTckSponsorVisible)
					{
						if (bControl)			BtnTckSponsorClear_Click(null, null);
						else					BtnTckSponsorShow_Click(null, null);
						e.Handled = true;
					}
					break;

				case OutputSceneType.TckTimer:
					if (Globals.TabTckTimerVisible)
					{
						if (bControl)			BtnTckTimerClear_Click(null, null);
						else					BtnTckTimerShow_Click(null, null);
						e.Handled = true;
					}
					break;

				case OutputSceneType.TckWidget:
					if (Globals.TabTckWidgetVisible)
					{
						if (bControl)			BtnTckWidgetClear_Click(null, null);
						else					BtnTckWidgetShow_Click(null, null);
						e.Handled = true;
					}
					break;

				case OutputSceneType.TckRdgResults:
					if (Globals.TabTckRdgResultsVisible)
					{
						if (bControl)			BtnTckRdgResultsClear_Click(null, null);
						else					BtnTckRdgResultsShow_Click(null, null);
						e.Handled = true;
					}
					break;

				case OutputSceneType.TckBug:
					if (Globals.TabTckBugVisible)
					{
						if (bControl)			BtnTckBugClear_Click(null, null);
						else					BtnTckBugShow_Click(null, null);
						e.Handled = true;
					}
					break;

				case OutputSceneType.TckUtlParty:
					if (Globals.TabTckUtlPartyVisible)
					{
						if (bControl)			BtnTckUtlPartyClear_Click(null, null);
						else					BtnTckUtlPartyShow_Click(null, null);
						e.Handled = true;
					}
					break;
			}
		}

		/// <summary>
		/// The grid's index in m_adgvPlsItems, plus one, names the file; for example, the grid at
		/// index 2 maps to Rundown3_layout.xml in the common app folder. A grid not found in the
		/// array yields an empty string, which both callers treat as "skip".
		/// </summary>
		private string getRundownGridLayoutFile(RadGridView grdView)
		{
			string strFileName = "";
			for (int n = 0; n < m_adgvPlsItems.Length; n++)
			{
				if (grdView == m_adgvPlsItems[n])
				{
					strFileName = string.Format("Rundown{0}", n + 1);
					break;
				}
			}

			if (!string.IsNullOrEmpty(strFileName))
			{
				return Path.Combine(Utilities.BaseCommonAppPath(), strFileName + "_layout.xml");
			}
			return "";
		}

		private void saveRundownGridLayout(RadGridView grdView)
		{
			string strFile = getRundownGridLayoutFile(grdView);
			if (string.IsNullOrEmpty(strFile))
			{
				return;
			}

			try
			{
				// The version is stamped only after SaveLayout returns without throwing; a failed
				// save leaves the stored version unchanged and is logged only as a warning.
				grdView.SaveLayout(strFile);
				Globals.RdnGridLayoutVersion = Globals.RdnGridImplLayoutVersion;
			}
			catch (Exception exc)
			{
				ErrorLog.LogWarning("Save Grid Layout file '" + strFile + "' failed. Reason: " + exc.Message);
			}
		}

		/// <summary>
		/// Returns true only when the stored version matches the implementation version, the grid
		/// is known, the file exists and LoadLayout does not throw. Every other path returns false
		/// without changing the grid.
		/// </summary>
		private bool loadRundownGridLayout(RadGridView grdView)
		{
			if (Globals.RdnGridImplLayoutVersion != Globals.RdnGridLayoutVersion)
			{
				return false;
			}

			string strFile = getRundownGridLayoutFile(grdView);
			if (string.IsNullOrEmpty(strFile))
			{
				return false;
			}

			if (File.Exists(strFile))
			{
				try
				{
					grdView.LoadLayout(strFile);
					return true;
				}
				catch (Exception exc)
				{
					ErrorLog.LogWarning("Load Grid Layout file '" + strFile + "' failed. Reason: " + exc.Message);
				}
			}
			return false;
		}

		/// <summary>
		/// Preview selects the preview tag and Normal the main tag; any other playout type falls to
		/// the thumbnail tag. Setting the field to null after Dispose means a repeated call finds
		/// null and does not dispose the same object twice.
		/// </summary>
		private void clearBoardSceneTag(Board objBoard, PlayoutType ePlayoutType)
		{
			if (ePlayoutType == PlayoutType.Preview)
			{
				if (objBoard.PvwSceneTag != null)
				{
					objBoard.PvwSceneTag.Dispose();
					objBoard.PvwSceneTag = null;
				}
			}
			else if (ePlayoutType == PlayoutType.Normal)
			{
				if (objBoard.SceneTag != null)
				{
					objBoard.SceneTag.Dispose();
					objBoard.SceneTag = null;
				}
			}
			else
			{
				if (objBoard.ThumbSceneTag != null)
				{
					objBoard.ThumbSceneTag.Dispose();
					objBoard.ThumbSceneTag = null;
				}
			}
		}

		private void clearRundownSceneTags(RadGridView dgvPlsItems)
		{
			foreach (GridViewRowInfo info in dgvPlsItems.Rows)
			{
				// Rows whose Tag is not a PlaylistItemGroup, or whose source item has no scene,
				// are skipped; for the rest, all three scene tags are disposed and cleared.
				PlaylistItemGroup plg = info.Tag as PlaylistItemGroup;
				if (plg == null)
				{
					continue;
				}

				PlaylistItem pl = plg.SourceItem;
				if (pl.scene == null)
				{
					continue;
				}

				if (pl.scene.SceneTag != null)
				{
					pl.scene.SceneTag.Dispose();
					pl.scene.SceneTag = null;
				}

				if (pl.scene.PvwSceneTag != null)
				{
					pl.scene.PvwSceneTag.Dispose();
					pl.scene.PvwSceneTag = null;
				}

				if (pl.scene.ThumbSceneTag != null)
				{
					pl.scene.ThumbSceneTag.Dispose();
					pl.scene.ThumbSceneTag = null;
				}
			}
		}

		private void statusMsg(string strMsg)
		{
			// From a worker thread the call re-posts itself with BeginInvoke and returns at once,
			// so the caller does not wait and the label changes later on the UI thread.
			if (InvokeRequired)
			{
				BeginInvoke(new MethodInvoker( ()=> { statusMsg(strMsg); }));
				return;
			}

			StatusLblMsgs.Text = strMsg;
			// Refresh forces an immediate repaint, so the text shows even while the UI thread
			// stays busy afterwards.
			StatusMain.Refresh();
		}

		private void startupMsg(string strMsg)
		{
			// Messages reach the splash screen only while some init step is unfinished, the app is
			// closing, or the init-done message has not been shown; after that they are dropped.
			if (!m_bInitDBDone || !m_bInitCGMgrDone || !m_bInitCGMgr2Done || Globals.IsClosing || !m_bInitDoneMsgShown)
			{
				SplashScreen.SetStatus(strMsg);
			}
		}

		private void startupMsg1(string strMsg)
		{
			if (!m_bInitDBDone || !m_bInitCGMgrDone || !m_bInitCGMgr2Done || Globals.IsClosing || !m_bInitDoneMsgShown)
			{
				SplashScreen.SetStatus1(strMsg);
			}
		}

		private void statusIPCmdMsg(string strMsg)
		{
			if (InvokeRequired)
			{
				BeginInvoke(new MethodInvoker(() => { statusIPCmdMsg(strMsg); }));
				return;
			}
			// The prefix is added only to non-empty text, so passing an empty string clears the
			// panel without leaving a bare "IPCmd: ".
			if (strMsg.Length > 0)
			{
				strMsg = "IPCmd: " + strMsg;
			}

			StatusIPCmdServer.Text = strMsg;
			StatusMain.Refresh();
		}

		private void statusTckNewsInfo(string strMsg)
		{
			if (InvokeRequired)
			{
				BeginInvoke(new MethodInvoker(() => { statusTckNewsInfo(strMsg); }));
				return;
			}

			LblTckNewsInfo.Text = strMsg;
			LblTckNewsInfo.Refresh();
		}

		private void statusTckBrkNewsInfo(string strMsg)
		{
			if (InvokeRequired)
			{
				BeginInvoke(new MethodInvoker(() => { statusTckBrkNewsInfo(strMsg); }));
				return;
			}

			LblTckBrkNewsInfo.Text = strMsg;
			LblTckBrkNewsInfo.Refresh();
		}

		private void setIPCmdSvrStatus(int nStatus)
		{
			if (InvokeRequired)
			{
				BeginInvoke(new MethodInvoker(() => { setIPCmdSvrStatus(nStatus); }));
				return;
			}

			// nStatus serves both as the image index and as the tooltip selector; a value outside
			// the four IPSTATUS constants still sets the image but leaves the tooltip empty.
			StatusIPCmdServer.ImageIndex = nStatus;

			string strToolTip = "";
			switch (nStatus)
			{
				case IPSTATUS_CONNECTED:		strToolTip = "Connected";				break;
				case IPSTATUS_DISCONNECTED:		strToolTip = "Not Connected";			break;
				case IPSTATUS_CMD_OK:		strToolTip = "IP Command successful";	break;
				case IPSTATUS_CMD_ERROR:		strToolTip = "IP Command is invalid";	break;
			}
			StatusIPCmdServer.ToolTipText = strToolTip;
			StatusMain.Refresh();
		}

		/// <summary>
		/// Returns true at the first visible tab whose LED is on, checking the rundowns, then the
		/// scene tab, then the listed ticker sub-scenes. Hidden tabs are ignored whatever their LED
		/// state, and ticker sub-scenes are skipped entirely while the ticker tab is hidden.
		/// </summary>
		private bool isAnyOutputOn()
		{
			if (Globals.TabRdn1Visible &&
				getLEDState(OutputSceneType.Rundown1))
			{
				return true;
			}

			if (Globals.TabRdn2Visible &&
				 getLEDState(OutputSceneType.Rundown2))
			{
				return true;
			}

			if (Globals.TabRdn3Visible && getLEDState(OutputSceneType.Rundown3))
			{
				return true;
			}

			if (Globals.TabRdn4Visible &&
				getLEDState(OutputSceneType.Rundown4))
			{
				return true;
			}

			if (Globals.TabScnVisible &&
				getLEDState(OutputSceneType.Scene))
			{
				return true;
			}

			if (Globals.TabTckVisible)
			{
				if (Globals.TabTckBackgroundVisible &&
					getLEDState(OutputSceneType.TckBackground))
				{
					return true;
				}

				if (Globals.TabTckTtlPartyVisible &&
					getLEDState(OutputSceneType.TckTtlParty))
				{
					return true;
				}

				if (Globals.TabTckBrkNewsVisible &&
					getLEDState(OutputSceneType.TckBrkNews))
				{
					return true;
				}

				if (Globals.TabTckNewsVisible &&
					getLEDState(OutputSceneType.TckNews))
				{
					return true;
				}

				if (Globals.TabTckRdgResultsVisible &&
					getLEDState(OutputSceneType.TckRdgResults))
				{
					return true;
				}

				if (Globals.TabTckBugVisible &&
					getLEDState(OutputSceneType.TckBug))
				{
					return true;
				}

				if (Globals.TabTckSponsorVisible &&
					getLEDState(OutputSceneType.TckSponsor))
				{
					return true;
				}

				if (Globals.TabTckTimerVisible &&
					getLEDState(OutputSceneType.TckTimer))
				{
					return true;
				}

				if (Globals.TabTckUtlPartyVisible &&
					getLEDState(OutputSceneType.TckUtlParty))
				{
					return true;
				}
			}
			return false;
		}

		private void setContestPlaylistCombo(RadDropDownList cboPlaylist, bool bInsertNone = false, string strDefItem = null)
		{
			// Working on a copy keeps the "<None>" entry out of Globals.LstContestPlaylists. The
			// list is stored in Tag so a combo index maps directly to a ContestPlaylist entry.
			List<ContestPlaylist> lstPlaylists = new List<ContestPlaylist>(Globals.LstContestPlaylists);
			if (bInsertNone)
			{
				lstPlaylists.Insert(0, new ContestPlaylist(0, "<None>"));
			}
			cboPlaylist.Tag = lstPlaylists;

			// The wanted selection is strDefItem when given, otherwise the combo's current text,
			// read before the items are cleared.
			string strSelected = strDefItem != null ? strDefItem : cboPlaylist.Text;
			
			cboPlaylist.BeginUpdate();
			cboPlaylist.Items.Clear();

			int nSel = -1;
			for (int n = 0; n < lstPlaylists.Count; n++)
			{
				cboPlaylist.Items.Add(lstPlaylists[n].name);

				if ((nSel < 0) && 
					!string.IsNullOrEmpty(strSelected) &&
					strSelected.Equals(lstPlaylists[n].name))
				{
					nSel = n;
				}
			}

			// The first exact name match wins. For example, with current text "B" and bInsertNone
			// set, the list is [<None>, A, B] and index 2 is selected. With no match the first
			// item is selected, and an empty list gives -1.
			cboPlaylist.SelectedIndex = (nSel < 0) && (cboPlaylist.Items.Count > 0) ? 0 : nSel;
			cboPlaylist.EndUpdate();
		}

		private void setEventCombo(RadDropDownList cboEvent, string strDefItem = null)
		{
			// Items hold display names built by EventInfo.MakeDisplayName, so the wanted text may
			// match either the display name or the raw event name.
			string strSelected = strDefItem != null ? strDefItem : cboEvent.Text;
			
			cboEvent.BeginUpdate();
			cboEvent.Items.Clear();

			int nSel = -1;
			for (int n = 0; n < Globals.LstEvents.Count; n++)
			{
				EventInfo info = Globals.LstEvents[n];
				string strName = EventInfo.MakeDisplayName(info);

				cboEvent.Items.Add(strName);

				if ((nSel < 0) && 
					!string.IsNullOrEmpty(strSelected))
				{
					if (strSelected.Equals(strName) ||
						info.name.Equals(strSelected))
					{
						nSel = n;
					}
				}
			}

			// With no text match, the selection falls back to the event whose ID equals the
			// current event's, then to index 0. An empty event list leaves the index at -1.
			if ((nSel < 0) && (Globals.LstEvents.Count > 0))
			{
				if (Globals.CurrentEvent != null)
				{
					nSel = Globals.LstEvents.FindIndex(e => {return e.ID == Globals.CurrentEvent.ID;});
					if (nSel < 0)
					{
						nSel = 0;
					}
				}
				else
				{
					nSel = 0;
				} 
			}
			cboEvent.SelectedIndex = nSel;
			cboEvent.EndUpdate();
		}

		private void fixElectionEvents()
		{
			if (!Globals.DbMgr.Inited)
			{
				return;
			}

			if (Globals.CurrentEvent != null)
			{
				EventInfo eventFixed = new EventInfo();
				eventFixed.ID = Globals.CurrentEvent.ID;
				eventFixed.name = Globals.CurrentEvent.name;
				eventFixed.date = Globals.CurrentEvent.date;
			}

			// Check if the Current Event date was removed due to the Selected Content Group having no results
			bool bNonePatchedEvent = false;
			// A current event whose non-empty date appears in no listed event is replaced by a
			// placeholder with ID 0, name "<None>" and an empty date, and the user is warned. The
			// empty date makes later calls skip this check; a current event with an empty date is
			// never replaced here.
			if ((Globals.CurrentEvent != null) && !string.IsNullOrEmpty(Globals.CurrentEvent.date))
			{
				int n = Globals.LstEvents.FindIndex((e) => {return e.date.Equals(Globals.CurrentEvent.date);});
				if (n < 0)
				{
					Globals.CurrentEvent = new EventInfo() { ID = 0, name = "<None>", date = "" };
					bNonePatchedEvent = true;
				}
			}

			if (bNonePatchedEvent)
			{
				RadMessageBox.Show("The Current Event has been removed since it isn't found in the list of available Events.\n\nPlease check the Election Settings before continuing.", this.Text, MessageBoxButtons.OK, RadMessageIcon.Exclamation);
			}
		}



		private void updateHubEventStatus()
		{
			// An ID below 1, which includes the ID 0 "<None>" placeholder, is shown as "<All
			// Events>".
			if ((Globals.CurrentEvent == null) || (Globals.CurrentEvent.ID < 1))
			{
				StatusLblEvent.Text = "Event: <All Events>";
			}
			else
			{
				StatusLblEvent.Text = "Event: " + EventInfo.MakeDisplayName(Globals.CurrentEvent);
			}

			if (string.IsNullOrEmpty(Globals.CurrentDate))
				StatusLblDate.Text = "Date: <All Dates>";
			else
				StatusLblDate.Text = "Date: " + Globals.CurrentDate;

			StatusLblHub.Text = "Content Group: " + (Globals.HubSelected != null ? Globals.HubSelected.name : "");

			StatusMain.Refresh();
		}

		private RadPageViewPage getTabPage(string strName)
		{
			// The lookup is a linear, case-sensitive name comparison over m_lstTabs; null means no
			// tab with that name.
			for (int n = 0; n < m_lstTabs.Count; n++)
			{
				if (m_lstTabs[n].Name == strName)
				{
					return m_lstTabs[n];
				}
			}
			return null;
		}

		private void flushHeadshotCache(bool bSilent)
		{
			string strFolderBase = Globals.HeadshotsFolderDB;
			int nRemovedFiles = 0, nSkipped = 0;
			// Only files directly in the cache folder and in its immediate subfolders are deleted;
			// deeper levels and the folders themselves are kept. A missing or empty folder path
			// leaves both counters at zero.
			if (!string.IsNullOrEmpty(strFolderBase) && Directory.Exists(strFolderBase))
			{
				DirectoryInfo dirInfo = new DirectoryInfo(strFolderBase);
				DirectoryInfo[] dirs = dirInfo.GetDirectories();

				FileInfo[] fileInfo = dirInfo.GetFiles();
				// A file that cannot be deleted is counted as skipped instead of stopping the
				// flush.
				foreach (FileInfo info in fileInfo)
				{
					try
					{
						info.Delete(); nRemovedFiles++;
					}
					catch
					{
						nSkipped++;
					}
				}

				if (dirs.Length > 0)
				{
					foreach (DirectoryInfo dir in dirs)
					{
						FileInfo[] subFiles = dir.GetFiles();
						foreach (FileInfo info in subFiles)
						{
							try
							{
								info.Delete(); nRemovedFiles++;
							}
							catch
							{
								nSkipped++;
							}
						}
					}
				}
			}

			if (!bSilent)
			{
				// Any skipped file takes precedence over the removed count, so 10 removed and 1
				// skipped still reports an incomplete flush. Zero removed and zero skipped reports
				// an empty cache.
				if (nSkipped > 0)
				{
					RadMessageBox.Show("Unable to flush all cached headshots. Some headshots still might be in use.", "Flush Headshots Cache", MessageBoxButtons.OK, RadMessageIcon.Info);
				}
				else if (nRemovedFiles < 1)
				{
					RadMessageBox.Show("No headshots found in cache", "Flush Headshots Cache", MessageBoxButtons.OK, RadMessageIcon.Info);
				}
				else
				{
					RadMessageBox.Show("Flushed all cached Headshots", "Flush Headshots Cache", MessageBoxButtons.OK, RadMessageIcon.Info);
				}
			}
		}

		private void setupHeadshotCache()
		{
			// The base folder is the default, so any early return below leaves headshots cached
			// directly in the base folder.
			Globals.HeadshotsFolderDB = Globals.HeadshotsFolder;
			string strDBName = Globals.DatabaseName;
			// With an empty database name, no folders are created and the base folder is used as
			// is.
			if (strDBName.Length > 0)
			{
				string strSubFolder = Globals.HeadshotsFolder;
				if (!Directory.Exists(strSubFolder))
				{
					try
					{
						Directory.CreateDirectory (strSubFolder);
					}
					catch (Exception exc)
					{
						BLSoft.ErrorLog.LogError("Unable to create Headshots Cache folder. Reason: " + exc.Message);
						return;
					}
				}

				(strSubFolder) = Path.Combine(strSubFolder, strDBName);
				if (!Directory.Exists(strSubFolder))
				{
					try
					{
						Directory.CreateDirectory (strSubFolder);
					}
					catch (Exception exc)
					{
						ErrorLog.LogError("Unable to create Headshots Cache folder for '" + strDBName + "'. Reason: " + exc.Message);
						return;
					}
				}
				Globals.HeadshotsFolderDB = Globals.AppendPathSepChar(strSubFolder);
			}
		}

		private void setupLiveThumbnails()
		{
			// The folder is created only when live thumbnails are enabled; a creation failure is
			// logged and nothing else changes.
			if (!Globals.EnableLiveThumbnails)
			{
				return;
			}

			if (!Directory.Exists(Globals.LiveThumbFolder))
			{
				try
				{
					Directory.CreateDirectory (Globals.LiveThumbFolder);
				}
				catch(Exception exc)
				{
					ErrorLog.LogError("Unable to Live Thumbnails folder. Reason: " + exc.Message);
					return;
				}
			}
		}

		private void cleanUpLiveThumbnails()
		{
			DirectoryInfo dirInfo = new DirectoryInfo(Globals.LiveThumbFolder);
			if (!dirInfo.Exists)
			{
				return;
			}

			// Only .jpg files are considered; one last written 60 minutes or more ago is deleted.
			// For example, a file written 59.5 minutes ago is kept until a later pass, and a
			// failed delete is ignored.
			FileInfo[] fileInfo = dirInfo.GetFiles("*.jpg");
			if (fileInfo.Length > 0)
			{
				foreach (FileInfo info in fileInfo)
				{
					TimeSpan tm = new TimeSpan(DateTime.Now.Ticks - info.LastWriteTime.Ticks);
					if (tm.TotalMinutes >= 60.0)
					{
						try
						{
							info.Delete();			
						}
						catch
						{
						}
					}
				}
			}
		}

		private void enableLiveThumbnailTimer(bool bStart, bool bQuickStart = false)
		{
			// Make sure one of the Rundown tabs is visible
			bool bOk = false;
			if (bStart)
			{
				// The timer restarts only when bStart is set and at least one of the four playlist
				// tabs is visible; otherwise it is stopped.
				for (int n = 0; n < 4; n++)
				{
					if (Globals.IsPlsTabVisible(n))
					{
						bOk = true;
						break;
					}
				}
			}

			if (bOk)
			{
				m_nPlsRenderTabList = -1;			// Force complete refresh

				// The timer is stopped before the interval changes so the new interval counts from
				// this call.
				TmrPlsLiveThumbnail.Stop();
				if (bQuickStart)
				{
					TmrPlsLiveThumbnail.Interval = 1000;
				}
				else
				{
					// The long interval is used only when the current interval already exceeds 10
					// seconds. For example, a 1000 ms interval stays 1000, while 300000 with
					// LiveThumbnailMins = 5 becomes 300000.
					TmrPlsLiveThumbnail.Interval = TmrPlsLiveThumbnail.Interval > 10000 ? Globals.LiveThumbnailMins * 60000 : 1000;
				}
				TmrPlsLiveThumbnail.Start();
			}
			else
			{
				TmrPlsLiveThumbnail.Stop();
			}
		}

		private Keys getBaseHotKey(string strHotKey)
		{
			// Only the suffix is matched, case-insensitively, and the Ctrl prefix is handled by
			// the caller. For example, "Ctrl+Numpad+" gives Keys.Add, "Enter" gives Keys.Enter,
			// and any other string gives Keys.None.
			if (strHotKey.EndsWith("Numpad+", StringComparison.OrdinalIgnoreCase))
			{
				return Keys.Add;
			}

			if (strHotKey.EndsWith("Numpad-", StringComparison.OrdinalIgnoreCase))
			{
				return Keys.Subtract;
			}

			if (strHotKey.EndsWith("Numpad/", StringComparison.OrdinalIgnoreCase))
			{
				return Keys.Divide;
			}

			if (strHotKey.EndsWith("Numpad*", StringComparison.OrdinalIgnoreCase))
			{
				return Keys.Multiply;
			}

			if (strHotKey.EndsWith("Numpad.", StringComparison.OrdinalIgnoreCase))
			{
				return Keys.Decimal;
			}

			if (strHotKey.EndsWith("Enter", StringComparison.OrdinalIgnoreCase))
			{
				return Keys.Enter;
			}
			return Keys.None;
		}

		private void setupPlsHotKeys()
		{
			// The six arrays are parallel by playlist index 0–3, so each label is positioned
			// against the button at the same index.
			RadLabel[] aTakeLbls = {LblPls1Take, LblPls2Take, LblPls3Take, LblPls4Take};
			RadButton[] aTakeBtns = {BtnPls1Take, BtnPls2Take, BtnPls3Take, BtnPls4Take};
			RadLabel[] aClearLbls = {LblPls1Clear, LblPls2Clear, LblPls3Clear, LblPls4Clear};
			RadButton[] aClearBtns = {BtnPls1Clear, BtnPls2Clear, BtnPls3Clear, BtnPls4Clear};
			RadLabel[] aCueLbls = {LblPls1Cue, LblPls2Cue, LblPls3Cue, LblPls4Cue};
			RadButton[] aCueBtns = {BtnPls1Cue, BtnPls2Cue, BtnPls3Cue, BtnPls4Cue};

			// Setup "Take" Playlist Hotkeys
			string strHotKey = Globals.PlaylistTakeHotKey;
			// A hotkey string that starts with "Ctrl", in any case, sets the Control flag, and
			// getBaseHotKey reads the base key from its suffix.
			Globals.PlaylistTakeKeyUseControl = strHotKey.StartsWith("Ctrl", StringComparison.OrdinalIgnoreCase);
			Globals.PlaylistTakeBaseHotKey = getBaseHotKey(strHotKey);
			for (int n = 0; n < aTakeLbls.Length; n++)
			{
				aTakeLbls[n].Text = strHotKey;
				// The label is centred over its button: left = button left + (button width − label
				// width) / 2, so a 40-wide label over an 80-wide button at 100 gets left 120.
				aTakeLbls[n].Left = aTakeBtns[n].Left + (aTakeBtns[n].Width - aTakeLbls[n].Width) / 2;
			}

			// Setup "Hide" Playlist Hotkeys
			strHotKey = Globals.PlaylistHideHotKey;
			// The hide and cue keys below follow the same steps as take: Control flag from the
			// prefix, base key from the suffix, the raw string as label text, and the label
			// centred over its button.
			Globals.PlaylistHideKeyUseControl = strHotKey.StartsWith("Ctrl", StringComparison.OrdinalIgnoreCase);
			Globals.PlaylistHideBaseHotKey = getBaseHotKey(strHotKey);
			for (int n = 0; n < aClearLbls.Length; n++)
			{
				aClearLbls[n].Text = strHotKey;
				aClearLbls[n].Left = aClearBtns[n].Left + (aClearBtns[n].Width - aClearLbls[n].Width) / 2;
			}

			// Setup "Cue Next" Playlist Hotkeys
			strHotKey = Globals.PlaylistCueHotKey;
			Globals.PlaylistCueKeyUseControl = strHotKey.StartsWith("Ctrl", StringComparison.OrdinalIgnoreCase);
			Globals.PlaylistCueBaseHotKey = getBaseHotKey(strHotKey);
			for (int n = 0; n < aCueLbls.Length; n++)
			{
				aCueLbls[n].Text = strHotKey;
				aCueLbls[n].Left = aCueBtns[n].Left + (aCueBtns[n].Width - aCueLbls[n].Width) / 2;
			}
		}
	}
}
