/*
 * Builds and refreshes the rundown grids, one per tab index 0 to 3, each listing the items of a
 * playlist. updatePlsBoardsList loads the items through a pooled database instance. It builds one
 * detached row per item with dgvRowFromBoardData, which gets its Type, Contest and Content text
 * from dgvInfoFromBoardData. It then either clears and re-adds the rows or copies the new values
 * into the existing rows. Per-tab arrays indexed by nPlsTabNdx hold the grids, current playlists,
 * row heights, flags and timers. Each grid's Tag holds the shown Playlist and each row's Tag holds
 * a PlaylistItemGroup, which the update and thumbnail methods use to find rows by item ID.
 */
using Newtonsoft.Json;
using Telerik.WinControls.UI;
using SocketMessaging;
using BLSoft;



using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using ElectionsPlayer;
using Form = System.Windows.Forms.Form;
using DataTable = System.Data.DataTable;
using Telerik.WinControls;
using Telerik.WinControls.Primitives;


namespace ElectionsPlayer
{
public partial class FormMain : RadForm
{







	/// <summary>
	/// Stores the row-size string for tabs 0 to 3 in the matching Globals field, then saves the
	/// preferences. Any other index returns before WritePreferences, so nothing is saved.
	/// </summary>
	private void savePlsGridRowHeightPref(int nPlsTabNdx, string strSize)
	{
		switch (nPlsTabNdx)
		{
			case 0:
				Globals.Rdn1RowSize = strSize;
				break;
			case 1:
				Globals.Rdn2RowSize = strSize;
				break;
			case 2:
				Globals.Rdn3RowSize = strSize;
				break;
			case 3:
				Globals.Rdn4RowSize = strSize;
				break;
			default:
				return;
		}

		Globals.WritePreferences();
	}
	
	/// <summary>
	/// Runs on the UI thread: a call from another thread is re-posted with BeginInvoke and returns
	/// at once without waiting. The tab's saved bin and list names pick the bin combo entry and the
	/// list-ID selection. An index outside 0 to 3 leaves both names empty.
	/// </summary>
	void fillPlaylistSceneCombo(int nPlsTabNdx)
	{
		if (InvokeRequired)
		{
			BeginInvoke(new MethodInvoker(() => fillPlaylistSceneCombo(nPlsTabNdx)));
			return;
		}

		if (Globals.DebugLog)
			ErrorLog.LogDebug(string.Format("FillPlaylistSceneCombo[{0}] - Start", nPlsTabNdx));

		string strBinName = "";
		string strListName = "";

		switch (nPlsTabNdx)
		{
			case 0:
				strBinName = Globals.Rdn1BinName;
				strListName = Globals.Rdn1ListName;
				break;
			case 1:
				strBinName = Globals.Rdn2BinName;
				strListName = Globals.Rdn2ListName;
				break;
			case 2:
				strBinName = Globals.Rdn3BinName;
				strListName = Globals.Rdn3ListName;
				break;
			case 3:
				strBinName = Globals.Rdn4BinName;
				strListName = Globals.Rdn4ListName;
				break;
		}

		fillPlaylistBinComboFromList(Globals.LstPlaylistBins, m_acboPlsBin[nPlsTabNdx], strBinName);
		setDefaultComboSelection(m_acboPlsListID[nPlsTabNdx], strListName);

		if (Globals.DebugLog)
			ErrorLog.LogDebug(string.Format("FillPlaylistSceneCombo[{0}] - Done", nPlsTabNdx));
	}


	/// <summary>
	/// Returns "Next: ..." progress text, a max-count note and a candidate summary line for an area
	/// row. If getPlsPlayoutInfoIfPlaySame reports that this row is the item now playing, the live
	/// PlayoutInfo position is used. Otherwise the first page of the item's own scene is described.
	/// </summary>
	string getPlsContestContentString(int nPlsTabNdx, int nSceneNdx, PlaylistItem objItem)
	{
		string strContent = "";
		PlayoutInfo objInfo = null;
		Board objBoard = null;
		// The requested page size is the number of choices on the item, or 0 when choices is null.
		// Below, 0 falls back to the board's candidates count.
		int nReqPgSize = objItem.choices != null ? objItem.choices.Count : 0;
		int nMaxCands = 0;
		if (getPlsPlayoutInfoIfPlaySame(nPlsTabNdx, nSceneNdx, out objInfo, out objBoard))
		{
			nMaxCands = objInfo.MaxChoiceCount;

			// ChoiceIndex is zero-based, so adding 1 gives a 1-based number. For example,
			// ChoiceIndex 5 on a board of 5 gives candidates 6 to 10, which is clamped to 6 to 8
			// when only 8 candidates are loaded.
			int nStartNr = objInfo.ChoiceIndex + 1;
			int nEndNr = nStartNr + objBoard.candidates - 1;
			if (objInfo.Candidates != null && nEndNr > objInfo.Candidates.Count)
				nEndNr = objInfo.Candidates.Count;

			if (Globals.AreaShowCandPages)
			{
				int nFromPgNr = 1;
				int nToPgNr = 0;
				if (objBoard.candidates > 0)
				{
					// The total page count is the ceiling of nToCands over the board size. For
					// example, 12 candidates on a board of 5 gives 2 remainder 2, so 3 pages.
					int nToCands = getPlsSameItemChoiceLimit(nMaxCands, objBoard.candidates,
													  nReqPgSize > 0 ? nReqPgSize : objBoard.candidates);
					if (nToCands > 0)
					{
						nToPgNr = nToCands / objBoard.candidates;
						if ((nToCands % objBoard.candidates) > 0)
							++nToPgNr;
					}
					if (nStartNr >= 0)
					{
						// The current page is also rounded up. For example, start number 6 on a
						// board of 5 gives 1 remainder 1, so page 2; start 5 gives exactly page 1.
						nFromPgNr = nStartNr / objBoard.candidates;
						if ((nStartNr % objBoard.candidates) > 0)
							++nFromPgNr;
					}
				}

				strContent = String.Format("Next: Page {0} of {1}", nFromPgNr,
										   nToPgNr);
			}
			else
				strContent = String.Format("Next: Candidates {0} to {1}", nStartNr, nEndNr);
		}
		else
		{
			// When the item is not playing, the text describes the first page. If the item has no
			// scene, strContent stays empty up to this point.
			objBoard = objItem.scene;
			if (objBoard != null)
			{
				nMaxCands = objItem.maxChoiceCount;
				int nToCands = getPlsSameItemChoiceLimit(objItem.maxChoiceCount,
												  objBoard.candidates,
												  nReqPgSize > 0 ? nReqPgSize : objBoard.candidates);
				// The last number shown is the smaller of the board capacity and the choice limit.
				// For example, a board of 5 with a limit of 3 gives "Candidates 1 to 3".
				int nEndNr = objBoard.candidates <= nToCands ? objBoard.candidates : nToCands;

				if (Globals.AreaShowCandPages)
				{
					int nTotalPgNr = 0;
					if (objBoard.candidates > 0 && nToCands > 0)
					{
						nTotalPgNr = nToCands / objBoard.candidates;
						if ((nToCands % objBoard.candidates) > 0)
							++nTotalPgNr;
					}

					strContent = String.Format("Next: Page 1 of {0}", nTotalPgNr);
				}
				else
					strContent = String.Format("Next: Candidates 1 to {0}", nEndNr);
			}
		}

		// A negative max count reports the requested count instead. Zero is replaced by the
		// smaller of the requested count and the board size, so 3 choices on a board of 5 show
		// "Max Show Cands: 3".
		if (nMaxCands < 0)
			strContent += String.Format(". Max Show Cands: {0}", nReqPgSize);
		else
		{
			if (nMaxCands == 0)
				nMaxCands = nReqPgSize < objItem.scene.candidates ? nReqPgSize : objItem.scene.candidates;

			strContent += String.Format(". Max Show Cands: {0}", nMaxCands);
		}

		strContent += ".\n";

		// The summary goes on its own line and is empty when the item has no choices.
		strContent += dgvCandidateInfo(objItem.choices);

		return strContent;
	}


	/// <summary>
	/// The first line names the item's own event when eventID is positive, otherwise the current
	/// global event. A second line is added for a positive contestListID: it shows the playlist
	/// name when the contest playlist object is loaded, otherwise the numeric ID.
	/// </summary>
	string getPlsPartyContestString(PlaylistItem objItem)
	{
		string strContest = "";

		if (objItem.eventID > 0)
		{
			EventInfo objEvent = Globals.GetEvent(objItem.eventID);
			strContest = "Event: " + EventInfo.MakeDisplayName(objEvent);
		}
		else
			strContest = "Event: " + EventInfo.MakeDisplayName(Globals.CurrentEvent);

		if (objItem.contestListID > 0)
		{
			if (!String.IsNullOrEmpty(strContest))
				strContest += "\n";

			if (objItem.contestPlaylist != null)
				strContest += "Playlist: " + objItem.contestPlaylist.name;
			else
				strContest += String.Format("Playlist ID: {0}", objItem.contestListID);
		}

		return strContest;
	}


	/// <summary>
	/// This is the party counterpart of getPlsContestContentString and uses the same paging
	/// arithmetic. The page size here comes from the scene's highest party tag index plus one, not
	/// from Board.candidates. When parties is null, the progress header is skipped and only the
	/// summary line, empty in that case, is returned.
	/// </summary>
	string getPlsPartyContentString(int nPlsTabNdx, int nSceneNdx, PlaylistItem objItem)
	{
		string strContent = "";

		if (objItem.parties != null)
		{
			PlayoutInfo objInfo = null;
			Board objBoard = null;
			int nReqPgSize = objItem.parties.Count;
			// For example, a highest tag index of 3 gives 4 parties per page. A result below 0
			// gives a page size of 0 or less, and then the page counts in the paging branch are
			// not computed.
			int nPageSize = BLCgSceneAutoData.GetMaxPartyTagIndex(objItem.scene.project, objItem.scene.scene) + 1;
			int nMaxCands = 0;
			if (getPlsPlayoutInfoIfPlaySame(nPlsTabNdx, nSceneNdx, out objInfo, out objBoard))
			{
				nMaxCands = objInfo.MaxChoiceCount;

				int nStartNr = objInfo.ChoiceIndex + 1;
				int nEndNr = nStartNr + nPageSize - 1;
				if (objInfo.Parties != null && nEndNr > objInfo.Parties.Count)
					nEndNr = objInfo.Parties.Count;

				if (Globals.AreaShowCandPages)
				{
					int nFromPgNr = 1;
					int nToPgNr = 0;
					if (nPageSize > 0)
					{
						int nToCands = getPlsSameItemChoiceLimit(nMaxCands,
														  nPageSize,
														  nReqPgSize > 0 ? nReqPgSize : nPageSize);
						if (nToCands > 0)
						{
							nToPgNr = nToCands / nPageSize;
							if ((nToCands % nPageSize) > 0)
								++nToPgNr;
						}
						if (nStartNr >= 0)
						{
							nFromPgNr = nStartNr / nPageSize;
							if ((nStartNr % nPageSize) > 0)
								++nFromPgNr;
						}
					}

					strContent = String.Format("Next: Page {0} of {1}", nFromPgNr,
											   nToPgNr);
				}
				else
					strContent = String.Format("Next: Parties {0} to {1}", nStartNr, nEndNr);
			}
			else
			{
				objBoard = objItem.scene;
				if (objBoard != null)
				{
					nMaxCands = objItem.maxChoiceCount;
					int nToCands = getPlsSameItemChoiceLimit(objItem.maxChoiceCount,
													  nPageSize,
													  nReqPgSize > 0 ? nReqPgSize : nPageSize);
					int nEndNr = nPageSize <= nToCands ? nPageSize : nToCands;

					if (Globals.AreaShowCandPages)
					{
						int nTotalPgNr = 0;
						if (nPageSize > 0 && nToCands > 0)
						{
							nTotalPgNr = nToCands / nPageSize;
							if ((nToCands % nPageSize) > 0)
								++nTotalPgNr;
						}

						strContent = String.Format("Next: Page 1 of {0}", nTotalPgNr);
					}
					else
						strContent = String.Format("Next: Party 1 to {0}", nEndNr);
				}
			}

			if (nMaxCands < 0)
				strContent += String.Format(". Max Show Parties: {0}", nReqPgSize);
			else
			{
				if (nMaxCands == 0)
					nMaxCands = nReqPgSize < nPageSize ? nReqPgSize : nPageSize;

				strContent += String.Format(". Max Show Parties: {0}", nMaxCands);
			}
		}
		// The newline is added only after a header, so a missing header does not leave a blank
		// first line.
		if (strContent.Length > 0)
			strContent += "\n";

		strContent += dgvPartiesInfo(objItem.parties);

		return strContent;
	}


	/// <summary>
	/// Lists the display names of up to the first three candidates, then a count of the rest. For
	/// example, five candidates A to E give "5 Candidates: A, B, C +2 candidates". A null or empty
	/// list gives an empty string.
	/// </summary>
	string dgvCandidateInfo(List<Candidate> lstCands)
	{
		StringBuilder strb = new StringBuilder();
		if (lstCands != null && lstCands.Count > 0)
		{
			if (lstCands.Count == 1)
				strb.Append("Candidate: ");
			else
				strb.Append(lstCands.Count + " Candidates: ");

			int nCount = lstCands.Count > 3 ? 3 : lstCands.Count;
			for (int nNdx = 0; nNdx < nCount; ++nNdx)
			{
				if (nNdx > 0)
					strb.Append(", ");
				strb.Append(Candidate.MakeDisplayName(lstCands[nNdx]));
			}

			int nExtra = lstCands.Count - nCount;
			if (nExtra > 0)
			{
				strb.Append(" +");
				strb.Append(nExtra);
				strb.Append(" candidate");
				if (nExtra > 1)
					strb.Append("s");
			}
		}

		return strb.ToString();
	}


	/// <summary>
	/// Works like dgvCandidateInfo but uses each party's partyLong name. For example, four parties
	/// give "4 Parties: X, Y, Z +1 party".
	/// </summary>
	string dgvPartiesInfo(List<Party> lstParties)
	{
		StringBuilder strb = new StringBuilder();
		if (lstParties != null && lstParties.Count > 0)
		{
			if (lstParties.Count == 1)
				strb.Append("Party: ");
			else
				strb.Append(lstParties.Count + " Parties: ");

			int nCount = lstParties.Count > 3 ? 3 : lstParties.Count;
			for (int nNdx = 0; nNdx < nCount; ++nNdx)
			{
				if (nNdx > 0)
					strb.Append(", ");
				strb.Append(lstParties[nNdx].partyLong);
			}

			int nExtra = lstParties.Count - nCount;
			if (nExtra > 0)
			{
				strb.Append(" +");
				strb.Append(nExtra);
				strb.Append(nExtra > 1 ? " parties" : " party");
			}
		}

		return strb.ToString();
	}


	/// <summary>
	/// Fills the three text columns of a rundown row according to the scene's board kind: area,
	/// choice, party or other. A missing item or scene gives three empty strings and returns before
	/// the scene name is appended. A missing scene type gives "&lt;Unknown&gt;".
	/// </summary>
	private void dgvInfoFromBoardData(PlaylistItem objItem, int nPlsTabNdx,
									  int nRowNdx, out string strType, out string strContest,
									  out string strContent)
	{
		if (objItem == null || objItem.scene == null)
		{
			strContest = "";
			strContent = "";
			strType = "";
			return;
		}

		string strOrderType = "";

		if (objItem.scene == null || objItem.scene.type == null)
		{
			strType = "<Unknown>";
			strContest = "";
			strContent = "";
			return;
		}
		else
		{
			strType = objItem.scene.type.TypeString;

			// A scene whose ID is not in Globals.LstBoards gets an extra first line in the Type
			// cell that marks its project as not loaded.
			Board objBoardInList = Board.FindBoardInList(Globals.LstBoards, objItem.scene.ID);
			if (objBoardInList == null)
				strType = "*Project not loaded*\n" + strType;

			// Area rows show the contest name, or "..." when none is set. The content text is
			// built only once a choices list exists.
			if (Board.IsTypeArea(objItem.scene))
			{
				strOrderType = objItem.resultsSortType.DisplayName;
				strContest = objItem.contest != null
								 ? ContestInfo.MakeDisplayName(objItem.contest, true, true, false)
								 : "...";
				if (objItem.choices != null)
					strContent = getPlsContestContentString(nPlsTabNdx, nRowNdx, objItem);
				else
					strContent = "...";
			}
			else if (Board.IsTypeChoice(objItem.scene))
			{
				strContest = "";
				strContent = dgvCandidateInfo(objItem.choices);
			}
			else if (Board.IsTypeParty(objItem.scene))
			{
				strOrderType = objItem.resultsSortType.DisplayName;
				strContest = getPlsPartyContestString(objItem);
				strContent = getPlsPartyContentString(nPlsTabNdx, nRowNdx, objItem);
			}
			else
			{
				strContest = "";

				StringBuilder strb = new StringBuilder("Num Captions: " + objItem.scene.captionCount);
				if (objItem.scene.captionCount > 0)
				{
					strb.Append(" - ");
					for (int nNdx = 0; nNdx < objItem.scene.captionCount; ++nNdx)
					{
						if (nNdx >= objItem.captionCount)
							break;
						if (nNdx > 0)
							strb.Append(", ");
						strb.Append("[" + (nNdx + 1) + "] " + "'" + objItem.captions[nNdx] + "'");
					}
				}

				// A generic "Other" type is refined by a case-insensitive prefix of the scene
				// name, for example "TimeClock" becomes "Widget". Names that match no prefix stay
				// "Other".
				if (String.IsNullOrEmpty(strType))
					strType = "<Unknown>";
				else if (strType.Equals("Other"))
				{
					if (objItem.scene.name.StartsWith("Sponsor", StringComparison.OrdinalIgnoreCase))
						strType = "Sponsor";
					else if (objItem.scene.name.StartsWith("Title", StringComparison.OrdinalIgnoreCase))
						strType = "Title";
					else if (objItem.scene.name.StartsWith("Bug", StringComparison.OrdinalIgnoreCase))
						strType = "Bug";
					else if (objItem.scene.name.StartsWith("Widget", StringComparison.OrdinalIgnoreCase) ||
							 objItem.scene.name.StartsWith("Time", StringComparison.OrdinalIgnoreCase))
						strType = "Widget";
				}

				strContent = strb.ToString();
			}
		}

		// The final Type cell holds the type, then the scene name, then the sort-order name when
		// one was set, each on its own line.
		strType += "\n" + objItem.scene.name;

		if (strOrderType.Length > 0)
			strType += "\n" + strOrderType;
	}


	/// <summary>
	/// Copies the visible Output, Status, Type, Contest and Content cells from a freshly built
	/// detached row into the existing row at the same index. This keeps the existing row objects
	/// instead of clearing and re-adding them. Column names carry a 1-based tab prefix, so tab 0
	/// uses "ColPls1Output". The Order and Thumbnail cells are not copied.
	/// </summary>
	void updatePlsGridRowWithDgvRow(RadGridView dgvPlsItems, int nRowNdx,
									GridViewRowInfo dgvRow, int nPlsTabNdx)
	{
		GridViewRowInfo dgvTableRow = dgvPlsItems.Rows[nRowNdx];
		string strColPfx = string.Format("ColPls{0}", (nPlsTabNdx + 1));
		string[] astrColIDs = { "Output", "Status", "Type", "Contest", "Content" };
		for (int nColNdx = 0;
				  nColNdx < astrColIDs.Length;
				  ++nColNdx)
		{
			string strColName = strColPfx + astrColIDs[nColNdx];
			GridViewColumn dgvCol = dgvPlsItems.Columns[strColName];
			if (dgvCol.IsVisible)
			{
				int nColIndex = dgvCol.Index;
				// Column 4 is Content. An empty new value keeps the old text in place instead of
				// blanking it.
				if (nColNdx == 4)
				{
					string strCellValue = dgvRow.Cells[nColIndex].Value.ToString();
					if (strCellValue.Length > 0)
						dgvTableRow.Cells[nColIndex].Value = strCellValue;
				}
				else
					dgvTableRow.Cells[nColIndex].Value = dgvRow.Cells[nColIndex].Value;
			}
		}

		// The row's Tag is replaced with the new group, so later ID lookups see the reloaded item.
		dgvTableRow.Tag = dgvRow.Tag;
	}


	/// <summary>
	/// Builds a detached data row for the grid's master view at the given height, with a 1-based
	/// Order number. The Output box is ticked only when the item is marked for output and its board
	/// is loaded. Any exception is logged, and the row is still returned with the cells filled so
	/// far and its Tag set.
	/// </summary>
	GridViewRowInfo dgvRowFromBoardData(int nPlsTabNdx, int nNdx, PlaylistItem objItem,
										int nRowHeight, RadGridView dgvScenes)
	{
		GridViewDataRowInfo dgvrow = new GridViewDataRowInfo(dgvScenes.MasterView);

		string strColPfx = string.Format("ColPls{0}", nPlsTabNdx + 1);

		try
		{
			dgvrow.Height = nRowHeight;

			Board objScene = objItem.scene;
			Board objBoardInList = objScene != null ? Board.FindBoardInList(Globals.LstBoards, objScene.ID) : null;
			dgvrow.Cells[strColPfx + "Order"].Value = (nNdx + 1).ToString();
			dgvrow.Cells[strColPfx + "Output"].Value = objItem.output && (objBoardInList != null);

			PlayStatus eStatus = getStatusCodeFromBoard(objScene);
			
			Image imgStatus = getImageForStatusCode(eStatus);
			dgvrow.Cells[strColPfx + "Status"].Value = imgStatus;

			string strType;
			string strContest;
			string strContent;
			dgvInfoFromBoardData(objItem, nPlsTabNdx, nNdx, out strType,
								 out strContest, out strContent);
			dgvrow.Cells[strColPfx + "Type"].Value = strType;
			dgvrow.Cells[strColPfx + "Contest"].Value = strContest;
			dgvrow.Cells[strColPfx + "Content"].Value = strContent;

			// The thumbnail is chosen in this order: the scene's in-memory thumbImage, then the
			// live thumbnail file for this tab and item if it was written within
			// LiveThumbnailMins, then the scene image. For example, with a 10-minute limit, a file
			// 12 minutes old is skipped.
			Image imgThumbnail = null;
			if (objScene != null)
			{
				if (objScene.thumbImage != null)
					imgThumbnail = objScene.thumbImage;
				else
				{
					string strThumbfile = Globals.MakePlsLiveThumbnailFile(nPlsTabNdx,
																			objItem);
					FileInfo fiThumb = new FileInfo(strThumbfile);
					if (fiThumb.Exists)
					{
						TimeSpan tsAge = new TimeSpan(DateTime.Now.Ticks - fiThumb.LastWriteTime.Ticks);
						if (tsAge.TotalMinutes <= Globals.LiveThumbnailMins)
							imgThumbnail = Globals.ImageFromFile(strThumbfile);
					}
					if (imgThumbnail == null)
					{
						if (objScene.image != null)
							imgThumbnail = objScene.image;
					}
				}

				// The image is resized only when its height differs from the row height.
				if (imgThumbnail != null && imgThumbnail.Height != nRowHeight)
					imgThumbnail = Globals.ResizeImage(imgThumbnail, nRowHeight, 0);

			}

			dgvrow.Cells[strColPfx + "Thumbnail"].Value = imgThumbnail;
		}
		catch (Exception ex)
		{
			ErrorLog.LogError("dgvRowFromBoardData: " + ex.Message);
		}

		PlaylistItemGroup objGrp = new PlaylistItemGroup(objItem);
		dgvrow.Tag = objGrp;
		return dgvrow;
	}


	/// <summary>
	/// Refreshes the Contest and Content cells of the one row whose item ID matches, but only while
	/// the grid still shows a playlist with the same ID. A non-null argument is first stored into
	/// the row's item, so later rebuilds use it. A null argument falls back to the value already
	/// stored in the item.
	/// </summary>
	void updatePlsGridItemDesc(int nPlsTabNdx, Playlist objPls, PlaylistItem objItem,
							   ContestInfo objContest = null,
							   List<Candidate> lstCands = null,
							   List<Party> lstParties = null)
	{
		try
		{
			var dgvPlsItems = m_adgvPlsItems[nPlsTabNdx];
			var objItemPls = (Playlist)dgvPlsItems.Tag;

			if (objItemPls == null || objItemPls.ID != objPls.ID)
				return;

			for (int nRowNdx = 0; nRowNdx < dgvPlsItems.RowCount; ++nRowNdx)
			{
				var dgvRow = dgvPlsItems.Rows[nRowNdx];
				var objGrp = dgvRow.Tag as PlaylistItemGroup;
				if (objGrp != null && objGrp.SourceItem.ID == objItem.ID)
				{
					if (Board.IsTypeArea(objItem.scene))
					{
						if (objContest != null)
							objGrp.SourceItem.contest = objContest;
						else
							objContest = objGrp.SourceItem.contest;

						if (lstCands != null)
							objGrp.SourceItem.choices = lstCands;
						else
							lstCands = objGrp.SourceItem.choices;

						var strContest = String.Format("ColPls{0}Contest",
													   (nPlsTabNdx + 1));

						var strContent = String.Format("ColPls{0}Content",
													   (nPlsTabNdx + 1));

						var strContestDesc = objContest != null
												 ? ContestInfo.MakeDisplayName(objContest,
																			   true,
																			   true,
																			   false)
												 : "";

						var strContentDesc = getPlsContestContentString(nPlsTabNdx, 
																		nRowNdx, 
																		objGrp.SourceItem);

						// A cell is written only when its text differs from the new description; a
						// null cell value counts as empty text.
						if (!(dgvRow.Cells[strContest].Value != null ? dgvRow.Cells[strContest].Value.ToString() : "")
								.Equals(strContestDesc))
						{
							dgvRow.Cells[strContest].Value = strContestDesc;
						}

						if (!(dgvRow.Cells[strContent].Value != null ? dgvRow.Cells[strContent].Value.ToString() : "")
								.Equals(strContentDesc))
						{
							dgvRow.Cells[strContent].Value = strContentDesc;
						}
					}
					else if (Board.IsTypeParty(objItem.scene))
					{
						if (lstParties != null)
							objGrp.SourceItem.parties = lstParties;
						else
							lstParties = objGrp.SourceItem.parties;

						var strContent = String.Format("ColPls{0}Content",
													   (nPlsTabNdx + 1));

						var strContentDesc = getPlsPartyContentString(nPlsTabNdx,
																	  nRowNdx,
																	  objGrp.SourceItem);
		
						if (!(dgvRow.Cells[strContent].Value != null ? dgvRow.Cells[strContent].Value.ToString() : "")
								.Equals(strContentDesc))
						{
							dgvRow.Cells[strContent].Value = strContentDesc;
						}
					}

					// Redraws the matched row and stops, so only the first row with this item ID
					// is updated.
					dgvRow.InvalidateRow();
					break;
				}
			}
		}
		catch (Exception ex)
		{
			ErrorLog.LogError(String.Format("Update of Rundown [{0}] failed. Reason: ",
											nPlsTabNdx) + ex.Message);
		}
	}


	/// <summary>
	/// Reads the tab's live PlayoutInfo from the event text box's Tag and refreshes the row at
	/// nSceneNdx. It uses the visible-candidates list when present, else the full list. An index
	/// out of range, a missing item or scene, or no playout info returns without changes.
	/// </summary>
	void updatePlsGridItemDesc(int nPlsTabNdx, int nSceneNdx)
	{
		PlayoutInfo objInfo = null;
		var objPls = (Playlist)m_adgvPlsItems[nPlsTabNdx].Tag;
		if (objPls == null)
			return;

		if (nSceneNdx < 0 || nSceneNdx >= objPls.items.Count)
			return;

		var objItem = objPls.items[nSceneNdx];
		if (objItem == null || objItem.scene == null)
			return;

		objInfo = (PlayoutInfo)m_atbxPlsEvent[nPlsTabNdx].Tag;
		if (objInfo == null)
			return;

		var lstCands = objInfo.CandidatesVisible != null ? objInfo.CandidatesVisible : objInfo.Candidates;
		updatePlsGridItemDesc(nPlsTabNdx, objPls, objItem, objInfo.Contest, lstCands, objInfo.Parties);
	}


	/// <summary>
	/// Fetches results for the first command info, so lstInfos must hold at least one entry. Area
	/// rows drop hidden candidates and keep the item's existing contest. Party rows pass only the
	/// parties. Other board kinds are not updated.
	/// </summary>
	void updatePlsGridItemDesc(int nPlsTabNdx, Playlist objPls, PlaylistItem objItem, List<DbCmdInfo> lstInfos)
	{
		if (Board.IsTypeArea(objItem.scene))
		{
			List<Candidate> lstCands = (List<Candidate>)Globals.DbMgr.GetResults(lstInfos[0]);
			Globals.RemoveHiddenCandidates(lstCands, false);

			updatePlsGridItemDesc(nPlsTabNdx, objPls, objItem, objItem.contest, lstCands, null);
		}
		else if (Board.IsTypeParty(objItem.scene))
		{
			List<Party> lstParties = (List<Party>)Globals.DbMgr.GetResults(lstInfos[0]);

			updatePlsGridItemDesc(nPlsTabNdx, objPls, objItem, null, null, lstParties);
		}
	}


	/// <summary>
	/// Reloads the playlist's items from the database and rebuilds or refreshes the tab's grid.
	/// When the same playlist is reloaded, it carries over play status, selection and scroll
	/// position. The per-tab update flag is raised while the grid changes.
	/// </summary>
	void updatePlsBoardsList(int nPlsTabNdx, Playlist objPls)
	{
		m_abPlsUpdate[nPlsTabNdx] = true;

		RadGridView dgvPlsItems = m_adgvPlsItems[nPlsTabNdx];
		bool bUpdSel = true;

		if (Globals.DebugLog)
			ErrorLog.LogDebug(string.Format("UpdatePlsBoardsList[{0}] - Start", nPlsTabNdx));

		m_aobjPlsCur[nPlsTabNdx] = objPls;

		try
		{
			Playlist objCurPls = (Playlist)dgvPlsItems.Tag;
			PlaylistItem objCurPlsItem = null;
			bool bPlsSame = false;
			int nPlsItemNr = -1;

			// A reload counts as the same playlist when the grid already shows one with the same
			// ID. The selected item is remembered so it can be selected again later.
			if (objCurPls != null && objPls != null && 
				objCurPls.items != null && objCurPls.ID == objPls.ID)
			{
				bPlsSame = true;

				nPlsItemNr = dgvPlsItems.CurrentRow != null
								? dgvPlsItems.CurrentRow.Index
								: -1;
				if (nPlsItemNr >= 0 && nPlsItemNr < objCurPls.items.Count)
					objCurPlsItem = objCurPls.items[nPlsItemNr];
			}

			List<PlaylistItem> lstPlsItems = new List<PlaylistItem>();
			List<PlayStatus> lstPlsItemsStats = new List<PlayStatus>();
			List<PlayStatus> lstPlsItemsNewStats = new List<PlayStatus>();

			bool bPlsIsLive = false;
			if (bPlsSame)
			{
				// Takes a snapshot of each row's item and play status. Any status other than None
				// marks the playlist as live.
				for (int nRowNdx = 0; nRowNdx < dgvPlsItems.RowCount; ++nRowNdx)
				{
					PlaylistItemGroup grp = dgvPlsItems.Rows[nRowNdx].Tag as PlaylistItemGroup;
					lstPlsItems.Add(grp.SourceItem);
					lstPlsItemsStats.Add(grp.Status);

					if (grp.Status != PlayStatus.None)
						bPlsIsLive = true;
				}
			}

			if (objPls != null)
			{
				// The per-tab grid update timer stays stopped during the reload. It is restarted
				// at the end only when the playlist has items.
				m_atmrPlsUpdGrid[nPlsTabNdx].Stop();

				// A pooled database instance is borrowed, used to fill objPls.items, and then
				// returned.
				DbPoolInst dbInst = Globals.DbInstMgr.GetDbInst(true,
							   String.Format("UpdatePlsBoardsList[{0}]: GetPlaylistItems", nPlsTabNdx));
				if (dbInst == null || !dbInst.Db.Inited)
				{
					ErrorLog.LogError(String.Format("UpdatePlsBoardsList[{0}]: GetPlaylistItems failed. Reason: Db Instance not available.", nPlsTabNdx));
					return;
				}

				dbInst.Db.GetPlaylistItems(objPls);
				Globals.DbInstMgr.FreeDbInst(dbInst);

				if (objPls.items == null)
				{
					ErrorLog.LogError(String.Format("UpdatePlsBoardsList[{0}] for Playlist ID={1} Name='{2}' failed.",
													nPlsTabNdx, objPls.ID, objPls.name));
					return;
				}

				int nRowNdx = 0;
				int nSelRowNdx = 0;
				int nTopScrollRowNdx = -1;

				// The rows are updated in place only for the same playlist, with the same item
				// count and no row-height change. Otherwise the rows are cleared and rebuilt. The
				// height-changed flag is cleared here either way.
				bool bForceUpdate = bPlsSame && objPls.items.Count == lstPlsItems.Count &&
									!m_abPlsRowHeightChanged[nPlsTabNdx];

				m_abPlsRowHeightChanged[nPlsTabNdx] = false;
				int nRowHeight = m_anPlsRowHeights[nPlsTabNdx];

				dgvPlsItems.TableElement.BeginUpdate();
				try
				{
					if (!bForceUpdate)
						dgvPlsItems.Rows.Clear();
					else if (dgvPlsItems.TableElement.VisualRows.Count > 1)
					{
						// To keep the scroll position, the first visual data or group row is found
						// and the tab's extra top-row offset is added to its index.
						int nTopRowNdx = 0;
						foreach (var row in dgvPlsItems.TableElement.VisualRows)
						{
							if (row.RowInfo is GridViewDataRowInfo || row.RowInfo is GridViewGroupRowInfo)
							{
								nTopRowNdx = row.RowInfo.Index;
								break;
							}
						}

						nTopScrollRowNdx = nTopRowNdx + m_anPlsExtraTopRows[nPlsTabNdx];
					}

					for (int nNdx = 0; nNdx < objPls.items.Count; ++nNdx)
						lstPlsItemsNewStats.Add(PlayStatus.None);

					int nPlsItemsNdx = 0;
					foreach (PlaylistItem objItem in objPls.items)
					{
						PlaylistItem objCurItem = null;

						// Each new item is matched by ID to the snapshot, and the old status is
						// placed at the new position. For example, an item moved from row 2 to row
						// 0 keeps its status at index 0. When the scene and contest also match,
						// the old scene object and output flag are reused, and empty choices or
						// captions are filled from the old item.
						if (bPlsSame)
						{
							if (lstPlsItems.Count > nPlsItemsNdx)
							{
								int nItemNdx = lstPlsItems.FindIndex(oi => (oi.ID == objItem.ID));
								if (nItemNdx >= 0)
								{
									objCurItem = lstPlsItems[nItemNdx];
									lstPlsItemsNewStats[nPlsItemsNdx] = lstPlsItemsStats[nItemNdx];

									if (objCurItem != null && objCurItem.scene != null && objItem.scene != null && objCurItem.scene.ID == objItem.scene.ID &&
										objCurItem.contestID == objItem.contestID)
									{
										objItem.scene = objCurItem.scene;
										objItem.output = objCurItem.output;

										if (objItem.choices.Count == 0 && objCurItem.choices.Count > 0)
											objItem.choices.AddRange(objCurItem.choices);

										if (objItem.captions.Count == 0 && objCurItem.captions.Count > 0)
											objItem.captions.AddRange(objCurItem.captions);
									}
								}
							}

							++nPlsItemsNdx;
						}

						if (objItem.scene != null)
							objItem.scene.Tag = objItem.ID;

						GridViewRowInfo dgvrow = dgvRowFromBoardData(nPlsTabNdx, nRowNdx, objItem, nRowHeight, dgvPlsItems);
						if (dgvrow != null)
						{
							if (bForceUpdate)
								updatePlsGridRowWithDgvRow(dgvPlsItems, nRowNdx, dgvrow, nPlsTabNdx);
							else
								dgvPlsItems.Rows.Add(dgvrow);

							// The previously selected item is selected again. If it is unchanged
							// by IsSameAs, the manual selection-changed call at the end is
							// skipped.
							if (objCurPlsItem != null && objItem.ID == objCurPlsItem.ID)
							{
								nSelRowNdx = nRowNdx;
								if (objItem.IsSameAs(objCurPlsItem))
									bUpdSel = false;
							}
						}

						++nRowNdx;
					}

					// Play states are set again only when the playlist was the same and at least
					// one row was not idle.
					if (bPlsSame & bPlsIsLive)
					{
						for (int nNdx = 0; nNdx < lstPlsItemsNewStats.Count; ++nNdx)
						{
							if (lstPlsItemsNewStats[nNdx] != PlayStatus.None)
								setPlsItemState(nPlsTabNdx, nNdx, lstPlsItemsNewStats[nNdx]);
						}
					}

				}
				finally
				{
					// EndUpdate runs in finally, so the grid leaves batch-update mode even if
					// building a row throws.
					dgvPlsItems.TableElement.EndUpdate();
				}

				if (nSelRowNdx >= 0 && nSelRowNdx < dgvPlsItems.Rows.Count)
					selectGridRowIndex(dgvPlsItems, nSelRowNdx);

				// The saved top row is preferred for scrolling, otherwise the selected row.
				// nSelRowNdx starts at 0, so the first row is used when the old selection is not
				// found.
				if (nTopScrollRowNdx >= 0)
					scrollToGridRowIndex(nPlsTabNdx, dgvPlsItems, nTopScrollRowNdx);
				else if (nSelRowNdx >= 0)
					scrollToGridRowIndex(nPlsTabNdx, dgvPlsItems, nSelRowNdx);

				if (objPls.items.Count > 0)
				{
					m_aobjPlsUpdGridPlaylist[nPlsTabNdx] = objPls;
					m_alstPlsUpdGridPlaylistItem[nPlsTabNdx].AddRange(objPls.items);
					m_atmrPlsUpdGrid[nPlsTabNdx].Start();
				}
			}
			else
				dgvPlsItems.Rows.Clear();
		}
		catch (Exception ex)
		{
			ErrorLog.LogError("updatePlsBoardsList: " + ex.Message);
		}

		// The Tag is set even to null, and updatePlsGridItemDesc and showPlsThumbnail later
		// compare against it.
		dgvPlsItems.Tag = objPls;

		m_abPlsUpdate[nPlsTabNdx] = false;

		if (bUpdSel)
			DgvPlsItems_SelectionChanged(dgvPlsItems, null);
	}


	/// <summary>
	/// Queues a request for a live thumbnail 300 pixels high, with its width taken from the scene
	/// image's aspect ratio or from 16:9 when there is no image. For example, a 1920x1080 image
	/// gives 300 times 1.777, so 533. With bInsert, any queued request is replaced; otherwise a new
	/// one is sent only if none is queued.
	/// </summary>
	void renderPlsThumbnail(int nPlsTabNdx, PlaylistItem objPlsItem, bool bInsert=false)
	{
		if (!Globals.EnableLiveThumbnails)
			return;

		if (Globals.OutTypeLiveThumbnail == WebOutputType.None)
			return;

		if (objPlsItem == null || objPlsItem.scene == null)
			return;

		int nThumbHeight = 300;
		double fAspectRatio = 0;
		if (objPlsItem.scene.image != null)
			fAspectRatio = ((double)objPlsItem.scene.image.Width / (double)objPlsItem.scene.image.Height);
		else
			fAspectRatio = ((double)16 / 9);
		
		int nThumbWidth = (int)(nThumbHeight * fAspectRatio);
		
		if (bInsert)
		{
			Globals.XPr2CmdEng.InsertXPrCmdAndRemoveExisting(XPrCmdType.GetPlsLiveThumbnail,
															 new object[] { nPlsTabNdx, objPlsItem, nThumbWidth, nThumbHeight });
		}
		else
		{
			Globals.XPr2CmdEng.SendXPrCmdIfNotExists(XPrCmdType.GetPlsLiveThumbnail,
													 new object[] { nPlsTabNdx, objPlsItem, nThumbWidth, nThumbHeight });
		}
	}


	/// <summary>
	/// Loads the thumbnail file and stores it as the scene's thumbImage under the thumbnail lock.
	/// It disposes the previous image and puts a copy, resized to the row height, into the matching
	/// row's cell. A failed load stops the loop and leaves the old thumbnail in place.
	/// </summary>
	void updatePlsThumbnail(int nPlsTabNdx, PlaylistItem objItem, string strThumbfile)
	{
		try
		{
			var dgvPlsItems = m_adgvPlsItems[nPlsTabNdx];

			for (int nRowNdx = 0; nRowNdx < dgvPlsItems.RowCount; ++nRowNdx)
			{
				var dgvRow = dgvPlsItems.Rows[nRowNdx];
				var objGrp = dgvRow.Tag as PlaylistItemGroup;
				if (objGrp != null && objGrp.SourceItem.ID == objItem.ID)
				{
					Image imgThumb = Globals.ImageFromFile(strThumbfile);
					if (imgThumb == null)
						break;

					// The previous image is kept aside so it can be disposed after the new
					// reference is swapped in under the lock that showPlsThumbnail also takes.
					Image imgThumbPrev = objItem.scene.thumbImage;

					lock (m_objThumbnailLock)
					{
						objItem.scene.thumbImage = imgThumb;
					}

					if (imgThumbPrev != null)
						imgThumbPrev.Dispose();

					int nRowHeight = m_anPlsRowHeights[nPlsTabNdx];
					if (imgThumb.Height != nRowHeight)
						imgThumb = Globals.ResizeImage(imgThumb, nRowHeight, 0);

					dgvRow.Cells[String.Format("ColPls{0}Thumbnail", (nPlsTabNdx + 1))].Value = imgThumb;

					if (Globals.DebugLog)
						ErrorLog.LogDebug(String.Format("Updated thumbnail for Rundown [{0}] SceneNdx={1} Item='{2}'",
														 nPlsTabNdx, nRowNdx, objItem.scene.name));
					break;
				}
			}
		}
		catch (Exception ex)
		{
			ErrorLog.LogError(String.Format("Update of thumbnail for Rundown [{0}] Item='{1}' failed. Reason: ",
											nPlsTabNdx, objItem.scene.name) + ex.Message);
		}
	}


	/// <summary>
	/// Shows the selected row's scene image in the tab's picture box, preferring the live
	/// thumbnail. The image is cloned under the thumbnail lock, so the box holds its own copy. The
	/// box's previous image is disposed after it has been replaced. With no selected scene, the box
	/// is cleared.
	/// </summary>
	void showPlsThumbnail(int nPlsTabNdx)
	{
		Board objScene = null;
		var dgvPlsItems = m_adgvPlsItems[nPlsTabNdx];
		var nSelRow = dgvPlsItems.CurrentRow != null ? dgvPlsItems.CurrentRow.Index : -1;
		var objCurPlaylist = (Playlist)dgvPlsItems.Tag;
		if (objCurPlaylist != null && nSelRow >= 0 && objCurPlaylist.items.Count > nSelRow)
		{
			var objItem = objCurPlaylist.items[nSelRow];
			if (objItem != null)
				objScene = objItem.scene;
		}

		if (objScene != null)
		{
			Image imgNew = null;

			lock (m_objThumbnailLock)
			{
				if (objScene.thumbImage != null)
					imgNew = (Image)objScene.thumbImage.Clone();
				else if (objScene.image != null)
					imgNew = (Image)objScene.image.Clone();
			}

			Image imgPrev = m_apbxPlsImg[nPlsTabNdx].Image;
			m_apbxPlsImg[nPlsTabNdx].Image = imgNew;

			if (imgPrev != null)
				imgPrev.Dispose();
		}
		else
			m_apbxPlsImg[nPlsTabNdx].Image = null;
	}
}
}
