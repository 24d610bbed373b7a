using BLSoft;
using Newtonsoft.Json;
using ReaderUtils;
using System;
using System.Windows.Forms;

namespace ElectionsPlayer
{
    partial class FormMain
    {
        // Ticker selection checkbox changes.
        //
        // This is a shared event handler for all the Ticker groups' selection checkboxes
        // that picks the group based on the sender object
        // Since Globals variables are NOT covered by the m_bIniting checking we need to
        // explicitly check that here
        //
        /// <summary>
        /// TCK GROUP SELECTION CHECK BOXES
        /// </summary>

        private void ChkTckSelect_CheckStateChanged(object sender, EventArgs e)
        {
            // Globals are not covered by the m_bIniting checks elsewhere, so this guard stops the
            // checkbox setup during form load from overwriting the saved group selections and
            // rewriting the preferences file.
            if (m_bIniting == false)
            {
                Telerik.WinControls.UI.RadCheckBox chk = sender as Telerik.WinControls.UI.RadCheckBox;

                if (chk != null)
                {
                    if (chk == ChkTckBkg)
                    {
                        Globals.GrpSelTckBkg = ChkTckBkg.Checked;
                    }
                    else if (chk == ChkTckTtlParty)
                    {
                        Globals.GrpSelTckTtlParty = ChkTckTtlParty.Checked;
                    }
                    else if (chk == ChkTckRdgResults)
                    {
                        Globals.GrpSelTckRdgResults = ChkTckRdgResults.Checked;
                    }
                    else if (chk == ChkTckBrkNews)
                    {
                        Globals.GrpSelTckBrkNews = ChkTckBrkNews.Checked;
                    }
                    else if (chk == ChkTckNews)
                    {
                        Globals.GrpSelTckNews = ChkTckNews.Checked;
                    }
                    else if (chk == ChkTckBug)
                    {
                        Globals.GrpSelTckBug = ChkTckBug.Checked;
                    }
                    else if (chk == ChkTckSponsor)
                    {
                        Globals.GrpSelTckSponsor = ChkTckSponsor.Checked;
                    }
                    else if (chk == ChkTckWidget)
                    {
                        Globals.GrpSelTckWidget = ChkTckWidget.Checked;
                    }
                    else if (chk == ChkTckUtlParty)
                    {
                        Globals.GrpSelTckUtlParty = ChkTckUtlParty.Checked;
                    }
                    else if (chk == ChkTckTimer)
                    {
                        Globals.GrpSelTckTimer = ChkTckTimer.Checked;
                    }
                    // The preferences are written for any RadCheckBox sender, even one that
                    // matches none of the ten boxes above, so every group selection is saved each
                    // time.
                    Globals.WriteTckGroupSelectionPreferences();
                }
            }
        }
            #region TCK BACKGROUND

            //
            // Ticker Background Controls Event Handlers
            // CboTckBkgScene and ChkTckBkgThumb also called as functions
            //

            private void CboTckBkgScene_SelectedIndexChanged(object sender, Telerik.WinControls.UI.Data.PositionChangedEventArgs e)
        {
            // Weird event filtering on CboTckBkg
            if (this.isWeirdCboSelNdxChangedEvent(CboTckBkgScene, e) == true)
            {
                // We're probably still doing combo box setup...
                return;
            }

            // The scene name is stored as the combo's display text, and the scene preferences are
            // written on every accepted change.
            Globals.TckBkgScene = CboTckBkgScene.Text;
            Globals.WriteSceneSelectionPreferences();

            // Also update the scene selection in the preview, but no auto-play
            ChkTckBkgThumb_CheckStateChanged(null, null);
        }

        private void CboTckBkgScene_ToolTipTextNeeded(object sender, Telerik.WinControls.ToolTipTextNeededEventArgs e)
        {
            // User is hovering the mouse over the combo box, provide tooltip with the scene layout
            setSceneComboToolTip(CboTckBkgScene, e);
        }

        private void ChkTckBkgThumb_CheckStateChanged(object sender, EventArgs e)
        {
            // whenever the checkbox is checked, update the preview and load the OnAir player with this scene
            if (ChkTckBkgThumb.Checked == true)
            {
                // The Background group passes its combo as the third argument and true as the
                // fourth. The other groups pass their combo second and false.
                showThumbnailFromCombo(PbxTckThumb, null, CboTckBkgScene, true);
                // Clears the other groups' thumb checkboxes so that only one group owns the shared
                // PbxTckThumb preview.
                clearTckChkThumbsExcept(ChkTckBkgThumb);

            }
        }

        private void BtnTckBkgShow_Click(object sender, EventArgs e)
        {
            // Prevent another button-click until first is complete
            this.BtnTckBkgShow.Enabled = false;
            // Forces an immediate repaint so the disabled state shows before showTckBkg runs on
            // the UI thread.
            this.BtnTckBkgShow.Refresh();       // required apparently

            // The button is re-enabled when this call returns.
            showTckBkg(false);

            this.BtnTckBkgShow.Enabled = true;
        }

        private void BtnTckBkgClear_Click(object sender, EventArgs e)
        {

            // Prevent another button-click until first is complete
            this.BtnTckBkgClear.Enabled = false;
            this.BtnTckBkgClear.Refresh();      // required apparently

            hideTckBkg(false);

            this.BtnTckBkgClear.Enabled = true;
        }


        private void ChkTckBkgLinkedShow_CheckStateChanged(object sender, EventArgs e)
        {
            // Setting/clearing this checkbox changes the global setting to be saved later
            // This check state changes when groups are selected/deselected
            Globals.TckBkgAutoShow = this.ChkTckBkgLinkedShow.Checked;
        }

        #endregion TCK BACKGROUND

        #region UTILITY PARTY GROUP

        //
        // Ticker Utility Party Controls Event Handlers
        //
        private void CboTckUtlPartyScene_SelectedIndexChanged(object sender, Telerik.WinControls.UI.Data.PositionChangedEventArgs e)
        {
            // Weird event filtering on CboTckUtlParty
            if (this.isWeirdCboSelNdxChangedEvent(CboTckUtlPartyScene, e) == true)
            {
                // We're probably still doing combo box setup...
                return;
            }

            // Selecting a new scene should update the layout/thumbnail image
            Globals.TckUtlPartyScene = CboTckUtlPartyScene.Text;
            Globals.WriteSceneSelectionPreferences();

            // The thumbnail handler ignores its arguments. It only updates the preview when this
            // group's thumb checkbox is checked.
            ChkTckUtlPartyThumb_CheckStateChanged(null, null);

            // updating these is fast so we can update these always.
            setContestPlaylistCombo(CboTckUtlPartyPlaylist); // Keep the races under the playlist selection
            // The playlist and event combos are refreshed on every accepted scene change, because
            // the comment here says these updates are fast.
            setEventCombo(CboTckUtlPartyEvent); // Keep the races under the event selection

        }

        private void CboTckUtlPartyScene_ToolTipTextNeeded(object sender, Telerik.WinControls.ToolTipTextNeededEventArgs e)
        {
            // User is hovering the mouse over the combo box, provide tooltip with the scene layout
            setSceneComboToolTip(CboTckUtlPartyScene, e);
        }

        private void ChkTckUtlPartyThumb_CheckStateChanged(object sender, EventArgs e)
        {
            // whenever the checkbox is checked, update the preview and load the OnAir player with this scene
            if (ChkTckUtlPartyThumb.Checked == true)
            {
                showThumbnailFromCombo(PbxTckThumb, CboTckUtlPartyScene, null, false);
                clearTckChkThumbsExcept(ChkTckUtlPartyThumb);
            }
        }

        private void CboTckUtlPartyPlaylist_Enter(object sender, EventArgs e)
        {
            // When the user clicks on the Playlist Combo Box, turn ON the corresponding radio for it
            if (RdoTckUtlPartyPlaylist.IsChecked == false)
            {
                // Setting IsChecked raises RdoTckUtlPartyPlaylist_CheckStateChanged, which
                // rebuilds the lists from this combo. The check avoids doing that again when the
                // radio is already on.
                RdoTckUtlPartyPlaylist.IsChecked = true;
            }
        }

        private void CboTckUtlPartyEvent_Enter(object sender, EventArgs e)
        {
            // When the user clicks on the Event Combo Box, turn ON the corresponding radio for it
            if (RdoTckUtlPartyEvent.IsChecked == false)
            {
                // Setting IsChecked raises the Event radio's CheckStateChanged, which rebuilds the
                // lists from the Event combo.
                RdoTckUtlPartyEvent.IsChecked = true;
            }
        }

        private void RdoTckUtlPartyPlaylist_CheckStateChanged(object sender, EventArgs e)
        {
            if (RdoTckUtlPartyPlaylist.IsChecked == true)
            {
                // Passing null, null reuses the combo handler to rebuild the contest and party
                // lists from the Playlist combo's current selection. The SelfChange and
                // weird-event checks still apply to this call.
                CboTckUtlPartyPlaylist_SelectedIndexChanged(null, null);
            }
        }

        private void RdoTckUtlPartyEvent_CheckStateChanged(object sender, EventArgs e)
        {
            if (RdoTckUtlPartyEvent.IsChecked == true)
            {
                CboTckUtlPartyEvent_SelectedIndexChanged(null, null);
                // This assigns the Total Party list from the Total Party contests, not the Utility
                // Party lists that the call above rebuilds.
                m_lstTckTtlPartyParties = getPartiesForContests(m_lstTckTtlPartyContest);
            }
        }

        private void CboTckUtlPartySortResType_SelectedIndexChanged(object sender, Telerik.WinControls.UI.Data.PositionChangedEventArgs e)
        {
            // Weird event filtering on
            if (this.isWeirdCboSelNdxChangedEvent(CboTckUtlPartySortResType, e) == true)
            {
                // We're probably still doing combo box setup...
                return;
            }

            // Selecting a new Sort option should update the global variable for external checks for count updates
            if (m_bIniting == false)
            {
                int ndx = CboTckUtlPartySortResType.SelectedIndex;
                // A negative SelectedIndex (no selection) falls back to the first item. The combo
                // must therefore hold at least one item, and each item's Tag must be a
                // ResultsSortTypeInfo, or the cast below throws.
                if (ndx < 0)
                {
                    ndx = 0;
                }
                // The chosen sort type is stored in Globals, where it is read by checks outside
                // this form.
                Globals.TckUtlPartyResultsSortType = (ResultsSortTypeInfo)CboTckUtlPartySortResType.Items[ndx].Tag;
            }
        }

        //
        // The Playlist combo box can change via a SelectedIndexChanged event or an Enter event
        // so what we do is set the checkbox if the Enter event happens, and use the SelectedIndexChanged
        // for all other syncs to the other combo boxes
        //

        private void CboTckUtlPartyPlaylist_SelectedIndexChanged(object sender, Telerik.WinControls.UI.Data.PositionChangedEventArgs e)
        {

            // Shares m_bTckUtlPartySelfChange with the Event handler. While either of them is
            // rebuilding the lists, a call to the other returns here.
            if (m_bTckUtlPartySelfChange == true)
            {
                // we are being called from our own call to this
                // in the Event/Playlist handlers to resync these
                return;
            }

            // Weird event filtering on
            if (this.isWeirdCboSelNdxChangedEvent(CboTckUtlPartyPlaylist, e) == true)
            {
                // We're probably still doing combo box setup...
                return;
            }

            ContestPlaylist pl = getCboContestPlaylist(CboTckUtlPartyPlaylist);

            // Reset the variable holding the selected (sorted) objects
            m_bTckUtlPartySelfChange = true;
            // The flag is set before the lists are recomputed. Any SelectedIndexChanged raised
            // while this runs then returns at the check above instead of recomputing. The contest
            // list must be assigned before the party list, because the parties are derived from
            // it.
            m_lstTckUtlPartyContest = getContestsForPlaylist(pl);

            // The update to the UI combo boxes rely on this variable having been updated
            m_lstTckUtlPartyParties = getPartiesForContests(m_lstTckUtlPartyContest);

            // Clear the flag only after both lists are consistent. Until it is cleared, the
            // Playlist and Event handlers of this group ignore every call.
            m_bTckUtlPartySelfChange = false;

        }

        private void CboTckUtlPartyEvent_SelectedIndexChanged(object sender, Telerik.WinControls.UI.Data.PositionChangedEventArgs e)
        {
            if (m_bTckUtlPartySelfChange == true)
            {
                // we are being called from our own call to this
                // in the Event/Playlist handlers to resync these
                return;
            }

            // Weird event filtering on
            if (this.isWeirdCboSelNdxChangedEvent(CboTckUtlPartyEvent, e) == true)
            {
                // We're probably still doing combo box setup...
                return;
            }

            EventInfo ei = getCboEvent(CboTckUtlPartyEvent);

            // Reset the variable holding the selected objects
            m_bTckUtlPartySelfChange = true;
            // The same guard as the Playlist handler. Contests come from the selected event
            // instead of the playlist, and the parties are then derived from them.
            m_lstTckUtlPartyContest = getContestsForEvent(ei);

            // The update to the UI combo boxes rely on this variable having been updated
            m_lstTckUtlPartyParties = getPartiesForContests(m_lstTckUtlPartyContest);
            m_bTckUtlPartySelfChange = false;
        }

        private void BtnTckUtlPartyShow_Click(object sender, EventArgs e)
        {
            // Prevent another button-click until first is complete
            this.BtnTckUtlPartyShow.Enabled = false;
            this.BtnTckUtlPartyShow.Refresh();      // required apparently

            // The button is re-enabled as soon as this call returns.
            showTckUtlPartyAsync(false);

            this.BtnTckUtlPartyShow.Enabled = true;

        }

        private void BtnTckUtlPartyClear_Click(object sender, EventArgs e)
        {
            // Prevent another button-click until first is complete
            this.BtnTckUtlPartyClear.Enabled = false;
            this.BtnTckUtlPartyClear.Refresh();     // required apparently

            hideTckUtlParty(false);

            this.BtnTckUtlPartyClear.Enabled = true;
        }

        private void BtnTckUtlPartyPages_Click(object sender, EventArgs e)
        {
            // User wants to set the # of pages used for the scene
            // Open dialog with the current value, update if Ok'd

            FormCandPage fcp = new FormCandPage();      // handles candidate and parties pages
            // IsParty selects party pages. The Race Results candidate-pages dialog leaves it
            // unset.
            fcp.IsParty = true;
            fcp.ShowType = Globals.TckUtlPartyShowPartiesType;
            fcp.MaxChoiceCount = Globals.TckUtlPartyShowMaxParty;

            // The dialog's values are written back to Globals only on OK. Cancelling leaves the
            // stored type and max count unchanged.
            if (fcp.ShowDialog() == DialogResult.OK)
            {
                // Cache the return values for next use
                Globals.TckUtlPartyShowPartiesType = fcp.ShowType;
                Globals.TckUtlPartyShowMaxParty = fcp.MaxChoiceCount;

                // The last argument is true for party pages. The candidate-pages label passes
                // false.
                updateLblCandOrPartyPages(Globals.TckUtlPartyShowPartiesType, Globals.TckUtlPartyShowMaxParty, LblTckUtlPartyPages, true); 
            }
        }

        private void UpdTckUtlPartyTimer_ValueChanged(object sender, EventArgs e)
        {
            // Only the Globals value is guarded. The interval below is always set, so during init
            // it is taken from the stored Globals value rather than from the spinner.
            if (m_bIniting == false)
            {
                // Individual tickers can differ since they are Dtls in the Timed Items
                Globals.TckUtlPartyTimer = (double)UpdTckUtlPartyTimer.Value;
            }

            // Whenever this value changes, reset the timer interval
            TmrTckUtlPartyTimer.Interval = (int)(Globals.TckUtlPartyTimer * 1000.0);
        }

        /// <summary>
        /// A non-null Tag on the Show button marks an item as on air. Each tick re-sends the ticker
        /// values for that item, unless its scene has been cancelled.
        /// </summary>
        private void TmrTckUtlPartyTimer_Tick(object sender, EventArgs e)
        {
            // Show that we're still on AIR by reloading the ticker values
            // Long-running timed items should not be allowed to persist without new ticker values
            //
                // IS it the case that the Tag is still set to the object?
                if (BtnTckUtlPartyShow.Tag != null)
                {
                    PlaylistItem tpi = BtnTckUtlPartyShow.Tag as PlaylistItem;

                    if (Globals.DebugLog == true)
                    {
                        ErrorLog.LogDebug(string.Format("TmrTckUtlPartyTimer_Tick: OnAir Item [{0}:{1}] Preview={2} Cancel={3}",
                            tpi.scene.ID, tpi.scene.name, tpi.scene.isPreview, tpi.scene.cancel));
                    }

                    // A cancelled scene is left alone. The tick only re-shows while scene.cancel
                    // is false.
                    if (tpi.scene.cancel == false)
                    {
                        showTckUtlPartyAsync(false);
                    }
                }
        }


        #endregion UTILITY PARTY GROUP

        #region TOTAL PARTY GROUP

        //
        // Ticker Total Party Controls Event Handlers
        //

        private void CboTckTtlPartyScene_SelectedIndexChanged(object sender, Telerik.WinControls.UI.Data.PositionChangedEventArgs e)
        {
            // Weird event filtering on CboTckTtlParty
            if (this.isWeirdCboSelNdxChangedEvent(CboTckTtlPartyScene, e) == true)
            {
                // We're probably still doing combo box setup...
                return;
            }

            // Selecting a new scene should update the layout/thumbnail image
            Globals.TckTtlPartyScene = CboTckTtlPartyScene.Text;
            Globals.WriteSceneSelectionPreferences();

            ChkTckTtlPartyThumb_CheckStateChanged(null, null);

            // updating these is fast so we can update these always.
            setContestPlaylistCombo(CboTckTtlPartyPlaylist); // Keep the races under the playlist selection
            // Both combos are refreshed on every accepted scene change.
            setEventCombo(CboTckTtlPartyEvent); // Keep the races under the event selection
        }

        private void CboTckTtlPartyScene_ToolTipTextNeeded(object sender, Telerik.WinControls.ToolTipTextNeededEventArgs e)
        {
            // User is hovering the mouse over the combo box, provide tooltip with the scene layout
            setSceneComboToolTip(CboTckTtlPartyScene, e);
        }

        private void ChkTckTtlPartyThumb_CheckStateChanged(object sender, EventArgs e)
        {
            // whenever the checkbox is checked, update the preview and load the OnAir player with this scene
            if (ChkTckTtlPartyThumb.Checked == true)
            {
                showThumbnailFromCombo(PbxTckThumb, CboTckTtlPartyScene, null, false);
                clearTckChkThumbsExcept(ChkTckTtlPartyThumb);
            }

        }

        private void CboTckTtlPartyPlaylist_Enter(object sender, EventArgs e)
        {
            // When the user clicks on the Playlist Combo Box, turn ON the corresponding radio for it
            if (RdoTckTtlPartyPlaylist.IsChecked == false)
            {
                // Setting the radio here raises its CheckStateChanged handler, which resyncs the
                // contests from the Playlist combo.
                RdoTckTtlPartyPlaylist.IsChecked = true;
            }
        }

        private void CboTckTtlPartyEvent_Enter(object sender, EventArgs e)
        {
            // When the user clicks on the Event Combo Box, turn ON the corresponding radio for it
            if (RdoTckTtlPartyEvent.IsChecked == false)
            {
                // Setting the radio here raises its CheckStateChanged handler, which resyncs the
                // contests from the Event combo.
                RdoTckTtlPartyEvent.IsChecked = true;
            }
        }

        private void RdoTckTtlPartyPlaylist_CheckStateChanged(object sender, EventArgs e)
        {
            if (RdoTckTtlPartyPlaylist.IsChecked == true)
            {
                CboTckTtlPartyPlaylist_SelectedIndexChanged(null, null);
            }
        }

        private void RdoTckTtlPartyEvent_CheckStateChanged(object sender, EventArgs e)
        {
            if (RdoTckTtlPartyEvent.IsChecked == true)
            {
                CboTckTtlPartyEvent_SelectedIndexChanged(null, null);
            }
        }

        private void CboTckTtlPartySortResType_SelectedIndexChanged(object sender, Telerik.WinControls.UI.Data.PositionChangedEventArgs e)
        {
            // Weird event filtering on
            if (this.isWeirdCboSelNdxChangedEvent(CboTckTtlPartySortResType, e) == true)
            {
                // We're probably still doing combo box setup...
                return;
            }

            // Selecting a new Sort option should update the global variable for external checks for count updates
            if (m_bIniting == false)
            {
                int ndx = CboTckTtlPartySortResType.SelectedIndex;
                // A negative index falls back to item 0. An empty combo, or a Tag that is not a
                // ResultsSortTypeInfo, makes the next line throw.
                if (ndx < 0)
                {
                    ndx = 0;
                }
                Globals.TckTtlPartyResultsSortType = (ResultsSortTypeInfo)CboTckTtlPartySortResType.Items[ndx].Tag;
            }
        }

        //
        // The Playlist combo box can change via a SelectedIndexChanged event or an Enter event
        // so what we do is set the checkbox if the Enter event happens, and use the SelectedIndexChanged
        // for all other syncs to the other combo boxes
        //

        private void CboTckTtlPartyPlaylist_SelectedIndexChanged(object sender, Telerik.WinControls.UI.Data.PositionChangedEventArgs e)
        {

            if (m_bTckTtlPartySelfChange == true)
            {
                // we are being called from our own call to this
                // in the Event/Playlist handlers to resync these
                return;
            }

            // Weird event filtering on
            if (this.isWeirdCboSelNdxChangedEvent(CboTckTtlPartyPlaylist, e) == true)
            {
                // We're probably still doing combo box setup...
                return;
            }

            ContestPlaylist pl = getCboContestPlaylist(CboTckTtlPartyPlaylist);

            // Reset the variable holding the selected (sorted) objects
            m_bTckTtlPartySelfChange = true;
            // The same ordering as the Utility Party group: set the flag, assign the contests,
            // derive the parties from them, then clear the flag.
            m_lstTckTtlPartyContest = getContestsForPlaylist(pl);

            // The update to the UI combo boxes rely on this variable having been updated
            m_lstTckTtlPartyParties = getPartiesForContests(m_lstTckTtlPartyContest);
            m_bTckTtlPartySelfChange = false;

        }

        private void CboTckTtlPartyEvent_SelectedIndexChanged(object sender, Telerik.WinControls.UI.Data.PositionChangedEventArgs e)
        {
            if (m_bTckTtlPartySelfChange == true)
            {
                // we are being called from our own call to this
                // in the Event/Playlist handlers to resync these
                return;
            }

            // Weird event filtering on
            if (this.isWeirdCboSelNdxChangedEvent(CboTckTtlPartyEvent, e) == true)
            {
                // We're probably still doing combo box setup...
                return;
            }

            EventInfo ei = getCboEvent(CboTckTtlPartyEvent);

            // Reset the variable holding the selected objects
            m_bTckTtlPartySelfChange = true;
            // Contests come from the selected event. The parties must be derived after the contest
            // list has been replaced.
            m_lstTckTtlPartyContest = getContestsForEvent(ei);

            // The update to the UI combo boxes rely on this variable having been updated
            m_lstTckTtlPartyParties = getPartiesForContests(m_lstTckTtlPartyContest);
            m_bTckTtlPartySelfChange = false;
        }

        private void BtnTckTtlPartyShow_Click(object sender, EventArgs e)
        {
            // Prevent another button-click until first is complete
            this.BtnTckTtlPartyShow.Enabled = false;
            this.BtnTckTtlPartyShow.Refresh();      // required apparently

            showTckTtlPartyAsync(false);

            this.BtnTckTtlPartyShow.Enabled = true;

        }


        private void BtnTckTtlPartyClear_Click(object sender, EventArgs e)
        {
            // Prevent another button-click until first is complete
            this.BtnTckTtlPartyClear.Enabled = false;
            this.BtnTckTtlPartyClear.Refresh();     // required apparently

            hideTckTtlParty(false);

            this.BtnTckTtlPartyClear.Enabled = true;
        }

        private void BtnTckTtlPartyPages_Click(object sender, EventArgs e)
        {
            // User wants to set the # of pages used for the scene
            // Open dialog with the current value, update if Ok'd

            FormCandPage fcp = new FormCandPage();      // handles candidate and parties pages
            fcp.IsParty = true;
            fcp.ShowType = Globals.TckTtlPartyShowPartiesType;
            fcp.MaxChoiceCount = Globals.TckTtlPartyShowMaxParty;

            // The Globals are left untouched unless the dialog returns OK.
            if (fcp.ShowDialog() == DialogResult.OK)
            {
                // Cache the return values for next use
                Globals.TckTtlPartyShowPartiesType = fcp.ShowType;
                Globals.TckTtlPartyShowMaxParty = fcp.MaxChoiceCount;

                updateLblCandOrPartyPages(Globals.TckTtlPartyShowPartiesType, Globals.TckTtlPartyShowMaxParty, LblTckTtlPartyPages, true); 
            }
   
        }

        private void UpdTckTtlPartyTimer_ValueChanged(object sender, EventArgs e)
        {
            // During init the spinner's value is not copied to Globals. The timer interval is
            // still reset from the stored Globals value.
            if (m_bIniting == false)
            {
                // Individual tickers can differ since they are Dtls in the Timed Items
                Globals.TckTtlPartyTimer = (double)UpdTckTtlPartyTimer.Value;
            }

            // Whenever this value changes, reset the timer interval
            TmrTckTtlPartyTimer.Interval = (int)(Globals.TckTtlPartyTimer * 1000.0);
        }

        /// <summary>
        /// Re-sends the Total Party values on each tick while the Show button's Tag holds a
        /// PlaylistItem whose scene is not cancelled.
        /// </summary>
        private void TmrTckTtlPartyTimer_Tick(object sender, EventArgs e)
        {
            // Show that we're still on AIR by reloading the ticker values
            // Long-running timed items should not be allowed to persist without new ticker values
            //
            // IS it the case that the Tag is still set to the object?
            if (BtnTckTtlPartyShow.Tag != null)
            {
                PlaylistItem tpi = BtnTckTtlPartyShow.Tag as PlaylistItem;

                if (Globals.DebugLog == true)
                {
                    ErrorLog.LogDebug(string.Format("TmrTckTtlPartyTimer_Tick: OnAir Item [{0}:{1}] Preview={2} Cancel={3}",
                        tpi.scene.ID, tpi.scene.name, tpi.scene.isPreview, tpi.scene.cancel));
                }

                if (tpi.scene.cancel == false)
                {
                    showTckTtlPartyAsync(false);
                }
            }
        }


        #endregion TOTAL PARTY GROUP

        #region BREAKING NEWS GROUP

        //
        // Ticker Breaking News Controls Event Handlers
        // CboTckBrkNewsScene and ChkTckBrkNewsThumb also called as functions
        //

        private void CboTckBrkNewsScene_SelectedIndexChanged(object sender, Telerik.WinControls.UI.Data.PositionChangedEventArgs e)
        {
            // Weird event filtering on CboTckBrkNews
            if (this.isWeirdCboSelNdxChangedEvent(CboTckBrkNewsScene, e) == true)
            {
                // We're probably still doing combo box setup...
                return;
            }

            Globals.TckBrkNewsScene = CboTckBrkNewsScene.Text;
            Globals.WriteSceneSelectionPreferences();

            // Also update the scene selection in the preview, but no auto-play
            ChkTckBrkNewsThumb_CheckStateChanged(null, null);
        }

        private void CboTckBrkNewsScene_ToolTipTextNeeded(object sender, Telerik.WinControls.ToolTipTextNeededEventArgs e)
        {
            // User is hovering the mouse over the combo box, provide tooltip with the scene layout
            setSceneComboToolTip(CboTckBrkNewsScene, e);
        }

        private void ChkTckBrkNewsThumb_CheckStateChanged(object sender, EventArgs e)
        {
            // whenever the checkbox is checked, update the preview and load the OnAir player with this scene
            if (ChkTckBrkNewsThumb.Checked == true)
            {
                showThumbnailFromCombo(PbxTckThumb, CboTckBrkNewsScene, null, false);
                clearTckChkThumbsExcept(ChkTckBrkNewsThumb);
            }
        }

        /// <summary>
        /// Unlike the party groups, there is no m_bIniting guard here. Any value the spinner takes
        /// during setup is copied to Globals.
        /// </summary>
        private void UpdTckBrkNewsTimer_ValueChanged(object sender, EventArgs e)
        {
            // Individual tickers can differ since they are Dtls in the Timed Items
            Globals.TckBrkNewsTimer = (double)UpdTckBrkNewsTimer.Value;

            // Whenever this value changes, reset the timer interval
            TmrTckBrkNewsTimer.Interval = (int)(Globals.TckBrkNewsTimer * 1000.0);
        }

        /// <summary>
        /// Re-sends the Breaking News values on each tick while an uncancelled item is held in the
        /// Show button's Tag.
        /// </summary>
        private void TmrTckBrkNewsTimer_Tick(object sender, EventArgs e)
        {
            // Show that we're still on AIR by reloading the ticker values
            // Long-running timed items should not be allowed to persist without new ticker values
            //
            // IS it the case that the Tag is still set to the object?
            if (BtnTckBrkNewsShow.Tag != null)
            {
                PlaylistItem tpi = BtnTckBrkNewsShow.Tag as PlaylistItem;

                if (Globals.DebugLog == true)
                {
                    ErrorLog.LogDebug(string.Format("TmrTckBrkNewsTimer_Tick: OnAir Item [{0}:{1}] Preview={2} Cancel={3}",
                        tpi.scene.ID, tpi.scene.name, tpi.scene.isPreview, tpi.scene.cancel));
                }

                if (tpi.scene.cancel == false)
                {
                    showTckBrkNewsAsync(false);
                }
            }
        }

        private void BtnTckBrkNewsShow_Click(object sender, EventArgs e)
        {
            // Prevent another button-click until first is complete
            this.BtnTckBrkNewsShow.Enabled = false;
            this.BtnTckBrkNewsShow.Refresh();       // required apparently

            showTckBrkNewsAsync(false);

            this.BtnTckBrkNewsShow.Enabled = true;

        }

        private void BtnTckBrkNewsClear_Click(object sender, EventArgs e)
        {

            // Prevent another button-click until first is complete
            this.BtnTckBrkNewsClear.Enabled = false;
            this.BtnTckBrkNewsClear.Refresh();      // required apparently

            hideTckBrkNews(false);

            this.BtnTckBrkNewsClear.Enabled = true;
        }

        private void BtnTckBrkNewsRefresh_Click(object sender, EventArgs e)
        {
            // Sync ticker UI with BrkNews data, update the TckBrkNews object
            clearTckBrkNewsData(false);

        }

        private void TmrTckBrkNewsInfoUpdt_Tick(object sender, EventArgs e)
        {
        }

        private void TmrTckBrkNewsUpdate_Tick(object sender, EventArgs e)
        {
        }

        #endregion BREAKING NEWS GROUP

        #region NEWS TICKER GROUP

        //
        // Ticker News Controls Event Handlers
        // CboTckNewsScene and ChkTckNewsThumb also called as functions
        //

        private void CboTckNewsScene_SelectedIndexChanged(object sender, Telerik.WinControls.UI.Data.PositionChangedEventArgs e)
        {
            // Weird event filtering on CboTckNews
            if (this.isWeirdCboSelNdxChangedEvent(CboTckNewsScene, e) == true)
            {
                // We're probably still doing combo box setup...
                return;
            }

            Globals.TckNewsScene = CboTckNewsScene.Text;
            Globals.WriteSceneSelectionPreferences();

            // Also update the scene selection in the preview, but no auto-play
            ChkTckNewsThumb_CheckStateChanged(null, null);
        }

        private void CboTckNewsScene_ToolTipTextNeeded(object sender, Telerik.WinControls.ToolTipTextNeededEventArgs e)
        {
            // User is hovering the mouse over the combo box, provide tooltip with the scene layout
            setSceneComboToolTip(CboTckNewsScene, e);
        }

        private void ChkTckNewsThumb_CheckStateChanged(object sender, EventArgs e)
        {
            // whenever the checkbox is checked, update the preview and load the OnAir player with this scene
            if (ChkTckNewsThumb.Checked == true)
            {
                showThumbnailFromCombo(PbxTckThumb, CboTckNewsScene, null, false);
                clearTckChkThumbsExcept(ChkTckNewsThumb);
            }
        }

        /// <summary>
        /// No m_bIniting guard: every spinner change, including those made during setup, is copied
        /// to Globals.
        /// </summary>
        private void UpdTckNewsTimer_ValueChanged(object sender, EventArgs e)
        {
            // Individual tickers can differ since they are Dtls in the Timed Items
            Globals.TckNewsTimer = (double)UpdTckNewsTimer.Value;

            // Whenever this value changes, reset the timer interval
            TmrTckNewsTimer.Interval = (int)(Globals.TckNewsTimer * 1000.0);
        }

        /// <summary>
        /// Re-sends the News values on each tick while an uncancelled item is held in the Show
        /// button's Tag.
        /// </summary>
        private void TmrTckNewsTimer_Tick(object sender, EventArgs e)
        {
            // Show that we're still on AIR by reloading the ticker values
            // Long-running timed items should not be allowed to persist without new ticker values
            //
            // IS it the case that the Tag is still set to the object?
            if (BtnTckNewsShow.Tag != null)
            {
                PlaylistItem tpi = BtnTckNewsShow.Tag as PlaylistItem;

                if (Globals.DebugLog == true)
                {
                    ErrorLog.LogDebug(string.Format("TmrTckNewsTimer_Tick: OnAir Item [{0}:{1}] Preview={2} Cancel={3}",
                        tpi.scene.ID, tpi.scene.name, tpi.scene.isPreview, tpi.scene.cancel));
                }

                if (tpi.scene.cancel == false)
                {
                    showTckNewsAsync(false);
                }
            }
        }

        private void BtnTckNewsShow_Click(object sender, EventArgs e)
        {
            // Prevent another button-click until first is complete
            this.BtnTckNewsShow.Enabled = false;
            this.BtnTckNewsShow.Refresh();      // required apparently

            showTckNewsAsync(false);

            this.BtnTckNewsShow.Enabled = true;
        }

        private void BtnTckNewsClear_Click(object sender, EventArgs e)
        {

            // Prevent another button-click until first is complete
            this.BtnTckNewsClear.Enabled = false;
            this.BtnTckNewsClear.Refresh();     // required apparently

            hideTckNews(false);

            this.BtnTckNewsClear.Enabled = true;
        }

        private void BtnTckNewsRefresh_Click(object sender, EventArgs e)
        {
            // Sync ticker UI with News data, update the TckNews object
            clearTckNewsData(false);

        }

        private void TmrTckNewsInfoUpdt_Tick(object sender, EventArgs e)
        {
        }

        private void TmrTckNewsUpdate_Tick(object sender, EventArgs e)
        {
        }

        #endregion NEWS TICKER GROUP

        #region RACE RESULTS GROUP

        //
        // Ticker Recent Results Controls Event Handlers
        //

        private void CboTckRdgResultsScene_SelectedIndexChanged(object sender, Telerik.WinControls.UI.Data.PositionChangedEventArgs e)
        {
            // Weird event filtering on CboTckRdgResults
            if (this.isWeirdCboSelNdxChangedEvent(CboTckRdgResultsScene, e) == true)
            {
                // We're probably still doing combo box setup...
                return;
            }

            // Stop the timer in case it's running
            TmrTckRdgResultsTimer.Stop();

            // Selecting a new scene should update the layout/thumbnail image
            Globals.TckRdgResultsScene = CboTckRdgResultsScene.Text;
            Globals.WriteSceneSelectionPreferences();
            // The preview is updated only if this group's thumb checkbox is already checked. No
            // auto-play is started.
            ChkTckRdgResultsThumb_CheckStateChanged(null, null);

            // "None" doesn't have playlist or event scene...
            if (CboTckRdgResultsScene.SelectedIndex > 0)
            {
                // updating these is fast so we can update these always.
                setContestPlaylistCombo(CboTckRdgResultsPlaylist); // Keep the races under the playlist selection
                setEventCombo(CboTckRdgResultsEvent); // Keep the races under the event selection
            }
        }

        private void CboTckRdgResultsScene_ToolTipTextNeeded(object sender, Telerik.WinControls.ToolTipTextNeededEventArgs e)
        {
            // User is hovering the mouse over the combo box, provide tooltip with the scene layout
            setSceneComboToolTip(CboTckRdgResultsScene, e);
        }

        private void ChkTckRdgResultsThumb_CheckStateChanged(object sender, EventArgs e)
        {
            // whenever the checkbox is checked, update the preview and load the OnAir player with this scene
            if (ChkTckRdgResultsThumb.Checked == true)
            {
                showThumbnailFromCombo(PbxTckThumb, CboTckRdgResultsScene, null, false);
                clearTckChkThumbsExcept(ChkTckRdgResultsThumb);
            }

        }

        private void CboTckRdgResultsPlaylist_Enter(object sender, EventArgs e)
        {
            // When the user clicks on the Playlist Combo Box, turn ON the corresponding radio for it
            if (RdoTckRdgResultsPlaylist.IsChecked == false)
            {
                RdoTckRdgResultsPlaylist.IsChecked = true;
            }
        }

        private void CboTckRdgResultsEvent_Enter(object sender, EventArgs e)
        {
            // When the user clicks on the Event Combo Box, turn ON the corresponding radio for it
            if (RdoTckRdgResultsEvent.IsChecked == false)
            {
                RdoTckRdgResultsEvent.IsChecked = true;
            }
        }

        private void RdoTckRdgResultsPlaylist_CheckStateChanged(object sender, EventArgs e)
        {
            if (RdoTckRdgResultsPlaylist.IsChecked == true)
            {
                // Save the current combo box selections together and change all other selections
                selChangeTckRdgResultsCombo();
            }
        }

        private void RdoTckRdgResultsEvent_CheckStateChanged(object sender, EventArgs e)
        {
            if (RdoTckRdgResultsEvent.IsChecked == true)
            {
                // Save the current combo box selections together and change all other selections
                selChangeTckRdgResultsCombo();
            }
        }

        private void CboTckRdgResultsSortResType_SelectedIndexChanged(object sender, Telerik.WinControls.UI.Data.PositionChangedEventArgs e)
        {
            // Weird event filtering on
            if (this.isWeirdCboSelNdxChangedEvent(CboTckRdgResultsSortResType, e) == true)
            {
                // We're probably still doing combo box setup...
                return;
            }

            // Selecting a new Sort option should update the global variable for external checks for count updates
            if (m_bIniting == false)
            {
                int ndx = CboTckRdgResultsSortResType.SelectedIndex;
                // A negative index falls back to item 0. The combo must have at least one item
                // whose Tag is a ResultsSortTypeInfo.
                if (ndx < 0)
                {
                    ndx = 0;
                }
                // Stored in Globals so that code outside this handler sees the current sort type
                // for the Race Results group.
                Globals.TckRdgResultsResultsSortType = (ResultsSortTypeInfo)CboTckRdgResultsSortResType.Items[ndx].Tag;
            }
        }

        private void BtnTckRdgResultsShow_Click(object sender, EventArgs e)
        {
            // Prevent another button-click until first is complete
            this.BtnTckRdgResultsShow.Enabled = false;
            this.BtnTckRdgResultsShow.Refresh();        // required apparently

            showTckRdgResultsAsync(false);

            this.BtnTckRdgResultsShow.Enabled = true;
        }

        private void BtnTckRdgResultsClear_Click(object sender, EventArgs e)
        {
            // Prevent another button-click until first is complete
            this.BtnTckRdgResultsClear.Enabled = false;
            this.BtnTckRdgResultsClear.Refresh();       // required apparently

            hideTckRdgResults(false);

            this.BtnTckRdgResultsClear.Enabled = true;
        }

        private void BtnTckRdgResultsPause_Click(object sender, EventArgs e)
        {
            // The initial value is always overwritten in one of the branches below.
            bool bPaused = false;

            // Swap the Pause/Resume button depending on state
            if (BtnTckRdgResultsPause.Text.Equals("Pause"))
            {
                // The timer is stopped first, so no further tick fires once the button reads
                // "Resume".
                TmrTckRdgResultsTimer.Stop();
                bPaused = true;
                setTckRdgResultsPauseBtn(bPaused);
            }
            else
            {
                // The button is switched back to "Pause" before the loop restarts, so the text
                // matches the running state while the restart runs.
                bPaused = false;
                setTckRdgResultsPauseBtn(bPaused);
                // The loop resumes from the current contest rather than from the first one.
                restartTckRdgResultsLoopFromCurrentContest();
            }
        }

        /// <summary>
        /// Keeps the button's Text, which BtnTckRdgResultsPause_Click reads as the pause state, in
        /// step with its colour. It must be called whenever the results timer is paused or resumed
        /// from elsewhere.
        /// </summary>
        private void setTckRdgResultsPauseBtn(bool bPaused)
        {
            // Called from inside BtnTckRdgResultsPause_Click() above and in Reset Button
            //
            if (bPaused == true)
            { 
                BtnTckRdgResultsPause.Text = "Resume";
                BtnTckRdgResultsPause.BackColor = System.Drawing.Color.PeachPuff;
            }
            else
            {
                BtnTckRdgResultsPause.Text = "Pause";
                // The fixed RGB colour is the button's normal, not-paused background.
                BtnTckRdgResultsPause.BackColor = System.Drawing.Color.FromArgb(233, 240, 249);
            }
        }

        private void BtnTckRdgResultsCandPages_Click(object sender, EventArgs e)
        {
            // User wants to set the # of pages used for the scene
            // Open dialog with the current value, update if Ok'd

            FormCandPage fcp = new FormCandPage();      // handles candidate and parties pages
            // IsParty is not set here, so the dialog is used for candidate pages.
            fcp.ShowType = Globals.TckRdgResultsCandsShowType;
            fcp.MaxChoiceCount = Globals.TckRdgResultsCandsShowMaxCand;

            // Only an OK result updates the candidate show type and max count, and the label that
            // displays them.
            if (fcp.ShowDialog() == DialogResult.OK)
            {
                // Cache the return values for next use
                Globals.TckRdgResultsCandsShowType = fcp.ShowType;
                Globals.TckRdgResultsCandsShowMaxCand = fcp.MaxChoiceCount;

                updateLblCandOrPartyPages(Globals.TckRdgResultsCandsShowType, Globals.TckRdgResultsCandsShowMaxCand, LblTckRdgResultsCandPages, false); 
            }
   
        }
        #endregion RACE RESULTS GROUP
    }
}
