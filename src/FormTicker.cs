/*
 * Drives the ticker tab of the main form: the reading-results loop, the bug, sponsor and timer
 * scenes, and helpers for scene tags, captions and news sources. Typing or picking in the event,
 * playlist and contest combos restarts per-combo timers, so work runs only after input settles.
 * Those timer ticks fill the contest combo and rebuild the shared PlayoutInfo in
 * m_objTckRdgResultsPlayInfo from database candidates. While a results item is on air,
 * TmrTckRdgResultsTimer steps through the contests on each tick. m_bTckRdgResultsSelfChange is
 * raised around every combo change the code makes itself, so the change handlers ignore it instead
 * of running again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Security.Cryptography;
using System.Windows.Forms;
using BLSoft;
using Telerik.WinControls;
using Telerik.WinControls.Primitives;
using Telerik.WinControls.UI;
using Telerik.WinControls.UI.Data;
using ReaderUtils;

namespace ElectionsPlayer
{
	public partial class FormMain : RadForm
	{
		private void TmrTckRdgResultsTimer_Tick(object sender, EventArgs e)
		{
			// The timer is stopped on entry, and this handler never restarts it, so an early
			// return leaves it stopped.
			TmrTckRdgResultsTimer.Stop();
			// A quick first tick runs on a short interval once; after it fires, the interval goes
			// back to the user's setting in seconds, for example 2.5 becomes 2500 ms.
			if (m_bTckRdgResultsQuickTimer)
			{
				Globals.TckRdgResultsTimer = (double)UpdTckRdgResultsTimer.Value;
				TmrTckRdgResultsTimer.Interval = (int)(Globals.TckRdgResultsTimer * 1000);
				m_bTckRdgResultsQuickTimer = false;
			}
			if (BtnTckRdgResultsShow.Tag != null)
			{
				// The Show button's Tag holds the item now on air; a null Tag means nothing is
				// playing and the tick does nothing.
				PlaylistItem objPlsItem = BtnTckRdgResultsShow.Tag as PlaylistItem;
                if (Globals.DebugLog)
                    ErrorLog.LogDebug(string.Format("TmrTckRdgResultsTimer_Tick: OnAir Item [{0}:{1}] Preview={2} Cancel={3}", objPlsItem.scene.ID, objPlsItem.scene.name, objPlsItem.scene.isPreview, objPlsItem.scene.cancel));
                // A cancelled on-air item ends the loop here, before any contest change or
                // playout.
                if (objPlsItem.scene.cancel)
                    return;
				if (CboTckRdgResultsScene.SelectedIndex > 0)
				{
					Board objBoard = getBoardFromCombo(CboTckRdgResultsScene, false, OutputSceneType.None);
					if (Board.IsTypeArea(objBoard))
					{
						// When this check returns false the loop moves to another contest; when it
						// returns true the same contest plays again and the restart flag is only
						// cleared.
						if (!checkTckRdgResultsChoiceIndex(objBoard))
						{
							// The restart flag skips a single advance, so the contest chosen at
							// restart plays first and is not stepped past at once.
							if (m_bTckRdgResultsAllRdgRestart)
								m_bTckRdgResultsAllRdgRestart = false;
							else
							{
								bool bChangeContests = true;
								int nContestNdx = CboTckRdgResultsContest.SelectedIndex;
								List<ContestInfo> lstContests = (List<ContestInfo>)CboTckRdgResultsContest.Tag;
								// The combo Tag holds the contest list that matches the visible
								// items; the index is checked against it before it is read.
								if (lstContests != null && lstContests.Count > nContestNdx && nContestNdx >= 0)
								{
									// check if globally applied contest sort order has been changed
									if (m_objTckRdgResultsCurContest != null && m_objTckRdgResultsCurContest.ID != lstContests[nContestNdx].ID)
										bChangeContests = false;
								}
								// When the current contest's ID differs from the list entry at the
								// selected index, the sort order has changed under the loop, so
								// the same index is selected again instead of being advanced.
								if (bChangeContests)
								{
									// Steps forward one contest, e.g. index 2 of 5 items becomes
									// 3; from the last item (4) it wraps to 0, or to -1 when the
									// combo is empty.
									if (nContestNdx < CboTckRdgResultsContest.Items.Count - 1)
										nContestNdx++;
									else // reached end of visible list
									{
										// if we're a playlist combo, refill the contest combo
										if (RdoTckRdgResultsPlaylist.IsChecked)
										{
											// In playlist mode the contest combo is refilled
											// before wrapping, so the next pass uses a fresh list;
											// the guard stops the refill from firing the change
											// handlers.
											m_bTckRdgResultsSelfChange = true;
											fillTckRdgResultsContestCombo();
											m_bTckRdgResultsSelfChange = false;
										}
										nContestNdx = (CboTckRdgResultsContest.Items.Count > 0) ? 0 : -1;
									}
								}

								// Selecting the contest and calling the contest handler directly,
								// under the guard, rebuilds the playout info without stopping the
								// timer or restarting the loop.
								m_bTckRdgResultsSelfChange = true;
								CboTckRdgResultsContest.SelectedIndex = nContestNdx;
								selChangeTckRdgResultsContest();
								m_bTckRdgResultsSelfChange = false;
							}
						}
						else
							m_bTckRdgResultsAllRdgRestart = false;
						// Plays whatever contest is now selected, whether it was advanced, kept or
						// reselected.
						showTckRdgResultsAsync(false);
                    }
				}
			}
		}

		private void RdoTckRdgResultsSort_CheckStateChanged(object sender, EventArgs e)
		{
			RadRadioButton objRdo = (sender as RadRadioButton);
			// Fires for both radios; only the one that becomes checked acts, so a single switch
			// runs once.
			if (objRdo.IsChecked)
			{
				ElectionSortOrder nNewOrder = (objRdo == RdoTckRdgResultsSortID) ? ElectionSortOrder.ID : ElectionSortOrder.ALPHA;
				if (Globals.TckRdgResultsContestSortOrder != nNewOrder)
				{
					Globals.TckRdgResultsContestSortOrder = nNewOrder;
					// The guard makes the combo refresh rebuild the contest list without stopping
					// the results timer or restarting the loop.
					m_bTckRdgResultsSelfChange = true;
					selChangeTckRdgResultsCombo();
					m_bTckRdgResultsSelfChange = false;
				}
			}
		}

		private void UpdTckRdgResultsTimer_ValueChanged(object sender, EventArgs e)
		{
			// During initialisation the stored value is kept and not overwritten by the control;
			// the interval is set from the stored value in both cases.
			if (!m_bIniting)
				Globals.TckRdgResultsTimer = (double)UpdTckRdgResultsTimer.Value;
			TmrTckRdgResultsTimer.Interval = (int)(Globals.TckRdgResultsTimer * 1000);
		}

		private void CboTckRdgResCombo_SelectedIndexChanged(object sender, PositionChangedEventArgs e)
		{
			// Selection changes made by the code itself are ignored here.
			if (m_bTckRdgResultsSelfChange)
				return;
			RadDropDownList objCboTckRdgResCombo = (sender as RadDropDownList);
			if (isWeirdCboSelNdxChangedEvent(objCboTckRdgResCombo, e))
				return;

			if (objCboTckRdgResCombo == CboTckRdgResultsEvent)
			{
				// When ddl is typeable defer the form population until the user is done typing.
				// In addition to ddl SelectedIndexChange event, we need LostFocus and (Search) Timeout events.
				TmrTckRdgResEventSelChange.Stop(); TmrTckRdgResEventSelChange.Start();
				return;
			}
			if (objCboTckRdgResCombo == CboTckRdgResultsPlaylist)
			{
				TmrTckRdgResPlaylistSelChange.Stop(); TmrTckRdgResPlaylistSelChange.Start();
				return;
			}
			if (objCboTckRdgResCombo == CboTckRdgResultsContest)
			{
				TmrTckRdgResContestSelChange.Stop(); TmrTckRdgResContestSelChange.Start();
				return;
			}
		}

		private void CboTckRdgResCombo_Leave(object sender, EventArgs e)
		{
			if (m_bTckRdgResultsSelfChange)
				return;
			// Leaving a combo while its text timer is still pending runs the match at once, so
			// typed text is not lost when focus moves before the delay ends.
			RadDropDownList objCboTckRdgResCombo = (sender as RadDropDownList);

			if (objCboTckRdgResCombo == CboTckRdgResultsEvent)
			{
				if (TmrTckRdgResEventTextChanged.Enabled)
					TmrTckRdgResComboTextChanged_Tick(TmrTckRdgResEventTextChanged, null);
				return;
			}
			if (objCboTckRdgResCombo == CboTckRdgResultsPlaylist)
			{
				if (TmrTckRdgResPlaylistTextChanged.Enabled)
					TmrTckRdgResComboTextChanged_Tick(TmrTckRdgResPlaylistTextChanged, null);
				return;
			}
			if (objCboTckRdgResCombo == CboTckRdgResultsContest)
			{
				if (TmrTckRdgResContestTextChanged.Enabled)
					TmrTckRdgResComboTextChanged_Tick(TmrTckRdgResContestTextChanged, null);
				return;
			}
		}

		private void CboTckRdgResCombo_TextChanged(object sender, EventArgs e)
		{
			// Text written by textChangedTckRdgResCombo is guarded, so it does not start another
			// text delay.
			if (m_bTckRdgResultsSelfChange)
				return;
			RadDropDownList objCboTckRdgResCombo = (sender as RadDropDownList);

			if (objCboTckRdgResCombo == CboTckRdgResultsEvent)
			{
				TmrTckRdgResEventTextChanged.Stop(); TmrTckRdgResEventTextChanged.Start();
				return;
			}
			if (objCboTckRdgResCombo == CboTckRdgResultsPlaylist)
			{
				TmrTckRdgResPlaylistTextChanged.Stop(); TmrTckRdgResPlaylistTextChanged.Start();
				return;
			}
			if (objCboTckRdgResCombo == CboTckRdgResultsContest)
			{
				TmrTckRdgResContestTextChanged.Stop(); TmrTckRdgResContestTextChanged.Start();
				return;
			}
		}

		private void TmrTckRdgResComboTextChanged_Tick(object sender, EventArgs e)
		{
			// from CboTckRdgResCombo_TextChanged: we're delayed: do the actual combobox population
			Timer objSend = sender as Timer;
			// Each delay timer is one-shot: it stops itself, and the next keystroke starts it
			// again.
			objSend.Stop();
			RadDropDownList objCboTckRdgResCombo = null;
			// The sender timer selects the combo; an unknown timer leaves it null, and the match
			// step then returns without doing anything.
			if (objSend == TmrTckRdgResEventTextChanged)
				objCboTckRdgResCombo = CboTckRdgResultsEvent;
			else if (objSend == TmrTckRdgResPlaylistTextChanged)
				objCboTckRdgResCombo = CboTckRdgResultsPlaylist;
			else if (objSend == TmrTckRdgResContestTextChanged)
				objCboTckRdgResCombo = CboTckRdgResultsContest;

			textChangedTckRdgResCombo(objCboTckRdgResCombo);
		}

		private void textChangedTckRdgResCombo(RadDropDownList cboTckRdgResCombo)
		{
			if (cboTckRdgResCombo == null)
				return;

			// Selects the first item whose text begins with the typed text, ignoring case; e.g.
			// typing "ma" with items Governor, Mayor picks Mayor. Empty text matches the first
			// item, and no match changes nothing.
			for (int n = 0; n < cboTckRdgResCombo.Items.Count; n++)
			{
				if (cboTckRdgResCombo.Items[n].Text.StartsWith(cboTckRdgResCombo.Text, StringComparison.OrdinalIgnoreCase))
				{
					// When the match is already selected, no new selection delay is started.
					if (cboTckRdgResCombo.SelectedIndex != n)
					{
						m_bTckRdgResultsSelfChange = true;
						// The full item text is written under the guard so TextChanged does not
						// run again, and the selection work itself is deferred to the matching
						// selection timer.
						cboTckRdgResCombo.Text = cboTckRdgResCombo.Items[n].Text;
						m_bTckRdgResultsSelfChange = false;
						if (cboTckRdgResCombo == CboTckRdgResultsEvent)
						{
							TmrTckRdgResEventSelChange.Stop(); TmrTckRdgResEventSelChange.Start();
						}
						else if (cboTckRdgResCombo == CboTckRdgResultsPlaylist)
						{
							TmrTckRdgResPlaylistSelChange.Stop(); TmrTckRdgResPlaylistSelChange.Start();
						}
						else if (cboTckRdgResCombo == CboTckRdgResultsContest)
						{
							TmrTckRdgResContestSelChange.Stop(); TmrTckRdgResContestSelChange.Start();
						}
					}
					// Only the first match counts.
					break;
				}
			}
		}

		private void TmrTckRdgResComboSelChange_Tick(object sender, EventArgs e)
		{
			// from CboTckRdgResCombo_SelectedIndexChanged: we're delayed: do the actual combobox population
			Timer objSend = sender as Timer;
			objSend.Stop();
			// The event and playlist timers both refresh the contest list; the contest timer only
			// rebuilds the data for the chosen contest.
			if (objSend == TmrTckRdgResEventSelChange)
			{
				selChangeTckRdgResultsCombo();
				return;
			}
			if (objSend == TmrTckRdgResPlaylistSelChange)
			{
				selChangeTckRdgResultsCombo();
				return;
			}
			if (objSend == TmrTckRdgResContestSelChange)
			{
				selChangeTckRdgResultsContest();
				return;
			}
		}

		//=============================
		// D O W N S T R E A M   E V E N T S
		//=============================

		private void selChangeTckRdgResultsCombo()
		{
			// current results contest combobox changed
			if (!m_bTckRdgResultsSelfChange)
				TmrTckRdgResultsTimer.Stop();

			// The current guard value is saved, so a caller that already raised it keeps it
			// raised; only a call that raised it here lowers it again.
			bool bSelfChange = m_bTckRdgResultsSelfChange;
			if (!bSelfChange)
				m_bTckRdgResultsSelfChange = true;
			// The contest combo must be filled before the contest handler runs, because that
			// handler reads the selected contest from it.
			fillTckRdgResultsContestCombo();
			selChangeTckRdgResultsContest();
			if (!bSelfChange)
				m_bTckRdgResultsSelfChange = false;

			// The follow-up runs only for a user-driven change: if an item is on air and the Pause
			// button reads Pause, the loop restarts from the chosen contest; otherwise focus moves
			// to the contest combo.
			if (!bSelfChange)
			{
				if (BtnTckRdgResultsShow.Tag != null && BtnTckRdgResultsPause.Text.Equals("Pause"))
					restartTckRdgResultsLoopFromCurrentContest();
				else
					CboTckRdgResultsContest.Focus();
			}
		}

		private void selChangeTckRdgResultsContest()
		{
			// current Contest changed. get all candidates of Contest; all changes in Contest combobox end up here
			if (!m_bTckRdgResultsSelfChange)
				TmrTckRdgResultsTimer.Stop();
			// Index 0 of the scene combo is skipped, so nothing is rebuilt until a real scene is
			// chosen.
			if (CboTckRdgResultsScene.SelectedIndex > 0)
			{
				Board boardSelected = getBoardFromCombo(CboTckRdgResultsScene, true, OutputSceneType.TckRdgResults);
				ContestInfo contest = getCboContest(CboTckRdgResultsContest);
				if (Board.IsTypeArea(boardSelected))
				{
					List<Candidate> lstCands = null;
					List<Candidate> lstCandsVisible = null;
					// With no contest selected, both candidate lists stay null and the playout
					// info is still rebuilt with them.
					if (contest != null)
					{
						DbPoolInst objDbPool = Globals.DbInstMgr.GetDbInst(true, "CboTckRdgResultsContest_SelectedIndexChanged: GetCandidatesForContest(" + contest.DisplayName + ")");
						// A missing or uninitialised database instance logs the error and returns
						// before the playout info is touched.
						if (objDbPool == null || !objDbPool.Db.Inited)
						{
							ErrorLog.LogError("CboTckRdgResultsContest_SelectedIndexChanged: GetCandidatesForContest(" + contest.DisplayName + ") failed. Reason: Db Instance not available.");
							return;
						}
						lstCands = objDbPool.Db.GetCandidates(contest, Globals.ScnResultsSortType);
						// The visible list is a separate copy, so removing hidden candidates
						// leaves the full list in lstCands as it was.
						lstCandsVisible = new List<Candidate>();
						lstCandsVisible.AddRange(lstCands);
						Globals.RemoveHiddenCandidates(lstCandsVisible, false);
						Globals.DbInstMgr.FreeDbInst(objDbPool);
					}

                    PlayoutInfo objPlayInfo = m_objTckRdgResultsPlayInfo;
                    // The current playout info is reused only when isPlsPlayoutInfoSame reports
                    // that a test item built from the new scene, contest and choice limit matches
                    // it; otherwise a new one is made for the selected board.
                    if (objPlayInfo != null)
                    {
						PlaylistItem objPlaylistItem = new PlaylistItem();
						objPlaylistItem.scene = boardSelected;
						objPlaylistItem.contest = contest;
						objPlaylistItem.maxChoiceCount = Globals.GetMaxChoiceCount(Globals.TckRdgResultsCandsShowType, Globals.TckRdgResultsCandsShowMaxCand);
                        if (!isPlsPlayoutInfoSame(objPlaylistItem, objPlayInfo))
							objPlayInfo = null;
                    }
                    if (objPlayInfo == null)
                    {
                        objPlayInfo = new PlayoutInfo(); objPlayInfo.Board = boardSelected;
                    }
                    // The choice index starts again at 0, so a new or changed contest plays from
                    // its first page of candidates.
                    objPlayInfo.ChoiceIndex = 0;
                    objPlayInfo.Contest = contest;
                    objPlayInfo.Candidates = lstCands;
                    objPlayInfo.CandidatesVisible = lstCandsVisible;
                    objPlayInfo.MaxChoiceCount = Globals.GetMaxChoiceCount(Globals.TckRdgResultsCandsShowType, Globals.TckRdgResultsCandsShowMaxCand);
                    objPlayInfo.ResSortType = Globals.TckRdgResultsResultsSortType;
                    m_objTckRdgResultsPlayInfo = objPlayInfo;
				}
				else
					m_objTckRdgResultsPlayInfo = null;

				// As in the combo handler, a user-driven change restarts a playing loop from this
				// contest, or else moves focus to the Show button.
				if (!m_bTckRdgResultsSelfChange)
				{
					if (BtnTckRdgResultsShow.Tag != null && BtnTckRdgResultsPause.Text.Equals("Pause"))
						restartTckRdgResultsLoopFromCurrentContest();
					else
						BtnTckRdgResultsShow.Focus();
				}
			}
		}

		private void CboTckBugScene_SelectedIndexChanged(object sender, PositionChangedEventArgs e)
		{
			if (isWeirdCboSelNdxChangedEvent(CboTckBugScene, e))
				return;
			// The chosen scene name is saved to preferences at once, then the thumbnail is
			// refreshed by calling the checkbox handler, which ignores its arguments.
			Globals.TckBugScene = CboTckBugScene.Text;
			Globals.WriteSceneSelectionPreferences();
			ChkTckBugThumb_CheckStateChanged(null, null);
		}

		private void CboTckBugScene_ToolTipTextNeeded(object sender, ToolTipTextNeededEventArgs e)
		{
			setSceneComboToolTip(CboTckBugScene, e);
		}

		private void ChkTckBugThumb_CheckStateChanged(object sender, EventArgs e)
		{
			// The thumbnail changes only while this checkbox is checked; the others are then
			// unchecked, because all of them share PbxTckThumb.
			if (ChkTckBugThumb.Checked)
			{
				showThumbnailFromCombo(PbxTckThumb, CboTckBugScene, null, false);
				clearTckChkThumbsExcept(ChkTckBugThumb);
			}
		}

		private void BtnTckBugShow_Click(object sender, EventArgs e)
		{
			// The button is disabled and repainted at once, so it reads as busy during the
			// synchronous show call and cannot be pressed twice.
			BtnTckBugShow.Enabled = false; BtnTckBugShow.Refresh();
			showTckBug(false);
			BtnTckBugShow.Enabled = true;
		}

		private void BtnTckBugClear_Click(object sender, EventArgs e)
		{
			BtnTckBugClear.Enabled = false; BtnTckBugClear.Refresh();
			hideTckBug(false);
			BtnTckBugClear.Enabled = true;
		}

		private void CboTckSponsorScene_SelectedIndexChanged(object sender, PositionChangedEventArgs e)
		{
			if (isWeirdCboSelNdxChangedEvent(CboTckSponsorScene, e))
				return;
			// Same flow as the bug scene: save the name, save preferences, refresh the thumbnail.
			Globals.TckSponsorScene = CboTckSponsorScene.Text;
			Globals.WriteSceneSelectionPreferences();
			ChkTckSponsorThumb_CheckStateChanged(null, null);
		}

		private void CboTckSponsorScene_ToolTipTextNeeded(object sender, ToolTipTextNeededEventArgs e)
		{
			setSceneComboToolTip(CboTckSponsorScene, e);
		}

		private void ChkTckSponsorThumb_CheckStateChanged(object sender, EventArgs e)
		{
			if (ChkTckSponsorThumb.Checked)
			{
				showThumbnailFromCombo(PbxTckThumb, CboTckSponsorScene, null, false);
				clearTckChkThumbsExcept(ChkTckSponsorThumb);
			}
		}

		private void BtnTckSponsorShow_Click(object sender, EventArgs e)
		{
			BtnTckSponsorShow.Enabled = false; BtnTckSponsorShow.Refresh();
			showTckSponsor(false);
			BtnTckSponsorShow.Enabled = true;
		}

		private void BtnTckSponsorClear_Click(object sender, EventArgs e)
		{
			BtnTckSponsorClear.Enabled = false; BtnTckSponsorClear.Refresh();
			hideTckSponsor(false);
			BtnTckSponsorClear.Enabled = true;
		}

		private void CboTckTimerScene_SelectedIndexChanged(object sender, PositionChangedEventArgs e)
		{
			if (isWeirdCboSelNdxChangedEvent(CboTckTimerScene, e))
				return;
			// While the form initialises, the stored scene name is not overwritten by the combo
			// fill.
			if (!m_bIniting)
			{
				Globals.TckTimerScene = CboTckTimerScene.Text;
				Globals.WriteSceneSelectionPreferences();
			}
			ChkTckTimerThumb_CheckStateChanged(null, null);
			// The timer data label is emptied whenever the timer scene changes.
			LblTckTimerData.Text = "";
		}

		private void CboTckTimerScene_ToolTipTextNeeded(object sender, ToolTipTextNeededEventArgs e)
		{
			setSceneComboToolTip(CboTckTimerScene, e);
		}

		private void ChkTckTimerThumb_CheckStateChanged(object sender, EventArgs e)
		{
			if (ChkTckTimerThumb.Checked)
			{
				showThumbnailFromCombo(PbxTckThumb, CboTckTimerScene, null, false);
				clearTckChkThumbsExcept(ChkTckTimerThumb);
			}
		}

		private void CboTckTimerType_SelectedIndexChanged(object sender, PositionChangedEventArgs e)
		{
			// During initialisation a missing TimerInfo is created from the combo, and an existing
			// one keeps its settings but has its current start and stop times cleared to
			// DateTime.MinValue.
			if (m_bIniting)
			{
				if (Globals.TckTimerInfo == null)
					Globals.TckTimerInfo = new TimerInfo((TimerType)CboTckTimerType.SelectedIndex);
				else
				{
					Globals.TckTimerInfo.CurrentStartTime = DateTime.MinValue;
					Globals.TckTimerInfo.CurrentStopTime = DateTime.MinValue;
				}
			}
			else if ((int)Globals.TckTimerInfo.Type != CboTckTimerType.SelectedIndex)
				Globals.TckTimerInfo = new TimerInfo((TimerType)CboTckTimerType.SelectedIndex);
			// Reset is hidden for clock time and stopwatch types and shown for all others.
			BtnTckTimerReset.Visible = (Globals.TckTimerInfo.Type != TimerType.ClockTime) && (Globals.TckTimerInfo.Type != TimerType.Stopwatch);

			DateTime stopTime;
			TimeSpan elapsedTime;
			// The label is recomputed from the current TimerInfo after any type change.
			calcTckTimerData(out stopTime, out elapsedTime);
			showTckTimerLabel(stopTime, elapsedTime);
		}

		private void TmrTckTimer_Tick(object sender, EventArgs e)
		{
		}

		private void BtnTckTimerPause_Click(object sender, EventArgs e)
		{
			// The button caption holds the play state: Pause means the clock is running, Resume
			// means it is paused.
			bool bPlaying = (BtnTckTimerPause.Text == "Pause");
			if (CboTckTimerScene.SelectedIndex > 0)
			{
				PlaylistItem objPlaylistItem = BtnTckTimerShow.Tag as PlaylistItem;
				// Only a live item from the Show button's Tag that has not been cancelled can be
				// paused or resumed.
				if (objPlaylistItem != null && !objPlaylistItem.scene.cancel)
				{
					// The caption flips first, then the opposite command is sent: a running clock
					// gets TckTimerStop, a paused one TckTimerStart.
					BtnTckTimerPause.Text = bPlaying ? "Resume" : "Pause";

					// do stop/start opposite of play state
					if (bPlaying)
					{
						try
						{
							Globals.XPrCmdEng.SendXPrCmd(XPrCmdType.TckTimerStop, objPlaylistItem, true);
						}
						catch (Exception ex)
						{
							// Send failures are logged and not rethrown.
							ErrorLog.LogError("Stop Clock Timer failed. Reason: " + ex.Message);
						}
					}
					else
					{
						try
						{
							Globals.XPrCmdEng.SendXPrCmd(XPrCmdType.TckTimerStart, objPlaylistItem);
						}
						catch (Exception ex)
						{
							ErrorLog.LogError("Start Clock Timer failed. Reason: " + ex.Message);
						}
					}
				}
			}
		}

		private void BtnTckTimerProps_Click(object sender, EventArgs e)
		{
			// Timer data are formatted in the dialog, and the label refreshed, only while the
			// timer is neither shown nor cleared, meaning neither button's Tag is set.
			bool bFmtData = (BtnTckTimerShow.Tag == null) && (BtnTckTimerClear.Tag == null);
			FormTimerProps fTmrProps = new FormTimerProps(Globals.TckTimerInfo, bFmtData);
			if (fTmrProps.ShowDialog(this) == DialogResult.OK)
			{
				// Cancelling the dialog leaves the current TimerInfo unchanged.
				Globals.TckTimerInfo = fTmrProps.GetTimerInfo();
				if (bFmtData)
				{
					DateTime stopTime;
					TimeSpan elapsedTime;
					calcTckTimerData(out stopTime, out elapsedTime);
					showTckTimerLabel(stopTime, elapsedTime);
				}
			}
		}

		private void BtnTckTimerReset_Click(object sender, EventArgs e)
		{
			if (CboTckTimerScene.SelectedIndex > 0)
			{
				resetTckTimer();
				// An on-air timer is sent again after the reset; when it is not on air, count-down
				// and count-up timers clear their start time and the label is recomputed.
				if (BtnTckTimerShow.Tag != null)
				{
					showTckTimer(false, false);
                }
                else if (Globals.TckTimerInfo.Type == TimerType.CountdownTimer || Globals.TckTimerInfo.Type == TimerType.CountupTimer)
                {
                    Globals.TckTimerInfo.CurrentStartTime = DateTime.MinValue;
					DateTime stopTime;
					TimeSpan elapsedTime;
					calcTckTimerData(out stopTime, out elapsedTime);
					showTckTimerLabel(stopTime, elapsedTime);
				}
				// A paused clock keeps its paused marker after the label is rebuilt.
				if (BtnTckTimerPause.Text == "Resume")
					LblTckTimerData.Text += " (Paused)";
			}
		}

		private void BtnTckTimerShow_Click(object sender, EventArgs e)
		{
			BtnTckTimerShow.Enabled = false; BtnTckTimerShow.Refresh();
			// The timer type is locked while a timer may be on air and unlocked again by Clear.
			CboTckTimerType.Enabled = false;
			if (showTckTimer(false, true))
			{
				// The Pause caption follows the paused state of the TimerInfo, and pausing is
				// enabled only after a successful show.
				if (Globals.TckTimerInfo.IsPaused)
					BtnTckTimerPause.Text = "Resume";
				else
					BtnTckTimerPause.Text = "Pause";
				BtnTckTimerPause.Enabled = true;
			}
			BtnTckTimerShow.Enabled = true;
		}

		private void BtnTckTimerClear_Click(object sender, EventArgs e)
		{
			BtnTckTimerClear.Enabled = false; BtnTckTimerClear.Refresh();
			// Clearing unlocks the type combo and resets the pause button to its idle Pause
			// caption, disabled.
			CboTckTimerType.Enabled = true;
			hideTckTimer(false, true);
			BtnTckTimerPause.Text = "Pause";
			BtnTckTimerPause.Enabled = false;
			BtnTckTimerClear.Enabled = true;
		}

		private void CboTckWidgetScene_SelectedIndexChanged(object sender, PositionChangedEventArgs e)
		{
		}

		private void CboTckWidgetScene_ToolTipTextNeeded(object sender, ToolTipTextNeededEventArgs e)
		{
			setSceneComboToolTip(CboTckWidgetScene, e);
		}

		private void ChkTckWidgetThumb_CheckStateChanged(object sender, EventArgs e)
		{
		}

		private void CboTckWidget_SelectedIndexChanged(object sender, PositionChangedEventArgs e)
		{
		}

		private void BtnTckWidgetStart_Click(object sender, EventArgs e)
		{
		}

		private void BtnTckWidgetStop_Click(object sender, EventArgs e)
		{
		}

		private void BtnTckWidgetSet_Click(object sender, EventArgs e)
		{
		}

		private void BtnTckWidgetShow_Click(object sender, EventArgs e)
		{
		}

		private void BtnTckWidgetClear_Click(object sender, EventArgs e)
		{
		}


		//=============================
		// L O C A L   P U B L I C   F U N C T I O N S
		//=============================

		private void fillTckSceneCombos(bool bInit)
		{
			// Calls from other threads are posted to the UI thread with BeginInvoke and return at
			// once, so the combos are filled later and not during this call.
			if (InvokeRequired)
			{
				BeginInvoke(new MethodInvoker(() => fillTckSceneCombos(bInit)));
				return;
			}
			// With bInit each combo gets the saved scene name to select; otherwise null is passed.
			fillSceneComboFromList(Globals.LstBackgrounds, CboTckBkgScene, bInit ? Globals.TckBkgScene : null);
			fillSceneComboFromList(Globals.LstBugBoards, CboTckBugScene, bInit ? Globals.TckBugScene : null);
			fillSceneComboFromList(Globals.LstSponsorBoards, CboTckSponsorScene, bInit ? Globals.TckSponsorScene : null);
			// The two party combos share one board list, and so do the two news combos.
			fillSceneComboFromList(Globals.LstPartyBoards, CboTckTtlPartyScene, bInit ? Globals.TckTtlPartyScene : null);
			fillSceneComboFromList(Globals.LstPartyBoards, CboTckUtlPartyScene, bInit ? Globals.TckUtlPartyScene : null);
			fillSceneComboFromList(Globals.LstDistrictBoards, CboTckRdgResultsScene, bInit ? Globals.TckRdgResultsScene : null);
			fillSceneComboFromList(Globals.LstTickerBoards, CboTckBrkNewsScene, bInit ? Globals.TckBrkNewsScene : null);
			fillSceneComboFromList(Globals.LstTickerBoards, CboTckNewsScene, bInit ? Globals.TckNewsScene : null);
			fillSceneComboFromList(Globals.LstTimerBoards, CboTckTimerScene, bInit ? Globals.TckTimerScene : null);
			// Setting the type index fires CboTckTimerType_SelectedIndexChanged, which builds or
			// resets the TimerInfo.
			CboTckTimerType.SelectedIndex = (int)Globals.TckTimerInfo.Type;
		}

		private void clearTckChkThumbsExcept(RadCheckBox chkThumb)
		{
			// Nine thumbnail checkboxes share one preview box, so checking one unchecks the other
			// eight.
			RadCheckBox[] arrTckChkThumbs = { ChkTckBugThumb, ChkTckBkgThumb, ChkTckTtlPartyThumb, ChkTckRdgResultsThumb, ChkTckUtlPartyThumb, ChkTckSponsorThumb, ChkTckBrkNewsThumb, ChkTckNewsThumb, ChkTckTimerThumb };
			for (int n = 0; n < arrTckChkThumbs.Length; n++)
			{
				if (arrTckChkThumbs[n] != chkThumb)
					arrTckChkThumbs[n].Checked = false;
			}
		}

		private List<Caption> getCaptionsListFromBoard(Board objBoard)
		{
			List<Caption> lstCaptions = new List<Caption>();
			// fill list with captions or empty strings required by the scene
			if (objBoard.captionCount > 0)
			{
				for (int j = 0; j < objBoard.captionCount; j++)
				{
					// The list is always captionCount long: missing captions become empty strings
					// and any captions past the count are dropped; e.g. a count of 3 with one
					// caption gives that caption, "", "". A count of 0 or less gives an empty
					// list.
					Caption objCaption = new Caption((objBoard.captions.Count > j) ? objBoard.captions[j] : "", "");
					lstCaptions.Add(objCaption);
				}
			}
			return lstCaptions;
		}


        //=============================
        // L O C A L   P R I V A T E   F U N C T I O N S
        //=============================

        private BLCgSceneAutoData fillSceneTags(Board objBoard, bool bPreview, bool bUseNewSceneTags = true, bool bQuiet = false)
		{
			BLCgSceneAutoData objSceneTag = null;
			// The CG manager is picked from the board's output type and the preview flag.
			WebCG objWebCG = getCGMgr(objBoard.outputType, bPreview);
			// Clearing the cached tag makes the fill below run, so the tags are read fresh; with
			// bUseNewSceneTags false a cached tag is reused and no fill is made.
			if (bUseNewSceneTags) 
			{
				if (bPreview)
					objBoard.PvwSceneTag = null;
				else
					objBoard.SceneTag = null;
			}
			if (bPreview)
			{
				// Preview and program keep separate tags, PvwSceneTag and SceneTag, each filled
				// with its own playout type.
				if (objBoard.PvwSceneTag == null)
					BLWebGlobals.FillBoardSceneTags(objWebCG, objBoard, PlayoutType.Preview, true, false, bQuiet);
				objSceneTag = objBoard.PvwSceneTag;
			}
			else
			{
				if (objBoard.SceneTag == null)
					BLWebGlobals.FillBoardSceneTags(objWebCG, objBoard, PlayoutType.Program, true, false, bQuiet);
				objSceneTag = objBoard.SceneTag;
			}
			// Returns whatever tag the board holds after the fill, for the path that was chosen.
			return objSceneTag;
		}

        private NewsSourceInfo getNonEmptyNewsSource(NewsUsageInfo objNewsUsage, List<NewsSourceInfo> lstNewsSrcs)
        {
			// Finds the current source by URL, type and breaking-news flag; if it is not in the
			// list, the search starts from index 0.
			int nStartNewsSrcNdx = lstNewsSrcs.FindIndex(src => { return src.URL.Equals(objNewsUsage.CurNewsSrc.URL) && src.Type == objNewsUsage.CurNewsSrc.Type && src.IsBreakingNews == objNewsUsage.CurNewsSrc.IsBreakingNews; });
			if (nStartNewsSrcNdx < 0)
				nStartNewsSrcNdx = 0;
            int nNewsSrcNdx = nStartNewsSrcNdx;

            do
            {
                if (nNewsSrcNdx >= 0)
                {
                    // The search moves forward one source at a time and wraps from the end to 0.
                    nNewsSrcNdx = nNewsSrcNdx + 1;
                    if (nNewsSrcNdx >= lstNewsSrcs.Count)
                        nNewsSrcNdx = 0;
                }
				// Coming back to the start index means every other source was read and gave no
				// headlines; the start source itself is not read again. E.g. with 3 sources and
				// the current one at 1, it tries 2, then 0, then stops at 1. With one source, or
				// none, it stops on the first step.
				if (nStartNewsSrcNdx == nNewsSrcNdx)
				{
					// no non-empty news found in any of the sources: return null
					objNewsUsage.CurNewsSrc = null;
					objNewsUsage.CurNewsItemNdx = -1;
                    break;
				}

                // Each try makes its source current and resets the item index to -1, so reading
                // starts before the first headline of that source.
                objNewsUsage.CurNewsSrc = lstNewsSrcs[nNewsSrcNdx];
                objNewsUsage.CurNewsItemNdx = -1;
                // Headlines are fetched from the network on each try, in this same call.
                objNewsUsage.LstNewsInfo = RSSReader.GetHeadlines(objNewsUsage.CurNewsSrc.URL, objNewsUsage.CurNewsSrc.Type);
            } while (objNewsUsage.LstNewsInfo.Count < 1);

            // Null when no other source had any headlines.
            return objNewsUsage.CurNewsSrc;
        }
    }
}
