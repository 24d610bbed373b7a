/*
 * Drives the scene tab and the ticker buttons of the main form. Typing in or picking from the
 * event, playlist and contest combos only restarts per-combo WinForms timers. When a timer ticks,
 * typed text is matched to an item by prefix, and the contest list and the five candidate or party
 * textboxes are refreshed, so quick input ends in one database read. The shared m_bScnSelfChange
 * flag marks changes made by code: it mutes the combo handlers and tells selChangeScnContest
 * whether to reset the choice index and the all-contests loop. TmrScnAllContest steps through the
 * contests while a scene is on air and cues each one. The ticker buttons pass each click on to the
 * selected tickers' own show, clear or preview routines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Telerik.WinControls.UI;
using Telerik.WinControls.UI.Data;
using BLSoft;
using ReaderUtils;

namespace ElectionsPlayer
{
    //========================== SCENES CTRL EVENT HANDLERS

    public partial class FormMain : RadForm
    {
        /// <summary>
        /// Debounces a selection in one of the three scene combos by restarting that combo's
        /// selection timer. The real work runs later in TmrScnComboSelChange_Tick.
        /// </summary>
        private void CboScnCombo_SelectedIndexChanged(object sender, PositionChangedEventArgs e)
        {
            // Selections made by code, such as refilling the contest combo, set this flag, so they
            // never queue a timer of their own.
            if (m_bScnSelfChange)
            {
                return;
            }

            RadDropDownList cboScnCombo = sender as RadDropDownList;

            // Returns early on any event that isWeirdCboSelNdxChangedEvent flags for this combo.
            if (isWeirdCboSelNdxChangedEvent(cboScnCombo, e))
            {
                return;
            }

            // An event or playlist change refills the contest list, so it also cancels pending
            // contest and playlist or event timers. A later contest selection would be overwritten
            // by that refill anyway.
            if (cboScnCombo == CboScnEvent)
            {
                TmrScnContestSelChange.Stop();
                TmrScnPlaylistSelChange.Stop();
                TmrScnEventSelChange.Stop();
                TmrScnEventSelChange.Start();
            }
            else if (cboScnCombo == CboScnPlaylist)
            {
                TmrScnContestSelChange.Stop();
                TmrScnEventSelChange.Stop();
                TmrScnPlaylistSelChange.Stop();
                TmrScnPlaylistSelChange.Start();
            }
            else if (cboScnCombo == CboScnContest)
            {
                // A contest change leaves the event and playlist timers running, because it does
                // not alter the contest list.
                TmrScnContestSelChange.Stop();
                TmrScnContestSelChange.Start();
            }
        }

        //-------------------------------

        private void CboScnCombo_TextChanged(object sender, EventArgs e)
        {
            // Text set by textChangedScnCombo during auto-completion is ignored here, so writing
            // the matched text back does not start another round of matching.
            if (m_bScnSelfChange)
            {
                return;
            }

            RadDropDownList cboScnCombo = sender as RadDropDownList;

            // Uses the same timer priority as the selection handler: event text cancels the
            // playlist and contest text timers, playlist text cancels the event and contest text
            // timers, and contest text only restarts its own timer.
            if (cboScnCombo == CboScnEvent)
            {
                TmrScnContestTextChanged.Stop();
                TmrScnPlaylistTextChanged.Stop();
                TmrScnEventTextChanged.Stop();
                TmrScnEventTextChanged.Start();
            }
            else if (cboScnCombo == CboScnPlaylist)
            {
                TmrScnContestTextChanged.Stop();
                TmrScnEventTextChanged.Stop();
                TmrScnPlaylistTextChanged.Stop();
                TmrScnPlaylistTextChanged.Start();
            }
            else if (cboScnCombo == CboScnContest)
            {
                TmrScnContestTextChanged.Stop();
                TmrScnContestTextChanged.Start();
            }
        }

        //-------------------------------

        private void TmrScnComboTextChanged_Tick(object sender, EventArgs e)
        {
            // One handler serves all three text timers, so the sender decides which combo to
            // complete. Each timer is one-shot: it is stopped here and only restarted by new
            // typing.
            System.Windows.Forms.Timer timer = sender as System.Windows.Forms.Timer;
            timer.Stop();

            RadDropDownList cboScnCombo = null;

            if (timer == TmrScnEventTextChanged)
            {
                TmrScnPlaylistTextChanged.Stop();
                TmrScnContestTextChanged.Stop();
                cboScnCombo = CboScnEvent;
            }
            else if (timer == TmrScnPlaylistTextChanged)
            {
                TmrScnEventTextChanged.Stop();
                TmrScnContestTextChanged.Stop();
                cboScnCombo = CboScnPlaylist;
            }
            else if (timer == TmrScnContestTextChanged)
            {
                cboScnCombo = CboScnContest;
            }

            // If the sender matches none of the three timers, cboScnCombo stays null and
            // textChangedScnCombo returns at once.
            textChangedScnCombo(cboScnCombo);
        }

        //-------------------------------

        private void textChangedScnCombo(RadDropDownList cboScnCombo)
        {
            // Nothing to complete when the tick came from an unknown timer.
            if (cboScnCombo == null)
            {
                return;
            }

            // Takes the first item whose text starts with the typed text, ignoring case. For items
            // "Alpha", "Beta", "Bravo", typing "br" matches index 2 and writes "Bravo" into the
            // box. Empty text matches index 0. When nothing matches, the loop ends with no change.
            for (int i = 0; i < cboScnCombo.Items.Count; i++)
            {
                if (cboScnCombo.Items[i].Text.StartsWith(cboScnCombo.Text,
                        StringComparison.OrdinalIgnoreCase) == true)
                {
                    // When the match is already the selected item, nothing more is done, so
                    // retyping the current name does not reload candidates.
                    if (cboScnCombo.SelectedIndex != i)
                    {
                        // The flag wraps the text write so the TextChanged and
                        // SelectedIndexChanged handlers ignore it. Because of that, the selection
                        // timer is restarted by hand below so the new item is still processed.
                        m_bScnSelfChange = true;
                        cboScnCombo.Text = cboScnCombo.Items[i].Text;
                        m_bScnSelfChange = false;

                        if (cboScnCombo == CboScnEvent)
                        {
                            TmrScnEventSelChange.Stop();
                            TmrScnEventSelChange.Start();
                        }
                        else if (cboScnCombo == CboScnPlaylist)
                        {
                            TmrScnPlaylistSelChange.Stop();
                            TmrScnPlaylistSelChange.Start();
                        }
                        else if (cboScnCombo == CboScnContest)
                        {
                            TmrScnContestSelChange.Stop();
                            TmrScnContestSelChange.Start();
                        }
                    }

                    // Stops at the first match, so an earlier item wins over any later item with
                    // the same prefix.
                    break;
                }
            }
        }

        //-------------------------------

        private void TmrScnComboSelChange_Tick(object sender, EventArgs e)
        {
            // Like the text timers, each selection timer fires once and is stopped here.
            System.Windows.Forms.Timer timer = sender as System.Windows.Forms.Timer;
            timer.Stop();

            // An event or playlist tick cancels the other list timer and the contest timer, then
            // rebuilds the contest list and candidates. A contest tick only refreshes the
            // candidates for the chosen contest.
            if (timer == TmrScnEventSelChange)
            {
                TmrScnPlaylistSelChange.Stop();
                TmrScnContestSelChange.Stop();

                selChangeScnCombo();
            }
            else if (timer == TmrScnPlaylistSelChange)
            {
                TmrScnEventSelChange.Stop();
                TmrScnContestSelChange.Stop();

                selChangeScnCombo();
            }
            else if (timer == TmrScnContestSelChange)
            {
                selChangeScnContest();
            }
        }

        //-------------------------------

        private void selChangeScnCombo()
        {
            // The flag stays set during the refill and the refresh. The refill's selection events
            // are then ignored, and selChangeScnContest runs in self-change mode: it keeps the
            // all-contests timer running, keeps the current choice index, and skips the loop
            // restart and the focus change at its end.
            m_bScnSelfChange = true;

            fillScnContestsCombo(false);
            selChangeScnContest();

            m_bScnSelfChange = false;

            // Focus goes to the contest combo so the operator can type a contest name right after
            // picking an event or playlist.
            CboScnContest.Focus();
        }

        //-------------------------------

        private void selChangeScnContest()
        {
            // A change by the user stops the running all-contests cycle. Changes driven by the
            // loop or by selChangeScnCombo keep it going.
            if (!m_bScnSelfChange)
            {
                TmrScnAllContest.Stop();
            }

            // Only five candidate slots exist. Any candidates or parties after the fifth get no
            // textbox here.
            RadTextBox[] arrTbxScnCands =
            {
                TbxScnCand1,
                TbxScnCand2,
                TbxScnCand3,
                TbxScnCand4,
                TbxScnCand5
            };

            // Index 0 of the scene combo is never treated as a scene. With it selected, only the
            // contest name box is cleared, and the play info and candidate boxes keep their old
            // values.
            if (CboScnScene.SelectedIndex > 0)
            {
                Board board = getBoardFromCombo(CboScnScene, true,
                    OutputSceneType.Scene);
                ContestInfo contest = getCboContest(CboScnContest);
                TbxScnContest.Text = (contest != null) ? contest.DisplayName : "";

                if (Board.IsTypeArea(board))
                {
                    List<Candidate> lstCands = null;
                    List<Candidate> lstCandsVis = null;

                    // The cached play info is reused only when isPlsPlayoutInfoSame matches it to
                    // this scene, contest and current max choice count. Otherwise it is dropped
                    // and rebuilt below.
                    PlayoutInfo playInfo = m_objScnPlayInfo;

                    if (playInfo != null)
                    {
                        PlaylistItem tPlsItem = new PlaylistItem()
                        {
                            scene = board,
                            contest = contest,
                            maxChoiceCount = Globals.GetMaxChoiceCount(
                                Globals.ScnCandsShowType,
                                Globals.ScnCandsShowMaxCand
                            )
                        };

                        if (!isPlsPlayoutInfoSame(tPlsItem, playInfo))
                        {
                            playInfo = null;
                        }
                    }

                    if (contest != null)
                    {
                        // Reads candidates from the database when there is no reusable play info,
                        // when its ChoiceIndex is below 1, or when it holds no candidates.
                        // Otherwise the cached lists are kept, so a loop already paging through
                        // this contest keeps the same candidate order.
                        if (playInfo == null || playInfo.ChoiceIndex < 1 ||
                            playInfo.Candidates == null ||
                            playInfo.Candidates.Count < 1)
                        {
                            DbPoolInst dbPoolInst =
                                Globals.DbInstMgr.GetDbInst(true,
                                    "CboScnContest_SelectedIndexChanged: " +
                                    "GetCandidatesForContest(" +
                                    contest.DisplayName + ")");

                            // When no database instance is ready, the method logs and returns. The
                            // textboxes and m_objScnPlayInfo then keep their previous contents.
                            if (dbPoolInst == null || !dbPoolInst.Db.Inited)
                            {
                                ErrorLog.LogError(
                                    "CboScnContest_SelectedIndexChanged: " +
                                    "GetCandidatesForContest(" +
                                    contest.DisplayName +
                                    ") failed. Reason: Db Instance not available."
                                );
                                return;
                            }

                            lstCands = dbPoolInst.Db.GetCandidates(contest,
                                Globals.ScnResultsSortType);
                            // The visible list is a separate copy of the full list. Removing
                            // hidden candidates from it leaves lstCands complete, and both lists
                            // are stored in the play info.
                            lstCandsVis = new List<Candidate>();
                            lstCandsVis.AddRange(lstCands);
                            Globals.DbInstMgr.FreeDbInst(dbPoolInst);

                            Globals.RemoveHiddenCandidates(lstCandsVis, false);
                        }
                        else
                        {
                            lstCands = playInfo.Candidates;
                            lstCandsVis = playInfo.CandidatesVisible;
                        }

                        // Fills the slots in visible order and blanks the slots past the end. With
                        // three visible candidates, slots 4 and 5 get empty text and a null Tag.
                        // Each Tag holds the Candidate object itself.
                        for (int i = 0; i < arrTbxScnCands.Length; i++)
                        {
                            if (lstCandsVis != null &&
                                i < lstCandsVis.Count)
                            {
                                arrTbxScnCands[i].Text =
                                    Candidate.MakeDisplayName(lstCandsVis[i]);
                                arrTbxScnCands[i].Tag = lstCandsVis[i];
                            }
                            else
                            {
                                arrTbxScnCands[i].Text = "";
                                arrTbxScnCands[i].Tag = null;
                            }
                        }

                        // The contest combo's Tag is read as the list of contests it was filled
                        // from. With SelectedIndex 2 and 7 contests the label reads "3 of 7".
                        List<ContestInfo> lstCons = (List<ContestInfo>)
                            CboScnContest.Tag;
                        LblScnContestCount.Text =
                            String.Format("{0} of {1}",
                                CboScnContest.SelectedIndex + 1,
                                lstCons.Count);
                    }
                    else
                    {
                        for (int i = 0; i < arrTbxScnCands.Length; i++)
                        {
                            arrTbxScnCands[i].Text = "";
                            arrTbxScnCands[i].Tag = null;
                        }
                    }

                    // A fresh PlayoutInfo is created only when none could be reused. A reused one
                    // is updated in place with the values below.
                    if (playInfo == null)
                    {
                        playInfo = new PlayoutInfo();
                        playInfo.Board = board;
                    }

                    // A user-driven change restarts paging from the first choice. Under the
                    // self-change flag the existing ChoiceIndex is kept.
                    if (!m_bScnSelfChange)
                    {
                        playInfo.ChoiceIndex = 0;
                    }

                    playInfo.Contest = contest;
                    playInfo.Candidates = lstCands;
                    playInfo.CandidatesVisible = lstCandsVis;
                    // The max choice count and the sort type are written on every call, so changes
                    // to the page settings or the result sort reach the play info the next time
                    // this runs.
                    playInfo.MaxChoiceCount = Globals.GetMaxChoiceCount(
                        Globals.ScnCandsShowType,
                        Globals.ScnCandsShowMaxCand
                    );
                    playInfo.ResSortType = Globals.ScnResultsSortType;

                    m_objScnPlayInfo = playInfo;
                    updateScnCandOthers(board, playInfo);
                }
                else if (Board.IsTypeParty(board))
                {
                    ContestPlaylist playlist = null;
                    EventInfo evt = null;
                    List<ContestInfo> lstCons = null;
                    // A party board reads from the database for both contests and parties, so one
                    // instance is held until both lookups are done and then freed.
                    DbPoolInst dbPoolInst =
                        Globals.DbInstMgr.GetDbInst(true,
                            "CboScnContest_SelectedIndexChanged: GetParties()");

                    if (dbPoolInst == null || !dbPoolInst.Db.Inited)
                    {
                        ErrorLog.LogError(
                            "CboScnContest_SelectedIndexChanged: GetParties() " +
                            "failed. Reason: Db Instance not available."
                        );
                        return;
                    }

                    // Takes contests from the playlist or the event, depending on which radio
                    // button is checked, always in alphabetical order. With neither checked, or
                    // with nothing chosen in the matching combo, lstCons stays null.
                    if (RdoScnPlaylist.IsChecked)
                    {
                        playlist = getCboContestPlaylist(CboScnPlaylist);

                        if (playlist != null)
                        {
                            lstCons = getContestsForPlaylist(playlist,
                                ElectionSortOrder.ALPHA, dbPoolInst);
                        }
                    }
                    else if (RdoScnEvent.IsChecked)
                    {
                        evt = getCboEvent(CboScnEvent);

                        if (evt != null)
                        {
                            lstCons = getContestsForEvent(evt,
                                ElectionSortOrder.ALPHA, dbPoolInst);
                        }
                    }

                    List<Party> lstParties = getPartiesForContests(
                        lstCons, Globals.ScnResultsSortType, dbPoolInst);
                    Globals.DbInstMgr.FreeDbInst(dbPoolInst);

                    // Same slot filling as for candidates, but with Party objects in the Tags. An
                    // empty or null party list blanks all five slots.
                    if (lstParties != null && lstParties.Count > 0)
                    {
                        for (int i = 0; i < arrTbxScnCands.Length; i++)
                        {
                            if (i < lstParties.Count)
                            {
                                arrTbxScnCands[i].Text =
                                    Party.MakeDisplayName(lstParties[i]);
                                arrTbxScnCands[i].Tag = lstParties[i];
                            }
                            else
                            {
                                arrTbxScnCands[i].Text = "";
                                arrTbxScnCands[i].Tag = null;
                            }
                        }
                    }
                    else
                    {
                        for (int i = 0; i < arrTbxScnCands.Length; i++)
                        {
                            arrTbxScnCands[i].Text = "";
                            arrTbxScnCands[i].Tag = null;
                        }
                    }

                    PlayoutInfo playInfo = m_objScnPlayInfo;

                    // Keeps the cached play info only when it matches this scene, playlist, event
                    // ID (0 when no event) and max choice count.
                    if (playInfo != null)
                    {
                        PlaylistItem plsItem = new PlaylistItem()
                        {
                            scene = board,
                            contestPlaylist = playlist,
                            eventID = (evt != null) ? evt.ID : 0,
                            maxChoiceCount = Globals.GetMaxChoiceCount(
                                Globals.ScnCandsShowType,
                                Globals.ScnCandsShowMaxCand
                            )
                        };

                        if (!isPlsPlayoutInfoSame(plsItem, playInfo))
                        {
                            playInfo = null;
                        }
                    }

                    // Board, playlist, event and contests are set only on a new PlayoutInfo. A
                    // reused one keeps its originals, while parties, sort type and the counts
                    // below are refreshed every time.
                    if (playInfo == null)
                    {
                        playInfo = new PlayoutInfo();
                        playInfo.Board = board;
                        playInfo.ContestPlaylist = playlist;
                        playInfo.Event = evt;
                        playInfo.Contests = lstCons;
                    }

                    playInfo.Parties = lstParties;
                    playInfo.ResSortType = Globals.ScnResultsSortType;
                    playInfo.MaxChoiceCount = Globals.GetMaxChoiceCount(
                        Globals.ScnCandsShowType,
                        Globals.ScnCandsShowMaxCand
                    );
                    // GetMaxPartyTagIndex gives an index, so one is added to get a count. A
                    // highest tag index of 4 means 5 party tags.
                    playInfo.MaxPartyTags =
                        BLCgSceneAutoData.GetMaxPartyTagIndex(board.project,
                            board.scene) + 1;

                    m_objScnPlayInfo = playInfo;
                    updateScnCandOthers(board, playInfo);
                }
                else
                {
                    // Scenes that are neither area nor party boards carry no play info, which the
                    // loop tick and the clear button check before using it.
                    m_objScnPlayInfo = null;
                }

                // After a user change while the scene is on air in all-contests mode, the loop
                // restarts from this contest. Otherwise focus moves to Take so the new selection
                // can go to air.
                if (!m_bScnSelfChange)
                {
                    if (BtnScnTake.Tag != null && RdoScnAllContests.IsChecked)
                    {
                        restartLoopFromCurrentContest();
                    }
                    else
                    {
                        BtnScnTake.Focus();
                    }
                }
            }
            else
            {
                TbxScnContest.Text = "";
            }
        }

        //-------------------------------

        private void RdoScnPlaylist_CheckStateChanged(
            object sender, EventArgs e)
        {
            // m_bIniting keeps form setup from triggering database reloads while controls get
            // their first values.
            if (m_bIniting) return;

            // Each radio button gets the event both when it becomes checked and when it becomes
            // unchecked. Reacting only to the checked one makes one switch reload the list once.
            if (RdoScnPlaylist.IsChecked)
            {
                selChangeScnCombo();
            }
        }

        //-------------------------------

        private void RdoScnEvent_CheckStateChanged(object sender,
            EventArgs e)
        {
            if (m_bIniting) return;

            if (RdoScnEvent.IsChecked)
            {
                selChangeScnCombo();
            }
        }

        //-------------------------------

        private void RdoScnAllContestSort_CheckStateChanged(object sender,
            EventArgs e)
        {
            if (m_bIniting) return;

            // The sort order is saved only for the button that became checked. The contest list is
            // rebuilt for every call, including the event raised by the button being unchecked.
            if (sender == RdoScnAllContestSortID &&
                RdoScnAllContestSortID.IsChecked)
            {
                Globals.ScnAllContestsSortOrder = ElectionSortOrder.ID;
            }
            else if (sender == RdoScnAllContestSortAlpha &&
                     RdoScnAllContestSortAlpha.IsChecked)
            {
                Globals.ScnAllContestsSortOrder = ElectionSortOrder.ALPHA;
            }

            selChangeScnCombo();
        }

        //-------------------------------

        private void BtnScnRefreshEventPlaylist_Click(object sender,
            EventArgs e)
        {
            // Reloads whichever source is active by calling its radio handler directly. Those
            // handlers use neither of their arguments, so the nulls are harmless.
            if (RdoScnEvent.IsChecked)
            {
                RdoScnEvent_CheckStateChanged(RdoScnEvent, null);
            }
            else
            {
                RdoScnPlaylist_CheckStateChanged(RdoScnPlaylist, null);
            }
        }

        //-------------------------------

        private void BtnScnGetCand_Click(object sender, EventArgs e)
        {
            // Maps each of the five Get buttons to its textbox. A sender that is none of them
            // leaves the method at once.
            RadTextBox tbxCand = null;
            //--------------
            if (sender == BtnScnGetCand1)
                tbxCand = TbxScnCand1;
            else if (sender == BtnScnGetCand2)
                tbxCand = TbxScnCand2;
            else if (sender == BtnScnGetCand3)
                tbxCand = TbxScnCand3;
            else if (sender == BtnScnGetCand4)
                tbxCand = TbxScnCand4;
            else if (sender == BtnScnGetCand5)
                tbxCand = TbxScnCand5;
            else
                return;
            //--------------

            CandContest candSel = (CandContest)tbxCand.Tag;

            // An empty slot opens the picker on the last candidate chosen in any slot, so several
            // candidates from one contest can be picked in a row.
            if (candSel == null && m_objScnLastCandContest != null)
            {
                candSel = m_objScnLastCandContest;
            }

            FormCand form = new FormCand(candSel);
            //--------------

            if (form.ShowDialog(this) == DialogResult.OK)
            {
                // Only a confirmed dialog that returns a candidate changes the slot. Cancel, or OK
                // with no candidate, leaves the slot as it was.
                CandContest cand = form.GetCandidate();
                //--------------

                if (cand != null)
                {
                    tbxCand.Text = CandContest.MakeDisplayName(cand, false);
                    tbxCand.Tag = cand;
                    m_objScnLastCandContest = cand;
                }
            }
        }

        //-------------------------------

        private void ChkScnBkgImg_CheckStateChanged(object sender, EventArgs e)
        {
            // Redraws the scene thumbnail, with or without the background scene depending on the
            // checkbox.
            showThumbnail(PbxScnImg, CboScnScene, CboScnBkgScene,
                Globals.LstSceneBoards, ChkScnBkgImg.Checked);
        }

        //-------------------------------

        private void UpdScnAllContestTimer_ValueChanged(object sender,
            EventArgs e)
        {
            // The setting is saved only after start-up, but the timer interval is recomputed every
            // time. The value is in seconds, so 2.5 becomes 2500 ms.
            if (!m_bIniting)
            {
                Globals.ScnAllContestTimer = (double)UpdScnAllContestTimer.Value;
            }

            TmrScnAllContest.Interval =
                (int)(Globals.ScnAllContestTimer * 1000.0);
        }

        //-------------------------------

        private void TmrScnAllContest_Tick(object sender, EventArgs e)
        {
            // The timer is stopped at entry and this handler never starts it again.
            TmrScnAllContest.Stop();

            if (Globals.DebugLog)
            {
                ErrorLog.LogDebug(String.Format(
                    "TmrScnAllContest_Tick: IsQuick={0} Scene='{1}'",
                    m_bScnAllContestQuickTimer, CboScnScene.Text
                ));
            }

            // After one tick at the quick interval, the timer goes back to the configured
            // interval.
            if (m_bScnAllContestQuickTimer)
            {
                m_bScnAllContestQuickTimer = false;
                TmrScnAllContest.Interval =
                    (int)(Globals.ScnAllContestTimer * 1000.0);
            }

            // The loop only acts while something is on air, which BtnScnTake.Tag marks.
            if (BtnScnTake.Tag != null)
            {
                Board bkgBoard = null;

                if (CboScnBkgScene.SelectedIndex > 0)
                {
                    // A null background board is passed on as is, so the cue still goes out
                    // without a background.
                    bkgBoard = getBoardFromCombo(CboScnBkgScene, false,
                        OutputSceneType.Scene);

                    // Don't check for null here so something will always
                    // be shown!!
                }

                //--------------

                if (CboScnScene.SelectedIndex > 0)
                {
                    Board sceneBoard = getBoardFromCombo(CboScnScene, true,
                        OutputSceneType.Scene);

                    if (sceneBoard == null) return;

                    if (Board.IsTypeArea(sceneBoard) ||
                        Board.IsTypeParty(sceneBoard))
                    {
                        // When checkScnChoiceIndex returns false the loop moves to another
                        // contest. When it returns true the current contest stays and only
                        // updateScnCandOthers refreshes its choices.
                        if (!checkScnChoiceIndex(sceneBoard))
                        {
                            // A restart pending from restartLoopFromCurrentContest replays the
                            // current contest from choice 0 instead of advancing.
                            if (m_bScnAllContestRestart)
                            {
                                m_bScnAllContestRestart = false;
                                m_objScnPlayInfo.ChoiceIndex = 0;
                            }
                            else
                            {
                                int nPvwIndex = CboScnContest.SelectedIndex;

                                // Advances one contest and wraps at the end. On the last of 3
                                // items (index 2), playlist mode refills the list and starts at 0,
                                // or at -1 when the refill is empty. Event mode wraps straight to
                                // 0.
                                if (nPvwIndex < CboScnContest.Items.Count - 1)
                                {
                                    nPvwIndex++;
                                }
                                else
                                {
                                    if (RdoScnPlaylist.IsChecked)
                                    {
                                        m_bScnSelfChange = true;
                                        fillScnContestsCombo(true);
                                        m_bScnSelfChange = false;

                                        if (CboScnContest.Items.Count > 0)
                                        {
                                            nPvwIndex = 0;
                                        }
                                        else
                                        {
                                            nPvwIndex = -1;
                                        }
                                    }
                                    else
                                    {
                                        nPvwIndex = 0;
                                    }
                                }

                                // The flag makes this selection bypass the debounce timers and
                                // keeps selChangeScnContest from stopping this loop or resetting
                                // the choice index.
                                m_bScnSelfChange = true;
                                CboScnContest.SelectedIndex = nPvwIndex;
                                selChangeScnContest();
                                m_bScnSelfChange = false;
                            }
                        }
                        else
                        {
                            m_bScnAllContestRestart = false;
                            updateScnCandOthers(sceneBoard, m_objScnPlayInfo);
                        }
                    }

                    // Cues only when a contest is selected. After an empty playlist refill the
                    // index is -1 and nothing is sent.
                    if (CboScnContest.SelectedIndex >= 0)
                    {
                        PlaylistItem plsItem = new PlaylistItem();
                        plsItem.scene = sceneBoard;
                        plsItem.backgroundScene = bkgBoard;

                        // Marks the board and the scene LED as cueing before sending the
                        // CueScnItem command to the engine.
                        setBoardCued(sceneBoard, PlayStatus.Cueing);
                        setLEDState(sceneBoard.outputType, PlayStatus.Cueing);
                        Globals.XPr3CmdEng.SendXPrCmd(XPrCmdType.CueScnItem,
                            plsItem);
                    }
                }
            }
        }

        //-------------------------------

        private void RdoScnContest_CheckStateChanged(object sender,
            EventArgs e)
        {
            // Switching to single-contest mode while on air stops the loop and unlocks the scene
            // and background combos that all-contests mode locked.
            if (RdoScnContest.IsChecked && BtnScnTake.Tag != null)
            {
                TmrScnAllContest.Stop();
                CboScnScene.Enabled = true;
                CboScnBkgScene.Enabled = true;
            }

            if (TabsScnInfo.Visible && RdoScnContest.IsChecked)
            {
                // The auto-update panel is shown only in single-contest mode.
                PnlScnAutoUpdate.Visible = true;
            }
        }

        //-------------------------------

        private void RdoScnAllContests_CheckStateChanged(object sender,
            EventArgs e)
        {
            // Switching to all-contests mode while on air locks the scene combos so the loop keeps
            // one scene, then restarts the cycle from the current contest.
            if (RdoScnAllContests.IsChecked && BtnScnTake.Tag != null)
            {
                CboScnScene.Enabled = false;
                CboScnBkgScene.Enabled = false;
                restartLoopFromCurrentContest();
            }

            if (TabsScnInfo.Visible && RdoScnAllContests.IsChecked)
            {
                PnlScnAutoUpdate.Visible = false;
            }
        }

        //-------------------------------

        private void CboScnSortResType_SelectedIndexChanged(object sender,
            PositionChangedEventArgs e)
        {
            if (isWeirdCboSelNdxChangedEvent(CboScnSortResType, e))
            {
                return;
            }

            if (!m_bIniting)
            {
                int index = CboScnSortResType.SelectedIndex;

                // A negative index (no selection) falls back to the first sort type, so the Tag
                // read never uses index -1.
                if (index < 0)
                {
                    index = 0;
                }

                Globals.ScnResultsSortType = (ResultsSortTypeInfo)
                    CboScnSortResType.Items[index].Tag;

                // Restarts a settings timer so quick changes to the sort type are applied once.
                TmrScnSettingsChanged.Stop();
                TmrScnSettingsChanged.Start();
            }
        }

        //-------------------------------

        private void BtnScnResPages_Click(object sender, EventArgs e)
        {
            // The current party-controls visibility decides whether the page dialog works with
            // parties or candidates.
            bool isParty = m_bScnPartyCtrlsVisible;

            FormCandPage form = new FormCandPage();
            form.ShowType = Globals.ScnCandsShowType;
            form.MaxChoiceCount = Globals.ScnCandsShowMaxCand;
            form.IsParty = isParty;

            if (form.ShowDialog() == DialogResult.OK)
            {
                // Only an actual change to the show type or max count is saved, shown in the label
                // and applied to the candidate info.
                if (Globals.ScnCandsShowType!= form.ShowType ||
                    Globals.ScnCandsShowMaxCand != form.MaxChoiceCount)
                {
                    Globals.ScnCandsShowType = form.ShowType;
                    Globals.ScnCandsShowMaxCand = form.MaxChoiceCount;
                    updateLblCandOrPartyPages(Globals.ScnCandsShowType,
                        Globals.ScnCandsShowMaxCand, LblScnResPages, isParty);
                    updateScnCandInfoOnCandChanges();
                }
            }
        }
        
        //-------------------------------

        private void BtnScnCue_Click(object sender, EventArgs e)
        {
            // Cue only: the first argument false means program output and the second true means
            // cue without taking.
            showSceneAsync(false, true);
        }

        //-------------------------------

        private void BtnScnPreview_Click(object sender, EventArgs e)
        {
            // The button's text marks which state it is in: text starting with "Show" runs show,
            // any other text runs hide.
            if (BtnScnPreview.Text.StartsWith("Show"))
            {
                // Needs at least one scene board and a real scene choice, not index 0.
                if (Globals.LstSceneBoards.Count < 1 ||
                    CboScnScene.SelectedIndex < 1)
                {
                    return;
                }

                Board sceneBoard = getBoardFromCombo(CboScnScene,
                    true, OutputSceneType.Scene);

                if (sceneBoard == null)
                {
                    return;
                }

                // Marks the board as a preview before showSceneAsync runs.
                sceneBoard.isPreview = true;

                Board bkgBoard = getBoardFromCombo(CboScnBkgScene,
                    false, OutputSceneType.Scene);

                PlaylistItem plsItem = new PlaylistItem();
                plsItem.scene = sceneBoard;
                plsItem.backgroundScene = bkgBoard;

                // The button is set to its shown state and disabled only when showSceneAsync
                // returns true. It stays disabled until the hide branch runs.
                if (showSceneAsync(true, false))
                {
                    setButtonState(BtnScnPreview, true);
                    BtnScnPreview.Enabled = false;
                }
            }
            else
            {
                BtnScnPreview.Enabled = false;
                BtnScnPreview.Refresh();

                // Hide cancels any preview still loading by setting its cancel flag and dropping
                // the reference.
                if (m_objScnCurPvwAsyncItem != null)
                {
                    m_objScnCurPvwAsyncItem.scene.cancel = true;
                    m_objScnCurPvwAsyncItem = null;
                }

                if (BtnScnPreview.Tag != null)
                {
                    hideOutputItem(BtnScnPreview, true, false);
                }

                setButtonState(BtnScnPreview, false);
                BtnScnPreview.Enabled = true;
            }
        }
        
        //-------------------------------
        
        private void BtnScnTake_Click(object sender, EventArgs e)
        {
            // A cue waiting in BtnScnCue.Tag is used before any new load. A cue that has finished
            // goes to air at once. One still cueing, when nothing else is loading, becomes the
            // current async item and the method returns without showing anything.
            if (BtnScnCue.Tag != null)
            {
                PlaylistItem plsItem = BtnScnCue.Tag as PlaylistItem;

                if (plsItem.scene.cued)
                {
                    BtnScnCue.Tag = null;
                    showOutputItem(BtnScnTake, plsItem);
                    return;
                }
                else if (m_objScnCurAsyncItem == null)
                {
                    BtnScnCue.Tag = null;
                    m_objScnCurAsyncItem = plsItem;
                    return;
                }
            }

            // Without a usable cue, the scene is loaded and shown as a new item.
            showSceneAsync(false, false);
        }

        //-------------------------------

        private void BtnScnClear_Click(object sender, EventArgs e)
        {
            // Disabled and repainted at once so the button cannot be clicked again while the clear
            // runs on the UI thread.
            BtnScnClear.Enabled = false;
            BtnScnClear.Refresh();

            if (m_objScnCurAsyncItem != null)
            {
                m_objScnCurAsyncItem.scene.cancel = true;
                m_objScnCurAsyncItem = null;
            }

            // An on-air item is hidden. With nothing on air, a pending cue is cancelled instead.
            if (BtnScnTake.Tag != null)
            {
                hideOutputItem(BtnScnTake, false, false);
            }
            else if (BtnScnCue.Tag != null)
            {
                PlaylistItem plsItem = BtnScnCue.Tag as PlaylistItem;

                plsItem.scene.cancel = true;

                // These just in case cue completes 
                // after cancel is checked one of the times 
                // and it can catch the cancel
                plsItem.scene.cued =
                plsItem.scene.cueing =
                plsItem.scene.onair =
                false;
            }

            CboScnBkgScene.Enabled = true;
            CboScnScene.Enabled = true;

            // Resets paging to the first choice and refreshes the choice controls, so the next
            // take starts from the first page.
            if (m_objScnPlayInfo != null)
            {
                m_objScnPlayInfo.ChoiceIndex = 0;
                updateScnCandOthers(m_objScnPlayInfo.Board, m_objScnPlayInfo);
            }

            // A cue cancelled above is dropped, its LED turned off and its board released. A cue
            // left alone because something was on air keeps an LED that matches its board's
            // status.
            if (BtnScnCue.Tag != null)
            {
                PlaylistItem plsItem = BtnScnCue.Tag as PlaylistItem;

                if (plsItem.scene.cancel)
                {
                    BtnScnCue.Tag = null;
                    setLEDState(OutputSceneType.Scene, PlayStatus.None);

                    cancelCuedBoard(plsItem, true, false);

                    enableSceneBtn(PlayoutType.CueOnly);
                }
                else
                {
                    PlayStatus stat = getStatusCodeFromBoard(plsItem.scene);
                    setLEDState(OutputSceneType.Scene, stat);
                }
            }

            BtnScnClear.Enabled = true;
        }

        //-------------------------------

        private void BtnTckShow_Click(object sender, EventArgs e)
        {
            // Show-all only calls the show handler of each ticker whose tab is visible and whose
            // group is selected, background first.
            ErrorLog.Log("UI All Tickers ON");

            BtnTckShow.Enabled = false;
            BtnTckShow.Refresh();

            if (Globals.TabTckVisible)
            {
                if (Globals.TabTckBackgroundVisible &&
                    Globals.GrpSelTckBkg)
                {
                    // The single-ticker handlers are called directly with null arguments.
                    BtnTckBkgShow_Click(null, null);
                }

                if (Globals.TabTckSponsorVisible &&
                    Globals.GrpSelTckSponsor)
                {
                    BtnTckSponsorShow_Click(null, null);
                }

                if (Globals.TabTckBugVisible &&
                    Globals.GrpSelTckBug)
                {
                    BtnTckBugShow_Click(null, null);
                }

                if (Globals.TabTckNewsVisible &&
                    Globals.GrpSelTckNews)
                {
                    BtnTckNewsShow_Click(null, null);
                }

                if (Globals.TabTckBrkNewsVisible &&
                    Globals.GrpSelTckBrkNews)
                {
                    BtnTckBrkNewsShow_Click(null, null);
                }

                if (Globals.TabTckTtlPartyVisible &&
                    Globals.GrpSelTckTtlParty)
                {
                    BtnTckTtlPartyShow_Click(null, null);
                }

                if (Globals.TabTckRdgResultsVisible &&
                    Globals.GrpSelTckRdgResults)
                {
                    BtnTckRdgResultsShow_Click(null, null);
                }

                if (Globals.TabTckUtlPartyVisible &&
                    Globals.GrpSelTckUtlParty)
                {
                    BtnTckUtlPartyShow_Click(null, null);
                }

                if (Globals.TabTckTimerVisible &&
                    Globals.GrpSelTckTimer)
                {
                    BtnTckTimerShow_Click(null, null);
                }
            }

            BtnTckShow.Enabled = true;
        }

        //-------------------------------

        private void BtnTckClear_Click(object sender, EventArgs e)
        {
            // Clear-all checks only group selection, not tab visibility. It clears breaking news
            // first and the background last, the reverse of the show order.
            ErrorLog.Log("UI All Tickers OFF");

            BtnTckClear.Enabled = false;
            BtnTckClear.Refresh();

            if (Globals.GrpSelTckBrkNews)
            {
                BtnTckBrkNewsClear_Click(null, null);
            }

            if (Globals.GrpSelTckNews)
            {
                BtnTckNewsClear_Click(null, null);
            }

            if (Globals.GrpSelTckTtlParty)
            {
                BtnTckTtlPartyClear_Click(null, null);
            }

            if (Globals.GrpSelTckRdgResults)
            {
                BtnTckRdgResultsClear_Click(null, null);
            }

            if (Globals.GrpSelTckUtlParty)
            {
                BtnTckUtlPartyClear_Click(null, null);
            }

            if (Globals.GrpSelTckSponsor)
            {
                BtnTckSponsorClear_Click(null, null);
            }

            if (Globals.GrpSelTckTimer)
            {
                BtnTckTimerClear_Click(null, null);
            }

            if (Globals.GrpSelTckBug)
            {
                BtnTckBugClear_Click(null, null);
            }

            if (Globals.GrpSelTckBkg)
            {
                BtnTckBkgClear_Click(null, null);
            }

            BtnTckClear.Enabled = true;
        }

        //-------------------------------

        /// <summary>
        /// Use for both Show and Hide buttons/events
        /// </summary>
        private void BtnTckPreview_Click(object sender, EventArgs e)
        {
            // One button toggles the preview: text starting with "Show" previews each visible,
            // selected ticker, and any other text hides them.
            if (BtnTckPreview.Text.StartsWith("Show"))
            {
                setButtonState(BtnTckPreview, true);

                if (Globals.TabTckVisible)
                {
                    if (Globals.TabTckBackgroundVisible &&
                        Globals.GrpSelTckBkg)
                    {
                        showTckBkg(true);
                    }

                    if (Globals.TabTckSponsorVisible &&
                        Globals.GrpSelTckSponsor)
                    {
                        showTckSponsor(true);
                    }

                    if (Globals.TabTckBugVisible &&
                        Globals.GrpSelTckBug)
                    {
                        showTckBug(true);
                    }

                    if (Globals.TabTckNewsVisible &&
                        Globals.GrpSelTckNews)
                    {
                        showTckNewsAsync(true);
                    }

                    if (Globals.TabTckBrkNewsVisible &&
                        Globals.GrpSelTckBrkNews)
                    {
                        showTckBrkNewsAsync(true);
                    }

                    if (Globals.TabTckTtlPartyVisible &&
                        Globals.GrpSelTckTtlParty)
                    {
                        showTckTtlPartyAsync(true);
                    }

                    if (Globals.TabTckRdgResultsVisible &&
                        Globals.GrpSelTckRdgResults)
                    {
                        showTckRdgResultsAsync(true);
                    }

                    if (Globals.TabTckUtlPartyVisible &&
                        Globals.GrpSelTckUtlParty)
                    {
                        showTckUtlPartyAsync(true);
                    }

                    if (Globals.TabTckTimerVisible &&
                        Globals.GrpSelTckTimer)
                    {
                        showTckTimer(true, false);
                    }
                }
            }
            else
            {
                // Hiding runs only when the ticker tab is visible and, like the clear-all order,
                // removes the background after the other tickers.
                setButtonState(BtnTckPreview, false);

                if (Globals.TabTckVisible)
                {
                    if (Globals.GrpSelTckBrkNews)
                    {
                        hideTckBrkNews(true);
                    }

                    if (Globals.GrpSelTckNews)
                    {
                        hideTckNews(true);
                    }

                    if (Globals.GrpSelTckTtlParty)
                    {
                        hideTckTtlParty(true);
                    }

                    if (Globals.GrpSelTckRdgResults)
                    {
                        hideTckRdgResults(true);
                    }

                    if (Globals.GrpSelTckUtlParty)
                    {
                        hideTckUtlParty(true);
                    }

                    if (Globals.GrpSelTckSponsor)
                    {
                        hideTckSponsor(true);
                    }

                    if (Globals.GrpSelTckBug)
                    {
                        hideTckBug(true);
                    }

                    if (Globals.GrpSelTckBkg)
                    {
                        hideTckBkg(true);
                    }

                    if (Globals.GrpSelTckTimer)
                    {
                        hideTckTimer(true, false);
                    }

                    if (Globals.GrpSelTckBkg)
                    {
                        hideTckBkg(true);
                    }
                }
            }
        }
    } // End class FormMain: RadForm
} // End namespace ElectionsPlayer
