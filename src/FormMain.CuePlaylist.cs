/*
 * Routes playlist items and boards to the program or preview output managers and keeps the form's
 * controls in step with what is on air. Show, hide, cancel-cue and delayed-hide requests are
 * dispatched by OutputSceneType, with the button's own scene type used when a board's outputType
 * is None, and each action goes through the WebCG manager returned by getCGMgr. Output buttons
 * carry their current content in Tag: a PlaylistItem for scene and rundown buttons, and a Board
 * for main background buttons. A hide must therefore read that Tag before a new show overwrites
 * it. Scene combos keep their List<Board> in Tag behind a leading <None> entry, and every lookup
 * through their SelectedIndex offsets by one; playlist and bin combos keep their lists in Tag
 * without that entry. The remaining methods set up preview and update checkboxes, button captions,
 * rundown tabs and grid row sizes from Globals.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Telerik.WinControls.UI;

namespace ElectionsPlayer
{
	partial class FormMain
	{
        // *** Methods for cueing and taking a playlist

        private void cancelCueOutputItem(PlaylistItem objItem, OutputSceneType eScnType)
        {
            // All four rundown outputs share one playlist cancel, the scene output has its own,
            // and each ticker type has its own; every call passes false as the second argument.
            // OutputSceneType.None and any value not listed here fall through without cancelling
            // anything.
            switch (eScnType)
            {
                case OutputSceneType.Rundown1:
                case OutputSceneType.Rundown2:
                case OutputSceneType.Rundown3:
                case OutputSceneType.Rundown4:
                    cancelCuePlsItem(objItem, false);
                    break;
                case OutputSceneType.Scene:
                    cancelCueScnItem(objItem, false);
                    break;
                case OutputSceneType.TckTtlParty:
                    cancelCueTckTtlPartyItem(objItem, false);
                    break;
                case OutputSceneType.TckUtlParty:
                    cancelCueTckUtlPartyItem(objItem, false);
                    break;
                case OutputSceneType.TckRdgResults:
                    cancelCueTckRdgResultsItem(objItem, false);
                    break;
                case OutputSceneType.TckNews:
                    cancelCueTckNewsItem(objItem, false);
                    break;
                case OutputSceneType.TckBrkNews:
                    cancelCueTckBrkNewsItem(objItem, false);
                    break;
                case OutputSceneType.TckTimer:
                    cancelCueTckTimerItem(objItem, false);
                    break;
            }
        }

        /// <summary>
        /// Only the six ticker types have a delayed hide. Rundown, scene and None requests fall
        /// through this switch and leave their outputs as they are.
        /// </summary>
        private void hideOutputItemDelayed(PlaylistItem objItem, OutputSceneType eScnType)
        {
        	switch (eScnType)
        	{
                case OutputSceneType.TckTtlParty:
                    hideTckTtlPartyDelayed(objItem);
                    break;
                case OutputSceneType.TckUtlParty:
                    hideTckUtlPartyDelayed(objItem);
                    break;
                case OutputSceneType.TckRdgResults:
                    hideTckRdgResultsDelayed(objItem);
                    break;
                case OutputSceneType.TckNews:
                    hideTckNewsDelayed(objItem);
                    break;
                case OutputSceneType.TckBrkNews:
                    hideTckBrkNewsDelayed(objItem);
                    break;
                case OutputSceneType.TckTimer:
                    hideTckTimerDelayed(objItem);
                    break;
            }
        }

        /// <summary>
        /// The item to hide comes from the button's Tag, so a button with no Tag hides nothing. The
        /// scene type is taken from the item's board and falls back to the button's type only when
        /// the board says None, the same rule the show overloads use. A hide therefore reaches the
        /// same output the show went to. The Tag is cleared whether or not anything was hidden,
        /// leaving the button marked as empty.
        /// </summary>
        private void hideOutputItem(RadButton btn, bool bPreview, bool bQuiet=false)
        {
            if (btn.Tag != null)
            {
                PlaylistItem objCurItem = (PlaylistItem)btn.Tag;
                OutputSceneType eScnType = objCurItem.scene.outputType;
                if (eScnType == OutputSceneType.None)
                {
                    eScnType = getSceneTypeForBtn(btn);
                }
                hideOutputItem(objCurItem, eScnType, bPreview, bQuiet);
            }
            btn.Tag = null;
        }

        /// <summary>
        /// Rather than calling the CG manager directly, the request is wrapped in an XPrCmd of type
        /// HideOutputItem. Only its Args, carrying the item, scene type, preview flag and quiet
        /// flag, are handed on to cmdHideOutputItem.
        /// </summary>
        private void hideOutputItem(PlaylistItem objItem, OutputSceneType eScnType, bool bPreview, bool bQuiet=false)
        {
        	// Done at once: the item shown next on the output must not be taken off by it
        	cmdHideOutputItem(new XPrCmd(XPrCmdType.HideOutputItem, objItem, eScnType, bPreview, bQuiet).Args);
        }

        /// <summary>
        /// Wraps the board name in single quotes for log and status text. A Board named Map gives
        /// 'Map', and a null board gives two quotes with nothing between, so a missing board still
        /// yields a string.
        /// </summary>
        private string dbgGetBoardName(Board objBoard)
        {
            return "'" + ((objBoard != null) ? objBoard.name : "") + "'";
        }

        /// <summary>
        /// Decides whether the new item can be sent as an in-place update of the one on air, and
        /// hides the current item first when it cannot. A true result means nothing was hidden and
        /// the caller can show with bUpdateOnly set. Unlike hideOutputItem(btn), the scene type
        /// here comes only from the button. Both items and their scenes must be non-null, since
        /// scene IDs are compared in every branch.
        /// </summary>
        private bool hideOutputItemIfNotUseUpdate(RadButton btn, bool bPreview, PlaylistItem objCurItem, PlaylistItem objNewItem, RadCheckBox chkUseUpdate, bool bQuiet=false)
        {
            OutputSceneType eScnType = getSceneTypeForBtn(btn);
            bool bUpdateOnly = false;
            // With the use-update checkbox ticked, the same scene ID is an update and a different
            // one is hidden first. bQuiet is not forwarded in this branch, so that hide always
            // gets a false quiet flag.
            if (chkUseUpdate != null && chkUseUpdate.Checked)
            {
                if (objCurItem.scene.ID != objNewItem.scene.ID)
                {
                    hideOutputItem(objCurItem, eScnType, bPreview, false);
                }
                else
                {
                    bUpdateOnly = true;
                }
            }
            else if (Globals.IsSceneFmtXPression)
            {
                // Hide only if different image background is used
                if (objCurItem.scene.ID != objNewItem.scene.ID)
                {
                    // For different scenes in XPression format, the default framebuffer and layer
                    // of both scenes are compared. In program output, a differing framebuffer or
                    // layer forces a hide, while in preview only the layer counts. For example,
                    // current fb 1 layer 2 against new fb 2 layer 2 is hidden in program but
                    // treated as an update in preview. Fb 1 layer 3 against fb 1 layer 2 is hidden
                    // in both.
                    int nCurDefFb = objCurItem.scene.defaultFb;
                    int nCurDefLayer = objCurItem.scene.defaultLayer;

                    int nNewDefFb = objNewItem.scene.defaultFb;
                    int nNewDefLayer = objNewItem.scene.defaultLayer;

                    // Always hide in preview since preview seems to ignore the framebuffer and I don't know how to not specify one
                    if ((!bPreview && (nCurDefFb != nNewDefFb)) ||
                        (nCurDefLayer != nNewDefLayer))
                    {
                        hideOutputItem(objCurItem, eScnType, bPreview, bQuiet);
                    }
                    else
                    {
                        bUpdateOnly = true;
                    }
                }
                else
                {
                    // In XPression format the same scene ID is always an update, with nothing
                    // hidden.
                    bUpdateOnly = true;
                }
            }
            else
            {
                // Without the checkbox and outside XPression format, a different scene is hidden
                // first. The result stays false even for the same scene, so that case is never
                // marked as an update.
                if (objCurItem.scene.ID != objNewItem.scene.ID)
                {
                    hideOutputItem(objCurItem, eScnType, bPreview, false);
                }
            }
            return bUpdateOnly;
        }

        /// <summary>
        /// Builds a fresh PlaylistItem from the given boards and shows it along with an optional
        /// foreground tab board, which is attached only when it is non-null and has a name. The
        /// item is stored in btn.Tag before any output work. The button therefore records it even
        /// when no CG manager exists for the scene type and the method returns early without
        /// logging. Background, tab board and main board are sent in that order, and only the main
        /// board's result sets the LED and the status line. Nothing is returned, so callers cannot
        /// tell success from failure.
        /// </summary>
        private void showOutputItem(RadButton btn, Board objBoard, Board objBkgBoard, Board oTabBoard, bool bPreview)
        {
            PlaylistItem objItem = new PlaylistItem();
            objItem.scene = objBoard;
            objItem.backgroundScene = objBkgBoard;
            if (oTabBoard != null && !String.IsNullOrEmpty(oTabBoard.name))
            {
                objItem.tabScene = oTabBoard;
            }
            btn.Tag = objItem;

            OutputSceneType eScnType = objBoard.outputType;
            if (eScnType == OutputSceneType.None)
            {
                eScnType = getSceneTypeForBtn(btn);
            }
            // With no manager for this type and output nothing is shown, and the Tag set above is
            // left in place.
            WebCG objCG = getCGMgr(eScnType, bPreview);
            if (objCG == null)
            {
                return;
            }
            objCG.ShowBackground(eScnType, objItem.backgroundScene, false, bPreview);
            objCG.ShowBoard(eScnType, objItem.tabScene, bPreview);

            if (objCG.ShowBoard(eScnType, objItem.scene, bPreview))
            {
                if (!bPreview)
                {
                    setLEDState(eScnType, PlayStatus.OnAir);
                    statusMsg(String.Format("{0} Take {1} Board {2} succeeded", objCG.Name, eScnType, dbgGetBoardName(objBoard)));
                }
            }
            else if (!bPreview)
            {
                statusMsg(String.Format("{0} Take {1} Board {2} failed", objCG.Name, eScnType, dbgGetBoardName(objBoard)));
            }
            // The cue mark on the preview or program scene tag is cleared even when ShowBoard
            // failed. The board's onair, cued and cueing flags are not touched here, unlike the
            // PlaylistItem overload that follows.
            if (objItem.scene != null)
            {
                if (bPreview)
                {
                    if (objItem.scene.PvwSceneTag != null)
                    {
                        objItem.scene.PvwSceneTag.IsCued = false;
                    }
                }
                else
                {
                    if (objItem.scene.SceneTag != null)
                    {
                        objItem.scene.SceneTag.IsCued = false;
                    }
                }
            }
            BLSoft.ErrorLog.Log(String.Format("UI Show: Btn='{0}' SceneType='{1}' Board={2} BgBoard={3} FgBoard={4} Pvw ={5}", btn.Name, eScnType, dbgGetBoardName(objBoard), dbgGetBoardName(objBkgBoard), dbgGetBoardName(oTabBoard), bPreview));
        }

        /// <summary>
        /// The overloads below funnel into this core show path. It stores the item in btn.Tag first
        /// and resolves the scene type the same way as the hide. It then asks the manager for the
        /// item's background and the scene itself, passing bUpdateOnly and bQuiet through so an
        /// update decided by hideOutputItemIfNotUseUpdate reaches ShowBoard. It returns true only
        /// when ShowBoard succeeds; a missing manager or a failed show returns false with the Tag
        /// still set.
        /// </summary>
        private bool showOutputItem(RadButton btn, PlaylistItem objItem, bool bPreview, bool bUpdateOnly = false, bool bQuiet = false)
        {
            btn.Tag = objItem;
            Board objBoard = objItem.scene;
            Board objBkgBoard = objItem.backgroundScene;
            bool bSuccess = false;

            OutputSceneType eScnType = objBoard.outputType;
            if (eScnType == OutputSceneType.None)
            {
                eScnType = getSceneTypeForBtn(btn);
            }
            // Quiet calls skip this log line entirely. It is written before the manager lookup, so
            // a show that finds no manager is still logged.
            if (!bQuiet)
            {
                BLSoft.ErrorLog.Log(String.Format("UI Show: Btn='{0}' SceneType='{1}' Board={2} BgBoard={3} Pvw ={4}", btn.Name, eScnType, dbgGetBoardName(objBoard), dbgGetBoardName(objBkgBoard), bPreview));
            }

            WebCG objCG = getCGMgr(eScnType, bPreview);
            if (objCG == null)
            {
                return bSuccess;
            }
            objCG.ShowBackground(eScnType, objItem.backgroundScene, false, bPreview);

            if (objCG.ShowBoard(eScnType, objItem.scene, bPreview, bUpdateOnly, bQuiet))
            {
                if (!bPreview)
                {
                    setLEDState(eScnType, PlayStatus.OnAir);
                    statusMsg(String.Format("{0} Take {1} Board {2} succeeded", objCG.Name, eScnType, dbgGetBoardName(objBoard)));
                }
                bSuccess = true;
            }
            else if (!bPreview)
            {
                statusMsg(String.Format("{0} Take {1} Board {2} failed", objCG.Name, eScnType, dbgGetBoardName(objBoard)));
            }
            // On success the board is marked on air and no longer cued or cueing, and the matching
            // preview or program tag loses its cue mark. On failure all these flags keep their old
            // values.
            if (bSuccess && objItem.scene != null)
            {
                objItem.scene.onair = true;
                objItem.scene.cued = false;
                objItem.scene.cueing = false;
                if (bPreview)
                {
                    if (objItem.scene.PvwSceneTag != null)
                    {
                        objItem.scene.PvwSceneTag.IsCued = false;
                    }
                }
                else
                {
                    if (objItem.scene.SceneTag != null)
                    {
                        objItem.scene.SceneTag.IsCued = false;
                    }
                }
            }
            return bSuccess;
        }

        /// <summary>
        /// Wraps loose boards in a new PlaylistItem without setting a tab scene. Afterwards the
        /// button's Tag holds this new item, not any item the caller owns.
        /// </summary>
        private bool showOutputItem(RadButton btn, Board objBoard, Board objBkgBoard, bool bPreview, bool bUpdateOnly = false, bool bQuiet=false)
        {
            PlaylistItem objItem = new PlaylistItem();
            objItem.scene = objBoard;
            objItem.backgroundScene = objBkgBoard;
            return showOutputItem(btn, objItem, bPreview, bUpdateOnly, bQuiet);
        }

        /// <summary>
        /// Chooses preview or program from the scene's own isPreview flag, with update and quiet
        /// both off; the scene must be non-null.
        /// </summary>
        private bool showOutputItem(RadButton btn, PlaylistItem objItem)
        {
            return(showOutputItem(btn, objItem, objItem.scene.isPreview));
        }

        /// <summary>
        /// Main background buttons hold a Board in Tag, not a PlaylistItem, and their scene type
        /// always comes from the button. A null button or an empty Tag does nothing. If no manager
        /// exists, the method returns with the Tag still set. Otherwise the Tag is cleared whether
        /// HideBackground succeeded or not, and a successful program hide sets the LED to None.
        /// </summary>
        private void hideMainBackground(RadButton btn, bool bPreview)
        {
            if (btn != null)
            {
                if (btn.Tag != null)
                {
                    Board objBoard = (Board)btn.Tag;
                    OutputSceneType eScnType = getSceneTypeForBtn(btn);

                    WebCG objCG = getCGMgr(eScnType, bPreview);
                    if (objCG == null)
                    {
                        return;
                    }
                    if (objCG.HideBackground(eScnType, objBoard, bPreview))
                    {
                        if (!bPreview)
                        {
                            setLEDState(eScnType, PlayStatus.None);
                            statusMsg(objCG.Name + " Clear Background Board " + dbgGetBoardName(objBoard) + " succeeded");
                        }
                    }
                    else if (!bPreview)
                    {
                        statusMsg(objCG.Name + " Clear Background Board " + dbgGetBoardName(objBoard) + " failed");
                    }
                    btn.Tag = null;
                    BLSoft.ErrorLog.Log(String.Format("UI HideMainBackground: Btn='{0}' SceneType='{1}' Board={2} Pvw={3}", btn.Name, eScnType, dbgGetBoardName(objBoard), bPreview));
                }
            }
        }

        /// <summary>
        /// A board with the same ID as the one already in Tag is left alone and only logged.
        /// Otherwise the current background is hidden first, which clears the Tag when a manager
        /// exists. The new board is then recorded in Tag before the manager lookup, so a missing
        /// manager leaves it in the Tag though nothing was sent. The show passes true as the third
        /// ShowBackground argument, where the scene show paths pass false.
        /// </summary>
        private void showMainBackground(RadButton btn, Board objBoard, bool bPreview)
        {
            if (btn.Tag != null)
            {
                bool bIsSameBoard = (((Board)btn.Tag).ID == objBoard.ID);

                if (bIsSameBoard)
                {
                    // already showing given board, so ignore
                    BLSoft.ErrorLog.Log("UI ShowMainBackground: Already showing - " +
                                        "Btn='" + btn.Name + "' Board=" + dbgGetBoardName(objBoard) + " Pvw=" + bPreview);
                    return;
                }
            }
            hideMainBackground(btn, bPreview);
            if (btn != null)
            {
                btn.Tag = objBoard;
            }
            OutputSceneType eScnType = getSceneTypeForBtn(btn);

            WebCG objCG = getCGMgr(eScnType, bPreview);
            if (objCG == null)
            {
                return;
            }
            if (objCG.ShowBackground(eScnType, objBoard, true, bPreview))
            {
                if (!bPreview)
                {
                    setLEDState(eScnType, PlayStatus.OnAir);
                    statusMsg(objCG.Name + " Take Background Board " + dbgGetBoardName(objBoard) + " succeeded");
                }
            }
            else if (!bPreview)
            {
                statusMsg(objCG.Name + " Take Background Board " + dbgGetBoardName(objBoard) + " failed");
            }
            BLSoft.ErrorLog.Log("UI ShowMainBackground: Btn='" + btn.Name + "' SceneType='" + eScnType + "' Board=" + dbgGetBoardName(objBoard) + " Pvw=" + bPreview);
        }

        /// <summary>
        /// Enables or disables the background, scene and four rundown preview buttons together, so
        /// m_abtnPlsPreview must hold at least four buttons. When disabling, any preview still up,
        /// shown by a caption starting with Hide (state 1 in getButtonState), is taken down by
        /// calling its click handler with a null sender and null args. Those handlers must
        /// therefore accept nulls.
        /// </summary>
        private void enablePreviewButtons(bool bEnable)
        {
            BtnBkgPreview.Enabled = bEnable;
            BtnScnPreview.Enabled = bEnable;
            for (int nBtnNdx = 0; nBtnNdx < 4; nBtnNdx++)
            {
                m_abtnPlsPreview[nBtnNdx].Enabled = bEnable;
            }
            if (!bEnable)       // if disabling preview
            {
                if (BtnBkgPreview.Text.StartsWith("Hide"))
                {
                    BtnBkgPreview_Click(null, null);
                }
                if (BtnScnPreview.Text.StartsWith("Hide"))
                {
                    BtnScnPreview_Click(null, null);
                }
            }
        }

        /// <summary>
        /// Visibility covers more controls than enablePreviewButtons does. The ticker preview
        /// button and the scene note label change here too, but their enabled state is left alone.
        /// </summary>
        private void showPreviewButtons(bool bVisible)
        {
            BtnBkgPreview.Visible = bVisible;
            BtnScnPreview.Visible = bVisible;
            LblScnRdgLoopNote.Visible = bVisible;
            BtnTckPreview.Visible = bVisible;
            for (int nBtnNdx = 0; nBtnNdx < 4; nBtnNdx++)
            {
                m_abtnPlsPreview[nBtnNdx].Visible = bVisible;
            }
        }

        /// <summary>
        /// The checkbox array and abInitUpdateScene are parallel, ten entries each in the same
        /// order: scene, then TtlParty, UtlParty, RdgResults, BrkNews and News, then rundowns 1 to
        /// 4. Entry i of one sets entry i of the other, so reordering only one would load the wrong
        /// setting into a box. Checked values are loaded from Globals only when showing; hiding
        /// just makes the boxes invisible and keeps whatever they held.
        /// </summary>
        private void setupUseUpdateIfSameScenes(bool bVisible)
        {
            RadCheckBox[] achkSceneList = new RadCheckBox[] { ChkScnUseUpdateIfSameScene, ChkTckTtlPartyUseUpdate, ChkTckUtlPartyUseUpdate, ChkTckRdgResultsUseUpdate, ChkTckBrkNewsUseUpdate, ChkTckNewsUseUpdate, ChkPls1UseUpdateIfSameScene, ChkPls2UseUpdateIfSameScene, ChkPls3UseUpdateIfSameScene, ChkPls4UseUpdateIfSameScene };

            if (bVisible)
            {
                bool[] abInitUpdateScene = new bool[] { Globals.OutputUseUpdateScene, Globals.OutputUseUpdateTckTtlParty, Globals.OutputUseUpdateTckUtlParty, Globals.OutputUseUpdateTckRdgResults, Globals.OutputUseUpdateTckBrkNews, Globals.OutputUseUpdateTckNews, Globals.OutputUseUpdateRundown1, Globals.OutputUseUpdateRundown2, Globals.OutputUseUpdateRundown3, Globals.OutputUseUpdateRundown4 };
                for (int nChkBoxNdx = 0; nChkBoxNdx < achkSceneList.Length; nChkBoxNdx++)
                {
                    achkSceneList[nChkBoxNdx].Checked = abInitUpdateScene[nChkBoxNdx];
                }
            }
            for (int nChkBoxNdx = 0; nChkBoxNdx < achkSceneList.Length; nChkBoxNdx++)
            {
                achkSceneList[nChkBoxNdx].Visible = bVisible;
            }
        }

        /// <summary>
        /// Reads on/off state from the caption. Take or Show is 0 (off), Clear or Hide is 1 (on),
        /// and a Fade caption is 1 only when it ends with Off, so Fade On gives 0 and Fade Off
        /// gives 1. Any other caption gives -1. The prefixes are checked in this order and are
        /// case-sensitive.
        /// </summary>
        private int getButtonState(RadButton btn)
        {
            if (btn.Text.StartsWith("Take") || btn.Text.StartsWith("Show"))
            {
                return 0;
            }
            if (btn.Text.StartsWith("Clear") || btn.Text.StartsWith("Hide"))
            {
                return 1;
            }
            if (btn.Text.StartsWith("Fade"))    // BG_FADE_BUTTON_ENABLED
            {
                return (btn.Text.EndsWith("Off")) ? 1 : 0;
            }
            return -1;
        }

        /// <summary>
        /// The inverse of getButtonState, for the captions it can rewrite: on turns Show into Hide
        /// and Fade On into Fade Off, and off does the reverse. Take and Clear captions are not
        /// rewritten. Setting a state the caption already shows leaves it unchanged, because the
        /// text to replace is absent, for example Fade Off contains no On.
        /// </summary>
        private void setButtonState(RadButton btn, bool bOnState)
        {
            if (bOnState == true)
            {
                if (btn.Text.StartsWith("Fade"))    // BG_FADE_BUTTON_ENABLED
                {
                    btn.Text = btn.Text.Replace("On", "Off");
                }
                else
                {
                    btn.Text = btn.Text.Replace("Show", "Hide");
                }
            }
            else
            {
                if (btn.Text.StartsWith("Fade"))    // BG_FADE_BUTTON_ENABLED
                {
                    btn.Text = btn.Text.Replace("Off", "On");
                }
                else
                {
                    btn.Text = btn.Text.Replace("Hide", "Show");
                }
            }
        }

        /// <summary>
        /// Returns the Board behind a scene combo's selection, using the List&lt;Board&gt; that
        /// fillSceneComboFromList stores in its Tag. Item 0 is &lt;None&gt;, so selected index n
        /// maps to list entry n-1. Index 3 gives lstBoards[2], index 0 returns null meaning clear
        /// the output, and -1 or a missing Tag also give null. By default a copy is returned, so
        /// stamping eOutType onto it leaves the listed board as it was. With bCopy false, the
        /// listed board's own outputType is overwritten.
        /// </summary>
        private Board getBoardFromCombo(RadDropDownList cboScenes, bool bCopy = true, OutputSceneType eOutType=OutputSceneType.None)
        {
            Board objBoard = null;
            List<Board> lstBoards = (List<Board>)cboScenes.Tag;

            if (lstBoards != null)
            {
                int nNdx = cboScenes.SelectedIndex;
                if ((lstBoards.Count >= 0) && (nNdx >= 0))
                {
                    if (nNdx > 0)
                    {
                        nNdx = nNdx - 1;            // If not <None> selected, adjust index to point to correct list entry
                    }
                    else
                    {
                        return null;                // If no board selected (Which means <None> is selected), clear the output
                    }
                    objBoard = lstBoards[nNdx];
                }
                if (objBoard != null)
                {
                    if (bCopy)
                    {
                        objBoard = new Board(objBoard);
                    }
                    objBoard.outputType = eOutType;
                }
            }
            return objBoard;
        }

        /// <summary>
        /// Refreshes a bin combo from lstPlsBins only when the names differ in count or in order.
        /// An unchanged list returns false and leaves the selection and Tag alone. On a rebuild the
        /// combo is refilled with bin names and a selection is chosen; then the list is stored in
        /// Tag and true is returned.
        /// </summary>
        private bool fillPlaylistBinComboFromList(List<PlaylistBin> lstPlsBins, RadDropDownList cboPlsBin, object plsBinOrName)
        {
            int nNewNdx;
            bool bRebuildCombo = false;

            if (cboPlsBin.Items.Count != lstPlsBins.Count)
            {
                bRebuildCombo = true;    // default to true to resolve any failure and refresh the list
            }
            else
            {
                for (int nItemNdx = 0; nItemNdx < lstPlsBins.Count; nItemNdx++)
                {
                    // Compare lists to see if they are the same or new items have been added/edited
                    if (String.Compare(lstPlsBins[nItemNdx].name, cboPlsBin.Items[nItemNdx].Text) != 0)
                    {
	                    // something has changed, so clear and refill list
	                    bRebuildCombo = true;
	                    break;
                    }
                }
            }
            if (!bRebuildCombo)
            {
                return false;
            }
            
            cboPlsBin.BeginUpdate();

            // The fallback index comes from the item count before the clear. A combo that already
            // had items falls back to the first bin, while a first fill of an empty combo falls
            // back to -1, no selection, unless plsBinOrName matches a bin.
            nNewNdx = (cboPlsBin.Items.Count > 0) ? 0 : -1;
            cboPlsBin.Items.Clear();
            foreach (PlaylistBin objBin in lstPlsBins)
            {
                cboPlsBin.Items.Add(objBin.name);
            }
            // A string selects the bin whose name matches ignoring case, and an empty string keeps
            // the fallback. Any other object is treated as a PlaylistBin and matched by ID. No
            // match keeps the fallback index.
            if (cboPlsBin.Items.Count > 0 && plsBinOrName != null)
            {
                if (plsBinOrName.GetType() == typeof(String))
                {
                    String plsBinNameOrEmpty = (String)plsBinOrName;
                    if (plsBinNameOrEmpty.Length > 0)
                    {
                        for (int nBinNdx = 0; nBinNdx < lstPlsBins.Count; nBinNdx++)
                        {
                            if (String.Compare(lstPlsBins[nBinNdx].name, plsBinNameOrEmpty, true) == 0)
                            {
                                nNewNdx = nBinNdx;
                                break;
                            }
                        }
                    }
                }
                else
                {
                    PlaylistBin plsBin = (PlaylistBin)plsBinOrName;
                    if (plsBin != null)
                    {
                        for (int nBinNdx = 0; nBinNdx < lstPlsBins.Count; nBinNdx++)
                        {
                            if (plsBin.ID == lstPlsBins[nBinNdx].ID)
                            {
                                nNewNdx = nBinNdx;
                                break;
                            }
                        }
                    }
                }
            }
            // When the target index equals the current one, the selection-changed handler is
            // called directly. Its work therefore runs after every rebuild, even when the index
            // did not move.
            if (cboPlsBin.SelectedIndex != nNewNdx)
            {
                cboPlsBin.SelectedIndex = nNewNdx;
            }
            else
            {
                CboPlsListBin_SelectedIndexChanged(cboPlsBin, null);
            }
            cboPlsBin.Tag = lstPlsBins;

            cboPlsBin.EndUpdate();

            return true;
        }

        /// <summary>
        /// Fills a playlist combo with the playlists in one bin, or with all of them when nBinID is
        /// below 1. For example, bin 0 keeps every playlist and bin 3 keeps only those whose binID
        /// is 3. Returns true when the combo was rebuilt, and false for no change or an error. Any
        /// exception is logged together with its inner message and turns into false.
        /// </summary>
        private bool fillPlaylistComboFromList(List<Playlist> lstPlaylists, RadDropDownList cboPlaylist, int nBinID, object plsOrName)
        {
            bool bRebuildCombo;
            List<Playlist> lstRebuiltPlsList;
            try
            {
                if (cboPlaylist.Items.Count > 0)
                {
                    int nCurSelNdx = cboPlaylist.SelectedIndex;	// Just to prime it
                }
                bRebuildCombo = false;
                lstRebuiltPlsList = new List<Playlist>();

                // create new list filtered by bin if filtering specified
                foreach (Playlist objPlaylist in lstPlaylists)
                {
                    if (nBinID < 1 || objPlaylist.binID == nBinID)
                    {
                        lstRebuiltPlsList.Add( objPlaylist );
                    }
                }

                // for filling the combo, Compare old and new lists to see if they are the same or new items have been added/edited
                if (cboPlaylist.Items.Count != lstRebuiltPlsList.Count)
                {
                    bRebuildCombo = true;    // default to true to resolve any failure and refresh the list
                }
                else
                {
                    List<Playlist> lstOldPlsList = cboPlaylist.Tag as List<Playlist>;
                    if ((lstOldPlsList == null) || (lstOldPlsList.Count != lstRebuiltPlsList.Count))
                    {
                        bRebuildCombo = true;    // default to true to resolve any failure and refresh the list
                    }
                    else
                    {
                        for (int nItemNdx = 0; nItemNdx < lstRebuiltPlsList.Count; nItemNdx++)
                        {
                            if (!lstRebuiltPlsList[nItemNdx].name.Equals(lstOldPlsList[nItemNdx].name) ||
                                !lstRebuiltPlsList[nItemNdx].notes.Equals(lstOldPlsList[nItemNdx].notes))
                            {
                                // something has changed, so clear and refill list
                                bRebuildCombo = true;
                                break;
                            }
                        }
                    }
                }
                // With an unchanged list, Tag still receives the new filtered list. The combo is
                // left as is when no target was passed or the target already matches the combo
                // text. A target naming a different playlist falls through to a full rebuild so
                // that it can be selected.
                if (!bRebuildCombo)
                {
                    cboPlaylist.Tag = lstRebuiltPlsList;		// Just in case it was the wrong type
                    if (plsOrName == null)
                    {
                        return false;	// No change
                    }
                    else
                    {
                        if (plsOrName.GetType() == typeof(String))
                        {
                            // incoming string, compare against current selected
                            if ((string)plsOrName == cboPlaylist.Text)
                            {
                                return false;	// No change
                            }
                        }
                        else
                        {
                            // otherwise, compare against current selected because that will probably be the same object
                            // This will miss some changes, like if it's assigned to a different bin or reordered
                            Playlist plsOrDef = (Playlist)plsOrName;
                            if (plsOrDef == null || plsOrDef.name == cboPlaylist.Text)
                            {
                                return false;	// No change
                            }
                        }
                    }
                }
                cboPlaylist.BeginUpdate();

                // We didn't keep track of where we were in the list before, so just reset to top
                cboPlaylist.Items.Clear();

                foreach (Playlist objPlaylist in lstRebuiltPlsList)
                {
                    cboPlaylist.Items.Add(objPlaylist.name);
                }

                // The target is selected by case-insensitive name or by ID, as in the bin combo,
                // but with no fallback index. An empty name or an unmatched target leaves whatever
                // selection the refilled combo has.
                if (cboPlaylist.Items.Count > 0 && plsOrName != null)
                {
                    if (plsOrName.GetType() == typeof(String))
                    {
                        String playlistNameOrEmpty = (String)plsOrName;
                        if (playlistNameOrEmpty.Length > 0)
                        {
                            for (int nPlsNdx = 0; nPlsNdx < lstRebuiltPlsList.Count; nPlsNdx++)
                            {
                                if (String.Compare(lstRebuiltPlsList[nPlsNdx].name, playlistNameOrEmpty, true) == 0)
                                {
                                    cboPlaylist.SelectedIndex = nPlsNdx;
                                    break;
                                }
                            }
                        }
                    }
                    else
                    {
                        Playlist plsOrDef = (Playlist)plsOrName;
                        if (plsOrDef != null)
                        {
                            for (int nPlsNdx = 0; nPlsNdx < lstRebuiltPlsList.Count; nPlsNdx++)
                            {
                                if (plsOrDef.ID == lstRebuiltPlsList[nPlsNdx].ID)
                                {
                                    cboPlaylist.SelectedIndex = nPlsNdx;
                                    break;
                                }
                            }
                        }
                    }
                }
                cboPlaylist.Tag = lstRebuiltPlsList;
                cboPlaylist.EndUpdate();
            }
            catch (Exception exc)
            {
                BLSoft.ErrorLog.LogError("FillPlaylistComboFromList failed. Reason: " + exc.Message);
                if (exc.InnerException != null && !String.IsNullOrEmpty(exc.InnerException.Message))
                {
                    BLSoft.ErrorLog.LogError("Inner Exception: " + exc.InnerException.Message);
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Selects the item matching strDefItem if present, wherever it now sits. Otherwise it
        /// selects index 0, which in scene combos is the &lt;None&gt; entry, or -1 when the combo
        /// is empty.
        /// </summary>
        private void setDefaultComboSelection(RadDropDownList cboScene, String strDefItem)
        {
            int nNewNdx;

            nNewNdx = cboScene.Items.IndexOf(strDefItem);
            if (nNewNdx >= 0)      // point to new item since it could have moved if changed/moved, 
            {
                cboScene.SelectedIndex = nNewNdx;
            }
            else
            {
                if (cboScene.Items.Count > 0)
                {
                    cboScene.SelectedIndex = 0;
                }
                else
                {
                    cboScene.SelectedIndex = -1;
                }
            }
        }

        // Should be called by someone who is tracking the item and decided to rebuild the list,
        // so after rebulid, it can set back to the prior item
        private void fillSceneComboFromList(List<Board> lstBoards, RadDropDownList cboScene, String strDefItem)
        {
            // Called off the UI thread, the fill is reposted with BeginInvoke and this call
            // returns before it runs, so the combo may not be filled yet when the caller
            // continues.
            if (InvokeRequired)
            {
                BeginInvoke((MethodInvoker)delegate()
                {
                    fillSceneComboFromList(lstBoards, cboScene, strDefItem);
                });
                return;
            }

            // With no default given, the current selection's text is kept so the rebuild lands on
            // the same entry. That text is the display name, which is what
            // setDefaultComboSelection searches for.
            if (String.IsNullOrEmpty(strDefItem) && cboScene.SelectedItem != null)
            {
                strDefItem = cboScene.SelectedItem.Text;    // Preserve the current selection
            }
            cboScene.BeginUpdate();
            cboScene.Items.Clear();
            // <None> goes in first and takes index 0, which is why getBoardFromCombo and
            // showThumbnail subtract one from the selected index. Each board item shows the
            // display name from Globals and carries the raw board name in its Tag, which
            // setSceneComboToolTip displays.
            cboScene.Items.Add("<None>");
            foreach (Board objBoard in lstBoards)
            {
                RadListDataItem item = new RadListDataItem(Globals.GetDisplayBoardName(objBoard));
                item.Tag = objBoard.name;
                cboScene.Items.Add(item);
            }

            cboScene.Tag = lstBoards;         // Keep the list around so we can retrieve Board objects when needed

            // Try to preserve currently selected item, but creates scenario where selection changes while operator's still looking at the combo 
            setDefaultComboSelection(cboScene, strDefItem);
            cboScene.EndUpdate();
        }

        /// <summary>
        /// Shows the raw board name stored in the selected item's Tag. The &lt;None&gt; entry is
        /// added without a Tag, so it clears the tooltip, as does having no selection.
        /// </summary>
        private void setSceneComboToolTip(RadDropDownList cboScene, Telerik.WinControls.ToolTipTextNeededEventArgs e)
        {
            if (cboScene.SelectedItem != null && cboScene.SelectedItem.Tag != null)
            {
                e.ToolTipText = cboScene.SelectedItem.Tag.ToString();
            }
            else
            {
                e.ToolTipText = null;
            }
        }

        // The radListView is binding ComboSceneBackground.SelectedIndex = -1 sometimes, at which point it looks blank and you have to close
        // and reopen the forms to recover it.  The actual form instance (i.e. ComboSceneBackground) is the thing that's getting the call to
        // set itself to -1, so the CurrentItem isn't getting updated to the actual item.  So it remains stale displayed as blank until you
        // reopen the Form and it binds again.
        //
        // We just box that event here so we can avoid the SelectedIndex < 0 event.  For now, re-selecting the item is enough to get the
        // CurrentItem updated so we don't have to force it to true here, which is good since that might break other stuff.
        private bool isWeirdCboSelNdxChangedEvent(RadDropDownList cboList, Telerik.WinControls.UI.Data.PositionChangedEventArgs e)
        {
            if (cboList.Items.Count > 0 && e != null && e.Position < 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Passes the combo itself rather than an index, so showThumbnail applies the &lt;None&gt;
        /// offset, together with the List&lt;Board&gt; from the combo's Tag.
        /// </summary>
        private void showThumbnailFromCombo(System.Windows.Forms.PictureBox pbxThumb, RadDropDownList cboScene, RadDropDownList cboSceneBkg, bool bShowBackground)
        {
            List<Board> lstScenes = null;

            if (cboScene != null)
            {
                lstScenes = cboScene.Tag as List<Board>;
            }
            showThumbnail(pbxThumb, cboScene, cboSceneBkg, lstScenes, bShowBackground);
        }

        /// <summary>
        /// sceneCboOrNdx is either a boxed int, used as a direct index into lstScenes, or a scene
        /// combo, whose selected index is reduced by one for the &lt;None&gt; entry. Combo index 2
        /// and the int 1 both give lstScenes[1]. An out-of-range index or a missing list shows no
        /// image. In background mode the board comes from getBoardFromCombo without a copy, which
        /// also sets that listed board's outputType to None. Any exception is logged as a warning
        /// and leaves the picture unchanged.
        /// </summary>
        private void showThumbnail(System.Windows.Forms.PictureBox pbxThumb, Object sceneCboOrNdx, RadDropDownList cboSceneBkg, List<Board> lstScenes, bool bShowBackground)
        {
            Board objSelected = null;
            try
            {
                if (bShowBackground)
                {
                    if (cboSceneBkg.SelectedIndex > 0)      // Combo has <None> added as first item
                    {
                        objSelected = getBoardFromCombo(cboSceneBkg, false);
                    }
                }
                else
                {
                    if (sceneCboOrNdx != null)
                    {
                        int nSelectNdx = -1;
                        if (sceneCboOrNdx.GetType() == typeof(int))
                        {
                            nSelectNdx = (int)sceneCboOrNdx;
                        }
                        else
                        {
                            RadDropDownList cboScene = (RadDropDownList)sceneCboOrNdx;
                            nSelectNdx = (cboScene.SelectedIndex - 1);	    // Combo has <None> added as first item
                        }
                        if (nSelectNdx >= 0 && lstScenes != null && nSelectNdx < lstScenes.Count)
                        {
                            objSelected = lstScenes[nSelectNdx];
                        }
                    }
                }
                pbxThumb.Image = (objSelected != null) ? objSelected.image : null;
            }
            catch (Exception exc)
            {
                BLSoft.ErrorLog.LogWarning("Unable to show scene thumbnail. Reason: " + exc.Message);
            }
        }

        /// <summary>
        /// Sets a board's cue flags from a PlayStatus. The board is always taken off air; Cueing
        /// sets only cueing, Cued sets only cued, and any other status clears both. A null board is
        /// ignored.
        /// </summary>
        private void setBoardCued(Board objBoard, PlayStatus eCueStatus)
        {
            if (objBoard != null)
            {
                objBoard.onair = false;
                if (eCueStatus == PlayStatus.Cueing)
                {
                    objBoard.cued = false;
                    objBoard.cueing = true;
                }
                else if (eCueStatus == PlayStatus.Cued)
                {
                    objBoard.cued = true;
                    objBoard.cueing = false;
                }
                else
                {
                    objBoard.cued = false;
                    objBoard.cueing = false;
                }
            }
        }

        /// <summary>
        /// Builds the caption for how many candidates or parties are shown. All and Board have
        /// fixed texts, and every other show type is treated as a top-N count. For example, 5 with
        /// bIsParty gives Show: Top Y where Y is 5 Parties.
        /// </summary>
        private void updateLblCandOrPartyPages(CandPageShowType eShowType, int nShowMaxCandOrParty, RadLabel lblPartyPages, bool bIsParty)
        {
            string strLabel = "Show: ";
            switch (eShowType)
            {
                case CandPageShowType.All:
                    strLabel += "All " + ((bIsParty) ? "Parties" : "Candidates") + " in Contest";
                    break;
                case CandPageShowType.Board:
                    strLabel += "Top X where X is available " + ((bIsParty) ? "Party" : "Candidate") + " tags";
                    break;
                default:
                    strLabel += string.Format("Top Y where Y is {0} {1}", nShowMaxCandOrParty, ((bIsParty) ? "Parties" : "Candidates"));
                    break;
            }
            lblPartyPages.Text = strLabel;
        }

        /// <summary>
        /// Index 0 to 3 picks rundown tab 1 to 4 together with its label, info view and thumbnail
        /// page; any other index returns without changes. When the info tab is turned off, the
        /// thumbnail page is removed only while its view holds more than one page, so the view is
        /// never emptied.
        /// </summary>
        private void setupPlsTab(int nPlsTabNdx)
        {
            Telerik.WinControls.UI.RadPageViewPage tabPage = null;
            Telerik.WinControls.UI.RadPageViewPage tabInfoPage = null;
            Telerik.WinControls.UI.RadPageView tabPageInfo = null;
            String strLabel = "";

            switch (nPlsTabNdx)
            {
                case 0:
                    tabPage = TbpgRundown1;
                    strLabel = Globals.TabRdn1TabLabel;
                    tabPageInfo = TabsPls1Info;
                    tabInfoPage = TbpgPls1Thumb;
                    break;
                case 1:
                    tabPage = TbpgRundown2;
                    strLabel = Globals.TabRdn2TabLabel;
                    tabPageInfo = TabsPls2Info;
                    tabInfoPage = TbpgPls2Thumb;
                    break;
                case 2:
                    tabPage = TbpgRundown3;
                    strLabel = Globals.TabRdn3TabLabel;
                    tabPageInfo = TabsPls3Info;
                    tabInfoPage = TbpgPls3Thumb;
                    break;
                case 3:
                    tabPage = TbpgRundown4;
                    strLabel = Globals.TabRdn4TabLabel;
                    tabPageInfo = TabsPls4Info;
                    tabInfoPage = TbpgPls4Thumb;
                    break;
                default:
                    return;
            }
            tabPage.Text = strLabel;

            if (!Globals.RdnShowInfoTab && tabPageInfo.Pages.Count > 1)
            {
                tabPageInfo.Pages.Remove(tabInfoPage);
            }
        }

        /// <summary>
        /// Each rundown's Cue button follows its cue-before-take setting. Its hotkey label shows
        /// only when hotkey labels are also turned on.
        /// </summary>
        private void setupPlsCueButtons()
        {
            BtnPls1Cue.Visible = Globals.Rdn1CueBeforeTake;
            LblPls1Cue.Visible = Globals.ShowHotkeyLabels && Globals.Rdn1CueBeforeTake;
            BtnPls2Cue.Visible = Globals.Rdn2CueBeforeTake;
            LblPls2Cue.Visible = Globals.ShowHotkeyLabels && Globals.Rdn2CueBeforeTake;
            BtnPls3Cue.Visible = Globals.Rdn3CueBeforeTake;
            LblPls3Cue.Visible = Globals.ShowHotkeyLabels && Globals.Rdn3CueBeforeTake;
            BtnPls4Cue.Visible = Globals.Rdn4CueBeforeTake;
            LblPls4Cue.Visible = Globals.ShowHotkeyLabels && Globals.Rdn4CueBeforeTake;
        }

        /// <summary>
        /// Applies the saved layout to one rundown grid. Only when loadRundownGridLayout reports
        /// success does it turn on wrapping for three columns named from the tab number; tab index
        /// 0 uses ColPls1Type, ColPls1Contest and ColPls1Content. Out-of-range indexes and null
        /// grids are skipped.
        /// </summary>
        private void setupPlsGridLayout(int nPlsTabNdx)
        {
            if (nPlsTabNdx >= 0 && nPlsTabNdx < m_adgvPlsItems.Length)
            {
                RadGridView dgvPlaylist = m_adgvPlsItems[nPlsTabNdx];
                if (dgvPlaylist != null)
                    if (loadRundownGridLayout(dgvPlaylist))
                {
                    string strPrefix = string.Format("ColPls{0}", nPlsTabNdx + 1);
                    dgvPlaylist.Columns[strPrefix + "Type"].WrapText = true;
                    dgvPlaylist.Columns[strPrefix + "Contest"].WrapText = true;
                    dgvPlaylist.Columns[strPrefix + "Content"].WrapText = true;
                }
            }
        }

        /// <summary>
        /// Selects the row-size combo entry named by that rundown's setting. A name not in the
        /// combo gives IndexOf -1 and leaves no selection. Indexes other than 0 to 3 return before
        /// m_acboPlsRowHeight is touched.
        /// </summary>
        private void setupPlsGridRowHeight(int nPlsTabNdx)
        {
            string strRowSize = "Small";
            switch (nPlsTabNdx)
            {
                case 0:
                    strRowSize = Globals.Rdn1RowSize;
                    break;
                case 1:
                    strRowSize = Globals.Rdn2RowSize;
                    break;
                case 2:
                    strRowSize = Globals.Rdn3RowSize;
                    break;
                case 3:
                    strRowSize = Globals.Rdn4RowSize;
                    break;
                default:
                    return;
            }
            int nItemNdx = m_acboPlsRowHeight[nPlsTabNdx].Items.IndexOf(strRowSize);
            m_acboPlsRowHeight[nPlsTabNdx].SelectedIndex = nItemNdx;
        }

        /// <summary>
        /// Same as the two-argument form, for when only the height is needed; the extra-top-rows
        /// result is discarded.
        /// </summary>
        private int getPlsGridRowSizeFromString(string strRowSize)
        {
            int nExtraTopRows = 0;
            return (getPlsGridRowSizeFromString(strRowSize, ref nExtraTopRows));
        }

        /// <summary>
        /// Maps a row-size name to a pixel height scaled from Globals.BoardHeight, and reports in
        /// nExtraTopRows a count that falls as rows grow: Small 5, Medium 4, Large 3, Extra Large
        /// 2, Huge 1. Names are matched case-sensitively, and anything unrecognised counts as
        /// Small. With BoardHeight 41, Medium gives 61 (61.5 truncated), Large gives 82 and Extra
        /// Large gives 102.
        /// </summary>
        private int getPlsGridRowSizeFromString(string strRowSize, ref int nExtraTopRows)
        {
            int nRowHeight = Globals.BoardHeight;

            if (strRowSize.Equals("Medium"))
            {
                nRowHeight = (int)(Globals.BoardHeight * 1.5);
                nExtraTopRows = 4;
            }
            else if (strRowSize.Equals("Large"))
            {
                nRowHeight = Globals.BoardHeight * 2;
                nExtraTopRows = 3;
            }
            else if (strRowSize.Equals("Extra Large"))
            {
                nRowHeight = (int)(Globals.BoardHeight * 2.5);
                nExtraTopRows = 2;
            }
            else if (strRowSize.Equals("Huge"))
            {
                nRowHeight = Globals.BoardHeight * 3;
                nExtraTopRows = 1;
            }
            else
            {
                nExtraTopRows = 5;      // Small
            }
            return nRowHeight;
        }
    }
}
