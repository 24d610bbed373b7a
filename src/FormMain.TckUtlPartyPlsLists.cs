/*
 * Drives the party ticker output through a cue, show and hide cycle, and keeps each rundown tab's
 * bin, playlist and row-height lists in step with the database and the grids. showTckUtlPartyAsync
 * builds a PlaylistItem, marks it cueing and sends the cue command. cueTckUtlParty refreshes the
 * scene data, marks it cued and sends the continue command. showTckUtlPartyCont then shows it on
 * the UI thread, advances the choice index and restarts the rotation timer. Each stage reads the
 * scene's cancel flag, which hideTckUtlParty sets, and the pending items and
 * m_objTckUtlPartyPlayInfo are shared between these stages. The combo handlers mostly restart
 * per-tab timers so that bursts of selection or typing collapse into one reload, and
 * m_bPlsCboTextSelfChanged keeps the code's own text changes from re-entering the text handlers.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Timer = System.Windows.Forms.Timer;
using Chameleon;
using Chameleon.API;
using BLSoft;
using SocketMessaging;
using MySql.Data.MySqlClient;
using ReaderUtils;
using System.CodeDom;
using System.Linq.Expressions;
using Newtonsoft.Json;
using Telerik.WinControls.UI;
using Telerik.WinControls;
using System.ComponentModel;

namespace ElectionsPlayer
{
	public partial class FormMain : Telerik.WinControls.UI.RadForm
	{
        /// <summary>
        /// Returns true only when the refresh succeeds and the scene tag for the item's side
        /// (preview or program) exists, after marking the item cued and sending the continue
        /// command. The cancel flag is tested both before and after the data refresh, so a cancel
        /// raised while the refresh runs still stops the cue.
        /// </summary>
        private bool cueTckBrkNews(PlaylistItem objTckItem)
        {
			if (objTckItem != null && objTckItem.scene != null)
			{
				if (objTckItem.scene.cancel)
				{
                    cancelCueTckBrkNewsItem(objTckItem);
					return false;
				}

                if (refreshTckBrkNewsData(objTckItem.scene, objTckItem.scene.isPreview))
				{
					if (objTckItem.scene.cancel)
					{
                        cancelCueTckBrkNewsItem(objTckItem);
						return false;
					}

					// Preview items use PvwSceneTag and program items use SceneTag, so one board
					// can hold separate data for each side.
					if (objTckItem.scene.isPreview ? objTckItem.scene.PvwSceneTag != null : objTckItem.scene.SceneTag != null)
					{
                        BLCgSceneAutoData objCgSceneAutoData = objTckItem.scene.isPreview ? objTckItem.scene.PvwSceneTag as BLCgSceneAutoData : objTckItem.scene.SceneTag as BLCgSceneAutoData;
                        if (Globals.DebugLog)
                        {
                            ErrorLog.LogDebug(String.Format("Cue TckBrkNews Item [{0}] Preview={1}", objTckItem.scene.name, objTckItem.scene.isPreview));
                        }
                        objCgSceneAutoData.IsCued = true;
                        setBoardCued(objTckItem.scene, PlayStatus.Cued);
						// Only the program side drives the LED. If the item already held by the
						// show button is on air, the LED shows CuedAndOnAir so both states are
						// visible.
						if (!objTckItem.scene.isPreview)
						{
							PlayStatus playStatus = PlayStatus.Cued;
							if (BtnTckBrkNewsShow.Tag != null)
							{
								PlaylistItem curItem = BtnTckBrkNewsShow.Tag as PlaylistItem;
								PlayStatus itemPlayStatus = getStatusCodeFromBoard(curItem.scene);
								if (isStatusOnAir(itemPlayStatus))
								{
									playStatus = PlayStatus.CuedAndOnAir;
								}
							}
							setLEDState(objTckItem.scene.outputType, playStatus);
						}
						Globals.XPrCmdEng.SendXPrCmd(XPrCmdType.ShowTckBrkNewsCont, new object[] { objTckItem });
						return true;
					}
				}
			}

            // Reached for a null item or scene, a failed refresh, or a missing scene tag.
            Globals.XPr3CmdEng.SendXPrCmd(XPrCmdType.CancelCueTckBrkNewsItem, new object[] { objTckItem, true });  // cancel cueing
			return false;
		}

        /// <summary>
        /// A preview call does nothing. A program call empties the info list and sets the index to
        /// -1, meaning no current entry.
        /// </summary>
        private void clearTckBrkNewsData(bool bPreview)
        {
            if (!bPreview)
            {
                m_lstTckBrkNewsInfo.Clear();
                m_nTckBrkNewsNdx = -1;
                statusTckBrkNewsInfo("");
            }
        }

        /// <summary>
        /// Returns false when preview is requested but disabled, or when no scene is chosen. A true
        /// result means only that the cue command was sent, not that anything is on air. The
        /// program rotation timer is stopped first; showTckUtlPartyCont starts it again after a
        /// successful show.
        /// </summary>
        private bool showTckUtlPartyAsync(bool bPreview)
        {
			if (!bPreview)
			{
                TmrTckUtlPartyTimer.Stop();
			}
            if (!Globals.EnablePreview && bPreview) // preview not enabled
            {
                return false;
            }
			Board curScene = getBoardFromCombo(CboTckUtlPartyScene, true, OutputSceneType.TckUtlParty);
			if (curScene == null)
			{
				return false;
			}
            // set the preview flag
            curScene.isPreview = bPreview;
            // refreshTckUtlPartyData later copies this sort type from the board into the
            // PlayoutInfo it builds.
            curScene.resultsSortType = Globals.TckUtlPartyResultsSortType;

            PlaylistItem objCueItem = new PlaylistItem { scene = curScene };
            if (Globals.DebugLog)
            {
                ErrorLog.LogDebug(String.Format("ShowTckUtlPartyAsync: OnAir Item [{0}:{1}] Preview={2} Cancel={3}",
                    objCueItem.scene.ID, objCueItem.scene.name, objCueItem.scene.isPreview, objCueItem.scene.cancel));
            }
			// The pending item is kept per side so hideTckUtlParty can flag it cancelled while the
			// cue is in flight. showTckUtlPartyCont clears it again.
			if (!bPreview)
			{
                m_objTckUtlPartyCurAsyncItem = objCueItem;
			}
            else
            {
                m_objTckUtlPartyCurPvwAsyncItem = objCueItem;
            }
            setBoardCued(curScene, PlayStatus.Cueing);
            PlayStatus status = PlayStatus.Cueing;
            // Same LED rule as the cued state: CueingAndOnAir when the show button's item is still
            // on air.
            if (!bPreview)
            {
                PlaylistItem curItem = (PlaylistItem)BtnTckUtlPartyShow.Tag;
                if (curItem != null)
                {
                    PlayStatus itemPlayStatus = getStatusCodeFromBoard(curItem.scene);
                    if (isStatusOnAir(itemPlayStatus)) // - board on air
                    {
                        status = PlayStatus.CueingAndOnAir;
                    }
                }
                setLEDState(curScene.outputType, status);
            }
            // do the cue
			Globals.XPr3CmdEng.SendXPrCmd(XPrCmdType.CueTckUtlPartyItem, new object[]{ objCueItem });
            return true;
        }
        /// <summary>
        /// May be called off the UI thread, so it re-posts itself through BeginInvoke before
        /// touching any control. The pending item slot is cleared before the cancel test, so a
        /// cancelled item still frees its slot.
        /// </summary>
        private void showTckUtlPartyCont(PlaylistItem objTckItem)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(() => { showTckUtlPartyCont(objTckItem); }));
                return;
            }

            if (objTckItem != null)
            {
                bool isPreview = objTckItem.scene.isPreview;
                if (Globals.DebugLog)
                {
                    ErrorLog.LogDebug(string.Format("ShowTckUtlPartyCont: Start - [{0}:{1}] Preview={2} Cancel={3}",
                        objTckItem.scene.ID, objTckItem.scene.name, isPreview, objTckItem.scene.cancel));
                }
                if (!isPreview)
                {
                    m_objTckUtlPartyCurAsyncItem = null;
                }
                else m_objTckUtlPartyCurPvwAsyncItem = null;
                if (objTckItem.scene.cancel)
                {
                    cancelCueTckUtlPartyItem(objTckItem);
                    return;
                }
                RadButton btn = isPreview ? BtnTckUtlPartyClear : BtnTckUtlPartyShow;
                
                // are we doing the auto show? if so, do it here
                if (!isPreview && Globals.TckBkgAutoShow && BtnTckBkgShow.Tag == null)
                {
                    // show the background.
                    BtnTckBkgShow_Click(null, null);
                }

                // handle NoUpdate
                bool noUpdate = false;

                // When a board already sits on the button, hideOutputItemIfNotUseUpdate decides
                // whether this play replaces it. In that case the old board is hidden through its
                // CG manager first. With no CG manager the method returns here, so nothing is
                // shown and the timer stays stopped.
                if (btn.Tag is PlaylistItem curItem)
                {
                    noUpdate = hideOutputItemIfNotUseUpdate(btn, isPreview, curItem, objTckItem, ChkTckUtlPartyUseUpdate, false);
                    if (noUpdate)
                    {
                        WebCG objCgMgr = getCGMgr(curItem.scene.outputType, curItem.scene.isPreview, false);
                        if (objCgMgr == null)
                        {
                            return;
                        }
                        // Hides board and starts the hide interval if there is one
                        objCgMgr.HideBoard(curItem.scene, isPreview, true);
                        if (Globals.IsSceneFmtXPression)
                        {
                            noUpdate = false; // XPression doesn't support "noupdate"
                        }
                    }
                }

                // show item
                // This shows the board, and adds it to the board list if it wasn't already there.
                // It also addes it to the screenboard list if it's a new run (i.e. not an update or noupdate mode)
                showOutputItem(btn, objTckItem.scene, null, isPreview, noUpdate);

                // update the choice index for the next play.
                updateTckUtlPartyChoiceIndex(objTckItem.scene);

                // set up the timer (if this is the on-air board)
                if (!isPreview)
                {
                    // The up-down value is in seconds and the interval in milliseconds: a value of
                    // 7.5 gives 7500.
                    Globals.TckUtlPartyTimer = (double)UpdTckUtlPartyTimer.Value;
                    TmrTckUtlPartyTimer.Interval = (int)(Globals.TckUtlPartyTimer * 1000.0);
                    TmrTckUtlPartyTimer.Start();
                }
                if (Globals.DebugLog)
                {
                    ErrorLog.LogDebug(string.Format("ShowTckUtlPartyCont: Done - [{0}:{1}] Preview={2} Cancel={3}",
                        objTckItem.scene.ID, objTckItem.scene.name, objTckItem.scene.isPreview, objTckItem.scene.cancel));
                }
            }
        }
        /// <summary>
        /// Cancels both the pending cue and the item on air for the given side, then hides the
        /// output. The first block only writes debug lines describing what is about to be hidden.
        /// </summary>
        private void hideTckUtlParty(bool bPreview)
        {
            if (Globals.DebugLog)
            {
                PlaylistItem curItem = bPreview ? m_objTckUtlPartyCurPvwAsyncItem : m_objTckUtlPartyCurAsyncItem;
                if (curItem != null)
                {
                    ErrorLog.LogDebug(string.Format("HideTckUtlParty: Start - Cue Item [{0}:{1}] Preview={2} Cancel={3}",
                        curItem.scene.ID, curItem.scene.name, curItem.scene.isPreview, curItem.scene.cancel));
                }
                RadButton btn = bPreview ? BtnTckUtlPartyClear : BtnTckUtlPartyShow;
                if (btn.Tag != null)
                {
                    PlaylistItem onairItem = btn.Tag as PlaylistItem;
                    ErrorLog.LogDebug(string.Format("HideTckUtlParty: Start - OnAir Item [{0}:{1}] Preview={2} Cancel={3}",
                       onairItem.ID, onairItem.scene.name, onairItem.scene.isPreview, onairItem.scene.cancel));
                }
                else if (curItem == null)
                {
                    ErrorLog.LogDebug(string.Format("HideTckUtlParty: Start"));
                }
            }
            // Setting cancel on the pending item makes cueTckUtlParty or showTckUtlPartyCont drop
            // it at their next cancel test. The slot is then cleared so a later hide finds nothing
            // pending.
            if (!bPreview)
			{
				TmrTckUtlPartyTimer.Stop();
				if (m_objTckUtlPartyCurAsyncItem != null)
				{
					m_objTckUtlPartyCurAsyncItem.scene.cancel = true;
                    m_objTckUtlPartyCurAsyncItem = null;
                }
			}
            else if (m_objTckUtlPartyCurPvwAsyncItem != null)
            {
                m_objTckUtlPartyCurPvwAsyncItem.scene.cancel = true;
                m_objTckUtlPartyCurPvwAsyncItem = null;
            }
            RadButton curBtn = bPreview ? BtnTckUtlPartyClear : BtnTckUtlPartyShow;
            // The item already on air is flagged too, so any work still holding that scene sees it
            // as cancelled.
            if (curBtn.Tag != null)
            {
                PlaylistItem curItem = curBtn.Tag as PlaylistItem;
                curItem.scene.cancel = true;
            }

            hideOutputItem(curBtn, bPreview);
            // Dropping the program play info makes the next refresh build a fresh PlayoutInfo
            // instead of continuing the old rotation order.
            if (!bPreview)
            {
                m_objTckUtlPartyPlayInfo = null;
            }
            if (Globals.DebugLog)
            {
                ErrorLog.LogDebug(string.Format("HideTckUtlParty: Done"));
            }
        }
        /// <summary>
        /// Acts only when the program show button holds no item. The board is put into the CG
        /// manager's dictionary in hide mode, and HideBoard runs only if that add reports success.
        /// </summary>
        private void hideTckUtlPartyDelayed(PlaylistItem objItem)
        {
            if (BtnTckUtlPartyShow.Tag == null)
            {
                OutputSceneType outType = OutputSceneType.TckUtlParty;
                WebCG objCgMgr = getCGMgr(outType, false, false);
                if (objCgMgr == null)
                {
                    return;
                }
                // set the board to display mode hide and add it to the display list
                if (objCgMgr.AddBoardToDict(outType, objItem.scene, false, true, false))
                {
                    // hide the board
                    objCgMgr.HideBoard(objItem.scene, false, false, false);
                }
            }
        }
        /// <summary>
        /// Returns false only when fillSceneTags yields no data. Non-party boards return true with
        /// no further update. The playlist or event comes from whichever radio button is checked;
        /// with neither checked, both stay null.
        /// </summary>
        private bool refreshTckUtlPartyData(Board objBoard, bool bPreview)
        {
            BLCgSceneAutoData cgData = fillSceneTags(objBoard, bPreview, true);
            if (cgData == null)
            {
                return false;
            }
            List<Caption> lstCaps = getCaptionsListFromBoard(objBoard);
            if (Board.IsTypeParty(objBoard))
            {
                BLCgSceneParty cgParty = (BLCgSceneParty)cgData;
                ContestPlaylist objCntPls = null;
                EventInfo objEvt = null;
                if (RdoTckUtlPartyPlaylist.IsChecked)
                {
                    objCntPls = getCboContestPlaylist(CboTckUtlPartyPlaylist);
                }
                else if (RdoTckUtlPartyEvent.IsChecked)
                {
                    objEvt = getCboEvent(CboTckUtlPartyEvent);
                }
                PlayoutInfo objPlayInfo = null;
                // Only the program side reuses the stored PlayoutInfo, and only while
                // isPlsPlayoutInfoSame finds the selections unchanged, so the rotation continues
                // in the same order. Preview always gets a new one that is never stored.
                if (!bPreview && m_objTckUtlPartyPlayInfo != null) // we can keep the same list order
                {
                    objPlayInfo = m_objTckUtlPartyPlayInfo;
                    if (objPlayInfo != null)
                    {
                        // check if contests & playlist & event are all the same
                        // need to do our own due to generic lists
                        PlaylistItem objTmpItem = new PlaylistItem
                        {
                            scene = objBoard,
                            contestPlaylist = objCntPls,
                            eventID = objEvt?.ID ?? 0,
                            maxChoiceCount = Globals.GetMaxChoiceCount(Globals.TckUtlPartyShowPartiesType, Globals.TckUtlPartyShowMaxParty)
                        };
                        if (!isPlsPlayoutInfoSame(objTmpItem, objPlayInfo))
                        {
                            objPlayInfo = null;
                        }
                    }
                }
                if (objPlayInfo == null)
                {
                    objPlayInfo = new PlayoutInfo
                    {
                        Event = objEvt,
                        ContestPlaylist = objCntPls,
                        Contests = m_lstTckUtlPartyContest,
                        Parties = m_lstTckUtlPartyParties
                    };
                }
                objPlayInfo.Board = objBoard;
                objPlayInfo.ResSortType = objBoard.resultsSortType;
                // The tag count is one more than the highest tag index: a MaxPartyTagIndex of 5
                // gives 6 tags.
                objPlayInfo.MaxChoiceCount = Globals.GetMaxChoiceCount(Globals.TckUtlPartyShowPartiesType, Globals.TckUtlPartyShowMaxParty);
                objPlayInfo.MaxPartyTags = cgParty.MaxPartyTagIndex + 1;
                if (!bPreview)
                {
                    m_objTckUtlPartyPlayInfo = objPlayInfo;
                }
                cgParty.UpdateSceneData(objPlayInfo, lstCaps);
            }
            return true;
        }

        /// <summary>
        /// Clears the onair, cued and cueing flags. For program output it resets the LED to OnAir
        /// if the show button's item is still on air, otherwise to None, and re-enables the show
        /// button. cancelCuedBoard receives the inverse of bFromError.
        /// </summary>
        private void cancelCueTckUtlPartyItem(PlaylistItem objTckItem, bool bFromError = false)
        {
            if (Globals.DebugLog)
            {
                ErrorLog.LogDebug(string.Format("Cue TckUtlParty Item [{0}:{1}] Preview={2} - {3}", 
                    objTckItem.scene.ID, objTckItem.scene.name, objTckItem.scene.isPreview, bFromError ? "failed" : "cancelled"));
            }
            objTckItem.scene.onair = objTckItem.scene.cued = objTckItem.scene.cueing = false;
            if (!objTckItem.scene.isPreview)
            {
                PlayStatus pls = PlayStatus.None;
                if (BtnTckUtlPartyShow.Tag != null)
                {
                    PlaylistItem curItem = BtnTckUtlPartyShow.Tag as PlaylistItem;
                    PlayStatus itemPlayStatus = getStatusCodeFromBoard(curItem.scene);
                    if (isStatusOnAir(itemPlayStatus))
                    {
                        pls = PlayStatus.OnAir;
                    }
                }
                setLEDState(objTckItem.scene.outputType, pls);
                enableTckUtlPartyShowBtn(); // just in case CGM is allowed for override
            }
            cancelCuedBoard(objTckItem, !bFromError);
        }
        /// <summary>
        /// Marshals to the UI thread, since it can be reached from the cancel path.
        /// </summary>
        private void enableTckUtlPartyShowBtn()
        {
			if (InvokeRequired)
			{
                BeginInvoke(new MethodInvoker(() => { enableTckUtlPartyShowBtn(); }));
				return;
			}

            BtnTckUtlPartyShow.Enabled = true;
        }
        /// <summary>
        /// Same sequence as cueTckBrkNews, but it refreshes party data and sends
        /// ShowTckUtlPartyCont. On any failure it sends the cancel command instead.
        /// </summary>
        private bool cueTckUtlParty(PlaylistItem objTckItem)
        {
            if (objTckItem != null && objTckItem.scene != null)
            {
                if (objTckItem.scene.cancel)
                {
                    cancelCueTckUtlPartyItem(objTckItem);
                    return false;
                }

                if (refreshTckUtlPartyData(objTckItem.scene, objTckItem.scene.isPreview))
                {
                    if (objTckItem.scene.cancel)
                    {
                        cancelCueTckUtlPartyItem(objTckItem);
                        return false;
                    }

                    if (objTckItem.scene.isPreview ? objTckItem.scene.PvwSceneTag != null : objTckItem.scene.SceneTag != null)
                    {
                        BLCgSceneAutoData objCgSceneAutoData = objTckItem.scene.isPreview ? objTckItem.scene.PvwSceneTag as BLCgSceneAutoData : objTckItem.scene.SceneTag as BLCgSceneAutoData;
                        if (Globals.DebugLog)
                        {
                            ErrorLog.LogDebug(String.Format("Cue TckUtlParty Item [{0}] Preview={1}", objTckItem.scene.name, objTckItem.scene.isPreview));
                        }
                        objCgSceneAutoData.IsCued = true;
                        setBoardCued(objTckItem.scene, PlayStatus.Cued);
                        if (!objTckItem.scene.isPreview)
                        {
                            PlayStatus playStatus = PlayStatus.Cued;
                            if (BtnTckUtlPartyShow.Tag != null)
                            {
                                PlaylistItem curItem = BtnTckUtlPartyShow.Tag as PlaylistItem;
                                PlayStatus itemPlayStatus = getStatusCodeFromBoard(curItem.scene);
                                if (isStatusOnAir(itemPlayStatus))
                                {
                                    playStatus = PlayStatus.CuedAndOnAir;
                                }
                            }
                            setLEDState(objTckItem.scene.outputType, playStatus);
                        }
                        Globals.XPrCmdEng.SendXPrCmd(XPrCmdType.ShowTckUtlPartyCont, new object[] { objTckItem });
                        return true;
                    }
                }
            }

            Globals.XPr3CmdEng.SendXPrCmd(XPrCmdType.CancelCueTckUtlPartyItem, new object[] { objTckItem, true });  // cancel cueing
            return false;
        }

        /// <summary>
        /// Moves ChoiceIndex forward by one page and wraps it to 0 at the limit from
        /// getPlsSameItemChoiceLimit. It returns false on a wrap unless bLoop is set, and also when
        /// there is no play info. Example: with 4 party tags and a limit of 10, the index goes 0,
        /// 4, 8, then 12, which is at least 10, so it resets to 0 and returns false.
        /// </summary>
        private bool updateTckUtlPartyChoiceIndex(Board objBoard, bool bLoop = false)
        {
            if (m_objTckUtlPartyPlayInfo == null)
            {
                return false;
            }
            bool bRVal = true;
            bool bIsParty = Board.IsTypeParty(objBoard);
            int maxItems = 0;
            if (bIsParty)
            {
                // The item total comes from the loaded party or candidate list when there is one;
                // otherwise it falls back to the tag or candidate count on the board.
                maxItems = m_objTckUtlPartyPlayInfo.Parties != null ? m_objTckUtlPartyPlayInfo.Parties.Count : m_objTckUtlPartyPlayInfo.MaxPartyTags;
            }
            else
            {
                maxItems = m_objTckUtlPartyPlayInfo.Candidates != null ? m_objTckUtlPartyPlayInfo.Candidates.Count : objBoard.candidates;
            }
            m_objTckUtlPartyPlayInfo.MaxChoiceCount = Globals.GetMaxChoiceCount(Globals.TckUtlPartyShowPartiesType, Globals.TckUtlPartyShowMaxParty);
            int choiceCount = bIsParty ? m_objTckUtlPartyPlayInfo.MaxPartyTags : objBoard.candidates;
            int cnt = getPlsSameItemChoiceLimit(m_objTckUtlPartyPlayInfo.MaxChoiceCount, choiceCount, maxItems);
            m_objTckUtlPartyPlayInfo.ChoiceIndex += choiceCount;
            if (m_objTckUtlPartyPlayInfo.ChoiceIndex >= cnt) 
            {
                m_objTckUtlPartyPlayInfo.ChoiceIndex = 0;
                if (!bLoop)
                {
                    bRVal = false;
                }
            }
            return bRVal;
        }

        /// <summary>
        /// Stops the tab's auto-update and text timers so pending typing cannot override this
        /// selection. During initialisation the reload runs at once; otherwise the selection timer
        /// is stopped and started again, which restarts its countdown so rapid changes cause a
        /// single reload.
        /// </summary>
        private void CboPlsListBin_SelectedIndexChanged(object sender, Telerik.WinControls.UI.Data.PositionChangedEventArgs e)
        {
            RadDropDownList objCbo = sender as RadDropDownList;
            if (isWeirdCboSelNdxChangedEvent(objCbo, e))
            {
                return;
            }
            int nPlsTabNdx = findCboPlsListBinIndex(objCbo);
            if (nPlsTabNdx < 0) return;

            m_atmrPlsAutoUpdList[nPlsTabNdx].Stop();
            m_atmrPlsListBinTextChanged[nPlsTabNdx].Stop();
            m_atmrPlsListIDTextChanged[nPlsTabNdx].Stop();
            if (m_bIniting)
            {
                selChangePlsListBin(nPlsTabNdx);
            }
            else
            {
                m_atmrPlsListBinSelChange[nPlsTabNdx].Stop();
                m_atmrPlsListBinSelChange[nPlsTabNdx].Start();
            }
        }
        /// <summary>
        /// Aligns the selection with the typed text, loads the chosen bin's playlists from the
        /// database, refills the playlist combo and reselects its playlist. Exceptions are logged,
        /// and the auto-update timer is restarted afterwards when its checkbox is set.
        /// </summary>
        private void selChangePlsListBin(int nPlsTabNdx)
        {
            if (nPlsTabNdx < 0) return;
            RadDropDownList objCbo = m_acboPlsBin[nPlsTabNdx];
            if (Globals.DebugLog)
            {
                ErrorLog.LogDebug(String.Format("CboPlsListBin[{0}] SelectionChanged: [{1}:'{2}']", nPlsTabNdx, objCbo.SelectedIndex, objCbo.Text));
            }
            try
            {
                PlaylistBin objBin = null;
                int nSelNdx = objCbo.SelectedIndex;
                // Works on the text only when the combo has text but no selection, or the
                // selection indexes a known bin. In any other case objBin stays null and the
                // playlists are loaded with no bin.
                if ((nSelNdx < 0 && objCbo.Text.Length > 0) || (nSelNdx >= 0 && nSelNdx < Globals.LstPlaylistBins.Count))
                {
                    int nTmpNdx = objCbo.Items.IndexOf(objCbo.Text);
                    // The text names a different item, so that item is selected and the method
                    // returns. The resulting selection change is handled separately rather than
                    // continuing with stale values.
                    if (nTmpNdx != nSelNdx && nTmpNdx >= 0)
                    {
                        nSelNdx = nTmpNdx;
                        objCbo.SelectedIndex = nTmpNdx;
                        return;
                    }
                    else if (nSelNdx < 0)
                    {
                        // Text that matches no item is cleared, leaving no bin selected.
                        objCbo.SelectedIndex = nSelNdx;
                        objCbo.Text = "";
                    }
                    else objBin = Globals.LstPlaylistBins[nSelNdx];
                }
                string sInfo = objBin != null ? objBin.name : "<NULL>";
                DbPoolInst objPool = Globals.DbInstMgr.GetDbInst(true, String.Format("PlayListBin_SelectedIndexChanged: Rundown[{0}]: GetPlaylists({1})", nPlsTabNdx, sInfo));
                if (objPool == null || !objPool.Db.Inited)
                {
                    ErrorLog.LogError(String.Format("PlayListBin_SelectedIndexChanged: Rundown[{0}]: GetPlaylists({1}) failed. Reason: Db Instance not available.", nPlsTabNdx, sInfo));
                }
                else
                {
                    objPool.Db.GetPlaylists(objBin);
                    Globals.DbInstMgr.FreeDbInst(objPool);
                    string sSelText = m_acboPlsListID[nPlsTabNdx].Text;
                    // The flag stops the text handlers reacting while the playlist combo is
                    // refilled; selChangePlsListID is called directly instead.
                    m_bPlsCboTextSelfChanged = true;
                    // The list is filtered by bin ID (0 when there is no bin), and the previous
                    // text is passed in so the same playlist can stay selected.
                    fillPlaylistComboFromList(Globals.LstPlaylists, m_acboPlsListID[nPlsTabNdx], objBin != null ? objBin.ID : 0, sSelText);
                    selChangePlsListID(nPlsTabNdx);
                    m_bPlsCboTextSelfChanged = false;
                    if (m_achkPlsAutoUpdList[nPlsTabNdx].Checked)
                    {
                        m_atmrPlsAutoUpdList[nPlsTabNdx].Start();
                    }
                }
                m_acboPlsListID[nPlsTabNdx].Focus();
            }
            catch (Exception ex)
            {
                ErrorLog.LogWarning(String.Format("PlayListBin_SelectedIndexChanged: Rundown[{0}] exception caught. Reason: ", nPlsTabNdx) + ex.Message);
                if (ex.InnerException != null && !String.IsNullOrEmpty(ex.InnerException.Message))
                {
                    ErrorLog.LogWarning("InnerException: " + ex.InnerException.Message);
                }
            }
            if (m_achkPlsAutoUpdList[nPlsTabNdx].Checked)
            {
                m_atmrPlsAutoUpdList[nPlsTabNdx].Start();
            }
        }
        /// <summary>
        /// Only restarts the tab's selection timer, so the reload in selChangePlsListID runs once
        /// the changes stop.
        /// </summary>
        private void CboPlsListID_SelectedIndexChanged(object sender, Telerik.WinControls.UI.Data.PositionChangedEventArgs e)
        {
            RadDropDownList objCbo = sender as RadDropDownList;
            if (isWeirdCboSelNdxChangedEvent(objCbo, e))
            {
                return;
            }
            int nPlsTabNdx = findCboPlsListIDIndex(objCbo);
            if (nPlsTabNdx < 0) return;
            m_atmrPlsListIDSelChange[nPlsTabNdx].Stop();
            m_atmrPlsListIDSelChange[nPlsTabNdx].Start();
        }
        /// <summary>
        /// Resolves the chosen Playlist, shows its notes and rebuilds the tab's item grid. With no
        /// match it clears the text, selection and notes, and still calls updatePlsBoardsList with
        /// null. Auto-update is paused for the duration.
        /// </summary>
        private void selChangePlsListID(int nPlsTabNdx)
        {
            if (nPlsTabNdx < 0) return;
            RadDropDownList objCbo = m_acboPlsListID[nPlsTabNdx];
            if (Globals.DebugLog)
            {
                ErrorLog.LogDebug(String.Format("CboPlsListID[{0}] SelectionChanged", nPlsTabNdx));
            }
            m_atmrPlsAutoUpdList[nPlsTabNdx].Stop();
            try
            {
                Playlist objPls = null;
                int nSelNdx = objCbo.SelectedIndex;
                // This condition holds whenever the combo has a selection or any text.
                if ((nSelNdx < 0 && objCbo.Text.Length > 0) || nSelNdx >= 0)
                {
                    int nTmpNdx = objCbo.Items.IndexOf(objCbo.Text);
                    if (nTmpNdx != nSelNdx && nTmpNdx >= 0)
                    {
                        nSelNdx = nTmpNdx;
                        objCbo.SelectedIndex = nTmpNdx;
                        return;
                    }
                    else if (nSelNdx >= 0)
                    {
                        // The combo's Tag list is used by position when present. Without it, the
                        // first global playlist whose name equals the text is taken.
                        List<Playlist> lst = (List<Playlist>)objCbo.Tag;
                        if (lst == null)
                        {
                            for (int i = 0; i < Globals.LstPlaylists.Count; i++)
                            {
                                if (Globals.LstPlaylists[i].name == objCbo.Text)
                                {
                                    objPls = Globals.LstPlaylists[i];
                                    break;
                                }
                            }
                        }
                        else if (nSelNdx < lst.Count)
                            objPls = lst[nSelNdx];
                    }
                }
                RadTextBox objTBn = m_atbxPlsNotes[nPlsTabNdx];
                if (objPls == null)
                {
                    if (!String.IsNullOrEmpty(objCbo.Text))
                    {
                        objCbo.Text = "";
                    }
                    if (objCbo.SelectedIndex != -1)
                    {
                        objCbo.SelectedIndex = -1;
                    }
                    objTBn.Text = "";
                }
                else
                {
                    objTBn.Text = objPls.notes;
                }
                updatePlsBoardsList(nPlsTabNdx, objPls);
                if (objPls != null)
                {
                    if (m_achkPlsAutoUpdList[nPlsTabNdx].Checked)
                    {
                        m_atmrPlsAutoUpdList[nPlsTabNdx].Start();
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLog.LogWarning(String.Format("PlayListID_SelectedIndexChanged: Rundown[{0}] exception caught. Reason: ", nPlsTabNdx) + ex.Message);
                if (ex.InnerException != null && !String.IsNullOrEmpty(ex.InnerException.Message))
                {
                    ErrorLog.LogWarning("InnerException: " + ex.InnerException.Message);
                }
            }
            if (m_achkPlsAutoUpdList[nPlsTabNdx].Checked)
            {
                m_atmrPlsAutoUpdList[nPlsTabNdx].Start();
            }
        }
        /// <summary>
        /// Autocompletes at once: the first item starting with the typed text replaces it. Empty
        /// text matches the first item, because every string starts with an empty string. The flag
        /// keeps the replacement from re-entering this handler.
        /// </summary>
        private void CboPlsListBin_TextChanged(object sender, EventArgs e)
        {
            if (m_bPlsCboTextSelfChanged)
            {
                return;
            }
            RadDropDownList objCbo = (RadDropDownList)sender;
            int nPlsTabNdx = findCboPlsListBinIndex(objCbo);
            if (nPlsTabNdx < 0)
            {
                return;
            }
            for (int i = 0; i < objCbo.Items.Count; i++)
            {
                if (objCbo.Items[i].Text.StartsWith(objCbo.Text))
                {
                    m_bPlsCboTextSelfChanged = true;
                    objCbo.Text = objCbo.Items[i].Text;
                    m_bPlsCboTextSelfChanged = false;
                    return;
                }
            }
        }
        /// <summary>
        /// Typing only restarts the text timer, so the matching in textChangedPlsListID waits until
        /// typing pauses.
        /// </summary>
        private void CboPlsListID_TextChanged(object sender, EventArgs e)
        {
            if (m_bPlsCboTextSelfChanged)
            {
                return;
            }
            RadDropDownList objCbo = (RadDropDownList)sender;
            int nPlsTabNdx = findCboPlsListIDIndex(objCbo);
            if (nPlsTabNdx < 0) return;
            m_atmrPlsListIDTextChanged[nPlsTabNdx].Stop();
            m_atmrPlsListIDTextChanged[nPlsTabNdx].Start();
        }
        /// <summary>
        /// Same first-prefix match as the bin text handler. It writes the text only when the match
        /// differs from the current selection.
        /// </summary>
        private void textChangedPlsListBin(int nPlsTabNdx)
        {
            if (nPlsTabNdx < 0) return;
            RadDropDownList objCbo = m_acboPlsBin[nPlsTabNdx];
            for (int i = 0; i < objCbo.Items.Count; i++)
            {
                if (objCbo.Items[i].Text.StartsWith(objCbo.Text))
                {
                    if (objCbo.SelectedIndex != i)
                    {
                        m_bPlsCboTextSelfChanged = true;
                        objCbo.Text = objCbo.Items[i].Text;
                        m_bPlsCboTextSelfChanged = false;
                    }
                    return;
                }
            }
        }
        /// <summary>
        /// After completing the text, it also restarts the selection timer so the playlist is
        /// reloaded for the completed name.
        /// </summary>
        private void textChangedPlsListID(int nPlsTabNdx)
        {
            if (nPlsTabNdx < 0) return;
            RadDropDownList objCbo = m_acboPlsListID[nPlsTabNdx];
            for (int i = 0; i < objCbo.Items.Count; i++)
            {
                if (objCbo.Items[i].Text.StartsWith(objCbo.Text))
                {
                    if (objCbo.SelectedIndex != i)
                    {
                        m_bPlsCboTextSelfChanged = true;
                        objCbo.Text = objCbo.Items[i].Text;
                        m_bPlsCboTextSelfChanged = false;
                        m_atmrPlsListIDSelChange[nPlsTabNdx].Stop();
                        m_atmrPlsListIDSelChange[nPlsTabNdx].Start();
                    }
                    return;
                }
            }
        }

        /// <summary>
        /// Parses the chosen text into a row height and a count of extra top rows and stores both
        /// for the tab. It sets the changed flag, saves the choice, then reruns the playlist
        /// selection so the grid is rebuilt with the new size.
        /// </summary>
        private void CboPlsRowHeight_SelectedIndexChanged(object sender, Telerik.WinControls.UI.Data.PositionChangedEventArgs e)
        {
            RadDropDownList objCbo = sender as RadDropDownList;
            if (isWeirdCboSelNdxChangedEvent(objCbo, e))
            {
                return;
            }
            int nPlsTabNdx = findCboPlsRowHtIndex(objCbo);
            if (nPlsTabNdx < 0) return;
            RadGridView objDGV = m_adgvPlsItems[nPlsTabNdx];
            string sRowHt = objCbo.Items[e.Position].Text;
            int nExtraTopRows = 0;
            int nRowHt = getPlsGridRowSizeFromString(sRowHt, ref nExtraTopRows);
            m_anPlsRowHeights[nPlsTabNdx] = nRowHt;
            m_abPlsRowHeightChanged[nPlsTabNdx] = true;
            m_anPlsExtraTopRows[nPlsTabNdx] = nExtraTopRows;
            savePlsGridRowHeightPref(nPlsTabNdx, sRowHt);
            selChangePlsListID(nPlsTabNdx); // reselect the current play item on-air if there is one
        }
        /// <summary>
        /// Ignored while closing or initialising. The per-tab focus flag drops repeated focus
        /// events until LostFocus resets it. When key entry is allowed, the focus timer is
        /// restarted, and its tick opens the drop-down.
        /// </summary>
        private void CboPlsListID_GotFocus(object sender, EventArgs e)
        {
            if (Globals.IsClosing || m_bIniting)
            {
                return;
            }

            RadDropDownList objCbo = sender as RadDropDownList;
            int nPlsTabNdx = findCboPlsListIDIndex(objCbo);
            if (nPlsTabNdx >= 0)
            {
                if (m_abPlsIDHasFocus[nPlsTabNdx])
                {
                    return;
                }
                m_abPlsIDHasFocus[nPlsTabNdx] = true;
            }
            if (objCbo != null && Globals.DDListsAllowKeyEntry)
            {
                m_atmrPlsListIDFocused[nPlsTabNdx].Stop();
                m_atmrPlsListIDFocused[nPlsTabNdx].Start();
            }
        }

        private void CboPlsListID_LostFocus(object sender, EventArgs e)
        {
            int nPlsTabNdx = findCboPlsListIDIndex(sender as RadDropDownList);
            if (nPlsTabNdx >= 0)
            {
                m_abPlsIDHasFocus[nPlsTabNdx] = false;
            }
        }

        /// <summary>
        /// The sender here is the list element, not the combo, so the tab is found by comparing
        /// elements. Stopping the focus timer keeps its tick from clicking the arrow of a list that
        /// is already open.
        /// </summary>
        private void CboPlsListID_PopupOpening(object sender, CancelEventArgs e)
        {
            RadDropDownListElement objDDListElement = sender as RadDropDownListElement;
            if (objDDListElement != null)
            {
                for (int i = 0; i < m_acboPlsListID.Length; i++)
                {
                    if (m_acboPlsListID[i].DropDownListElement == objDDListElement)
                    {
                        m_atmrPlsListIDFocused[i].Stop(); // if the user has selected the list, presumably leave it alone
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// A one-shot timer: it stops itself, then opens the tab's drop-down by clicking its arrow
        /// button.
        /// </summary>
        private void TmrPlsListIDFocused_Tick(object sender, EventArgs e)
        {
            Timer tmr = sender as Timer;
            tmr.Stop();
            int nPlsTabNdx = findTmrPlsListIDFocused(tmr);
            if (nPlsTabNdx >= 0)
            {
                m_acboPlsListID[nPlsTabNdx].DropDownListElement.ArrowButton.PerformClick();
            }
        }
        /// <summary>
        /// For columns whose names end in "Status", the seventh character is read as a 1-based grid
        /// number. The tooltip then comes from the row's item group status. Rows with no group get
        /// no tooltip, and a non-digit leaves the tooltip untouched.
        /// </summary>
        private void DgvPlsItems_ToolTipTextNeeded(object sender, ToolTipTextNeededEventArgs e)
        {
            GridDataCellElement dgvCell = sender as GridDataCellElement;
            int nGrdNdx;
            if (dgvCell != null && dgvCell.ColumnInfo.Name.EndsWith("Status") &&
                int.TryParse(dgvCell.ColumnInfo.Name.Substring(6, 1), out nGrdNdx)
                && nGrdNdx > 0)
            {
                PlaylistItemGroup objItemGrp = m_adgvPlsItems[nGrdNdx - 1].Rows[dgvCell.RowIndex].Tag as PlaylistItemGroup;
                if (objItemGrp != null)
                {
                    e.ToolTipText = getStatusCodeDescription(objItemGrp.Status);
                }
                else e.ToolTipText = null;
            }
        }

        /// <summary>
        /// A header click on an output column sets or clears that column for every row. Any other
        /// click in an output column only sets m_bPlsCellClickChange. The seventh character of the
        /// column name must be a grid number from 1 to 4.
        /// </summary>
        private void DgvPlsItems_CellClick(object sender, GridViewCellEventArgs e)
        {
            // Check for header row and header cell click
            if (e.ColumnIndex < 0 || !e.Column.Name.EndsWith("Output"))  // PlsOutput1
            {
                return;
            }
            string sOutLbl = e.Column.Name.Substring(6, 1);
            int nGridIdx = -1;
            if (!int.TryParse(sOutLbl, out nGridIdx))
            {
                return;
            }
            if (nGridIdx < 1 || nGridIdx > 4)
            {
                return;
            }
            int nPlsTabNdx = nGridIdx - 1;
            RadGridView objDGV = m_adgvPlsItems[nPlsTabNdx];
            if (objDGV == null) return;
            if (e.Row == objDGV.MasterView.TableHeaderRow)
            {
                if (m_abPlsUpdate[nPlsTabNdx])
                {
                    return; // don't update while we're updating :-) Yep, it happened.
                }
                Playlist objPls = (Playlist)(objDGV.Tag);
                if (objPls == null || objPls.items.Count < 1)
                {
                    return;
                }
                // Any checked cell makes the new value false, and only a column with nothing
                // checked becomes all checked. For example, rows true, false, false all become
                // false.
                bool newValue = true;
                for (int i = 0; i < objDGV.RowCount; i++)  // if ALL are on then turn all off, otherwise turn all on
                {
                    if ((bool)objDGV.Rows[i].Cells[e.ColumnIndex].Value)
                    {
                        newValue = false;
                        break;
                    }
                }
                // Each row's cell and the playlist item at the same index get the same value, so
                // the playlist and grid stay in step.
                for (int i = 0; i < objDGV.RowCount; i++)
                {
                    PlaylistItem plsItem = objPls.items[i];
                    if (plsItem != null)
                    {
                        plsItem.output = newValue;
                    }
                    objDGV.Rows[i].Cells[e.ColumnIndex].Value = newValue;
                }
                return;
            }
            m_bPlsCellClickChange = true;
        }
	}
}
