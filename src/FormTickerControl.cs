/*
 * Runs three ticker outputs on the main form: a timer display and two rotating news crawls
 * (regular and break news). The timer path starts a System.Threading.Timer that posts a
 * TckTimerShow command every 165 ms. Stopping it can pause it, and resuming rebuilds the count
 * reference times from m_tsTckTimerDiff. Each news path runs in steps: showXAsync picks a board
 * and sends a cue command to XPr3CmdEng, cueTckNews loads the next crawl entry and sends
 * ShowTckNewsCont to XPrCmdEng, and showXCont puts the item on air and starts the WinForms
 * rotation timer. The current on-air or preview item lives in the Show or Clear button's Tag. The
 * scene's cancel flag is the shared stop signal that each step checks.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using System.Collections.Generic;
using BLSoft;
using ReaderUtils;
using Telerik.WinControls;
using Telerik.WinControls.UI;

namespace ElectionsPlayer
{
    public partial class FormMain
    {
        #region Ticker Timer
        
        /// <summary>
        /// Rebuilds the countdown or count-up reference times so a resumed timer carries on from
        /// m_tsTckTimerDiff instead of restarting. Countdown example: diff 00:05:00, no EndAt, now
        /// 10:00:00 gives CurrentStopTime 10:05:00. With an EndAt time-of-day of 00:01:00, the stop
        /// time is now plus 4 minutes instead.
        /// </summary>
        private void resumeTckCountTimers()
        {
            // Working copy in ticks, adjusted per timer type below. m_tsTckTimerDiff itself is
            // left unchanged for the debug log.
            long tsDiffTicks = m_tsTckTimerDiff.Ticks;
            if (Globals.TckTimerInfo.Type == TimerType.CountdownTimer)
            {
                // Only the time-of-day part of EndAt is subtracted, so its date part has no
                // effect.
                if (Globals.TckTimerInfo.HasValidEndAtTime())
                    tsDiffTicks -= Globals.TckTimerInfo.EndAt.TimeOfDay.Ticks;

                Globals.TckTimerInfo.CurrentStopTime = DateTime.Now.AddTicks(tsDiffTicks);
            }
            else if (Globals.TckTimerInfo.Type == TimerType.CountupTimer)
            {
                // A count-up start lies in the past, so the span is applied backwards. Example:
                // diff 00:02:00 with a StartAt time-of-day of 00:00:30 gives CurrentStartTime =
                // now minus 1:30.
                tsDiffTicks = -(tsDiffTicks);       //reverse it
                // DateTime.MinValue is treated as "no start offset set".
                if (Globals.TckTimerInfo.StartAt > DateTime.MinValue)
                    tsDiffTicks += Globals.TckTimerInfo.StartAt.TimeOfDay.Ticks;

                Globals.TckTimerInfo.CurrentStartTime = DateTime.Now.AddTicks(tsDiffTicks);

                if (Globals.TckTimerInfo.HasValidEndAtTime())
                {
                    // Duration between EndAt and StartAt, using only their time-of-day parts.
                    // Example: 00:10:00 minus 00:00:30 gives a stop time 9:30 after
                    // CurrentStartTime.
                    long tsDurTicks = Globals.TckTimerInfo.EndAt.TimeOfDay.Ticks - Globals.TckTimerInfo.StartAt.TimeOfDay.Ticks;
                    Globals.TckTimerInfo.CurrentStopTime = Globals.TckTimerInfo.CurrentStartTime.AddTicks(tsDurTicks);
                }
            }

            if (Globals.DebugLog)
            {
                ErrorLog.LogDebug(String.Format("+++ ResumeTckCountTimers[{0}] - CurStart='{1}' CurStop='{2}' Diff='{3}'",
                    Globals.GetEnumDescription(Globals.TckTimerInfo.Type),
                    Globals.TckTimerInfo.CurrentStartTime, Globals.TckTimerInfo.CurrentStopTime, m_tsTckTimerDiff.ToString(@"hh\:mm\:ss\.fff")));
            }
        }

        /// <summary>
        /// Writes the timer label. The "hh" specifier behaves differently for the two types: for
        /// DateTime it is a 12-hour clock, so 14:05 shows as 02:05, and for TimeSpan it is only the
        /// hours component, so days are dropped and 25 hours shows as 01.
        /// </summary>
        private void showTckTimerLabel(DateTime dtNow, TimeSpan tsDiff)
        {
            if (Globals.TckTimerInfo.Type == TimerType.ClockTime)
            {
                LblTckTimerData.Text = dtNow.ToString("yyyy-MM-dd hh:mm:ss");
            }
            else
            {
                LblTckTimerData.Text = tsDiff.ToString(@"hh\:mm\:ss");
            }
        }

        /// <summary>
        /// Marshals onto the UI thread, then replaces any running tick timer with a new one that
        /// carries the item as its state. A null item does nothing. Clearing IsPaused here undoes
        /// the flag set by stopTckTimerItem's pause path.
        /// </summary>
        private void startTckTimerItem(PlaylistItem objTckTimerItem, bool bResume = false)
        {
            if (InvokeRequired)
            {
                BeginInvoke((MethodInvoker)delegate()
                {
                    startTckTimerItem(objTckTimerItem, bResume);
                });
                return;
            }

            if (objTckTimerItem != null)
            {
                Globals.TckTimerInfo.IsPaused = false;

                // The old timer is disposed first, so two callbacks never push the same display
                // concurrently.
                if (m_tmrTckTimer != null)
                {
                    m_tmrTckTimer.Dispose();
                    m_tmrTckTimer = null;
                }
                // The first tick comes after 165 ms and then repeats every 165 ms. The callback
                // runs on a thread-pool thread, which is why it only queues a command and never
                // touches controls.
                m_tmrTckTimer = new System.Threading.Timer(tckTimerCallback, objTckTimerItem, 165, 165);

                // On a resume, the reference times are recomputed only for count types. Clock time
                // needs no stored state.
                if (bResume)
                {
                    if (Globals.TckTimerInfo.Type == TimerType.CountdownTimer || Globals.TckTimerInfo.Type == TimerType.CountupTimer)
                    {
                        resumeTckCountTimers();
                    }
                }
            }
        }

        /// <summary>
        /// Timer callback on a pool thread. It skips work while the form is closing or after the
        /// item's scene has been cancelled, so a stopped item stops refreshing without waiting for
        /// disposal.
        /// </summary>
        private void tckTimerCallback(Object objState)
        {
            if (!Globals.IsClosing)
            {
                PlaylistItem objTckItem = objState as PlaylistItem;
                if (objTckItem != null)
                {
                    if (!objTckItem.scene.cancel)
                        Globals.XPrCmdEng.SendXPrCmd(XPrCmdType.TckTimerShow, new object[] { objTckItem });
                }
            }
        }

        /// <summary>
        /// Marshals to the UI thread, halts and disposes the tick timer, and, if pausing, marks the
        /// state paused and tags the label. Without bPause only the timer is stopped and IsPaused
        /// is left as it was.
        /// </summary>
        private void stopTckTimerItem(PlaylistItem objTckTimerItem, bool bPause = false)
        {
            if (InvokeRequired)
            {
                BeginInvoke((MethodInvoker)delegate()
                {
                    stopTckTimerItem(objTckTimerItem, bPause);
                });
                return;
            }

            if (m_tmrTckTimer != null)
            {
                // Changing to Infinite stops further callbacks from being scheduled before Dispose
                // runs.
                m_tmrTckTimer.Change(Timeout.Infinite, Timeout.Infinite);   //halt
                m_tmrTckTimer.Dispose();
                m_tmrTckTimer = null;
            }

            if (bPause)
            {
                Globals.TckTimerInfo.IsPaused = true;
                LblTckTimerData.Text += " (Paused)";        //don't trim text here!

                if (Globals.DebugLogTimers)
                {
                    ErrorLog.LogDebug(String.Format("--- StopTckTimerItem called - Diff='{0}'", m_tsTckTimerDiff));
                }
            }
        }

        /// <summary>
        /// UI-thread step that puts a timer item on air or on preview. It returns early when the
        /// scene is cancelled, when refreshTckTimerData fails, or when no CG manager exists for a
        /// replaced item. Whatever item the chosen button already holds is hidden first, so
        /// showOutputItem is told to trigger out.
        /// </summary>
        private void showTckTimerItem(PlaylistItem objTckItem)
        {
            if (InvokeRequired)
            {
                BeginInvoke((MethodInvoker)delegate()
                {
                    showTckTimerItem(objTckItem);
                });
                return;
            }

            if (objTckItem != null && objTckItem.scene != null)
            {
                bool bIsPreview = objTckItem.scene.isPreview;

                if (Globals.DebugLogTimers)
                {
                    ErrorLog.LogDebug(String.Format("ShowTckTimerItem: Start - [{0}:{1}] Preview={2} Cancel={3}",
                        objTckItem.scene.ID, objTckItem.scene.name, bIsPreview, objTckItem.scene.cancel));
                }

                if (objTckItem.scene.cancel)
                    return;

                // For this output the preview item is kept on the Clear button and the program
                // item on the Show button. Their Tag is the "current item" read below.
                RadButton btn = (bIsPreview) ? BtnTckTimerClear : BtnTckTimerShow;

                //call this function to fill scene tags and update the scene data, etc.
                if (!refreshTckTimerData(objTckItem.scene, bIsPreview, true))
                    return;

                //show background too, if auto show option is checked
                if (!bIsPreview && Globals.TckBkgAutoShow)
                {
                    // A null background Tag is taken as the background not being shown, so the
                    // Show click handler is invoked directly with null arguments.
                    if (BtnTckBkgShow.Tag == null)
                        BtnTckBkgShow_Click(null, null);
                }

                bool bTriggerOut = false;
                PlaylistItem curItem = btn.Tag as PlaylistItem;
                if (curItem != null)
                {
                    bTriggerOut = true;
                    // The manager is looked up with the old item's own output type and preview
                    // flag, because it is that item which is being hidden.
                    WebCG CgMgr = getCGMgr(curItem.scene.outputType, curItem.scene.isPreview, false);
                    if (CgMgr == null)
                        return;

                    CgMgr.HideBoard(curItem.scene, bIsPreview, true, !Globals.DebugLogTimers);
                }

                showOutputItem(btn, objTckItem, bIsPreview, bTriggerOut, !Globals.DebugLogTimers);

                if (Globals.DebugLogTimers)
                {
                    ErrorLog.LogDebug(String.Format("ShowTckTimerItem: Done - [{0}:{1}] Preview={2} Cancel={3}",
                        objTckItem.scene.ID, objTckItem.scene.name, bIsPreview, objTckItem.scene.cancel));
                }
            }
        }

        /// <summary>
        /// Splits an "h:m:s" string into the three boxes and trims each part. Missing parts become
        /// empty. Example: "1:05" gives "1", "05", "". Runs on the UI thread because it writes to
        /// controls.
        /// </summary>
        private void setTimerStartTime(string strTime, RadTextBox tbxHr, RadTextBox tbxMin, RadTextBox tbxSec)
        {
            if (InvokeRequired)
            {
                BeginInvoke((MethodInvoker)delegate()
                {
                    setTimerStartTime(strTime, tbxHr, tbxMin, tbxSec);
                });
                return;
            }

            // Extra parts beyond the third are ignored.
            string[] hms = strTime.Split(':');
            tbxHr.Text = hms[0].Trim();
            tbxMin.Text = (hms.Length > 1) ? hms[1].Trim() : String.Empty;
            tbxSec.Text = (hms.Length > 2) ? hms[2].Trim() : String.Empty;
        }

        /// <summary>
        /// Builds an "h:mm:ss" string from the boxes and writes the normalized values back. If all
        /// three boxes are blank it returns String.Empty and leaves them untouched. Example: hours
        /// blank, minutes "7", seconds "75" gives "0:07:59", or "0:07:59.000" with bAddZeroMsecs,
        /// and the boxes become "0", "07", "59".
        /// </summary>
        private string getTimerStartTime(RadTextBox tbxHr, RadTextBox tbxMin, RadTextBox tbxSec, bool bAddZeroMsecs = false)
        {
            string strTmr = String.Empty, strHr, strMin, strSec;
            strHr = tbxHr.Text.Trim();
            strMin = tbxMin.Text.Trim();
            strSec = tbxSec.Text.Trim();

            if (!String.IsNullOrEmpty(strHr) || !String.IsNullOrEmpty(strMin) || !String.IsNullOrEmpty(strSec))
            {
                // Hours are only trimmed, never parsed or range-checked. Any text typed there
                // passes straight into the result.
                if (String.IsNullOrEmpty(strHr))
                    strHr = "0";

                strTmr = strHr + ":";

                // TryParse sets iVal to 0 when parsing fails, so non-numeric minutes become "00".
                // Minutes are not clamped, so "90" stays "90" and "-5" becomes "-05".
                int iVal = 0;
                if (!String.IsNullOrEmpty(strMin))
                    Int32.TryParse(strMin, out iVal);

                strMin = iVal.ToString("00");
                strTmr += (strMin + ":");

                iVal = 0;
                if (!String.IsNullOrEmpty(strSec))
                {
                    Int32.TryParse(strSec, out iVal);
                    // Seconds alone are clamped to 0..59.
                    if (iVal > 59)
                        iVal = 59;
                    else if (iVal < 0)
                        iVal = 0;

                    strSec = iVal.ToString("00");
                }
                else
                    strSec = "00";

                strTmr += strSec;
                if (bAddZeroMsecs)
                    strTmr += ".000";

                // Compares against the untrimmed box text, so a box with surrounding spaces is
                // rewritten with its trimmed, padded value.
                if (!strHr.Equals(tbxHr.Text))
                    tbxHr.Text = strHr;

                if (!strMin.Equals(tbxMin.Text))
                    tbxMin.Text = strMin;

                if (!strSec.Equals(tbxSec.Text))
                    tbxSec.Text = strSec;
            }

            return strTmr;
        }

        /// <summary>
        /// Ends a timer cue that was cancelled or failed. It clears the scene's on-air and cue
        /// flags and, for program items, recomputes the LED and re-enables Show. cancelCuedBoard
        /// receives true for a plain cancel and false when bFromError is set.
        /// </summary>
        private void cancelCueTckTimerItem(PlaylistItem objTckItem, bool bFromError = false)
        {
            if (Globals.DebugLog)
            {
                ErrorLog.LogDebug(String.Format("Cue TckTimer Item [{0}:{1}] Preview={2} - {3}",
                    objTckItem.scene.ID, objTckItem.scene.name, objTckItem.scene.isPreview, ((bFromError) ? "failed" : "cancelled")));
            }

            objTckItem.scene.onair = objTckItem.scene.cued = objTckItem.scene.cueing = false;

            if (!objTckItem.scene.isPreview)
            {
                // The LED falls back to OnAir only if the item still held by the Show button
                // reports on air. Otherwise it goes to None.
                PlayStatus pStatus = PlayStatus.None;
                if (BtnTckTimerShow.Tag != null)
                {
                    PlaylistItem curTckTimerItem = BtnTckTimerShow.Tag as PlaylistItem;
                    PlayStatus pStatus2 = getStatusCodeFromBoard(curTckTimerItem.scene);  
                    if (isStatusOnAir(pStatus2))
                        pStatus = PlayStatus.OnAir;
                }
                setLEDState(objTckItem.scene.outputType, pStatus);
                enableTckTimerShowBtn();
            }

            cancelCuedBoard(objTckItem, (!bFromError), false);
        }

        /// <summary>
        /// Marshals to the UI thread so any thread ending a cue can re-enable the button.
        /// </summary>
        private void enableTckTimerShowBtn()
        {
            if (InvokeRequired)
            {
                BeginInvoke((MethodInvoker)delegate()
                {
                    enableTckTimerShowBtn();
                });
                return;
            }

            BtnTckTimerShow.Enabled = true;
        }

        #endregion

        #region Ticker News

        /// <summary>
        /// First step of showing regular news. It returns true once the cue command has been
        /// queued, not when the item is on air. It returns false if preview is disabled for a
        /// preview request or if the combo gives no board.
        /// </summary>
        private bool showTckNewsAsync(bool bPreview)
        {
            // Stopping rotation before cueing keeps the interval timer from firing while a new
            // item is on its way.
            if (!bPreview)
                TmrTckNewsTimer.Stop();

            if (!Globals.EnablePreview & bPreview)
                return false;

            Board objBoard = getBoardFromCombo(CboTckNewsScene, true, OutputSceneType.TckNews);
            if (objBoard == null)
            {
                return false;
            }

            // The preview flag travels on the board, and the later cue and show steps read
            // scene.isPreview to choose buttons, tags and fields.
            objBoard.isPreview = bPreview;     //always reset this flag
            PlaylistItem objCurItem = new PlaylistItem() { scene = objBoard };
            if (Globals.DebugLog)
            {
                ErrorLog.LogDebug(String.Format("ShowTckNewsAsync: OnAir Item [{0}:{1}] Preview={2} Cancel={3}",
                    objCurItem.scene.ID, objCurItem.scene.name, objCurItem.scene.isPreview, objCurItem.scene.cancel));
            }

            // The stored reference is what hideTckNews flags as cancelled if the user stops before
            // the cue completes. showTckNewsCont clears it again.
            if (!bPreview)
                m_objTckNewsCurAsyncItem = objCurItem;  //store this to allow to cancel
            else
                m_objTckNewsCurPvwAsyncItem = objCurItem;  //store this to allow to cancel

            setBoardCued(objBoard, PlayStatus.Cueing);
            // Program LED: Cueing if nothing is on air, CueingAndOnAir if the Show button's item
            // is on air. Preview leaves the LED alone.
            PlayStatus pStatus = PlayStatus.Cueing;
            if (!bPreview)
            {
                //this will determine if the color must go yellow or green, depending
                //on whether there's an on-air scene at the moment or not
                PlaylistItem curTckNewsItem = (PlaylistItem)BtnTckNewsShow.Tag;
                if (curTckNewsItem != null)
                {
                    PlayStatus pStatus2 = getStatusCodeFromBoard(curTckNewsItem.scene);
                    if (isStatusOnAir(pStatus2))
                        pStatus = PlayStatus.CueingAndOnAir;
                }
                setLEDState(objBoard.outputType, pStatus);
            }

            // Queued on XPr3CmdEng, whose cue handler is expected to continue with cueTckNews and
            // then ShowTckNewsCont.
            Globals.XPr3CmdEng.SendXPrCmd(XPrCmdType.CueTckNewsItem, new object[] { objCurItem });
            return true;
        }

        /// <summary>
        /// Final step of showing regular news, on the UI thread. It drops the pending-cue
        /// reference, gives up if cancelled, swaps out whatever the button holds, shows the new
        /// scene and, for program, restarts rotation.
        /// </summary>
        private void showTckNewsCont(PlaylistItem objTckItem)
        {
            if (InvokeRequired)
            {
                BeginInvoke((MethodInvoker)delegate()
                {
                    showTckNewsCont(objTckItem);
                });
                return;
            }

            if (objTckItem != null)
            {
                bool bIsPreview = objTckItem.scene.isPreview;

                if (Globals.DebugLog)
                {
                    ErrorLog.LogDebug(String.Format("ShowTckNewsCont: Start - [{0}:{1}] Preview={2} Cancel={3}",
                        objTckItem.scene.ID, objTckItem.scene.name, bIsPreview, objTckItem.scene.cancel));
                }

                //these fields are only to store a reference of the current item to allow to cancel,
                //if user stops one async operation to start another operation, as well as to avoid
                //cancelling the current item after it has been finalised!
                if (!bIsPreview)
                    m_objTckNewsCurAsyncItem = null;
                else
                    m_objTckNewsCurPvwAsyncItem = null;

                // A cancel set while cueing is honoured here and routed through
                // cancelCueTckNewsItem so the LED and Show button are restored.
                if (objTckItem.scene.cancel)
                {
                    cancelCueTckNewsItem(objTckItem, false);
                    return;
                }

                RadButton btn = (bIsPreview) ? BtnTckNewsClear : BtnTckNewsShow;

                //show background too, if auto show option is checked
                if (!bIsPreview && Globals.TckBkgAutoShow)
                {
                    if (BtnTckBkgShow.Tag == null)
                        BtnTckBkgShow_Click(null, null);
                }

                bool bTriggerOut = false;
                PlaylistItem curObj = btn.Tag as PlaylistItem;
                if (curObj != null)
                {
                    // The old item is hidden only when hideOutputItemIfNotUseUpdate reports it
                    // must be, which also depends on the ChkTckNewsUseUpdate box. Otherwise the
                    // new item is shown without a trigger-out.
                    bTriggerOut = hideOutputItemIfNotUseUpdate(btn, bIsPreview, curObj, objTckItem, ChkTckNewsUseUpdate, false);
                    if (bTriggerOut)
                    {
                        WebCG curCgMgr = getCGMgr(curObj.scene.outputType, curObj.scene.isPreview, false);
                        if (curCgMgr == null)
                            return;

                        curCgMgr.HideBoard(curObj.scene, bIsPreview, true, false);
                        // For the XPression scene format, the hide above is treated as enough and
                        // showOutputItem is told not to trigger out again.
                        if (Globals.IsSceneFmtXPression)
                            bTriggerOut = false;
                    }
                }

                //show item now
                showOutputItem(btn, objTckItem.scene, null, bIsPreview, bTriggerOut, false);

                if (!bIsPreview)
                {
                    //start timer
                    Globals.TckNewsTimer = (double)UpdTckNewsTimer.Value;
                    // Seconds to milliseconds, for example 7.5 gives 7500. Timer.Interval rejects
                    // values below 1, so the up-down value must produce at least 1 ms.
                    TmrTckNewsTimer.Interval = (int)(Globals.TckNewsTimer * 1000);
                    TmrTckNewsTimer.Start();
                }

                if (Globals.DebugLog)
                {
                    ErrorLog.LogDebug(String.Format("ShowTckNewsCont: Done - [{0}:{1}] Preview={2} Cancel={3}",
                        objTckItem.scene.ID, objTckItem.scene.name, objTckItem.scene.isPreview, objTckItem.scene.cancel));
                }
            }
        }

        /// <summary>
        /// Stops regular news on program or preview. It flags any pending cue as cancelled and
        /// forgets it, flags the displayed item too, and then hides the button's output. For
        /// program it also stops rotation.
        /// </summary>
        private void hideTckNews(bool bPreview)
        {
            if (!bPreview)
            {
                TmrTckNewsTimer.Stop();

                //cancel async if user stops it without any other load
                if (m_objTckNewsCurAsyncItem != null)
                {
                    m_objTckNewsCurAsyncItem.scene.cancel = true;
                    m_objTckNewsCurAsyncItem = null;
                }
            }
            else
            {
                //cancel async if user stops it without any other load
                if (m_objTckNewsCurPvwAsyncItem != null)
                {
                    m_objTckNewsCurPvwAsyncItem.scene.cancel = true;
                    m_objTckNewsCurPvwAsyncItem = null;
                }
            }

            RadButton btn = (bPreview) ? BtnTckNewsClear : BtnTckNewsShow;
            // Flagging the displayed item lets any step still holding that item see the cancel.
            if (btn.Tag != null)
                ((btn.Tag as PlaylistItem).scene).cancel = true;

            hideOutputItem(btn, bPreview, false);

            if (Globals.DebugLog)
                ErrorLog.LogDebug("HideTckNews: Done");
        }

        /// <summary>
        /// Hides a program news board later, but only if the Show button is still empty at that
        /// moment. If a new item has gone on air meanwhile, nothing is done.
        /// </summary>
        private void hideTckNewsDelayed(PlaylistItem objItem)
        {
            //check again whether the OnAir button is not in use now
            if (BtnTckNewsShow.Tag == null)
            {
                OutputSceneType OutputSceneType = OutputSceneType.TckNews;
                WebCG CgMgr = getCGMgr(OutputSceneType, false, false);
                if (CgMgr == null)
                    return;

                // The board is hidden only when AddBoardToDict succeeds for the program manager.
                if (CgMgr.AddBoardToDict(OutputSceneType, objItem.scene, false, true, false))
                {
                    CgMgr.HideBoard(objItem.scene, false, false, false);
                }
            }
        }

        /// <summary>
        /// Fills the scene tags, returning false if that fails, and for crawl boards advances to
        /// the next news entry. Example with index -1 and an empty list: a refill to 3 entries sets
        /// index 0 ("1 of 3"). Later calls give "2 of 3", then "3 of 3", and the next one reaches
        /// 3, which refills and wraps to 0. If a refill grows the list to 5, index 3 is kept and
        /// shows "4 of 5".
        /// </summary>
        private bool refreshTckNewsData(Board objBoard, bool bPreview)
        {
            BLCgSceneAutoData objData = fillSceneTags(objBoard, bPreview, true, false);
            if (objData == null)
                return false;

            List<Caption> lstCaps = getCaptionsListFromBoard(objBoard);

            //crawl info if enabled
            if (Board.IsTypeCrawl(objBoard))
            {
                bool bRefill = false;
                // The index only moves forward while the list has entries. Running off the end or
                // starting empty triggers a refill.
                if (m_lstTckNewsInfo.Count > 0)
                {
                    m_nTckNewsNdx++;
                    if (m_nTckNewsNdx >= m_lstTckNewsInfo.Count)
                    {
                        bRefill = true;
                    }
                }
                else
                {
                    bRefill = true;
                }

                if (bRefill)
                {
                    // updateTickerList may replace the list by ref, which is why its count is read
                    // again right after.
                    updateTickerList(ref m_lstTckNewsInfo, OutputSceneType.TckNews);
                    if (m_nTckNewsNdx >= m_lstTckNewsInfo.Count)
                    {
                        m_nTckNewsNdx = 0;
                    }
                    else if (m_nTckNewsNdx < 0 && m_lstTckNewsInfo.Count > 0)
                    {
                        m_nTckNewsNdx = 0;
                    }
                }

                // An index of -1 remains only when the list is still empty after the refill, and
                // then the status text is cleared.
                if (m_nTckNewsNdx < 0)
                    statusTckNewsInfo("");
                else
                    statusTckNewsInfo(String.Format("{0} of {1}", m_nTckNewsNdx + 1, m_lstTckNewsInfo.Count));

                // Whenever the list has entries, the steps above leave the index in range. With an
                // empty list the scene is updated with null news data.
                NewsInfo curInfo = (m_lstTckNewsInfo.Count > 0) ? m_lstTckNewsInfo[m_nTckNewsNdx].InfoItem : null;

                (objData as BLWebSceneTicker).UpdateSceneData(lstCaps, curInfo);
            }

            return true;
        }

        /// <summary>
        /// Ends a regular-news cue that was cancelled or failed. It clears the scene flags,
        /// restores the program LED to OnAir or None from the Show button's current item, and
        /// re-enables Show. It is reached from showTckNewsCont, cueTckNews and the
        /// CancelCueTckNewsItem command.
        /// </summary>
        private void cancelCueTckNewsItem(PlaylistItem objTckItem, bool bFromError = false)
        {
            if (Globals.DebugLog)
            {
                ErrorLog.LogDebug(String.Format("Cue TckNews Item [{0}:{1}] Preview={2} - {3}",
                    objTckItem.scene.ID, objTckItem.scene.name, objTckItem.scene.isPreview, ((bFromError) ? "failed" : "cancelled")));
            }

            objTckItem.scene.onair = objTckItem.scene.cued = objTckItem.scene.cueing = false;

            if (!objTckItem.scene.isPreview)
            {
                PlayStatus pStatus = PlayStatus.None;
                if (BtnTckNewsShow.Tag != null)
                {
                    PlaylistItem curTckNewsItem = BtnTckNewsShow.Tag as PlaylistItem;
                    PlayStatus pStatus2 = getStatusCodeFromBoard(curTckNewsItem.scene);  
                    if (isStatusOnAir(pStatus2))
                        pStatus = PlayStatus.OnAir;
                }
                setLEDState(objTckItem.scene.outputType, pStatus);
                enableTckNewsShowBtn();
            }

            cancelCuedBoard(objTckItem, (!bFromError), false);
        }

        /// <summary>
        /// Marshals to the UI thread before enabling, so it can be called from any thread.
        /// </summary>
        private void enableTckNewsShowBtn()
        {
            if (InvokeRequired)
            {
                BeginInvoke((MethodInvoker)delegate()
                {
                    enableTckNewsShowBtn();
                });
                return;
            }

            BtnTckNewsShow.Enabled = true;
        }

        /// <summary>
        /// Cue step for regular news. It checks cancel both before and after the data refresh,
        /// since a hide can flag the item while the refresh runs. On success it marks the scene
        /// data and LED as cued and queues ShowTckNewsCont, returning true.
        /// </summary>
        private bool cueTckNews(PlaylistItem objTckItem)
        {
            if (objTckItem != null && objTckItem.scene != null)
            {
                if (objTckItem.scene.cancel)
                {
                    cancelCueTckNewsItem(objTckItem, false);
                    return false;
                }

                if (refreshTckNewsData(objTckItem.scene, objTckItem.scene.isPreview))
                {
                    if (objTckItem.scene.cancel)
                    {
                        cancelCueTckNewsItem(objTckItem, false);
                        return false;
                    }

                    // Preview and program keep separate scene data, chosen by the scene's own
                    // preview flag.
                    BLCgSceneAutoData objData = objTckItem.scene.isPreview ? objTckItem.scene.PvwSceneTag : objTckItem.scene.SceneTag;
                    if (objData != null)
                    {
                        if (Globals.DebugLog)
                        {
                            ErrorLog.LogDebug(String.Format("Cue TckNews Item [{0}] Preview={1}", objTckItem.scene.name, objTckItem.scene.isPreview));
                        }

                        objData.IsCued = true;

                        setBoardCued(objTckItem.scene, PlayStatus.Cued);
                        if (!objTckItem.scene.isPreview)
                        {
                            //this will determine if the color must go yellow or green, depending
                            //on whether there's an on-air scene at the moment or not
                            PlayStatus pStatus = PlayStatus.Cued;
                            // Program LED: Cued, or CuedAndOnAir if the Show button's item is
                            // currently on air.
                            if (BtnTckNewsShow.Tag != null)
                            {
                                PlaylistItem curTckNewsItem = BtnTckNewsShow.Tag as PlaylistItem;
                                PlayStatus pStatus2 = getStatusCodeFromBoard(curTckNewsItem.scene);  
                                if (isStatusOnAir(pStatus2))
                                    pStatus = PlayStatus.CuedAndOnAir;
                            }
                            setLEDState(objTckItem.scene.outputType, pStatus);
                        }

                        //just trigger the display of the item
                        Globals.XPrCmdEng.SendXPrCmd(XPrCmdType.ShowTckNewsCont, new object[] { objTckItem });
                        return true;
                    }
                }
            }

            //if it fails, call the finalizer function
            Globals.XPr3CmdEng.SendXPrCmd(XPrCmdType.CancelCueTckNewsItem, new object[] { objTckItem, true });
            // Every failure path that was not a cancel ends here: null item or scene, failed
            // refresh, or missing scene data. The cancel is queued with bFromError true.
            return false;
        }

        /// <summary>
        /// Resets program news rotation: it empties the entry list and sets the index to -1, so the
        /// next refresh refills and starts at entry 1. Preview calls change nothing.
        /// </summary>
        private void clearTckNewsData(bool bPreview)
        {
            if(!bPreview)
            {
                //reset columns data
                m_lstTckNewsInfo.Clear();
                m_nTckNewsNdx = -1;
                statusTckNewsInfo("");
            }
        }
        #endregion

        #region Ticker Break News

        /// <summary>
        /// Break-news version of showTckNewsAsync. It uses the break-news combo, pending-cue
        /// fields, rotation timer and LED logic, and queues CueTckBrkNewsItem on XPr3CmdEng. A true
        /// result means only that the cue was requested.
        /// </summary>
        private bool showTckBrkNewsAsync(bool bPreview)
        {
            if (!bPreview)
                TmrTckBrkNewsTimer.Stop();

            if (!Globals.EnablePreview & bPreview)
                return false;

            Board objBoard = getBoardFromCombo(CboTckBrkNewsScene, true, OutputSceneType.TckBrkNews);
            if (objBoard == null)
            {
                return false;
            }

            // The cue and show steps read the preview flag from the board, so it is set again on
            // every request.
            objBoard.isPreview = bPreview;     //always reset this flag
            PlaylistItem objCurItem = new PlaylistItem() { scene = objBoard };
            if (Globals.DebugLog)
            {
                ErrorLog.LogDebug(String.Format("ShowTckBrkNewsAsync: OnAir Item [{0}:{1}] Preview={2} Cancel={3}",
                    objCurItem.scene.ID, objCurItem.scene.name, objCurItem.scene.isPreview, objCurItem.scene.cancel));
            }

            // The stored pending item is what hideTckBrkNews flags as cancelled before the cue
            // completes.
            if (!bPreview)
                m_objTckBrkNewsCurAsyncItem = objCurItem;  //store this to allow to cancel
            else
                m_objTckBrkNewsCurPvwAsyncItem = objCurItem;  //store this to allow to cancel

            setBoardCued(objBoard, PlayStatus.Cueing);
            PlayStatus pStatus = PlayStatus.Cueing;
            if (!bPreview)
            {
                //this will determine if the color must go yellow or green, depending
                //on whether there's an on-air scene at the moment or not
                PlaylistItem curTckBrkNewsItem = (PlaylistItem)BtnTckBrkNewsShow.Tag;
                if (curTckBrkNewsItem != null)
                {
                    PlayStatus pStatus2 = getStatusCodeFromBoard(curTckBrkNewsItem.scene);
                    if (isStatusOnAir(pStatus2))
                        pStatus = PlayStatus.CueingAndOnAir;
                }
                setLEDState(objBoard.outputType, pStatus);
            }

            Globals.XPr3CmdEng.SendXPrCmd(XPrCmdType.CueTckBrkNewsItem, new object[] { objCurItem });
            return true;
        }

        /// <summary>
        /// Break-news final show step on the UI thread. It clears the pending-cue reference,
        /// honours a cancel, hides or updates the button's current item depending on
        /// ChkTckBrkNewsUseUpdate, shows the new scene and, for program, restarts the break-news
        /// rotation timer.
        /// </summary>
        private void showTckBrkNewsCont(PlaylistItem objTckItem)
        {
            if (InvokeRequired)
            {
                BeginInvoke((MethodInvoker)delegate()
                {
                    showTckBrkNewsCont(objTckItem);
                });
                return;
            }

            if (objTckItem != null)
            {
                bool bIsPreview = objTckItem.scene.isPreview;

                if (Globals.DebugLog)
                {
                    ErrorLog.LogDebug(String.Format("ShowTckBrkNewsCont: Start - [{0}:{1}] Preview={2} Cancel={3}",
                        objTckItem.scene.ID, objTckItem.scene.name, bIsPreview, objTckItem.scene.cancel));
                }

                //these fields are only to store a reference of the current item to allow to cancel,
                //if user stops one async operation to start another operation, as well as to avoid
                //cancelling the current item after it has been finalised!
                if (!bIsPreview)
                    m_objTckBrkNewsCurAsyncItem = null;
                else
                    m_objTckBrkNewsCurPvwAsyncItem = null;

                if (objTckItem.scene.cancel)
                {
                    cancelCueTckBrkNewsItem(objTckItem, false);
                    return;
                }

                RadButton btn = (bIsPreview) ? BtnTckBrkNewsClear : BtnTckBrkNewsShow;

                //show background too, if auto show option is checked
                if (!bIsPreview && Globals.TckBkgAutoShow)
                {
                    if (BtnTckBkgShow.Tag == null)
                        BtnTckBkgShow_Click(null, null);
                }

                bool bTriggerOut = false;
                PlaylistItem curObj = btn.Tag as PlaylistItem;
                if (curObj != null)
                {
                    // Same decision as in the regular-news path: the old break-news item is hidden
                    // only when the helper says it must be.
                    bTriggerOut = hideOutputItemIfNotUseUpdate(btn, bIsPreview, curObj, objTckItem, ChkTckBrkNewsUseUpdate, false);
                    if (bTriggerOut)
                    {
                        WebCG curCgMgr = getCGMgr(curObj.scene.outputType, curObj.scene.isPreview, false);
                        if (curCgMgr == null)
                            return;

                        curCgMgr.HideBoard(curObj.scene, bIsPreview, true, false);
                        if (Globals.IsSceneFmtXPression)
                            bTriggerOut = false;
                    }
                    
                }

                //show item now
                showOutputItem(btn, objTckItem.scene, null, bIsPreview, bTriggerOut, false);

                if (!bIsPreview)
                {
                    //start timer
                    Globals.TckBrkNewsTimer = (double)UpdTckBrkNewsTimer.Value;
                    // Seconds from the up-down control converted to milliseconds. The result must
                    // be at least 1 for Timer.Interval.
                    TmrTckBrkNewsTimer.Interval = (int)(Globals.TckBrkNewsTimer * 1000);
                    TmrTckBrkNewsTimer.Start();
                }

                if (Globals.DebugLog)
                {
                    ErrorLog.LogDebug(String.Format("ShowTckBrkNewsCont: Done - [{0}:{1}] Preview={2} Cancel={3}",
                        objTckItem.scene.ID, objTckItem.scene.name, objTckItem.scene.isPreview, objTckItem.scene.cancel));
                }
            }
        }

        /// <summary>
        /// Stops break news on program or preview. It stops rotation for program, flags and forgets
        /// any pending cue, flags the displayed item as cancelled, then hides the button's output.
        /// </summary>
        private void hideTckBrkNews(bool bPreview)
        {
            if (!bPreview)
            {
                TmrTckBrkNewsTimer.Stop();

                //cancel async if user stops it without any other load
                if (m_objTckBrkNewsCurAsyncItem != null)
                {
                    m_objTckBrkNewsCurAsyncItem.scene.cancel = true;
                    m_objTckBrkNewsCurAsyncItem = null;
                }
            }
            else
            {
                //cancel async if user stops it without any other load
                if (m_objTckBrkNewsCurPvwAsyncItem != null)
                {
                    m_objTckBrkNewsCurPvwAsyncItem.scene.cancel = true;
                    m_objTckBrkNewsCurPvwAsyncItem = null;
                }
            }

            RadButton btn = (bPreview) ? BtnTckBrkNewsClear : BtnTckBrkNewsShow;
            if (btn.Tag != null)
                ((btn.Tag as PlaylistItem).scene).cancel = true;

            hideOutputItem(btn, bPreview, false);

            if (Globals.DebugLog)
                ErrorLog.LogDebug("HideTckBrkNews: Done");
        }

        /// <summary>
        /// Deferred program hide for break news, applied only while the break-news Show button
        /// still holds no item.
        /// </summary>
        private void hideTckBrkNewsDelayed(PlaylistItem objItem)
        {
            //check again whether the OnAir button is not in use now
            if (BtnTckBrkNewsShow.Tag == null)
            {
                OutputSceneType OutputSceneType = OutputSceneType.TckBrkNews;
                WebCG CgMgr = getCGMgr(OutputSceneType, false, false);
                if (CgMgr == null)
                    return;

                if (CgMgr.AddBoardToDict(OutputSceneType, objItem.scene, false, true, false))
                {
                    CgMgr.HideBoard(objItem.scene, false, false, false);
                }
            }
        }

        /// <summary>
        /// Break-news counterpart of refreshTckNewsData, using m_lstTckBrkNewsInfo and
        /// m_nTckBrkNewsNdx. The index advances on each call and wraps to 0 after a refill at the
        /// end of the list, with the status text shown as "n of count".
        /// </summary>
        private bool refreshTckBrkNewsData(Board objBoard, bool bPreview)
        {
            BLCgSceneAutoData objData = fillSceneTags(objBoard, bPreview, true, false);
            if (objData == null)
                return false;

            List<Caption> lstCaps = getCaptionsListFromBoard(objBoard);

            //crawl info if enabled
            if (Board.IsTypeCrawl(objBoard))
            {
                bool bRefill = false;
                if (m_lstTckBrkNewsInfo.Count > 0)
                {
                    m_nTckBrkNewsNdx++;
                    if (m_nTckBrkNewsNdx >= m_lstTckBrkNewsInfo.Count)
                    {
                        bRefill = true;
                    }
                }
                else
                {
                    bRefill = true;
                }

                // After a refill the index is brought back to 0 if it is past the end, or if it is
                // -1 and the list now has entries.
                if (bRefill)
                {
                    updateTickerList(ref m_lstTckBrkNewsInfo, OutputSceneType.TckBrkNews);
                    if (m_nTckBrkNewsNdx >= m_lstTckBrkNewsInfo.Count)
                    {
                        m_nTckBrkNewsNdx = 0;
                    }
                    else if (m_nTckBrkNewsNdx < 0 && m_lstTckBrkNewsInfo.Count > 0)
                    {
                        m_nTckBrkNewsNdx = 0;
                    }
                }

                if (m_nTckBrkNewsNdx < 0)
                    statusTckBrkNewsInfo("");
                else
                    statusTckBrkNewsInfo(String.Format("{0} of {1}", m_nTckBrkNewsNdx + 1, m_lstTckBrkNewsInfo.Count));

                // A null news entry is passed when the list is empty, and the index is in range
                // otherwise.
                NewsInfo curInfo = (m_lstTckBrkNewsInfo.Count > 0) ? m_lstTckBrkNewsInfo[m_nTckBrkNewsNdx].InfoItem : null;

                (objData as BLWebSceneTicker).UpdateSceneData(lstCaps, curInfo);
            }

            return true;
        }

        /// <summary>
        /// Ends a break-news cue that was cancelled or failed. It clears the scene flags, sets the
        /// program LED to OnAir only if the break-news Show item is on air, re-enables that button,
        /// and calls cancelCuedBoard with the inverse of bFromError.
        /// </summary>
        private void cancelCueTckBrkNewsItem(PlaylistItem objTckItem, bool bFromError = false)
        {
            if (Globals.DebugLog)
            {
                ErrorLog.LogDebug(String.Format("Cue TckBrkNews Item [{0}:{1}] Preview={2} - {3}",
                    objTckItem.scene.ID, objTckItem.scene.name, objTckItem.scene.isPreview, ((bFromError) ? "failed" : "cancelled")));
            }

            objTckItem.scene.onair = objTckItem.scene.cued = objTckItem.scene.cueing = false;

            if (!objTckItem.scene.isPreview)
            {
                PlayStatus pStatus = PlayStatus.None;
                if (BtnTckBrkNewsShow.Tag != null)
                {
                    PlaylistItem curTckBrkNewsItem = BtnTckBrkNewsShow.Tag as PlaylistItem;
                    PlayStatus pStatus2 = getStatusCodeFromBoard(curTckBrkNewsItem.scene);
                    if (isStatusOnAir(pStatus2))
                        pStatus = PlayStatus.OnAir;
                }
                setLEDState(objTckItem.scene.outputType, pStatus);
                enableTckBrkNewsShowBtn();
            }

            cancelCuedBoard(objTckItem, (!bFromError), false);
        }

        /// <summary>
        /// UI-thread wrapper that re-enables the break-news Show button from any calling thread.
        /// </summary>
        private void enableTckBrkNewsShowBtn()
        {
            if (InvokeRequired)
            {
                BeginInvoke((MethodInvoker)delegate()
                {
                    enableTckBrkNewsShowBtn();
                });
                return;
            }

            BtnTckBrkNewsShow.Enabled = true;
        }
        #endregion
    }
}
