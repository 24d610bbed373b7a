/*
 * Fills the per-tab playlist info panels once a selected item's queued database commands have
 * results, walks the playlist grids to find the next row whose Output cell is on, maps sender
 * controls back to their playlist tab index, and pushes scene-tab selections into scene data
 * before a take. Playlist state sits in parallel per-tab arrays indexed 0 to 3 (grids, pending
 * command lists, selection items, show indexes), and the Event text box's Tag holds the
 * PlayoutInfo reused across selections. updatePlsOnSelChange reads and then clears the tab's
 * pending command list and selection item, and calls checkPlsSelection when the filled item is the
 * one being shown. refreshScnData builds the board's preview or program scene tag on first use,
 * gathers captions and type-specific data, and hands them to the scene object. cancelCueScnItem
 * reverts flags, the LED and the buttons when a cue is abandoned.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Common;
using System.Linq;
using System.Reflection;
using System.Timers;
using System.Windows.Forms;

using BLSoft;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Telerik.WinControls;
using Telerik.WinControls.Primitives;
using Telerik.WinControls.UI;
using Telerik.WinControls.UI.Data;
using Telerik.WinControls.UI.Docking;
using Action = System.Action;
using Timer = System.Windows.Forms.Timer;
using ReaderUtils;

namespace ElectionsPlayer
{
	public partial class FormMain : RadForm
	{
		#region Main: Private Routines - Playlist Tab
		/// <summary>
		/// Refreshes the info panel of playlist tab nPlsTabNdx for objItem, branching on board
		/// type. Area boards read the first pending command as a candidate list, party boards read
		/// every pending command whose ItemID matches the item, and choice boards read one command
		/// per candidate slot. nPlsTabNdx must be 0 to 3, since any other value leaves every
		/// control variable null.
		/// </summary>
		private void updatePlsOnSelChange(int nPlsTabNdx, PlaylistItem objItem)
		{
			Board objBoard = objItem.scene;
			RadTextBox[] Cands = null;
			RadLabel LblCandOthers = null;
			RadTextBox TbxEvent = null;
			RadTextBox TbxOffice = null;
			RadTextBox TbxDistrict = null;

			switch (nPlsTabNdx)
			{
				case 0:
					// Each tab has five candidate slots; anything past the fifth is summarised in
					// the tab's "others" label.
					Cands = new RadTextBox[] { TbxPls1Cand1, TbxPls1Cand2, TbxPls1Cand3, TbxPls1Cand4, TbxPls1Cand5 };
					LblCandOthers = LblPls1CandOthers;
					TbxEvent = TbxPls1Event;
					TbxOffice = TbxPls1Office;
					TbxDistrict = TbxPls1District;
					break;
				case 1:
					Cands = new RadTextBox[] { TbxPls2Cand1, TbxPls2Cand2, TbxPls2Cand3, TbxPls2Cand4, TbxPls2Cand5 };
					LblCandOthers = LblPls2CandOthers;
					TbxEvent = TbxPls2Event;
					TbxOffice = TbxPls2Office;
					TbxDistrict = TbxPls2District;
					break;
				case 2:
					Cands = new RadTextBox[] { TbxPls3Cand1, TbxPls3Cand2, TbxPls3Cand3, TbxPls3Cand4, TbxPls3Cand5 };
					LblCandOthers = LblPls3CandOthers;
					TbxEvent = TbxPls3Event;
					TbxOffice = TbxPls3Office;
					TbxDistrict = TbxPls3District;
					break;
				case 3:
					Cands = new RadTextBox[] { TbxPls4Cand1, TbxPls4Cand2, TbxPls4Cand3, TbxPls4Cand4, TbxPls4Cand5 };
					LblCandOthers = LblPls4CandOthers;
					TbxEvent = TbxPls4Event;
					TbxOffice = TbxPls4Office;
					TbxDistrict = TbxPls4District;
					break;
			}

			DbCmdInfo objDbCmdInfo = null;
			bool bHaveDBData = false;
			PlayoutInfo objPlayInfo = null;
			if (Board.IsTypeArea(objBoard))
			{
				objPlayInfo = (PlayoutInfo)TbxEvent.Tag;                            // "Event" textbox tag used to store playout info
				// Stored info is kept only if it still matches this item; otherwise a new one is
				// built, which also triggers the grid description refresh further down.
				if ((objPlayInfo != null) && (!isPlsPlayoutInfoSame(objItem, objPlayInfo)))
				{																				// NOTE: object is created only once and updated each time after that.
					objPlayInfo = null;
				}

				bool bNewInfo = false;
				if (objPlayInfo == null)
				{
					objPlayInfo = newPlsPlayoutInfoFromItem(objItem);
					bNewInfo = true;
				}

				string strPlayEvent = "";
				// The contest's own event is shown when there is one; items without a contest or
				// event fall back to the global current event.
				if ((objItem.contest != null) && (objItem.contest.Event != null))
				{
					strPlayEvent = EventInfo.MakeDisplayName(objItem.contest.Event);
				}
				else
				{
					strPlayEvent = EventInfo.MakeDisplayName(Globals.CurrentEvent); // event level (e.g. data burst scene)
				}
				TbxEvent.Text = strPlayEvent;

				TbxEvent.Tag = objPlayInfo;
				// The Office and District tags hold the contest's objects, or null when the item
				// has no contest, alongside the display text.
				TbxOffice.Text = (objItem.contest != null) && (objItem.contest.Office != null)
					? objItem.contest.Office.name : "";
				TbxOffice.Tag = objItem.contest != null ? objItem.contest.Office : null;

				TbxDistrict.Text = (objItem.contest != null) && (objItem.contest.District != null)
					? District.MakeDisplayName(objItem.contest.District, true) : "";
				TbxDistrict.Tag = objItem.contest != null ? objItem.contest.District : null;

				try
				{
					// Area boards use only the first pending command, and its result is cast to a
					// candidate list; with no pending command the list is null and every slot is
					// cleared.
					objDbCmdInfo = (m_alstPlsSelChangeDbCmdInfos[nPlsTabNdx].Count > 0) ? m_alstPlsSelChangeDbCmdInfos[nPlsTabNdx][0] : null;
					List<Candidate> alstCandsVisible = (objDbCmdInfo != null) ? (List<Candidate>)DbCmdInfo.GetDbCmdEngResultsWait(objDbCmdInfo) : null;

					Globals.RemoveHiddenCandidates(alstCandsVisible, false);           // remove hidden candidates for choice
					// Slots are filled in list order; slots past the end of the list, or all five
					// when the list is null, get empty text and a null tag.
					for (int nCand = 0; nCand < Cands.Length; nCand++)
					{
						if ((alstCandsVisible != null) && (nCand < alstCandsVisible.Count))
						{
							Cands[nCand].Text = Candidate.MakeDisplayName(alstCandsVisible[nCand]);
							Cands[nCand].Tag = alstCandsVisible[nCand];
						}
						else
						{
							Cands[nCand].Text = "";
							Cands[nCand].Tag = null;
						}
					}

					// HasDBData and bHaveDBData are set even when the list is null, so an item
					// with no pending command still reaches the preview check at the end.
					objPlayInfo.Candidates = alstCandsVisible;
					objPlayInfo.HasDBData = true;
					bHaveDBData = true;

					// Example: 8 visible candidates with 5 slots gives nOther = 3 and "+ 3 other
					// candidates"; 6 candidates gives "+ 1 other candidate".
					if ((alstCandsVisible != null) && (alstCandsVisible.Count > Cands.Length))
					{
						int nOther = alstCandsVisible.Count - Cands.Length;
						LblCandOthers.Text = string.Format("+ {0} other candidate", nOther) + (nOther > 1 ? "s" : "");
					}
					else
					{
						LblCandOthers.Text = "";
					}

					// update contest max choice count from playlist item ('0'/'ALL' = number of visible candidates)
					if (objItem.contest != null)
					{
						objItem.contest.maxChoiceCount = objItem.maxChoiceCount;                                					// keep count from playlist item
						// Example: an item count of 0 with 7 visible candidates sets the contest
						// count to 7, while an item count of 3 stays 3.
						if (objItem.contest.maxChoiceCount < 1)
						{
							objItem.contest.maxChoiceCount = (alstCandsVisible != null) ? alstCandsVisible.Count : 0;			// if 0, use number of visible candidates
						}
					}

					if (bNewInfo)
					{			// if new info created, update the display name (will occur only on open or when new playlist opened)
						// The row index comes from the grid's current row, not from objItem, so
						// CurrentRow must be non-null here.
						updatePlsGridItemDesc(nPlsTabNdx, m_adgvPlsItems[nPlsTabNdx].CurrentRow.Index);
					}
				}
				catch (Exception ex)
				{
					// On failure only a warning is logged; bHaveDBData stays false so no preview
					// check runs, but the tab's pending list is still cleared below.
					ErrorLog.LogWarning(string.Format("UpdatePlsOnSelChange[{0}] failed for item '{1}'. Reason: ", nPlsTabNdx, objItem.scene.name) + ex.Message);
				}
			}
			else if (Board.IsTypeParty(objBoard))
			{
				// An eventID of 0 or less means no event, and the Event box then shows empty text.
				EventInfo objEvent = objItem.eventID > 0 ? Globals.GetEvent(objItem.eventID) : null;

				// Commands queued for other items are skipped by ItemID; a failure on one command
				// is logged and the loop continues with the next.
				for (int nResDbCmd = 0; nResDbCmd < m_alstPlsSelChangeDbCmdInfos[nPlsTabNdx].Count; nResDbCmd++)
				{
					try
					{
						objDbCmdInfo = m_alstPlsSelChangeDbCmdInfos[nPlsTabNdx][nResDbCmd];
						if (objDbCmdInfo.ItemID == objItem.ID)
						{
							// The fetched list replaces the item's parties; when no command
							// matches, the parties already on the item are displayed.
							objItem.parties = (List<Party>)DbCmdInfo.GetDbCmdEngResultsWait(objDbCmdInfo);
						}
					}
					catch (Exception ex)
					{
						ErrorLog.LogWarning(string.Format("UpdatePlsOnSelChange[{0}] failed for item '{1}'. Reason: ", nPlsTabNdx, objItem.scene.name) + ex.Message);
					}
				}

				TbxEvent.Text = objEvent != null ? EventInfo.MakeDisplayName(objEvent) : "";
				TbxOffice.Text = objItem.contestPlaylist != null ? objItem.contestPlaylist.name : "";
				// Party slots are rewritten only when the item has a party list.
				if (objItem.parties != null)
				{
					for (int nParty = 0; nParty < Cands.Length; nParty++)
					{
						if (nParty < objItem.parties.Count)
						{
							Cands[nParty].Text = Party.MakeDisplayName(objItem.parties[nParty]);
							Cands[nParty].Tag = objItem.parties[nParty];
						}
						else
						{
							Cands[nParty].Text = "";
							Cands[nParty].Tag = null;
						}
					}
				}

				if ((objItem.parties != null) && (objItem.parties.Count > Cands.Length))
				{
					int nOther = objItem.parties.Count - Cands.Length;
					// Example: 7 parties with 5 slots gives "+ 2 other parties"; 6 parties gives
					// "+ 1 other party".
					LblCandOthers.Text = string.Format("+ {0} other part{1}", nOther, nOther > 1 ? "ies" : "y");
				}
				else
				{
					LblCandOthers.Text = "";
				}

				// For party boards the info object is resolved after the display is filled, and
				// its Event, ContestPlaylist and Parties are overwritten every time, whether it
				// was reused or newly built.
				objPlayInfo = (PlayoutInfo)TbxEvent.Tag;						// "Event" textbox tag used to store playout info
				bool bNewInfo = false;
				if ((objPlayInfo != null) && (!isPlsPlayoutInfoSame(objItem, objPlayInfo)))
				{																// NOTE: object created only once and updated each time after
					objPlayInfo = null;
				}

				if (objPlayInfo == null)
				{
					objPlayInfo = newPlsPlayoutInfoFromItem(objItem);
					bNewInfo = true;
				}

				objPlayInfo.Event = objEvent;
				objPlayInfo.ContestPlaylist = objItem.contestPlaylist;
				objPlayInfo.Parties = objItem.parties;

				int nMaxPartyTagIndex = BLCgSceneAutoData.GetMaxPartyTagIndex(objBoard.project, objBoard.scene);
				// The scene reports a zero-based maximum tag index, so a maximum index of 3 gives
				// MaxPartyTags = 4.
				objPlayInfo.MaxPartyTags = nMaxPartyTagIndex + 1;

				objPlayInfo.HasDBData = true;

				TbxEvent.Tag = objPlayInfo;
				bHaveDBData = true;

				if (bNewInfo)
				{			// if new info created, update the display name (will occur only on open or when new playlist opened)
					updatePlsGridItemDesc(nPlsTabNdx, m_adgvPlsItems[nPlsTabNdx].CurrentRow.Index);
				}
			}
			else if (Board.IsTypeChoice(objBoard))
			{
				// Choice boards show the global current event, or empty text when there is none;
				// the office and district boxes are left as they are.
				string strPlayEvent = "";
				if (Globals.CurrentEvent != null)
				{
					strPlayEvent = EventInfo.MakeDisplayName(Globals.CurrentEvent);
				}
				TbxEvent.Text = strPlayEvent;

				for (int nCand = 0; nCand < Cands.Length; nCand++)
				{
					// Pending command n feeds slot n and returns a single Candidate; slots with no
					// command get empty text and a null tag, and a failed fetch is logged with its
					// 1-based choice number.
					if (nCand < m_alstPlsSelChangeDbCmdInfos[nPlsTabNdx].Count)
					{
						try
						{
							objDbCmdInfo = m_alstPlsSelChangeDbCmdInfos[nPlsTabNdx][nCand];

							Candidate objCandidate = (Candidate)DbCmdInfo.GetDbCmdEngResultsWait(objDbCmdInfo);
							Cands[nCand].Text = Candidate.MakeDisplayName(objCandidate);
							Cands[nCand].Tag = objCandidate;
						}
						catch (Exception ex)
						{
							ErrorLog.LogWarning(string.Format("UpdatePlsOnSelChange[{0}] on item '{1}' for Choice #{2}. Reason: ", nPlsTabNdx, objItem.scene.name, nCand + 1) + ex.Message);
						}
					}
					else
					{
						Cands[nCand].Text = "";
						Cands[nCand].Tag = null;
					}
				}
				// Commands past the fifth are never read here, and the overflow label is always
				// cleared for choice boards.
				LblCandOthers.Text = "";
			}

			// Runs for every board type after the branch, including after failed fetches, so the
			// next selection change starts from an empty queue and no selection item.
			m_alstPlsSelChangeDbCmdInfos[nPlsTabNdx].Clear();
			m_aobjPlsSelChangeItem[nPlsTabNdx] = null;

			// check for preview
			if (bHaveDBData)
			{
				// The preview selection is rechecked only when a show index is set and the tab's
				// async current item has the same ID as the info just filled.
				int nPlsCurNdx = m_anPlsShowNdx[nPlsTabNdx];
				PlaylistItem objPlsCur = m_aobjPlsCurAsyncItem[nPlsTabNdx];
				if ((nPlsCurNdx >= 0) && (objPlsCur != null) && (objPlsCur.ID == objPlayInfo.ItemID))
				{
					checkPlsSelection(nPlsTabNdx, nPlsCurNdx);
				}
			}
		}

		/// <summary>
		/// Returns the first column whose name ends with "Output", ignoring case, or -1; the row
		/// searches below give up when it is -1.
		/// </summary>
		private int findPlsOutColNdx(RadGridView dgvPlsItems)
		{
			for (int nCol = 0; nCol < dgvPlsItems.ColumnCount; nCol++)
			{
				if (dgvPlsItems.Columns[nCol].Name.EndsWith("Output", StringComparison.OrdinalIgnoreCase))
				{
					return nCol;
				}
			}
			return -1;
		}

		/// <summary>
		/// Finds the next row whose Output cell is true without moving the selection. A valid
		/// nSearchStartNdx is tested itself; otherwise the search starts on the row after the tab's
		/// last shown index. With loop on it wraps to row 0, and with loop off running off the end
		/// returns -1.
		/// </summary>
		private int findPlsNextItemWithOutputOn(int nPlsTabNdx, int nSearchStartNdx = -1)
		{
			RadGridView dgvPlsItems = m_adgvPlsItems[nPlsTabNdx];
			if (dgvPlsItems.RowCount < 1)
			{
				return -1;
			}
			bool bUseSearchStart = (nSearchStartNdx >= 0 && nSearchStartNdx < dgvPlsItems.RowCount);

			int nCurNdx = bUseSearchStart ? nSearchStartNdx : m_anPlsShowNdx[nPlsTabNdx];                                       // use playlist item index that was played
			bool bLoop = m_abtnPlsShowLoop[nPlsTabNdx].IsChecked;
			if (!bUseSearchStart)
			{
				// Example: last shown index 4 in a 5-row grid makes nCurNdx 5, which wraps to 0
				// with loop on or returns -1 with loop off.
				nCurNdx++;
			}
			if (nCurNdx >= dgvPlsItems.Rows.Count)
			{							// reached end of list (use 'nCurNdx' not row count as we don't test next row)
				if (bLoop)
				{
					nCurNdx = 0;
				}
				else
				{
					return -1;
				}
			}
			int nFirstNdx = nCurNdx;
			bool bMoved = true;

			int nOutputCol = findPlsOutColNdx(dgvPlsItems);
			if (nOutputCol < 0)
			{
				return -1;
			}

			// The Output cell value is cast to bool, so every row needs a boolean value in that
			// column.
			while (!(bool)dgvPlsItems.Rows[nCurNdx].Cells[nOutputCol].Value)
			{
				nCurNdx++;
				if (nCurNdx >= dgvPlsItems.Rows.Count)
				{						// reached end of list (use 'nCurNdx' not row count as we don't test next item)
					if (bLoop)
					{
						nCurNdx = 0;
					}
					else
					{
						bMoved = false;
						break;
					}
				}
				// nFirstNdx is the first row tested, so coming back to it means every row was
				// checked once and none had output on.
				if (nCurNdx == nFirstNdx)								// traversed full circle without finding an item with output on!
				{
					bMoved = false;
					break;
				}
			}
			if (!bMoved)
			{
				return -1;
			}
			return nCurNdx;
		}

		/// <summary>
		/// Starts from the grid's current row instead of the last shown index and moves the
		/// selection with movePlsSelection when an enabled row is found; returns whether one was
		/// selected. bMoveNextFirst skips past the current row first, while false tests the current
		/// row itself, using row 0 when nothing is selected.
		/// </summary>
		private bool setPlsItemWithOutputOn(int nPlsTabNdx, bool bMoveNextFirst = true)
		{
			if (nPlsTabNdx < 0)
			{
				return false;
			}
			RadGridView dgvPlsItems = m_adgvPlsItems[nPlsTabNdx];
			if (dgvPlsItems.RowCount < 1)
			{
				return false;
			}
			bool bLoop = m_abtnPlsShowLoop[nPlsTabNdx].IsChecked;
			int nCurNdx = (dgvPlsItems.CurrentRow != null) ? dgvPlsItems.CurrentRow.Index : -1;
			int nFirstNdx = nCurNdx;
			int nOutputCol = findPlsOutColNdx(dgvPlsItems);
			if (nOutputCol < 0)
			{
				return false;
			}

			if (bMoveNextFirst)
			{
				nCurNdx++;
				if (nCurNdx >= dgvPlsItems.Rows.Count)
				{                           // reached end of list (use 'nCurNdx' not row count as we don't test next row)
					if (bLoop)
					{
						nCurNdx = 0;
					}
					else
					{
						// With loop off at the last row, no search runs: the selection stays put,
						// or is set to row 0 when nothing was selected, and the result is that
						// row's Output value. Example: row 9 of 10 selected returns row 9's Output
						// value.
						if (nFirstNdx < 0)                                    // reset item if none selected
						{
							nFirstNdx = 0;
							movePlsSelection(nPlsTabNdx, nFirstNdx);
						}
						return (bool)dgvPlsItems.Rows[nFirstNdx].Cells[nOutputCol].Value;      // return success or fail to select item on for display
					}
				}
			}
			else
			{
				if (nCurNdx < 0)                                            // reset item if none selected
				{
					nCurNdx = 0;
				}
			}

			// nFirstNdx is reset to the row actually tested first, so the full-circle check stops
			// after exactly one lap.
			nFirstNdx = nCurNdx;
			bool bMoved = true;

			while (!(bool)dgvPlsItems.Rows[nCurNdx].Cells[nOutputCol].Value)
			{
				nCurNdx++;
				if (nCurNdx >= dgvPlsItems.Rows.Count)
				{                       // reached end of list (use 'nCurNdx' not row count as we don't test next item)
					if (bLoop)
					{
						nCurNdx = 0;
					}
					else
					{
						bMoved = false;
						break;
					}
				}
				if (nCurNdx == nFirstNdx)
				{                                       // traversed full circle without finding an item with output on!
					bMoved = false;
					break;
				}
			}
			if (bMoved)
			{
				// The selection moves only when an enabled row was found; otherwise it stays where
				// it was.
				movePlsSelection(nPlsTabNdx, nCurNdx);
			}
			return bMoved;
		}

		// Playlist Item Routines
		private void resetPlsPlayoutInfo(int nPlsTabNdx)
		{
			// Resets the choice index and Updated flag on the PlayoutInfo stored in the tab's
			// Event box Tag, then rebuilds the current row's description so it shows index 0.
			// Nothing changes when no info is stored.
			PlayoutInfo objInfo = m_atbxPlsEvent[nPlsTabNdx].Tag as PlayoutInfo;
			if (objInfo != null)
			{
				if (objInfo != null)
				{
					objInfo.ChoiceIndex = 0;
					objInfo.Updated = false;
				}
				if (m_adgvPlsItems[nPlsTabNdx].CurrentRow != null)
					updatePlsGridItemDesc(nPlsTabNdx, m_adgvPlsItems[nPlsTabNdx].CurrentRow.Index);     // force desc update with choice index
			}
		}

		// Preview Group Data Gathering
		private int findDgvPlsItems(RadGridView dgvPlsItems)
		{
			// Maps a grid back to its tab index by reference. The lookups below share this shape
			// and return -1 for null or unknown controls; those with a fixed bound of 4 loop over
			// the four tabs, and the array-based ones use the array length.
			if (dgvPlsItems != null)
			{
				for (int nTab = 0; nTab < 4; nTab++)
				{
					if (dgvPlsItems == m_adgvPlsItems[nTab])
					{
						return nTab;
					}
				}
			}
			return -1;
		}

		private int findCboPlsRowHtIndex(RadDropDownList cboPlsRowHt)
		{
			if (cboPlsRowHt != null)
			{
				for (int nTab = 0; nTab < 4; nTab++)
				{
					if (cboPlsRowHt == m_acboPlsRowHeight[nTab])
					{
						return nTab;
					}
				}
			}
			return -1;
		}

		private int findCboPlsListIDIndex(RadDropDownList cboPlsListID)
		{
			if (cboPlsListID != null)
			{
				for (int nTab = 0; nTab < 4; nTab++)
				{
					if (cboPlsListID == m_acboPlsListID[nTab])
					{
						return nTab;
					}
				}
			}
			return -1;
		}

		private int findCboPlsListBinIndex(RadDropDownList cboPlsBin)
		{
			if (cboPlsBin != null)
			{
				for (int nTab = 0; nTab < 4; nTab++)
				{
					if (cboPlsBin == m_acboPlsBin[nTab])
					{
						return nTab;
					}
				}
			}
			return -1;
		}

		/// <summary>
		/// Shared lookup for toggle-button families; the wrappers below only choose which per-tab
		/// array is searched.
		/// </summary>
		private int findChkPls(RadToggleButton chkPls, RadToggleButton[] achkPls)
		{
			if (chkPls != null)
			{
				for (int nTab = 0; nTab < achkPls.Length; nTab++)
				{
					if (chkPls == achkPls[nTab])
					{
						return nTab;
					}
				}
			}
			return -1;
		}

		private int findBtnPlsPlayListIndex(RadToggleButton chkPlsPlayList)
		{
			return findChkPls(chkPlsPlayList, m_abtnPlsPlayList);
		}

		private int findChkPlsAutoUpdList(RadToggleButton chkPlsAutoUpdList)
		{
			return findChkPls(chkPlsAutoUpdList, m_achkPlsAutoUpdList);
		}

		/// <summary>
		/// The hide-info control is a RadButton, so it goes through findBtnPlsIndex rather than
		/// findChkPls.
		/// </summary>
		private int findChkPlsHideInfo(RadButton chkPlsHideInfo)
		{
			return findBtnPlsIndex(chkPlsHideInfo, m_achkPlsHideInfo);
		}

		/// <summary>
		/// Timer lookups compare by reference against the per-tab timer arrays and return -1 when
		/// none matches.
		/// </summary>
		private int findTmrPlsAutoUpdList(System.Windows.Forms.Timer tmrPlsAutoUpdList)
		{
			if (tmrPlsAutoUpdList != null)
			{
				for (int nTab = 0; nTab < 4; nTab++)
				{
					if (tmrPlsAutoUpdList == m_atmrPlsAutoUpdList[nTab])
					{
						return nTab;
					}
				}
			}
			return -1;
		}

		private int findTmrPlsListIDFocused(System.Windows.Forms.Timer tmrPlsListIDFocused)
		{
			if (tmrPlsListIDFocused != null)
			{
				for (int nTab = 0; nTab < 4; nTab++)
				{
					if (tmrPlsListIDFocused == m_atmrPlsListIDFocused[nTab])
					{
						return nTab;
					}
				}
			}
			return -1;
		}

		private int findTmrPlsTimer(System.Windows.Forms.Timer tmrPlsTimer)
		{
			if (tmrPlsTimer != null)
			{
				for (int nTab = 0; nTab < 4; nTab++)
				{
					if (tmrPlsTimer == m_atmrPlsTimer[nTab])
					{
						return nTab;
					}
				}
			}
			return -1;
		}

		private int findTmrPlsPvwTimer(System.Windows.Forms.Timer tmrPlsPvwTimer)
		{
			if (tmrPlsPvwTimer != null)
			{
				for (int nTab = 0; nTab < 4; nTab++)
				{
					if (tmrPlsPvwTimer == m_atmrPlsPvwTimer[nTab])
					{
						return nTab;
					}
				}
			}
			return -1;
		}

		private int findUpdPls(RadSpinEditor updPls, RadSpinEditor[] aupdPls)
		{
			if (updPls != null)
			{
				for (int nTab = 0; nTab < aupdPls.Length; nTab++)
				{
					if (updPls == aupdPls[nTab])
					{
						return nTab;
					}
				}
			}
			return -1;
		}

		private int findUpdPlsAutoUpdList(RadSpinEditor updPlsAutoUpdList)
		{
			return findUpdPls(updPlsAutoUpdList, m_aupdPlsAutoUpdList);
		}

		private int findUpdPlsTimer(RadSpinEditor updPlsTimer)
		{
			if (updPlsTimer != null)
			{
				for (int nTab = 0; nTab < 4; nTab++)
				{
					if (updPlsTimer == m_aupdPlsTimer[nTab])
					{
						return nTab;
					}
				}
			}
			return -1;
		}

		/// <summary>
		/// Shared lookup for button families; each wrapper below passes the per-tab array for one
		/// kind of button.
		/// </summary>
		private int findBtnPlsIndex(RadButton btnPls, RadButton[] abtnPls)
		{
			if (btnPls != null)
			{
				for (int nTab = 0; nTab < abtnPls.Length; nTab++)
				{
					if (btnPls == abtnPls[nTab])
					{
						return nTab;
					}
				}
			}
			return -1;
		}

		/// <summary>
		/// The Show button maps to the take index and the Hide button to the clear index.
		/// </summary>
		private int findBtnPlsTakeIndex(RadButton btnPlsShow)
		{
			return findBtnPlsIndex(btnPlsShow, m_abtnPlsShow);
		}

		private int findBtnPlsClearIndex(RadButton btnPlsHide)
		{
			return findBtnPlsIndex(btnPlsHide, m_abtnPlsHide);
		}

		private int findBtnPlsPreviewIndex(RadButton btnPlsPreview)
		{
			return findBtnPlsIndex(btnPlsPreview, m_abtnPlsPreview);
		}

		private int findBtnPlsUpdateListIndex(RadButton btnPlsUpdateList)
		{
			return findBtnPlsIndex(btnPlsUpdateList, m_abtnPlsUpdateList);
		}

		private int findBtnPlsCaptionsUp(RadButton btnPlsCaptionsUp)
		{
			return findBtnPlsIndex(btnPlsCaptionsUp, m_abtnPlsCaptionsUp);
		}

		private int findBtnPlsCaptionsDown(RadButton btnPlsCaptionsDown)
		{
			return findBtnPlsIndex(btnPlsCaptionsDown, m_abtnPlsCaptionsDown);
		}

		/// <summary>
		/// Returns the info page view for tabs 0 to 3 and null for any other index; getPlsPnlBtns
		/// uses the same mapping for the button panels.
		/// </summary>
		private RadPageView getPlsInfoTab(int nPlsTabNdx)
		{
			switch (nPlsTabNdx)
			{
				case 0: return TabsPls1Info;
				case 1: return TabsPls2Info;
				case 2: return TabsPls3Info;
				case 3: return TabsPls4Info;
			}
			return null;
		}

		private RadPanel getPlsPnlBtns(int nPlsTabNdx)
		{
			switch (nPlsTabNdx)
			{
				case 0: return PnlPls1Buttons;
				case 1: return PnlPls2Buttons;
				case 2: return PnlPls3Buttons;
				case 3: return PnlPls4Buttons;
			}
			return null;
		}
		#endregion Main: Private Routines - Playlist Tab

		#region Main: Private Routines - Scene Tab
		/**
		 * Function handles updating scene data for all preview and live cases.
		 * 
		 * This function gathers current scene selection data and adds caption values and goes through
		 * the standard network layer (BLWebCG) to do updates 
		 * 
		 */
		private bool refreshScnData(bool bPreview, Board objBoard)
		{
			// Returns false without side effects when there is no board, or when preview is
			// requested while preview is globally disabled; returns true once the scene object has
			// received its data.
			if (objBoard == null || (bPreview && !Globals.EnablePreview))
			{
				return false;
			}

			BLCgSceneAutoData objBoardSceneTag = null;
			// Picks the network manager for preview or program scene output, depending on
			// bPreview.
			WebCG objCGMgr = getCGMgr(
				OutputSceneType.Scene, 
				bPreview, 
				false
			);
			if (bPreview)
			{
				// Scene tags are built on first use for each board and output; a tag that is still
				// null after filling makes the method return false.
				if (objBoard.PvwSceneTag == null)
				{
					BLWebGlobals.FillBoardSceneTags(objCGMgr, objBoard, PlayoutType.Preview, true, false, false);
				}
				objBoardSceneTag = objBoard.PvwSceneTag;
			}
			else
			{
				if (objBoard.SceneTag == null)
				{
					BLWebGlobals.FillBoardSceneTags(objCGMgr, objBoard, PlayoutType.Program, true, false, false);
				}
				objBoardSceneTag = objBoard.SceneTag;
			}

			if (objBoardSceneTag == null)
			{
				return false;
			}

			//We also need to create a list of captions which can be written to the board anytime a Take is actually transitioned on-air.
			List<Caption> alstCaptions = new List<Caption>();
			// Captions are paired in order with the six scene label boxes. Example: captionCount 8
			// sends captions 0 to 5 only.
			if (objBoard.captionCount > 0)
			{                                   // non associated captions (more than Associated)
				RadTextBox[] CanCaps = { TbxScnLabel1, TbxScnLabel2, TbxScnLabel3, TbxScnLabel4, TbxScnLabel5, TbxScnLabel6 };
				for (int nCap = 0; nCap < objBoard.captionCount; nCap++)         // non Associated captions are listed first (owner = board)
				{
					if (CanCaps.Length > nCap)
					{   // It is possible scene has more captions than we have places to capture data!
						alstCaptions.Add(new Caption(objBoard.captions[nCap], CanCaps[nCap].Text));
					}
				}
			}

			// update scene data (prepare for Take that will come from operator press)
			if (Board.IsTypeChoice(objBoard))
			{
				// The tag's concrete type must match the board type, or the cast throws
				// InvalidCastException.
				BLCgSceneCandidate objSceneData = (BLCgSceneCandidate)objBoardSceneTag;

				//construct our candidate
				List<Candidate> alstCandidates = new List<Candidate>();
				// Each candidate box's Tag holds a CandContest; empty boxes add null so list
				// positions stay matched to the five boxes.
				foreach (RadTextBox tbx in new RadTextBox[] { TbxScnCand1, TbxScnCand2, TbxScnCand3, TbxScnCand4, TbxScnCand5 })
				{
					CandContest objCandContest = (CandContest)tbx.Tag;
					alstCandidates.Add(objCandContest != null ? objCandContest.Candidate : null);
				}

				if (Globals.DebugLog)
				{
					// Only non-null candidates are counted for the debug line.
					int nCount = 0;
					foreach (Candidate objCand in alstCandidates)
					{
						if (objCand != null)
						{
							nCount++;
						}
					}
					ErrorLog.LogDebug(string.Format("RefreshScnData: Board=[{0}:'{1}'] Type='Choice' CandCount={2}", objBoard.ID, objBoard.name, nCount));
				}

				// Note that for choice, the caption widgets don't have 'owner' field (so use 'UpdateSceneData' quick version)
				objSceneData.UpdateSceneData(alstCandidates, alstCaptions);
			}
			else if (Board.IsTypeArea(objBoard))
			{
				BLCgSceneDistrict objSceneData = (BLCgSceneDistrict)objBoardSceneTag;

				ContestInfo objCurContest = getCboContest(CboScnContest);
				PlayoutInfo objInfo = null;
				// Program output reuses the last stored info when isPlsPlayoutInfoSame judges it
				// equal to a temporary item built from the current contest and max choice count;
				// preview always builds new info.
				if (!bPreview && (m_objScnPlayInfo != null))
				{						// use previously filled data if for same board & selection!:
					objInfo = m_objScnPlayInfo;
					if (objInfo != null)
					{
						PlaylistItem objItem = new PlaylistItem()
						{
							scene = objBoard,					// load scene race ('no animation' doesn't do this part)
							contest = objCurContest,
							maxChoiceCount = Globals.GetMaxChoiceCount(Globals.ScnCandsShowType, Globals.ScnCandsShowMaxCand)
						};
						if (!isPlsPlayoutInfoSame(objItem, objInfo))
						{
							objInfo = null;
						}
					}
				}

				if (objInfo == null)
				{
					List<Candidate> alstCandidates = null;
					if (objCurContest != null)
					{								// Note: candidates are filled for all boards even if not used so we update board/inst here..
						// A pooled database instance is borrowed for the candidate query and freed
						// afterwards; when it is missing or not initialised, the error is logged
						// and the method returns false.
						DbPoolInst objPoolInst = Globals.DbInstMgr.GetDbInst(true, "RefreshScnData: GetCandidatesForContest(" + objCurContest.DisplayName + ")");
						if ((objPoolInst == null) || (!objPoolInst.Db.Inited))
						{
							ErrorLog.LogError("RefreshScnData: GetCandidatesForContest(" + objCurContest.DisplayName + ") failed. Reason: Db Instance not available.");
							return false;
						}
						alstCandidates = objPoolInst.Db.GetCandidates(objCurContest, Globals.ScnResultsSortType);
						Globals.DbInstMgr.FreeDbInst(objPoolInst);
					}

					objInfo = new PlayoutInfo()
					{
						Contest = objCurContest,
						Candidates = alstCandidates
					};
					// CandidatesVisible is a separate list, so removing hidden candidates leaves
					// Candidates intact.
					if (objInfo.Candidates != null)
					{                       // remove hidden candidates (in case 'all' of them)
						objInfo.CandidatesVisible = new List<Candidate>();
						objInfo.CandidatesVisible.AddRange(objInfo.Candidates);
						Globals.RemoveHiddenCandidates(objInfo.CandidatesVisible, false);
					}
				}
				objInfo.Board = objBoard;
				objInfo.ResSortType = Globals.ScnResultsSortType;
				objInfo.MaxChoiceCount = Globals.GetMaxChoiceCount(Globals.ScnCandsShowType, Globals.ScnCandsShowMaxCand);
				// Example: a MaxChoiceLimit of 5 gives MaxChoiceIndex 4.
				objInfo.MaxChoiceIndex = objInfo.MaxChoiceLimit - 1;              // start from top

				if (!bPreview)
				{
					// For program output, Updated is true only once the choice index is past 0,
					// and the contest and info are stored for the next refresh to reuse.
					objInfo.Updated = objInfo.ChoiceIndex > 0;
					m_objScnCurContest = objCurContest;
					m_objScnPlayInfo = objInfo;
				}

				if (Globals.DebugLog)
				{
					ErrorLog.LogDebug(string.Format(
						"RefreshScnData: Board=[{0}:'{1}'] Type='Area' Contest='{2}'", 
						objBoard.ID,
						objBoard.name,
						objCurContest != null ? objCurContest.DisplayName : "<NULL>"
					));
				}

				objSceneData.UpdateSceneData(objInfo, alstCaptions);
			}
			else if (Board.IsTypeParty(objBoard))
			{
				BLCgSceneParty objSceneData = (BLCgSceneParty)objBoardSceneTag;

				ContestPlaylist objCurPlaylist = null;
				EventInfo objCurEvent = null;
				// The playlist radio button picks the source: a contest playlist or an event. The
				// other stays null, and the reuse check then sees event ID 0 or a null playlist.
				if (RdoScnPlaylist.IsChecked)
				{
					objCurPlaylist = getCboContestPlaylist(CboScnPlaylist);
				}
				else
				{
					objCurEvent = getCboEvent(CboScnEvent);
				}

				PlayoutInfo objInfo = null;
				if (!bPreview && (m_objScnPlayInfo != null))
				{						// use previously filled data if for same board & selection!:
					objInfo = m_objScnPlayInfo;
					if (objInfo != null)
					{
						PlaylistItem objItem = new PlaylistItem()
						{
							scene = objBoard,					// load scene race ('no animation' doesn't do this part)
							contestPlaylist = objCurPlaylist,
							eventID = objCurEvent != null ? objCurEvent.ID : 0,
							maxChoiceCount = Globals.GetMaxChoiceCount(Globals.ScnCandsShowType, Globals.ScnCandsShowMaxCand)
						};
						if (!isPlsPlayoutInfoSame(objItem, objInfo))
						{
							objInfo = null;
						}
					}
				}
				if (objInfo == null)
				{
					// Contests come from the playlist when one is chosen, otherwise from the
					// event, both in alphabetical order; with neither, the contest list and its
					// parties are built from null.
					List<ContestInfo> alstContests = null;
					if (objCurPlaylist != null)
					{
						alstContests = getContestsForPlaylist(objCurPlaylist, ElectionSortOrder.ALPHA);

					}
					else if (objCurEvent != null)
					{
						alstContests = getContestsForEvent(objCurEvent, ElectionSortOrder.ALPHA);
					}

					objInfo = new PlayoutInfo()
					{
						Contests = alstContests,
						ContestPlaylist = objCurPlaylist,
						Event = objCurEvent,
						// note: playlist getter will filter candidate list (any candidate of party type if may be included)
						Parties = getPartiesForContests(alstContests, Globals.ScnResultsSortType),
					};
				}
				objInfo.Board = objBoard;
				objInfo.ResSortType = Globals.ScnResultsSortType;
				objInfo.MaxChoiceCount = Globals.GetMaxChoiceCount(Globals.ScnCandsShowType, Globals.ScnCandsShowMaxCand);
				// As on the playlist tab, the zero-based maximum tag index plus one gives the tag
				// count.
				objInfo.MaxPartyTags = objSceneData.MaxPartyTagIndex + 1;

				// Party info is stored for program output only, and unlike the area case the
				// Updated flag is left unchanged.
				if (!bPreview)
				{
					m_objScnPlayInfo = objInfo;
				}

				if (Globals.DebugLog)
				{
					ErrorLog.LogDebug(string.Format(
						"RefreshScnData: Board=[{0}:'{1}'] Type='Party' PartyCount={2}", 
						objBoard.ID, 
						objBoard.name,
						objInfo.Parties != null ? objInfo.Parties.Count : 0
					));
				}

				objSceneData.UpdateSceneData(objInfo, alstCaptions);
			}
			else
			{
				BLWebSceneOther objSceneData = (BLWebSceneOther)objBoardSceneTag;	// >> 'true' type that does not require data update

				if (Globals.DebugLog)
				{
					ErrorLog.LogDebug(string.Format("RefreshScnData: Board=[{0}:'{1}'] Type='Other'", objBoard.ID, objBoard.name));
				}

				// Other board types receive only the caption list.
				objSceneData.UpdateSceneData(alstCaptions);
			}
			
			return true;
		}

		/// <summary>
		/// Undoes a cue for objScnItem: restores the program LED, clears the on-air, cued and
		/// cueing flags, cancels the cued board, and re-enables the button set for the item's mode.
		/// bFromError changes the log wording and is passed inverted to cancelCuedBoard.
		/// </summary>
		private void cancelCueScnItem(PlaylistItem objScnItem, bool bFromError = false)
		{
			if (Globals.DebugLog)
			{
				ErrorLog.LogDebug(string.Format("Cue Scene Item [{0}:{1}] CueOnly={2} Preview={3} - {4}",
					objScnItem.scene.ID, objScnItem.scene.name, objScnItem.scene.cueOnly, objScnItem.scene.isPreview, bFromError ? "failed" : "cancelled"));
			}

			// note: need to restore LED state if cueing canceled on preview
			if (!objScnItem.scene.isPreview)
			{						// update state when doing track output [else program LED state may be empty] keep track output too!
				// The LED shows on-air only if the item held in the Take button's Tag is still on
				// air by its board status; otherwise it is set to None.
				PlayStatus nTrkState = PlayStatus.None;      // none
				if (BtnScnTake.Tag != null)
				{
					PlaylistItem objTskItem = BtnScnTake.Tag as PlaylistItem;
					PlayStatus nPrgState = getStatusCodeFromBoard(objTskItem.scene);     // work with processed state
					if (isStatusOnAir(nPrgState))
					{
						nTrkState = PlayStatus.OnAir;
					}
				}

				setLEDState(objScnItem.scene.outputType, nTrkState);
			}

			objScnItem.scene.onair = objScnItem.scene.cued = objScnItem.scene.cueing = false;              // ...as not cued
			cancelCuedBoard(objScnItem, !bFromError, false);                                   // cancel & discard renderer too!

			// Preview takes precedence over cueOnly when both are set; a non-preview cue-only item
			// gets the CueOnly buttons, and every other item gets the Program buttons.
			if (objScnItem.scene.cueOnly || objScnItem.scene.isPreview)
			{                          // if isPreview, update controls for preview only ('cueOnly' both program and preview)
				if (objScnItem.scene.isPreview)
				{
					enableSceneBtn(PlayoutType.Preview);
				}
				else
				{
					enableSceneBtn(PlayoutType.CueOnly);
				}
			}
			else
			{
				enableSceneBtn(PlayoutType.Program);
			}
		}
		#endregion Main: Private Routines - Scene Tab
	}
}
