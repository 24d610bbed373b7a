/*--------------------------------------------------------------------
* FormMain.cs
*
* Description: Elections-Player main form
*-------------------------------------------------------------------*/

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

using BLSoft;
using ReaderUtils;

using Telerik.WinControls;
using Telerik.WinControls.UI;


namespace ElectionsPlayer
{
	/// <summary>
	/// The main Elections-Player form
	/// </summary>
	public partial class FormMain : RadForm
	{
#region Playlist Tab Event Handlers

		/// <summary>
		/// Event handler - occurs when user changes an 'Output' cell value in a playlist-item grid-view control
		/// </summary>
		private void DgvPlsItems_CellValueChanged ( object sender, GridViewCellEventArgs e )
		{
			// Only columns whose names end in "Output" are handled. The character at position 6 of
			// the name is the rundown number from 1 to 4; for example, a "3" there maps to tab
			// index 2.
			if ( e.ColumnIndex < 0  ||  !e.Column.Name.EndsWith( "Output" ) ) {
				return;
			}

			string strNdx = e.Column.Name.Substring( 6, 1 );
			int nNdx = -1;
			if ( !int.TryParse( strNdx, out nNdx ) ) {
				return;
			}

			if ( nNdx < 1 || nNdx > 4 ) {
				return;
			}

			int nPlsTabNdx = nNdx - 1;
			RadGridView dgv = m_adgvPlsItems[nPlsTabNdx];
			if (dgv == null)
			{
				return;
			}

			// Changes made during cell-click handling or while the grid is being refreshed are
			// ignored, so that programmatic updates are never written back to the playlist item.
			if ( m_bPlsCellClickChange  ||  m_abPlsUpdate[nPlsTabNdx] ) {
				return;
			}

			// The new value is copied to the SourceItem of the row's PlaylistItemGroup tag. A row
			// without such a tag only has its edit committed.
			bool bOutput = ( bool ) dgv.Rows[ e.RowIndex ].Cells[ e.ColumnIndex ].Value;
			var pli = dgv.Rows[e.RowIndex].Tag as PlaylistItemGroup;
			if (pli != null)
			{
				pli.SourceItem.output = bOutput;
			}
			dgv.EndEdit();	// Force SelectionChanged Event
		}

		/// <summary>
		/// Event handler - Occurs when user releases mouse button over a grid-view control
		/// </summary>
		private void DgvPlsItems_MouseUp ( object sender, MouseEventArgs e )
		{
			// Commits the edit left pending by a cell click and clears the flag, which lets later
			// Output changes reach the item again.
			RadGridView dgv = sender as RadGridView;
			if ( dgv != null && m_bPlsCellClickChange ) {
				m_bPlsCellClickChange = false;
				dgv.EndEdit();	// Force SelectionChanged Event
			}
		}

		/// <summary>
		/// Event handler - Occurs when user changes selection in a playlist-item grid-view control
		/// </summary>
		private void DgvPlsItems_SelectionChanged ( object sender, EventArgs e )
		{
			RadGridView dgv = sender as RadGridView;
			if (dgv == null)
			{
				return;
			}

			int nPlsTabNdx = findDgvPlsItems(dgv);

			if (m_abPlsUpdate[nPlsTabNdx] )
			{
				return;
			}

			if (Globals.DebugLog)
			{
				ErrorLog.LogDebug(string.Format("DgvPlsItems[{0}] SelectionChanged", nPlsTabNdx));
			}

			if ( nPlsTabNdx < 0 )
			{
				return;
			}

			if ( m_abPlsUpdate[nPlsTabNdx] )
			{
				return;
			}

			// The play timer is stopped while the new selection is processed. It is restarted at
			// the end only if it was running and the play list button is still checked.
			bool bOn = m_atmrPlsTimer[nPlsTabNdx].Enabled;
			if ( bOn )
			{
				m_atmrPlsTimer[nPlsTabNdx].Stop();
			}

			int nCaptionCount = 0;

			string strPlsSceneName = "";
			string strPlsSceneType = "";
			string strPlsID = "";

			int nItemNdx = ( dgv.CurrentRow != null ) ? dgv.CurrentRow.Index : -1;

			RadTextBox[] artbxCaptions = null;
			RadTextBox[] artbxCands = null;
			RadLabel[] arlblCands = null;

			RadLabel lblPlsCandOffice = null;
			RadLabel lblPlsCandDistrict = null;
			RadTextBox tbxPlsCandEvent = null;
			RadTextBox tbxPlsCandDistrict = null;
			RadTextBox tbxPlsCandOffice = null;
			RadTextBox tbxPlsNumCaptions = null;
			RadLabel lblPlsCandOthers = null;

			RadTextBox tbxPlsSceneName = null;
			RadTextBox tbxPlsItemID = null;
			RadTextBox tbxPlsSceneType = null;
			RadPanel panelPlsCands = null;

			switch ( nPlsTabNdx )
			{
				case 0:
					arlblCands = new RadLabel[] { LblPls1Cand1, LblPls1Cand2, LblPls1Cand3, LblPls1Cand4, LblPls1Cand5 };
					artbxCaptions = new RadTextBox[] { TbxPls1Label1, TbxPls1Label2, TbxPls1Label3 };
					artbxCands = new RadTextBox[] { TbxPls1Cand1, TbxPls1Cand2, TbxPls1Cand3, TbxPls1Cand4, TbxPls1Cand5 };
					lblPlsCandOffice = LblPls1Office;
					lblPlsCandDistrict = LblPls1District;
					tbxPlsCandEvent = TbxPls1Event;
					tbxPlsCandDistrict = TbxPls1District;
					tbxPlsCandOffice = TbxPls1Office;
					tbxPlsNumCaptions = TbxPls1NumCaptions;
					lblPlsCandOthers = LblPls1CandOthers;

					tbxPlsSceneName = TbxPls1SceneName;
					tbxPlsItemID = TbxPls1ItemID;
					tbxPlsSceneType = TbxPls1SceneType;
					panelPlsCands = PnlPls1Cands;
					break;

				case 1:
					arlblCands = new RadLabel[] { LblPls2Cand1, LblPls2Cand2, LblPls2Cand3, LblPls2Cand4, LblPls2Cand5 };
					artbxCaptions = new RadTextBox[] { TbxPls2Label1, TbxPls2Label2, TbxPls2Label3 };
					artbxCands = new RadTextBox[] { TbxPls2Cand1, TbxPls2Cand2, TbxPls2Cand3, TbxPls2Cand4, TbxPls2Cand5 };
					lblPlsCandOffice = LblPls2Office;
					lblPlsCandDistrict = LblPls2District;
					tbxPlsCandEvent = TbxPls2Event;
					tbxPlsCandOffice = TbxPls2Office;
					tbxPlsCandDistrict = TbxPls2District;
					tbxPlsNumCaptions = TbxPls2NumCaptions;
					lblPlsCandOthers = LblPls2CandOthers;

					tbxPlsSceneName = TbxPls2SceneName;
					tbxPlsItemID = TbxPls2ItemID;
					tbxPlsSceneType = TbxPls2SceneType;
					panelPlsCands = PnlPls2Cands;
					break;

				case 2:
					arlblCands = new RadLabel[] { LblPls3Cand1, LblPls3Cand2, LblPls3Cand3, LblPls3Cand4, LblPls3Cand5 };
					artbxCaptions = new RadTextBox[] { TbxPls3Label1, TbxPls3Label2, TbxPls3Label3 };
					artbxCands = new RadTextBox[] { TbxPls3Cand1, TbxPls3Cand2, TbxPls3Cand3, TbxPls3Cand4, TbxPls3Cand5 };
					lblPlsCandOffice = LblPls3Office;
					lblPlsCandDistrict = LblPls3District;
					tbxPlsCandEvent = TbxPls3Event;
					tbxPlsCandDistrict = TbxPls3District;
					tbxPlsCandOffice = TbxPls3Office;
					tbxPlsNumCaptions = TbxPls3NumCaptions;
					lblPlsCandOthers = LblPls3CandOthers;

					tbxPlsSceneName = TbxPls3SceneName;
					tbxPlsItemID = TbxPls3ItemID;
					tbxPlsSceneType = TbxPls3SceneType;
					panelPlsCands = PnlPls3Cands;
					break;

				case 3:
					arlblCands = new RadLabel[] { LblPls4Cand1, LblPls4Cand2, LblPls4Cand3, LblPls4Cand4, LblPls4Cand5 };
					artbxCaptions = new RadTextBox[] { TbxPls4Label1, TbxPls4Label2, TbxPls4Label3 };
					artbxCands = new RadTextBox[] { TbxPls4Cand1, TbxPls4Cand2, TbxPls4Cand3, TbxPls4Cand4, TbxPls4Cand5 };
					lblPlsCandOffice = LblPls4Office;
					lblPlsCandDistrict = LblPls4District;
					tbxPlsCandEvent = TbxPls4Event;
					tbxPlsCandDistrict = TbxPls4District;
					tbxPlsCandOffice = TbxPls4Office;
					tbxPlsNumCaptions = TbxPls4NumCaptions;
					lblPlsCandOthers = LblPls4CandOthers;

					tbxPlsSceneName = TbxPls4SceneName;
					tbxPlsItemID = TbxPls4ItemID;
					tbxPlsSceneType = TbxPls4SceneType;
					panelPlsCands = PnlPls4Cands;
					break;
			}

			// Assume there's not enough room for candidates
			bool bLargeScene = false;

			// Get playlist from tag in RadGridView
			Playlist pl = ( Playlist ) dgv.Tag;

			// Resets the caption view to the same state that the Captions Up button selects.
			showPlsCaptions(nPlsTabNdx, true);

			try
			{
				// If scene item is not null
				if ( nItemNdx >= 0  &&  pl != null  &&  pl.items.Count > nItemNdx )
				{
					PlaylistItem pli = pl.items[nItemNdx];

					if ( pli != null  &&  pli.scene != null )
					{
						// - Set the selected scene's index into the playlist
						pli.sceneNdx = nItemNdx;

						// - Set Live or Preview based upon the type of player instance
						pli.scene.outputType = Globals.GetPlsSceneType(nPlsTabNdx);

						// - Get a reference to the Scene
						Board scene = pli.scene;

						nCaptionCount = scene.captionCount;
						if (Globals.DebugLog)
						{
							ErrorLog.LogDebug(string.Format("DgvPlsItems[{0}]: Selected Item[{1}] Scene='{2}'", nPlsTabNdx, nItemNdx, scene.name));
						}

						// - Update the UI for current scene info
						strPlsSceneName = scene.name;
						strPlsSceneType = ( scene.type != null ) ? scene.type.TypeString : "<Unknown>";
						strPlsID = scene.ID.ToString();

						// Only three caption boxes exist. Slots beyond the item's captionCount are
						// blanked; scenes with more than 3 captions get the extra caption controls
						// further down.
						artbxCaptions[0].Text = ( pli.captionCount > 0 ) ? pli.captions[0] : "";
						artbxCaptions[1].Text = ( pli.captionCount > 1 ) ? pli.captions[1] : "";
						artbxCaptions[2].Text = ( pli.captionCount > 2 ) ? pli.captions[2] : "";

						if ( scene.type != null )
						{
							// Area scenes reset event, office, district and all candidates to
							// "..." and drop their tags. Choice scenes reset only the candidates.
							if ( Board.IsTypeArea(scene) )
							{
								tbxPlsCandEvent.Text = "...";
								tbxPlsCandEvent.Tag = null;
								tbxPlsCandOffice.Text = "...";
								tbxPlsCandOffice.Tag = null;
								tbxPlsCandDistrict.Text = "...";
								tbxPlsCandDistrict.Tag = null;
								lblPlsCandOthers.Text = "";
								for ( int i = 0; i < artbxCands.Length; i++ )
								{
									artbxCands[i].Text = "...";
									artbxCands[i].Tag = null;
								}
							}
							else if ( Board.IsTypeChoice(scene) )
							{
								// Clear candidates
								for ( int i = 0; i < artbxCands.Length; i++ )
								{
									artbxCands[i].Text = "...";
									artbxCands[i].Tag = null;
								}
								lblPlsCandOthers.Text = "";
							}

							// A PlayoutInfo is stored in the event box tag only for Area and Party
							// scenes.
							if ( Board.IsTypeArea(scene)  ||  Board.IsTypeParty(scene) )
							{
								// Create PlayoutInfo obj from currently selected playlist item
								PlayoutInfo poi = newPlsPlayoutInfoFromItem(pli);

								// Save info in tag field of text box
								tbxPlsCandEvent.Tag = poi;
							}

							// - Start query of candidates or parties for update delay in matrix
							startPlsSelChangeTimer(nPlsTabNdx, pli);

							// - Enable or disable controls depending on type of Scene
							bLargeScene = Board.IsTypeArea(scene)  ||  Board.IsTypeChoice(scene)  ||  Board.IsTypeParty(scene);
							if (bLargeScene)
							{
								// Party scenes reuse the Office row as "Playlist:" and label the
								// candidate rows Party1 to Party5.
								if ( Board.IsTypeParty(scene) )
								{
									lblPlsCandOffice.Text = "Playlist:";
									lblPlsCandOffice.Visible = true;
									tbxPlsCandOffice.Visible = true;

									lblPlsCandDistrict.Visible = false;
									tbxPlsCandDistrict.Visible = false;

									// - Update the UI for candidate labels
									for ( int i = 0; i < arlblCands.Length; i++ )
									{
										arlblCands[i].Text = string.Format("Party{0}:", i+1);
									}
								}
								else
								{
									if ( Board.IsTypeChoice(scene) )
									{
										lblPlsCandOffice.Visible = false;
										tbxPlsCandOffice.Visible = false;

										lblPlsCandDistrict.Visible = false;
										tbxPlsCandDistrict.Visible = false;
									}
									else
									{
										lblPlsCandOffice.Text = "Office:";
										lblPlsCandOffice.Visible = true;
										tbxPlsCandOffice.Visible = true;

										lblPlsCandDistrict.Visible = true;
										tbxPlsCandDistrict.Visible = true;
									}

									// - Update the UI for candidate labels
									for (int i = 0; i < arlblCands.Length; i++ )
									{
										arlblCands[i].Text = string.Format("Cand{0}:", i+1);
									}
								}
							}
							
						}

					}	// if ( pli != null )

				}	// if ( nItemNdx >= 0  &&  pl != null ...
			}
			catch ( Exception ex )
			{
				// An exception is only logged. The UI updates below still run with whatever values
				// were set before the failure.
				ErrorLog.LogWarning("DgvPlsItems_SelectionChanged exception - " + ex.Message);
			}

			showPlsCaptionCtrls(nPlsTabNdx, (nCaptionCount > 3));

			// - Update the UI for selected item
			tbxPlsNumCaptions.Text = nCaptionCount.ToString();
			tbxPlsSceneName.Text = strPlsSceneName;
			tbxPlsItemID.Text = strPlsID;
			tbxPlsSceneType.Text = strPlsSceneType;

			// Show/Hide area candidates in UI
			panelPlsCands.Visible = bLargeScene;

			// Show area snapshot
			showPlsThumbnail(nPlsTabNdx);

			// Update preview if it's on
			if ( getButtonState(m_abtnPlsPreview[nPlsTabNdx]) == 1 )
			{
				m_atmrPlsPvwTimer[nPlsTabNdx].Stop();
				m_atmrPlsPvwTimer[nPlsTabNdx].Start();
			}

			// - If play timer was turned off for auto item advancement, and play list is currently running
			if ( bOn  &&  m_abtnPlsPlayList[nPlsTabNdx].IsChecked )
			{
				// Remaining time example: a 5 s timer gives nMSecs 5000, or 50,000,000 ticks (1 ms
				// = 10,000 ticks). If 2 s have passed since the last show (20,000,000 ticks),
				// 30,000,000 ticks remain, so the timer restarts at 3000 ms.
				int nMSecs = ( int ) ( m_aupdPlsTimer[nPlsTabNdx].Value * 1000 );

				// Calc remaining time since last Show/Hide/Update
				int nRestartTimerMs = nMSecs;
				if ( m_atspPlsItemShow[nPlsTabNdx].Ticks > 0 )
				{
					// - Calc tenths of millisecs since last Show/Hide
					long nTmrStartTks = m_atspPlsItemShow[nPlsTabNdx].Ticks;
					long nCurrTks = DateTime.Now.Ticks;
					long nTickDiff = ( nCurrTks - nTmrStartTks );
					long nTmrMSecRemainTenth = ( ( nMSecs * 10000L ) - nTickDiff );
					// When less than 100 ms (1,000,000 ticks) remains, the timer fires after 100
					// ms instead.
					if ( nTmrMSecRemainTenth >= ( 100 * 10000 ) )
					{
						TimeSpan tsRemain = new TimeSpan( nTmrMSecRemainTenth );
						nRestartTimerMs = ( int ) tsRemain.TotalMilliseconds;
						// The restart interval is never longer than the full configured interval.
						if ( nRestartTimerMs > nMSecs )
							nRestartTimerMs = nMSecs;
					}
					else
					{
						nRestartTimerMs = 100;	// Delay 0.1 secs
					}
				}

				// A shortened interval is flagged as quick so that TmrPlsTimer_Tick restores the
				// full interval on its next tick.
				if ( nRestartTimerMs < nMSecs )
					m_abPlsQuickTimer[nPlsTabNdx] = true;

				m_atmrPlsTimer[nPlsTabNdx].Interval = nRestartTimerMs;
				m_atmrPlsTimer[nPlsTabNdx].Start();
				if (Globals.DebugLog)
				{
					ErrorLog.LogDebug(string.Format("DgvPlsItems[{0}] SelectionChanged System.Windows.Forms.Timer On Interval={1}", nPlsTabNdx, nRestartTimerMs));
				}
			}
		}

#endregion	// End region: Playlist Tab Event Handlers

#region Playlist Tab Item Handlers

		/// <summary>
		/// Event handler - occurs when user changes text in playlist-list ID combo-box control
		/// </summary>
		private void TmrPlsListIDTextChanged_Tick ( object sender, EventArgs e )
		{
			// Each tick handler finds its tab by comparing the sender with its timer array. The
			// timer is stopped before the work is done, so each restart of the timer produces a
			// single run.
			int nPlsTabNdx = -1;
			for ( int i = 0; i < m_atmrPlsListIDTextChanged.Length; i++ )
			{
				if ( sender == ( object ) m_atmrPlsListIDTextChanged[i] )
				{
					nPlsTabNdx = i;
					break;
				}
			}

			if ( nPlsTabNdx < 0 )
				return;

			m_atmrPlsListIDTextChanged[nPlsTabNdx].Stop();
			textChangedPlsListID(nPlsTabNdx);
		}

		/// <summary>
		/// Event handler - occurs when user changes text in playlist-list Bin combo-box control
		/// </summary>
		private void TmrPlsListBinTextChanged_Tick ( object sender, EventArgs e )
		{
			int nPlsTabNdx = -1;
			for ( int i = 0; i < m_atmrPlsListBinTextChanged.Length; i++ )
			{
				if ( sender == ( object ) m_atmrPlsListBinTextChanged[i] )
				{
					nPlsTabNdx = i;
					break;
				}
			}

			if ( nPlsTabNdx < 0 )
				return;

			m_atmrPlsListBinTextChanged[nPlsTabNdx].Stop();
			textChangedPlsListBin(nPlsTabNdx);
		}

		/// <summary>
		/// Event handler - occurs after selection change delay passes in playlist-bin combo-box control
		/// </summary>
		private void TmrPlsListBinSelChange_Tick ( object sender, EventArgs e )
		{
			int nPlsTabNdx = -1;
			for ( int i = 0; i < m_atmrPlsListBinSelChange.Length; i++ )	
			{
				if ( sender == ( object ) m_atmrPlsListBinSelChange[i] )
				{
					nPlsTabNdx = i;
					break;
				}
			}

			if ( nPlsTabNdx < 0 )
				return;

			m_atmrPlsListBinSelChange[nPlsTabNdx].Stop();
			selChangePlsListBin(nPlsTabNdx);
		}

		/// <summary>
		/// Event handler - occurs after selection change delay passes in playlist-id combo-box control
		/// </summary>
		private void TmrPlsListIDSelChange_Tick ( object sender, EventArgs e )
		{
			int nPlsTabNdx = -1;
			for ( int i = 0; i < m_atmrPlsListIDSelChange.Length; i++ )
			{
				if ( sender == ( object ) m_atmrPlsListIDSelChange[i] )
				{
					nPlsTabNdx = i;
					break;
				}
			}

			if ( nPlsTabNdx < 0 )
				return;

			m_atmrPlsListIDSelChange[nPlsTabNdx].Stop();
			selChangePlsListID(nPlsTabNdx);
		}

		/// <summary>
		/// Event handler - occurs after selection change delay passes in playlist-id combo-box control data update timer
		/// </summary>
		private void TmrPlsUpdGrid_Tick ( object sender, EventArgs e )
		{
			// Works through the queued items one database query at a time. Items that are neither
			// Area nor Party are dropped without a query. Without a query command, the item stays
			// at the head of the queue and is retried on the next tick.
			int nPlsTabNdx = -1;
			for ( int i = 0; i < m_atmrPlsUpdGrid.Length; i++ )
			{
				if ( sender == ( object ) m_atmrPlsUpdGrid[i] )
				{
					nPlsTabNdx = i;
					break;
				}
			}
			if ( nPlsTabNdx < 0 )
				return;

			m_atmrPlsUpdGrid[nPlsTabNdx].Stop();

			List<PlaylistItem> lstPlaylistItems = m_alstPlsUpdGridPlaylistItem[nPlsTabNdx];
			List<DbCmdInfo> lstDbCmds = m_alstPlsUpdGridDbCmdInfos[nPlsTabNdx];

			while (lstPlaylistItems.Count > 0)
			{
				// When the queued queries are still pending, the loop stops and the timer is
				// restarted to check again.
				if (lstDbCmds.Count > 0)
				{
					// if all queries completed, update item with values returned
					bool bAllQueriesComplete = true;
					foreach ( DbCmdInfo cmdInfo in lstDbCmds )
					{
						if ( !Globals.DbMgr.HasResults(cmdInfo) )
						{
							bAllQueriesComplete = false;
							break;
						}
					}

					// Clear this cmd list
					if ( bAllQueriesComplete )
					{
						// Update item with values returned
						PlaylistItem pli = lstPlaylistItems[0];
						lstPlaylistItems.RemoveAt(0);
						updatePlsGridItemDesc( nPlsTabNdx, m_aobjPlsUpdGridPlaylist[nPlsTabNdx], pli, lstDbCmds );
						// Clearing the list after the update makes the next pass issue a query for
						// the next queued item.
						lstDbCmds.Clear();
					}
					else
					{
						break;
					}
				}
				else
				{
					// issue commands to get data
					PlaylistItem pli = lstPlaylistItems[0];
					DbCmdInfo cmdInfo = null;
					if (Board.IsTypeArea(pli.scene))
					{
						cmdInfo = Globals.DbMgr.GetCandidatesForContest(pli.contest, pli.resultsSortType);
					}
					else if (Board.IsTypeParty(pli.scene))
					{
						if (pli.contestPlaylist != null)
						{
							cmdInfo = Globals.DbMgr.GetPartiesForContestPlaylist(pli.contestPlaylist, ElectionSortOrder.ID, false, pli.resultsSortType);
						}
						else if (pli.eventID > 0)
						{
							var evt = Globals.GetEvent(pli.eventID);
							if (evt != null)
							{
								cmdInfo = Globals.DbMgr.GetPartiesForEvent(evt, ElectionSortOrder.ID, false, pli.resultsSortType);
							}
						}
					}
					else
					{
						lstPlaylistItems.RemoveAt(0);
						continue;
					}

					if (cmdInfo == null)
					{
						break;
					}

					lstDbCmds.Add( cmdInfo );
					// Only one query is outstanding at a time, so the loop stops right after
					// issuing it.
					break;
				}
			}

			// - Restart timer to delay re-starts to this matrix
			if (lstPlaylistItems.Count < 1)
			{
				// Once the queue is empty, the playlist reference is released and the timer stays
				// stopped.
				m_aobjPlsUpdGridPlaylist[nPlsTabNdx] = null;
			}
			else
			{
				m_atmrPlsUpdGrid[nPlsTabNdx].Start();
			}
		}

		/// <summary>
		/// Event handler - occurs after selection change delay passes in playlist item selection timer control
		/// </summary>
		private void TmrPlsSelChange_Tick ( object sender, EventArgs e )
		{
			int nPlsTabNdx = -1;
			for ( int i = 0; i < m_atmrPlsSelChange.Length; i++ )
			{
				if ( sender == ( object ) m_atmrPlsSelChange[i] )
				{
					nPlsTabNdx = i;
					break;
				}
			}

			if ( nPlsTabNdx < 0 )
				return;

			// - If all queries complete
			bool bAllQueriesComplete = true;
			List<DbCmdInfo> lstDbCmds = m_alstPlsSelChangeDbCmdInfos[nPlsTabNdx];
			// An empty command list counts as complete, so the update happens on the first tick.
			// Otherwise the timer keeps ticking until every query has results.
			if ( lstDbCmds.Count > 0 )
			{
				foreach ( DbCmdInfo cmdInfo in lstDbCmds )
				{
					// Results are checked on the engine named by the command's EngineID.
					var engine = Globals.DbMgr.GetCmdEngine(cmdInfo.EngineID);
					if (!engine.HasResults(cmdInfo))
					{
						bAllQueriesComplete = false;
						break;
					}
				}
			}

			// - Turn off the timer to allow any cleanup - below
			if ( bAllQueriesComplete )
			{
				m_atmrPlsSelChange[nPlsTabNdx].Stop();
				updatePlsOnSelChange(nPlsTabNdx, m_aobjPlsSelChangeItem[nPlsTabNdx]);
			}
		}

		/// <summary>
		/// Event handler - occurs after timer passes to check if scene is still shown on air
		/// </summary>
		private void TmrPlsCheckOnState_Tick ( object sender, EventArgs e )
		{
			int nPlsTabNdx = -1;
			for ( int i = 0; i < m_atmrPlsCheckOnState.Length; i++ )
			{
				if ( sender == ( object ) m_atmrPlsCheckOnState[i] )
				{
					nPlsTabNdx = i;
					break;
				}
			}

			if ( nPlsTabNdx < 0 )
				return;

			OutputSceneType outType = Globals.GetPlsSceneType(nPlsTabNdx);

			// Nothing happens when no CG manager is available. When the scene has gone offline,
			// the Hide button is clicked so that the tab's show state matches the output.
			WebCG cgApi = getCGMgr(outType, false, false);
			if ( cgApi != null )
			{
				if ( cgApi.HasSceneNowOffline(outType, false) )
				{
					ErrorLog.LogDebug( string.Format( "UI TmrPlsCheckOnState[{0}] - Turn off Show state", nPlsTabNdx ) );
					m_abtnPlsHide[nPlsTabNdx].PerformClick();
				}
			}
		}

#endregion	// End region: Playlist Tab Item Handlers

#region Playlist Tab Captions, Preview, and Play-List Handlers

		/// <summary>
		/// Event handler that occurs when user clicks the Captions Up button.
		/// </summary>
		private void BtnPlsCaptionsUp_Click(object sender, EventArgs e)
		{
			RadButton btnCaptionsUp = sender as RadButton;

			int nPlsTabNdx = findBtnPlsCaptionsUp(btnCaptionsUp);

			if ( nPlsTabNdx < 0 )
				return;

			showPlsCaptions(nPlsTabNdx, true);
		}

		/// <summary>
		/// Event handler that occurs when user clicks the Captions Down button.
		/// </summary>
		private void BtnPlsCaptionsDown_Click(object sender, EventArgs e)
		{
			RadButton btnCaptionsDown = sender as RadButton;

			int nPlsTabNdx = findBtnPlsCaptionsDown(btnCaptionsDown);

			if ( nPlsTabNdx < 0 )
				return;

			showPlsCaptions(nPlsTabNdx, false);
		}

		/// <summary>
		/// Event handler that occurs when the Preview delay timer passes.
		/// </summary>
		private void TmrPlsPvwTimer_Tick ( object sender, EventArgs e )
		{
			System.Windows.Forms.Timer atmrPvw = sender as System.Windows.Forms.Timer;
			if ( atmrPvw != null ) {
				atmrPvw.Stop();
			}

			int nPlsTabNdx = findTmrPlsPvwTimer(atmrPvw);

			if ( nPlsTabNdx < 0 )
				return;

			// The preview is refreshed only if the preview button is still in state 1 when the
			// delay expires.
			if ( getButtonState(m_abtnPlsPreview[nPlsTabNdx]) == 1 )
			{
				showPlsCurrent(nPlsTabNdx, true, -1);
			}
		}

		/// <summary>
		/// Event handler that occurs when PlayList play/stop timer passes.
		/// </summary>
		private void TmrPlsTimer_Tick ( object sender, EventArgs e )
		{
			// The timer is stopped first. It is restarted at the end only if the play list button
			// is still checked.
			System.Windows.Forms.Timer tmr = sender as System.Windows.Forms.Timer;
			if ( tmr != null ) {
				tmr.Stop();
			}

			// - Find the Playlist index for the tmr instance
			int nPlsTabNdx = findTmrPlsTimer(tmr);

			if ( nPlsTabNdx < 0 )
				return;

			if ( Globals.DebugLog )
			{
				ErrorLog.LogDebug(string.Format("UI TmrPlsTimer[{0}] Tick", nPlsTabNdx));
			}

			// - Update the System.Windows.Forms.Timer Interval if it's a 'Quick' Timer
			bool bQuickTimer = m_abPlsQuickTimer[nPlsTabNdx];
			// After a shortened quick interval, the full interval is restored from the spinner and
			// also stored back into that rundown's global timer setting.
			if ( bQuickTimer )
			{
				double dbRefreshSecs = ( double ) m_aupdPlsTimer[nPlsTabNdx].Value;
				switch ( nPlsTabNdx )
				{
					case 0:
						Globals.Rdn1Timer = dbRefreshSecs;
						break;
					case 1:
						Globals.Rdn2Timer = dbRefreshSecs;
						break;
					case 2:
						Globals.Rdn3Timer = dbRefreshSecs;
						break;
					case 3:
						Globals.Rdn4Timer = dbRefreshSecs;
						break;
				}
				tmr.Interval = ( int ) ( dbRefreshSecs * 1000 );
				m_abPlsQuickTimer[nPlsTabNdx] = false;
			}

			// - Auto-Advance through the playlist if enabled
			if ( m_abtnPlsPlayList[nPlsTabNdx].IsChecked )
			{
				bool bDoAutoAdvance = true;

				int nNewNdx = m_anPlsShowNdx[nPlsTabNdx];
				int nEndOfListNdx = ( m_adgvPlsItems[nPlsTabNdx].CurrentRow != null ) ? m_adgvPlsItems[nPlsTabNdx].CurrentRow.Index : -1;

				// If the current row is not the item being shown, or a quick interval just ran,
				// the next item with Output on is searched for starting from the current row.
				if ( nEndOfListNdx != nNewNdx  ||  bQuickTimer )
				{
					nNewNdx = findPlsNextItemWithOutputOn(nPlsTabNdx, nEndOfListNdx);
				}

				// - If text in player does not match data in playlist item-at-end-of-item
				else if ( !checkPlsPlaySameItem(nPlsTabNdx, nNewNdx) )
				{
					// - Search for next scene with output set to ON in play list, starting at top
					int nFirstItemNdx = findPlsNextItemWithOutputOn(nPlsTabNdx, -1);
					if ( nFirstItemNdx == nNewNdx )
					{
						/* - If the first item with output set to ON in play list  
						*    is the same item which is already showing,
						*    then reset the playout info for this item so
						*    the item's data can be re-sent to the player.
						*    This situation occurs if the user deletes ALL items
						*    in the playlist and adds an item back in.
						*/
						resetPlsPlayoutInfo(nPlsTabNdx);
					}
					else
					{
						nNewNdx = nFirstItemNdx;
					}
				}

				// - If new index is invalid
				if ( nNewNdx < 0 )
				{
					// - Turn off play list
					bDoAutoAdvance = false;
					// m_abPlsSelfChange is true only while the code itself unchecks the play list
					// button, which lets the button's handler tell this change apart from a user
					// click.
					m_abPlsSelfChange[nPlsTabNdx] = true;
					m_abtnPlsPlayList[nPlsTabNdx].IsChecked = false;
					m_abPlsSelfChange[nPlsTabNdx] = false;

					if ( Globals.DebugLog )
					{
						ErrorLog.LogDebug(string.Format("UI TmrPlsTimer[{0}] Last item in list already showing", nPlsTabNdx));
					}
				}

				// - If new index is OK, display the item
				if ( bDoAutoAdvance )
				{
					m_anPlsShowNdx[nPlsTabNdx] = nNewNdx;
					// The show time recorded here lets SelectionChanged compute how much of the
					// interval remains.
					m_atspPlsItemShow[nPlsTabNdx] = new TimeSpan(DateTime.Now.Ticks);
					if (Globals.DebugLog)
					{
						ErrorLog.LogDebug(string.Format("UI TmrPlsTimer[{0}] Show Item[{1}]", nPlsTabNdx, nNewNdx));
					}

					showPlsCurrent(nPlsTabNdx, false, m_anPlsShowNdx[nPlsTabNdx]);

					// - Turn play timer back on until last scene in the list is hidden
					if ( m_abtnPlsPlayList[nPlsTabNdx].IsChecked )
					{
						tmr.Start();
					}
				}

			}	// if ( m_abtnPlsPlayList[nPlsTabNdx].IsChecked )
		}

#endregion	// End Region: Playlist Tab Captions, Preview, and Play-List Handlers

#region Playlist Tab Timer-Control Update Event Handlers

		/// <summary>
		/// Event handler - occurs when user changes Playlist timer control
		/// </summary>
		private void UpdPlsTimer_ValueChanged ( object sender, EventArgs e )
		{
			RadSpinEditor upd = sender as RadSpinEditor;

			// - Find the Playlist index for the upd instance
			int nPlsTabNdx = findUpdPlsTimer(upd);
			if ( nPlsTabNdx < 0 )
				return;

			double dbRefreshSecs = ( double ) upd.Value;

			// - Save the new value in the global playlist config data
			if ( !m_bIniting )
			{
				switch ( nPlsTabNdx )
				{
					case 0:
						Globals.Rdn1Timer = dbRefreshSecs;
						break;
					case 1:
						Globals.Rdn2Timer = dbRefreshSecs;
						break;
					case 2:
						Globals.Rdn3Timer = dbRefreshSecs;
						break;
					case 3:
						Globals.Rdn4Timer = dbRefreshSecs;
						break;
				}
			}

			// - Set the new interval in the playlist's System.Windows.Forms.Timer
			m_atmrPlsTimer[nPlsTabNdx].Interval = ( int ) ( dbRefreshSecs * 1000 );
		}

		/// <summary>
		/// Event handler - occurs when user changes Playlist Auto-Update timer control
		/// </summary>
		private void UpdPlsAutoUpdList_ValueChanged ( object sender, EventArgs e )
		{
			RadSpinEditor upd = sender as RadSpinEditor;

			int nPlsTabNdx = findUpdPlsAutoUpdList(upd);

			if ( nPlsTabNdx < 0 )
				return;

			double dbRefreshMins = ( double ) upd.Value;

			// - Save the new value in the global playlist config data
			if ( !m_bIniting )
			{
				switch ( nPlsTabNdx )
				{
					case 0:
						Globals.Rdn1AutoUpdList = dbRefreshMins;
						break;
					case 1:
						Globals.Rdn2AutoUpdList = dbRefreshMins;
						break;
					case 2:
						Globals.Rdn3AutoUpdList = dbRefreshMins;
						break;
					case 3:
						Globals.Rdn4AutoUpdList = dbRefreshMins;
						break;
				}
			}

			// - Update System.Windows.Forms.Timer for this playlist
			m_atmrPlsAutoUpdList[nPlsTabNdx].Interval = ( int ) ( dbRefreshMins * 60000 );
		}

		/// <summary>
		/// Event handler - occurs when user changes Playlist Auto-Update timer check-box control
		/// </summary>
		private void ChkPlsAutoUpdList_CheckStateChanged ( object sender, EventArgs e )
		{
			RadCheckBox chk = sender as RadCheckBox;

			// - Find index for event-control-values
			int nPlsTabNdx = findChkPlsAutoUpdList(chk);
			if ( nPlsTabNdx < 0 )
				return;

			if ( chk.Checked ) {
				m_atmrPlsAutoUpdList[nPlsTabNdx].Start();
			}
			else {
				m_atmrPlsAutoUpdList[nPlsTabNdx].Stop();
			}
		}

		/// <summary>
		/// Event handler that occurs when PlayList Auto-Update timer passes.
		/// </summary>
		private void TmrPlsAutoUpdList_Tick ( object sender, EventArgs e )
		{
			System.Windows.Forms.Timer tmr = sender as System.Windows.Forms.Timer;
			if ( tmr != null ) {
				// One-shot per tick. The timer restarts only while the check box is checked, so
				// unchecking it ends the cycle after the current update.
				tmr.Stop();
			}

			// - Find the Playlist index for the tmr instance
			int nPlsTabNdx = findTmrPlsAutoUpdList(tmr);

			if ( nPlsTabNdx < 0 )
				return;

			if (Globals.DebugLog)
			{
				ErrorLog.LogDebug(string.Format("UpdatePlsBinsAndLists[{0}]: On System.Windows.Forms.Timer Tick", nPlsTabNdx));
			}

			updatePlsBinsAndLists(nPlsTabNdx);

			// - Restart timer only if Auto-Update check-box is checked
			if ( m_achkPlsAutoUpdList[nPlsTabNdx].Checked )
			{
				tmr.Start();
			}
		}

		/// <summary>
		/// Event handler that occurs when user clicks the Playlist Auto-Update button.
		/// </summary>
		private void BtnPlsUpdateList_Click ( object sender, EventArgs e )
		{
			// Ignored until the database initialisation has finished.
			if ( !m_bInitDBDone )
				return;

			RadButton btnUpdate = sender as RadButton;

			// - Find index for event-control-values
			int nPlsTabNdx = findBtnPlsUpdateListIndex(btnUpdate);
			if ( nPlsTabNdx < 0 )
				return;

			updatePlsBinsAndLists(nPlsTabNdx);
			restartLiveThumbnailQuick(nPlsTabNdx);
		}

		/// <summary>
		/// Method to update list of playlist bins for specified selection,
		/// the list of playlists available in the current bin
		/// the currently selected playlist and also updates data for the 
		/// selected playlist.
		/// </summary>
		private void updatePlsBinsAndLists ( int nPlsTabNdx )
		{
			if ( !m_bInitDBDone ) 
				return;

			// - Save the currently selected Playlist ( == null if nothing selected )
			Playlist pl = null;
			int nComboNdxPlaylists = m_acboPlsListID[nPlsTabNdx].SelectedIndex;
			// The selected indexes are checked against the global list sizes before they are used.
			if ( nComboNdxPlaylists >= 0  &&  nComboNdxPlaylists < Globals.LstPlaylists.Count )
			{
				pl = ( ( List<Playlist> ) m_acboPlsListID[nPlsTabNdx].Tag )[nComboNdxPlaylists];
			}

			// - Save the currently selected bin ( == null if nothing selected )
			PlaylistBin bn = null;
			int nComboNdxPlaylistBins = m_acboPlsBin[nPlsTabNdx].SelectedIndex;
			if ( nComboNdxPlaylistBins >= 0  &&  nComboNdxPlaylistBins < Globals.LstPlaylistBins.Count ) {
				bn = Globals.LstPlaylistBins[nComboNdxPlaylistBins];
			}

			// - Get the new list of Playlist Bins
			DbPoolInst dbPoolInst = Globals.DbInstMgr.GetDbInst(true, string.Format("UpdatePlsBinsAndLists[{0}]: GetPlaylistBins", nPlsTabNdx));
			if (dbPoolInst == null || !dbPoolInst.Db.Inited)
			{
				ErrorLog.LogError( string.Format( "UpdatePlsBinsAndLists[{0}]: GetPlaylistBins failed. Reason: Db Instance not available.", nPlsTabNdx ) );
				return;
			}
			// Each pooled Db instance is freed right after its single call. The early returns
			// happen only when no usable instance was obtained.
			dbPoolInst.Db.GetPlaylistBins(false, true);
			Globals.DbInstMgr.FreeDbInst(dbPoolInst);

			// - Update the UI with the new list
			if ( fillPlaylistBinComboFromList(Globals.LstPlaylistBins, m_acboPlsBin[nPlsTabNdx], bn) )
			{
				setDefaultComboSelection(m_acboPlsListID[nPlsTabNdx], ( pl != null ) ? pl.name : "");
			}
			else
			{
				string strPlsBin = ( bn != null ) ? bn.name : "<NULL>";
				dbPoolInst = Globals.DbInstMgr.GetDbInst(true, string.Format("UpdatePlsBinsAndLists[{0}]: GetPlaylists({1})", nPlsTabNdx, strPlsBin));
				if (dbPoolInst == null || !dbPoolInst.Db.Inited)
				{
					ErrorLog.LogError( string.Format( "UpdatePlsBinsAndLists[{0}]: GetPlaylists({1}) failed. Reason: Db Instance not available.", nPlsTabNdx, strPlsBin ) );
					return;
				}

				// - Get the new list of Playlists in this Bin
				dbPoolInst.Db.GetPlaylists(bn);
				Globals.DbInstMgr.FreeDbInst(dbPoolInst);

				// - Update the UI with the new list
				if ( !fillPlaylistComboFromList(Globals.LstPlaylists, m_acboPlsListID[nPlsTabNdx], (bn != null) ? bn.ID : 0, pl) ) {
					// When the playlist combo fill returns false, the selection-change handling is
					// run directly.
					selChangePlsListID(nPlsTabNdx);
				}
			}
		}

		/// <summary>
		/// Method to re-render 'Quickly' the live thumbnail for the specified playlist
		/// </summary>
		private void restartLiveThumbnailQuick(int nPlsTabNdx)
		{
			if (Globals.EnableLiveThumbnails)
			{
				// - Stop the playlist thumbnail rendering process
				m_nPlsRenderTabList = nPlsTabNdx;
				TmrPlsLiveThumbnail.Stop();
				TmrPlsLiveThumbnail.Interval = 1000;
				TmrPlsLiveThumbnail.Start();
			}
		}

		/// <summary>
		/// Logic to begin rendering thumbnails for all playlists.
		/// </summary>
		private void TmrPlsLiveThumbnail_Tick ( object sender, EventArgs e )
		{
			System.Windows.Forms.Timer tmr = sender as System.Windows.Forms.Timer;

			// - If not enabled
			if ( !Globals.EnableLiveThumbnails )
			{
				tmr.Stop();
				return;
			}

			// - If CG Scenes have not initialized, exit
			if ( !m_bInitCGScenesDone )
			{
				// Returns before the interval is changed, so the quick interval stays in place
				// until the CG scenes are ready.
				return;
			}

			// - If this is the first time to refresh the live thumbnails
			if ( tmr.Interval <= 10 * 1000 )
			{
				// - Update Timer Interval to refresh all thumbnails every configured number of minutes
				tmr.Stop();
				tmr.Interval = Globals.LiveThumbnailMins * 60000;
				tmr.Start();
			}

			int nPlsTabNdx = 0;

			// A queued tab renders all of its items, last to first, and returns. The full pass
			// over every playlist waits for the next tick.
			if ( m_nPlsRenderTabList >= 0  &&  m_nPlsRenderTabList < 4 )
			{
				// - If need to instantly render a playlist, 
				//	 stop this tmr, (which stops the routines below that check all playlists),
				//	 render the playlist, then start this tmr again from the beginning
				nPlsTabNdx = m_nPlsRenderTabList;
				m_nPlsRenderTabList = -1;
				Playlist plst = m_adgvPlsItems[nPlsTabNdx].Tag as Playlist;
				if ( plst != null  &&  plst.items.Count > 0 )
				{
					for ( int nItemIndex = plst.items.Count - 1; nItemIndex >= 0; nItemIndex-- )
					{
						PlaylistItem pli = plst.items[nItemIndex];
						if ( pli != null )
						{
							renderPlsThumbnail(nPlsTabNdx, pli, true);
						}
					}
				}
				return;
			}

			// - If here, check for renders for all playlist

			// - Check if any playlists are defined, and empty playlists to start
			Playlist[] arplst = new Playlist[ 4 ];
			bool bSomePlaylists = false;
			for ( int i = 0; i < 4; i++ )
			{
				Playlist plst = m_adgvPlsItems[ i ].Tag as Playlist;
				if ( plst != null  &&  plst.items != null  &&  plst.items.Count > 0 )
				{
					arplst[ i ] = plst;
					bSomePlaylists = true;
				}
			}
			if ( !bSomePlaylists )
				return;

			// - Determine the next scene to render
			int[] arnNdxOfPlsNextThumb = new int[] { -1, -1, -1, -1 };
			int nIdleTabNdx = -1;
			Playlist plNextThumb = null;

			do {
				plNextThumb = arplst[ nPlsTabNdx ];

				if ( plNextThumb != null )
				{
					// - Advance the index to the next thumbnail in the list
					arnNdxOfPlsNextThumb[ nPlsTabNdx ]++;

					// - If still some thumbnails to render for this list
					if ( arnNdxOfPlsNextThumb[ nPlsTabNdx ] < plNextThumb.items.Count )
					{
						PlaylistItem pli = plNextThumb.items[ arnNdxOfPlsNextThumb[ nPlsTabNdx ] ];

						// - Render the next thumbnail in this list
						if ( pli != null )
						{
							renderPlsThumbnail(nPlsTabNdx, pli, false);
						}
					}
					// - ELSE remove this playlist from the array
					else
					{
						arplst[ nPlsTabNdx ] = null;
					}

					nIdleTabNdx = -1;
				}
				// - ELSE If an index for an empty playlist
				else if ( nIdleTabNdx < 0 )
				{
					nIdleTabNdx = nPlsTabNdx;
				}

				// - Advance index into playlist array
				nPlsTabNdx++;
				if ( nPlsTabNdx >= 4 )
				{
					nPlsTabNdx = 0;
				}
			}
			while ( ( plNextThumb != null )  ||  ( nPlsTabNdx != nIdleTabNdx ) );
		}

#endregion	// End Region: Playlist Tab Timer-Control Update Event Handlers

	}	// End class FormMain
}	// End namespace ElectionsPlayer
