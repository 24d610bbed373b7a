/*
 * Drives the ticker outputs of the main form: building crawl items from news feeds, showing or
 * hiding the ticker background, and playing the top-parties and results ticker boards.
 * updateTickerList keeps a per-output-type cursor (current source, last headline index, cached
 * headlines) so each call continues where the last one stopped and rotates through the configured
 * sources. The parties and results boards are shown in steps. An Async method marks the board
 * cueing and posts a cue command. cueTckTtlParty refreshes the scene data and posts a continue
 * command. The Cont method runs on the UI thread and puts the board on air. A shared cancel flag
 * on the scene, set by the hide methods, makes a cue still in flight stop at the next check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Reflection;
using System.Security.Principal;
using System.Xml.Serialization;

using Telerik.WinControls;
using Telerik.WinControls.UI;

using Newtonsoft.Json;
using Chameleon.API;
using SocketMessaging;
using ReaderUtils;

using ElectionsPlayer.Properties;
using System.Runtime.CompilerServices;
using BLSoft;

namespace ElectionsPlayer {
  public partial class FormMain: Telerik.WinControls.UI.RadForm {
    #region Ticker

    /// <summary>
    /// Adds new TickerItems to lstItems and returns how many were added, with 0 when no source is
    /// left. When lstItems is null it is created and filled with a starting set of about
    /// MinCrawlItems. Otherwise it continues after the last headline already in the list. The
    /// cursor in the NewsUsageInfo for eOutType is read and advanced, so repeated calls page
    /// through one source's headlines and then move on to the next source.
    /// </summary>
    private int updateTickerList(ref List<TickerItem> lstItems, OutputSceneType eOutType) {
      // The usage info is the persistent cursor between calls: CurNewsSrc, CurNewsItemNdx (the
      // index of the last headline used, -1 before any) and LstNewsInfo (the cached headlines).
      NewsUsageInfo objNewsUsage = Globals.GetNewsUsageInfoForOutType(eOutType);
      List<NewsSourceInfo> lstNewsSrc = Globals.GetNewsSourceListForOutType(eOutType);
      // With no current source the first configured source is taken and the cursor reset. If no
      // sources are configured, CurNewsSrc stays null and the method returns 0 below.
      if(objNewsUsage.CurNewsSrc == null) {
        if(lstNewsSrc.Count > 0) {
          objNewsUsage.CurNewsSrc = lstNewsSrc[0];
          objNewsUsage.CurNewsItemNdx = -1;
          objNewsUsage.LstNewsInfo.Clear();
        }
      } else {
        // Stays -1 when the current source is no longer in the configured list, which makes the
        // advance below start again from the first source.
        int nCurrNewsSrc = -1;
        if(lstNewsSrc.Count > 0) {
          // The source is located by URL and breaking-news flag only, so a source whose feed type
          // was edited is still found and handled by the type check below.
          nCurrNewsSrc = lstNewsSrc.FindIndex(src => src.URL.Equals(objNewsUsage.CurNewsSrc.URL) &&
                                                     src.IsBreakingNews == objNewsUsage.CurNewsSrc.IsBreakingNews);
          // Same URL but a changed feed type: the cached headlines were parsed for the old type,
          // so the cursor is reset and the source read again from its start.
          if(nCurrNewsSrc >= 0 &&
             lstNewsSrc[nCurrNewsSrc].Type != objNewsUsage.CurNewsSrc.Type) {
            objNewsUsage.CurNewsItemNdx = -1;
            objNewsUsage.LstNewsInfo.Clear();
          }
        }
        // The source counts as used up once the last cached headline has been taken. With an empty
        // cache and index -1 the test is -1 >= -1, so an empty source is also skipped. Example:
        // three sources, current at index 2, index 4 of 5 headlines gives 4 >= 4, so the index
        // wraps to 0 and the first source is used.
        if(objNewsUsage.CurNewsItemNdx >= (objNewsUsage.LstNewsInfo.Count - 1)) {
          if(lstNewsSrc.Count > 0) {
            if(nCurrNewsSrc >= 0) {
              nCurrNewsSrc = nCurrNewsSrc + 1;
              if(nCurrNewsSrc >= lstNewsSrc.Count) {
                nCurrNewsSrc = 0;
              }
            } else {
              nCurrNewsSrc = 0;
            }
            objNewsUsage.CurNewsSrc = lstNewsSrc[nCurrNewsSrc];
            objNewsUsage.CurNewsItemNdx = -1;
            objNewsUsage.LstNewsInfo.Clear();
          } else {
            // All sources were removed from the configuration, so the cursor is cleared and the
            // method returns 0 further down.
            objNewsUsage.CurNewsSrc = null;
            objNewsUsage.CurNewsItemNdx = -1;
            objNewsUsage.LstNewsInfo.Clear();
          }
        }
      }
      if(objNewsUsage.CurNewsSrc != null) {
        // Headlines are fetched again on every call, so the cache always reflects the feed's
        // current content before items are chosen.
        objNewsUsage.LstNewsInfo = RSSReader.GetHeadlines(objNewsUsage.CurNewsSrc.URL, objNewsUsage.CurNewsSrc.Type);
        if(objNewsUsage.LstNewsInfo.Count < 1) {
          getNonEmptyNewsSource(objNewsUsage, lstNewsSrc);
        }
      }
      // Even with nothing to add, the caller gets a non-null list back through the ref parameter.
      if(objNewsUsage.CurNewsSrc == null) {
        if(lstItems == null) {
          lstItems = new List<TickerItem>();
        }
        return 0;
      }
      // lstNews collects the headlines chosen on this call. nMaxItems is the count that the top-up
      // loop below tries to reach from further sources.
      List<NewsInfo> lstNews = new List<NewsInfo>();
      int nMaxItems = 0;
      if(lstItems != null) {
        // With a positive update limit, the crawl continues after the newest item that is already
        // shown. The list is scanned from its end for the last TickerItem whose SrcID still
        // matches a headline's StringID.
        if(Globals.MaxCrawlUpdateItems > 0) {
          int nMatchIdx = -1;
          for(int nTckIdx = lstItems.Count - 1; nTckIdx >= 0; nTckIdx--) {
            TickerItem objItem = lstItems[nTckIdx];
            int nNewsIdx = objNewsUsage.LstNewsInfo.FindIndex(l => l.StringID.Equals(objItem.SrcID));
            if(nNewsIdx >= 0) {
              nMatchIdx = nNewsIdx;
              break;
            }
          }
          // Example: the match is headline 3 of 10 and MaxCrawlUpdateItems is 4, so headlines 4 to
          // 7 are taken and CurNewsItemNdx becomes 7. If the match was the last headline (9 + 1 >=
          // 10), or nothing matched, the shown items are dropped and the crawl restarts at
          // headline 0.
          if(nMatchIdx >= 0) {
            nMatchIdx++;
            if(nMatchIdx >= objNewsUsage.LstNewsInfo.Count) {
              lstItems.Clear();
              nMatchIdx = 0;
            }
          } else {
            lstItems.Clear();
            nMatchIdx = 0;
          }
          // CurNewsItemNdx follows the last headline taken, which the exhaustion test near the top
          // relies on when the method is called next.
          for(int nNewsIdx = nMatchIdx; nNewsIdx < objNewsUsage.LstNewsInfo.Count; nNewsIdx++) {
            lstNews.Add(objNewsUsage.LstNewsInfo[nNewsIdx]);
            objNewsUsage.CurNewsItemNdx = nNewsIdx;
            if(lstNews.Count >= Globals.MaxCrawlUpdateItems) {
              break;
            }
          }
        } else {
          // With no positive update limit, every cached headline is added. nMaxItems then is zero
          // or negative, so the top-up loop below never runs.
          for(int nNewsIdx = 0; nNewsIdx < objNewsUsage.LstNewsInfo.Count; nNewsIdx++) {
            lstNews.Add(objNewsUsage.LstNewsInfo[nNewsIdx]);
            objNewsUsage.CurNewsItemNdx = nNewsIdx;
          }
        }
        nMaxItems = Globals.MaxCrawlUpdateItems;
      } else {
        // The first fill creates the list. The loop stops once the gathered count goes past
        // MinCrawlItems, and the top-up target is MinCrawlItems.
        lstItems = new List<TickerItem>();
        for(int nNewsIdx = 0; nNewsIdx < objNewsUsage.LstNewsInfo.Count; nNewsIdx++) {
          lstNews.Add(objNewsUsage.LstNewsInfo[nNewsIdx]);
          objNewsUsage.CurNewsItemNdx = nNewsIdx;
          if(lstNews.Count > Globals.MinCrawlItems) {
            break;
          }
        }
        nMaxItems = Globals.MinCrawlItems;
      }
      // Tops up from the following sources in rotation until nMaxItems headlines are gathered or
      // no usable source remains.
      if(lstNewsSrc.Count > 0) {
        while((objNewsUsage.CurNewsSrc != null) &&
              (lstNews.Count < nMaxItems)) {
          // Unlike the lookup at the top, this one also matches Type, because the current source
          // may have been replaced by getNonEmptyNewsSource and must be located exactly.
          int nCurrSrc = lstNewsSrc.FindIndex(src => src.URL.Equals(objNewsUsage.CurNewsSrc.URL) && 
                                                     src.Type == objNewsUsage.CurNewsSrc.Type &&
                                                     src.IsBreakingNews == objNewsUsage.CurNewsSrc.IsBreakingNews);
          int nOrigSrcNdx = nCurrSrc;
          if(nCurrSrc >= 0) {
            nCurrSrc = nCurrSrc + 1;
            if(nCurrSrc >= lstNewsSrc.Count) {
              nCurrSrc = 0;
            }
          } else {
            nCurrSrc = 0;
          }
          objNewsUsage.CurNewsSrc = lstNewsSrc[nCurrSrc];
          objNewsUsage.CurNewsItemNdx = -1;
          // Landing on the same index means there is only one source (for example (0 + 1) wraps to
          // 0 when Count is 1), so the loop stops instead of reading the same feed again.
          if(nCurrSrc == nOrigSrcNdx) {
            break;
          }
          objNewsUsage.LstNewsInfo = RSSReader.GetHeadlines(objNewsUsage.CurNewsSrc.URL, objNewsUsage.CurNewsSrc.Type);
          if(objNewsUsage.LstNewsInfo.Count < 1) {
            getNonEmptyNewsSource(objNewsUsage, lstNewsSrc);
          }
          // getNonEmptyNewsSource can leave CurNewsSrc null, which ends the while loop without
          // adding anything.
          if(objNewsUsage.CurNewsSrc != null) {
            for(int nNewsIdx = 0; nNewsIdx < objNewsUsage.LstNewsInfo.Count; nNewsIdx++) {
              lstNews.Add(objNewsUsage.LstNewsInfo[nNewsIdx]);
              objNewsUsage.CurNewsItemNdx = nNewsIdx;
              if(lstNews.Count >= nMaxItems) {
                break;
              }
            }
          }
        }
      }
      // New items are appended after any items that were kept, so existing crawl entries keep
      // their order.
      if(lstNews.Count > 0) {
        for(int nCrNewsIdx = 0; nCrNewsIdx < lstNews.Count; nCrNewsIdx++) {
          TickerItem objNewTckItem = new TickerItem(lstNews[nCrNewsIdx]);
          lstItems.Add(objNewTckItem);
        }
      }
      return lstNews.Count;
    }
    #endregion

    #region Ticker Background
    /// <summary>
    /// Shows the scene chosen for the ticker background. Combo index 0 is treated as no scene, and
    /// false is returned when nothing was shown.
    /// </summary>
    private bool showTckBkg(bool bPreview) {
      if(CboTckBkgScene.SelectedIndex > 0) {
        // The preview output is tracked on the Clear button and the program output on the Show
        // button, the same pairing the other ticker outputs use.
        RadButton objBtn = bPreview ? BtnTckBkgClear : BtnTckBkgShow;
        Board objBoard = getBoardFromCombo(CboTckBkgScene, false, OutputSceneType.TckBackground);
        if (objBoard != null) {
          showMainBackground(objBtn, objBoard, bPreview);
          return (true);
        }
      }
      return (false);
    }

    /// <summary>
    /// Hides the background for the given output using the same button pairing as showTckBkg.
    /// </summary>
    private void hideTckBkg(bool bPreview) {
      RadButton objBtn = bPreview ? BtnTckBkgClear : BtnTckBkgShow;
      hideMainBackground(objBtn, bPreview);
    }
    #endregion

    #region Ticker Top Parties

    /// <summary>
    /// First step of showing the top-parties board. It prepares a PlaylistItem, records it as the
    /// pending cue for its output and posts the cue command. Returns false when preview is disabled
    /// or no board is selected.
    /// </summary>
    private bool showTckTtlPartyAsync(bool bPreview) {
      // The program cycle timer is stopped first, so it cannot fire again while a new cue is in
      // progress. showTckTtlPartyCont restarts it.
      if(!bPreview) {
        TmrTckTtlPartyTimer.Stop();
      }
      if(!Globals.EnablePreview &&
         bPreview) {
        return (false);
      }
      Board objBoard = getBoardFromCombo(CboTckTtlPartyScene, true, OutputSceneType.TckTtlParty);
      if(objBoard == null) {
        return (false);
      }
      // The preview flag and sort type are set on the board object itself, and the later steps
      // read them from there.
      objBoard.isPreview = bPreview;
      objBoard.resultsSortType = Globals.TckTtlPartyResultsSortType;

      PlaylistItem objTckItem = new PlaylistItem();
      objTckItem.scene = objBoard;

      if(Globals.DebugLog) {
        ErrorLog.LogDebug(String.Format("ShowTckTtlPartyAsync: OnAir Item [{0}:{1}] Preview={2} Cancel={3}",
                                                 objTckItem.scene.ID, objTckItem.scene.name,
                                                 objTckItem.scene.isPreview, objTckItem.scene.cancel));
      }
      // The pending item is kept per output so that hideTckTtlParty can set its cancel flag if the
      // hide comes before the cue finishes.
      if(!bPreview) {
        m_objTckTtlPartyCurAsyncItem = objTckItem;
      } else {
        m_objTckTtlPartyCurPvwAsyncItem = objTckItem;
      }
      setBoardCued(objBoard, PlayStatus.Cueing);

      // The program LED shows CueingAndOnAir when the board currently on the Show button still
      // reports on-air status, so the operator sees that the old board stays up during the cue.
      PlayStatus ePlayStatus = PlayStatus.Cueing;
      if(!bPreview) {
        PlaylistItem objOnAirItem = (PlaylistItem)BtnTckTtlPartyShow.Tag;
        if(objOnAirItem != null) {
          PlayStatus eStatus = getStatusCodeFromBoard(objOnAirItem.scene);
          if(isStatusOnAir(eStatus)) {
            ePlayStatus = PlayStatus.CueingAndOnAir;
          }
        }
        setLEDState(objBoard.outputType, ePlayStatus);
      }

      Globals.XPr3CmdEng.SendXPrCmd(XPrCmdType.CueTckTtlPartyItem, new object[] {
        objTckItem
      });
      return (true);
    }

    /// <summary>
    /// Last step of showing the top-parties board. It runs on the UI thread, replaces or updates
    /// the board already on air, advances the choice paging and restarts the program cycle timer.
    /// </summary>
    private void showTckTtlPartyCont(PlaylistItem objTckItem) {
      // When called from another thread, the method re-posts itself to the form's thread and
      // returns, because it works with controls.
      if(this.InvokeRequired) {
        this.BeginInvoke((MethodInvoker)delegate () {
          showTckTtlPartyCont(objTckItem);
        });
        return;
      }
      if(objTckItem != null) {
        bool bPreview = objTckItem.scene.isPreview;

        if(Globals.DebugLog) {
          ErrorLog.LogDebug(String.Format("ShowTckTtlPartyCont: Start - [{0}:{1}] Preview={2} Cancel={3}",
                                                   objTckItem.scene.ID, objTckItem.scene.name,
                                                   bPreview, objTckItem.scene.cancel));
        }
        // The pending slot is cleared before the cancel check, so a later hide does not flag an
        // item that has already finished.
        if(!bPreview) {
          m_objTckTtlPartyCurAsyncItem = null;
        } else {
          m_objTckTtlPartyCurPvwAsyncItem = null;
        }
        // A hide arrived while the item was cueing, so the cue is rolled back instead of shown.
        if(objTckItem.scene.cancel) {
          cancelCueTckTtlPartyItem(objTckItem);
          return;
        }

        RadButton objBtn = bPreview ? BtnTckTtlPartyClear : BtnTckTtlPartyShow;

        // For program, the ticker background is shown first when auto-show is on and no background
        // is on air (its Show button has no Tag).
        if(!bPreview &&
           Globals.TckBkgAutoShow &&
           (BtnTckBkgShow.Tag == null)) {
          BtnTckBkgShow_Click(null, null);
        }
        // bTrans becomes true when the on-air board must be hidden before the new one is shown, as
        // decided by hideOutputItemIfNotUseUpdate from the UseUpdate check box. It is then passed
        // on as the transition flag.
        bool bTrans = false;
        PlaylistItem objOnAirItem = (objBtn.Tag as PlaylistItem);
        if(objOnAirItem != null) {
          bTrans = hideOutputItemIfNotUseUpdate(objBtn, bPreview,
                                                objOnAirItem, objTckItem,
                                                ChkTckTtlPartyUseUpdate);
          if(bTrans) {
            WebCG objCG = getCGMgr(objOnAirItem.scene.outputType, objOnAirItem.scene.isPreview);
            if(objCG == null) {
              return;
            }
            objCG.HideBoard(objOnAirItem.scene, bPreview, true, false);
            // For the XPression scene format the old board is hidden here, but the new board is
            // shown without the transition flag.
            if(Globals.IsSceneFmtXPression) {
              bTrans = false;
            }
          }
        }
        showOutputItem(objBtn, objTckItem.scene, null, bPreview, bTrans);

        // Advances to the next page of parties for the next cycle. The return value, which says
        // whether the pages wrapped, is not used here.
        updateTckTtlPartyChoiceIndex(objTckItem.scene);

        // The timer interval is taken from the spin control in seconds: a value of 7.5 gives 7500
        // ms. It is also saved to Globals.TckTtlPartyTimer.
        if(!bPreview) {
          Globals.TckTtlPartyTimer = (double)UpdTckTtlPartyTimer.Value;
          TmrTckTtlPartyTimer.Interval = (int)(Globals.TckTtlPartyTimer * 1000.0);
          TmrTckTtlPartyTimer.Start();
        }
        
        if(Globals.DebugLog) {
          ErrorLog.LogDebug(String.Format("ShowTckTtlPartyCont: Done - [{0}:{1}] Preview={2} Cancel={3}",
                                                   objTckItem.scene.ID, objTckItem.scene.name,
                                                   objTckItem.scene.isPreview, objTckItem.scene.cancel));
        }
      }
    }

    /// <summary>
    /// Takes the top-parties board off the given output. A cue that is still pending and the board
    /// on air are both flagged as cancelled, so any step still in flight stops at its next cancel
    /// check.
    /// </summary>
    private void hideTckTtlParty(bool bPreview) {
      if(Globals.DebugLog) {
        PlaylistItem objTckItem = bPreview ? m_objTckTtlPartyCurPvwAsyncItem : m_objTckTtlPartyCurAsyncItem;
        if(objTckItem != null) {
          ErrorLog.LogDebug(String.Format("HideTckTtlParty: Start - Cue Item [{0}:{1}] Preview={2} Cancel={3}",
                                                   objTckItem.ID, objTckItem.scene.name,
                                                   objTckItem.scene.isPreview, objTckItem.scene.cancel));
        }
        RadButton objDbgBtn = bPreview ? BtnTckTtlPartyClear : BtnTckTtlPartyShow;
        if(objDbgBtn.Tag != null) {
          PlaylistItem objItem = (objDbgBtn.Tag as PlaylistItem);
          ErrorLog.LogDebug(String.Format("HideTckTtlParty: Start - OnAir Item [{0}:{1}] Preview={2} Cancel={3}",
                                                   objItem.ID, objItem.scene.name,
                                                   objItem.scene.isPreview, objItem.scene.cancel));
        } else if(objTckItem == null) {
          ErrorLog.LogDebug("HideTckTtlParty: Start");
        }
      }
      // Only program owns the cycle timer and the stored play info, so only program stops the
      // timer here and drops the play info below.
      if(!bPreview) {
        TmrTckTtlPartyTimer.Stop();
        if(m_objTckTtlPartyCurAsyncItem != null) {
          m_objTckTtlPartyCurAsyncItem.scene.cancel = true;
          m_objTckTtlPartyCurAsyncItem = null;
        }
      } else {
        if(m_objTckTtlPartyCurPvwAsyncItem != null) {
          m_objTckTtlPartyCurPvwAsyncItem.scene.cancel = true;
          m_objTckTtlPartyCurPvwAsyncItem = null;
        }
      }
      RadButton objBtn = bPreview ? BtnTckTtlPartyClear : BtnTckTtlPartyShow;
      if(objBtn.Tag != null) {
        (objBtn.Tag as PlaylistItem).scene.cancel = true;
      }
      hideOutputItem(objBtn, bPreview);
      // Dropping the play info makes the next program show start a fresh PlayoutInfo, with paging
      // from the first choice.
      if(!bPreview) {
        m_objTckTtlPartyPlayInfo = null;
      }
      if(Globals.DebugLog) {
        ErrorLog.LogDebug("HideTckTtlParty: Done");
      }
    }

    /// <summary>
    /// Hides the given board on the program output through its CG manager, but only when no
    /// top-parties board is currently on air on the Show button.
    /// </summary>
    private void hideTckTtlPartyDelayed(PlaylistItem objItem) {
      if(BtnTckTtlPartyShow.Tag == null) {
        OutputSceneType eOutType = OutputSceneType.TckTtlParty;
        WebCG objCG = getCGMgr(eOutType, false);
        if(objCG == null) {
          return;
        }
        // The board is hidden only when AddBoardToDict returns true.
        if(objCG.AddBoardToDict(eOutType, objItem.scene, false, true)) {
          objCG.HideBoard(objItem.scene, false, false, false);
        }
      }
    }

    /// <summary>
    /// Fills the scene tags for a top-parties board and pushes the party results into them. Returns
    /// false only when no scene tags could be made. Boards that are not party type are accepted
    /// without a data update.
    /// </summary>
    private bool refreshTckTtlPartyData(Board objBoard, bool bPreview) {
      BLCgSceneAutoData objSceneTags = fillSceneTags(objBoard, bPreview, true);
      if(objSceneTags == null) {
        return (false);
      }

      List<Caption> lstCaptions = getCaptionsListFromBoard(objBoard);
      if(Board.IsTypeParty(objBoard)) {
        BLCgSceneParty objSceneParty = (BLCgSceneParty)objSceneTags;

        ContestPlaylist objContestPlaylist = null;
        EventInfo objEvent = null;
        // The data source follows the radio buttons: a contest playlist, an event, or neither.
        if(RdoTckTtlPartyPlaylist.IsChecked) {
          objContestPlaylist = getCboContestPlaylist(CboTckTtlPartyPlaylist);
        } else if(RdoTckTtlPartyEvent.IsChecked) {
          objEvent = getCboEvent(CboTckTtlPartyEvent);
        }

        // Program reuses its stored PlayoutInfo so that ChoiceIndex carries on from page to page.
        // The info is dropped when isPlsPlayoutInfoSame reports that the board, playlist, event or
        // choice limit no longer match what it was built for.
        PlayoutInfo objUpdPlayInfo = null;
        if(!bPreview &&
           (m_objTckTtlPartyPlayInfo != null)) {
          objUpdPlayInfo = m_objTckTtlPartyPlayInfo;

          if(objUpdPlayInfo != null) {
            PlaylistItem objTckTtlItem = new PlaylistItem() {
              scene = objBoard,
              contestPlaylist = objContestPlaylist,
              eventID = (objEvent != null) ? objEvent.ID : 0,
              maxChoiceCount = Globals.GetMaxChoiceCount(Globals.TckTtlPartyShowPartiesType, Globals.TckTtlPartyShowMaxParty),
            };
            if(!isPlsPlayoutInfoSame(objTckTtlItem, objUpdPlayInfo)) {
              objUpdPlayInfo = null;
            }
          }
        }

        // A fresh PlayoutInfo starts with the stored contest and party lists and a zero
        // ChoiceIndex.
        if(objUpdPlayInfo == null) {
          objUpdPlayInfo = new PlayoutInfo() {
            Event = objEvent,
            ContestPlaylist = objContestPlaylist,
            Contests = m_lstTckTtlPartyContest,
            Parties = m_lstTckTtlPartyParties
          };
        }
        objUpdPlayInfo.Board = objBoard;
        objUpdPlayInfo.ResSortType = objBoard.resultsSortType;
        objUpdPlayInfo.MaxChoiceCount = Globals.GetMaxChoiceCount(Globals.TckTtlPartyShowPartiesType, Globals.TckTtlPartyShowMaxParty);
        // The number of party slots in the scene is the highest tag index plus one: a
        // MaxPartyTagIndex of 3 gives 4 parties per page.
        objUpdPlayInfo.MaxPartyTags = (objSceneParty.MaxPartyTagIndex + 1);
        // Preview never stores its info, so a preview refresh does not disturb the program paging.
        if(!bPreview) {
          m_objTckTtlPartyPlayInfo = objUpdPlayInfo;
        }

        objSceneParty.UpdateSceneData(objUpdPlayInfo, lstCaptions);
      }
      return (true);
    }

    /// <summary>
    /// Rolls back a cue that was cancelled or failed. The scene's state flags are cleared, the
    /// program LED and Show button are restored, and cancelCuedBoard is told whether this was a
    /// plain cancel (true) or an error (false).
    /// </summary>
    private void cancelCueTckTtlPartyItem(PlaylistItem objTckItem, bool bFromError = false) {
      if(Globals.DebugLog) {
        ErrorLog.LogDebug(String.Format("Cue TckTtlParty Item [{0}:{1}] Preview={2} - {3}",
                                                 objTckItem.scene.ID, objTckItem.scene.name,
                                                 objTckItem.scene.isPreview,
                                                 (bFromError ? "failed" : "cancelled")));
      }
      objTckItem.scene.onair = false;
      objTckItem.scene.cued = false;
      objTckItem.scene.cueing = false;
      // For program, the LED goes back to OnAir when the board on the Show button still reports
      // on-air status, and to None otherwise.
      if(!objTckItem.scene.isPreview) {
        PlayStatus ePlayStatus = PlayStatus.None;
        if(BtnTckTtlPartyShow.Tag != null) {
          PlaylistItem objOnAirItem = (BtnTckTtlPartyShow.Tag as PlaylistItem);
          PlayStatus eStatus = getStatusCodeFromBoard(objOnAirItem.scene);
          if(isStatusOnAir(eStatus)) {
            ePlayStatus = PlayStatus.OnAir;
          }
        }
        setLEDState(objTckItem.scene.outputType, ePlayStatus);
        enableTckTtlPartyShowBtn();
      }
      cancelCuedBoard(objTckItem, !bFromError);
    }

    /// <summary>
    /// Re-enables the Show button, marshalling itself to the UI thread when needed.
    /// </summary>
    private void enableTckTtlPartyShowBtn() {
      if(this.InvokeRequired) {
        this.BeginInvoke((MethodInvoker)delegate () {
          enableTckTtlPartyShowBtn();
        });
        return;
      }
      BtnTckTtlPartyShow.Enabled = true;
    }

    /// <summary>
    /// Cue step for a top-parties item. It refreshes the scene data, marks the scene cued, sets the
    /// LED and posts the ShowTckTtlPartyCont command. Any failure, such as a null item or scene, no
    /// scene tags, or a failed refresh, posts a cancel command with the error flag set.
    /// </summary>
    private bool cueTckTtlParty(PlaylistItem objTckItem) {
      if((objTckItem != null) && (objTckItem.scene != null)) {
        if(objTckItem.scene.cancel) {
          cancelCueTckTtlPartyItem(objTckItem);
          return (false);
        }
        if(refreshTckTtlPartyData(objTckItem.scene, objTckItem.scene.isPreview)) {
          // The cancel flag is checked again after the refresh, because a hide can arrive while
          // the data is being filled.
          if(objTckItem.scene.cancel) {
            cancelCueTckTtlPartyItem(objTckItem);
            return (false);
          }
          // Preview and program keep separate tag objects on the same board, so the one matching
          // the item's output is chosen.
          BLCgSceneAutoData objSceneTags = objTckItem.scene.isPreview ? objTckItem.scene.PvwSceneTag : objTckItem.scene.SceneTag;
          if(objSceneTags != null) {
            if(Globals.DebugLog) {
              ErrorLog.LogDebug(String.Format("Cue TckTtlParty Item [{0}] Preview={1}",
                                                       objTckItem.scene.name, objTckItem.scene.isPreview));
            }
            objSceneTags.IsCued = true;

            setBoardCued(objTckItem.scene, PlayStatus.Cued);

            if(!objTckItem.scene.isPreview) {
              PlayStatus ePlayStatus = PlayStatus.Cued;
              if(BtnTckTtlPartyShow.Tag != null) {
                PlaylistItem objOnAirItem = (BtnTckTtlPartyShow.Tag as PlaylistItem);
                PlayStatus eStatus = getStatusCodeFromBoard(objOnAirItem.scene);
                if(isStatusOnAir(eStatus)) {
                  ePlayStatus = PlayStatus.CuedAndOnAir;
                }
              }
              setLEDState(objTckItem.scene.outputType, ePlayStatus);
            }

            Globals.XPrCmdEng.SendXPrCmd(XPrCmdType.ShowTckTtlPartyCont, new object[] {
              objTckItem
            });
            return (true);
          }
        }
      }
      Globals.XPr3CmdEng.SendXPrCmd(XPrCmdType.CancelCueTckTtlPartyItem, new object[] {
        objTckItem,
        true
      });
      return (false);
    }

    /// <summary>
    /// Moves the top-parties page forward by one page of choices. Returns false when the index
    /// wraps to 0 and bLoop is false. It also returns false when there is no program play info.
    /// </summary>
    private bool updateTckTtlPartyChoiceIndex(Board objBoard, bool bLoop = false) {
      if(m_objTckTtlPartyPlayInfo == null) {
        return (false);
      }
      bool bMoreData = true;
      bool bTypeParty = Board.IsTypeParty(objBoard);
      int nMaxChoiceCnt = 0;
      // The total to page through is the stored party or candidate list count. When the list is
      // null it falls back to the scene's slot count.
      if(bTypeParty) {
        nMaxChoiceCnt = ((m_objTckTtlPartyPlayInfo.Parties != null) ? m_objTckTtlPartyPlayInfo.Parties.Count : m_objTckTtlPartyPlayInfo.MaxPartyTags);
      } else {
        nMaxChoiceCnt = ((m_objTckTtlPartyPlayInfo.Candidates != null) ? m_objTckTtlPartyPlayInfo.Candidates.Count : objBoard.candidates);
      }
      m_objTckTtlPartyPlayInfo.MaxChoiceCount = Globals.GetMaxChoiceCount(Globals.TckTtlPartyShowPartiesType, Globals.TckTtlPartyShowMaxParty);
      int nChoiceCnt = (bTypeParty ? m_objTckTtlPartyPlayInfo.MaxPartyTags : objBoard.candidates);
      int nMaxChoiceLimit = getPlsSameItemChoiceLimit(m_objTckTtlPartyPlayInfo.MaxChoiceCount, nChoiceCnt, nMaxChoiceCnt);
      // Example: 4 slots per page and a limit of 10 from getPlsSameItemChoiceLimit move the index
      // 0, 4, 8, and then 12, which is at least 10, so it resets to 0.
      m_objTckTtlPartyPlayInfo.ChoiceIndex += nChoiceCnt;
      if(m_objTckTtlPartyPlayInfo.ChoiceIndex >= nMaxChoiceLimit) {
        m_objTckTtlPartyPlayInfo.ChoiceIndex = 0;
        if(!bLoop) {
          bMoreData = false;
        }
      }
      return (bMoreData);
    }
    #endregion

    #region Ticker Results
    /// <summary>
    /// First step of showing the results ticker board. It mirrors showTckTtlPartyAsync and also
    /// resets and enables the program Pause button.
    /// </summary>
    private bool showTckRdgResultsAsync(bool bPreview) {
      if(!bPreview) {
        TmrTckRdgResultsTimer.Stop();
      }
      if(bPreview && !Globals.EnablePreview) {
        return (false);
      }
      Board objBoard = getBoardFromCombo(CboTckRdgResultsScene, true, OutputSceneType.TckRdgResults);
      if(objBoard == null) {
        return (false);
      }
      objBoard.isPreview = bPreview;
      objBoard.resultsSortType = Globals.TckRdgResultsResultsSortType;

      PlaylistItem objTckItem = new PlaylistItem();
      objTckItem.scene = objBoard;

      if(!bPreview) {
        setTckRdgResultsPauseBtn(false);
        BtnTckRdgResultsPause.Enabled = true;
      }
      if(Globals.DebugLog) {
        ErrorLog.LogDebug(String.Format("ShowTckRdgResultsAsync: OnAir Item [{0}:{1}] Preview={2} Cancel={3}",
                                                 objTckItem.scene.ID, objTckItem.scene.name,
                                                 objTckItem.scene.isPreview, objTckItem.scene.cancel));
      }
      if(!bPreview) {
        m_objTckRdgResultsCurAsyncItem = objTckItem;
      } else {
        m_objTckRdgResultsCurPvwAsyncItem = objTckItem;
      }
      setBoardCued(objBoard, PlayStatus.Cueing);

      PlayStatus ePlayStatus = PlayStatus.Cueing;
      if(!bPreview) {
        PlaylistItem objOnAirItem = (PlaylistItem)BtnTckRdgResultsShow.Tag;
        if(objOnAirItem != null) {
          PlayStatus eStatus = getStatusCodeFromBoard(objOnAirItem.scene);
          if(isStatusOnAir(eStatus)) {
            ePlayStatus = PlayStatus.CueingAndOnAir;
          }
        }
        setLEDState(objBoard.outputType, ePlayStatus);
      }

      Globals.XPr3CmdEng.SendXPrCmd(XPrCmdType.CueTckRdgResultsItem, new object[] {
        objTckItem
      });
      return (true);
    }

    /// <summary>
    /// Last step of showing the results board. It mirrors showTckTtlPartyCont, except that choice
    /// paging is advanced only for area-type boards.
    /// </summary>
    private void showTckRdgResultsCont(PlaylistItem objTckItem) {
      if (this.InvokeRequired) {
        this.BeginInvoke((MethodInvoker)delegate () {
          showTckRdgResultsCont(objTckItem);
        });
        return;
      }
      if(objTckItem != null) {
        bool bPreview = objTckItem.scene.isPreview;

        if(Globals.DebugLog) {
          ErrorLog.LogDebug(String.Format("ShowTckRdgResultsCont: Start - [{0}:{1}] Preview={2} Cancel={3}",
                                                   objTckItem.scene.ID, objTckItem.scene.name,
                                                   bPreview, objTckItem.scene.cancel));
        }
        if(!bPreview) {
          m_objTckRdgResultsCurAsyncItem = null;
        } else {
          m_objTckRdgResultsCurPvwAsyncItem = null;
        }
        if(objTckItem.scene.cancel) {
          cancelCueTckRdgResultsItem(objTckItem);
          return;
        }

        RadButton objBtn = bPreview ? BtnTckRdgResultsClear : BtnTckRdgResultsShow;

        if(!bPreview &&
           Globals.TckBkgAutoShow &&
           (BtnTckBkgShow.Tag == null)) {
          BtnTckBkgShow_Click(null, null);
        }

        bool bTrans = false;
        PlaylistItem objOnAirItem = (objBtn.Tag as PlaylistItem);
        if(objOnAirItem != null) {
          bTrans = hideOutputItemIfNotUseUpdate(objBtn, bPreview,
                                                objOnAirItem, objTckItem,
                                                ChkTckRdgResultsUseUpdate);
          if(bTrans) {
            WebCG objCG = getCGMgr(objOnAirItem.scene.outputType, objOnAirItem.scene.isPreview);
            if(objCG == null) {
              return;
            }
            objCG.HideBoard(objOnAirItem.scene, bPreview, true, false);
            if(Globals.IsSceneFmtXPression) {
              bTrans = false;
            }
          }
        }
        showOutputItem(objBtn, objTckItem.scene, null, bPreview, bTrans);

        if(Board.IsTypeArea(objTckItem.scene)) {
          updateTckRdgResultsChoiceIndex(objTckItem.scene);
        }

        if(!bPreview) {
          Globals.TckRdgResultsTimer = (double)UpdTckRdgResultsTimer.Value;
          TmrTckRdgResultsTimer.Interval = (int)(Globals.TckRdgResultsTimer * 1000.0);
          TmrTckRdgResultsTimer.Start();
        }

        if(Globals.DebugLog) {
          ErrorLog.LogDebug(String.Format("ShowTckRdgResultsCont: Done - [{0}:{1}] Preview={2} Cancel={3}",
                                                   objTckItem.scene.ID, objTckItem.scene.name, 
                                                   objTckItem.scene.isPreview, objTckItem.scene.cancel));
        }
      }
    }

    /// <summary>
    /// Takes the results board off the given output. For program it also stops the timer, disables
    /// the Pause button, and drops the current contest and play info so the next show starts fresh.
    /// </summary>
    private void hideTckRdgResults(bool bPreview) {
      if(Globals.DebugLog) {
        PlaylistItem objTckItem = bPreview ? m_objTckRdgResultsCurPvwAsyncItem : m_objTckRdgResultsCurAsyncItem;
        if(objTckItem != null) {
          ErrorLog.LogDebug(String.Format("HideTckRdgResults: Start - Cue Item [{0}:{1}] Preview={2} Cancel={3}",
                                                   objTckItem.scene.ID, objTckItem.scene.name,
                                                   objTckItem.scene.isPreview, objTckItem.scene.cancel));
        }
        RadButton objDbgBtn = bPreview ? BtnTckRdgResultsClear : BtnTckRdgResultsShow;
        if(objDbgBtn.Tag != null) {
          PlaylistItem objItem = (objDbgBtn.Tag as PlaylistItem);
          ErrorLog.LogDebug(String.Format("HideTckRdgResults: Start - OnAir Item [{0}:{1}] Preview={2} Cancel={3}",
                                                   objItem.ID, objItem.scene.name,
                                                   objItem.scene.isPreview, objItem.scene.cancel));
        } else if(objTckItem == null) {
          ErrorLog.LogDebug("HideTckRdgResults: Start");
        }
      }
      if(!bPreview) {
        TmrTckRdgResultsTimer.Stop();
        setTckRdgResultsPauseBtn(false);
        BtnTckRdgResultsPause.Enabled = false;
        if(m_objTckRdgResultsCurAsyncItem != null) {
          m_objTckRdgResultsCurAsyncItem.scene.cancel = true;
          m_objTckRdgResultsCurAsyncItem = null;
        }
      } else {
        if(m_objTckRdgResultsCurPvwAsyncItem != null) {
          m_objTckRdgResultsCurPvwAsyncItem.scene.cancel = true;
          m_objTckRdgResultsCurPvwAsyncItem = null;
        }
      }
      RadButton objBtn = bPreview ? BtnTckRdgResultsClear : BtnTckRdgResultsShow;
      if(objBtn.Tag != null) {
        (objBtn.Tag as PlaylistItem).scene.cancel = true;
      }
      hideOutputItem(objBtn, bPreview);
      if(!bPreview) {
        m_objTckRdgResultsCurContest = null;
        m_objTckRdgResultsPlayInfo = null;
      }
      if(Globals.DebugLog) {
        ErrorLog.LogDebug("HideTckRdgResults: Done");
      }
    }

    /// <summary>
    /// Hides the given board on the program results output, but only when nothing is on air on its
    /// Show button.
    /// </summary>
    private void hideTckRdgResultsDelayed(PlaylistItem objItem) {
      if(BtnTckRdgResultsShow.Tag == null) {
        OutputSceneType eOutType = OutputSceneType.TckRdgResults;
        WebCG objCG = getCGMgr(eOutType, false);
        if(objCG == null) {
          return;
        }
        if(objCG.AddBoardToDict(eOutType, objItem.scene, false, true)) {
          objCG.HideBoard(objItem.scene, false, false, false);
        }
      }
    }

    /// <summary>
    /// Fills the scene tags for a results board and pushes the selected contest's data into them.
    /// Returns false only when no scene tags could be made.
    /// </summary>
    private bool refreshTckRdgResultsData(Board objBoard, bool bPreview) {
      BLCgSceneAutoData objSceneTags = fillSceneTags(objBoard, bPreview, true);
      if(objSceneTags == null) {
        return (false);
      }

      List<Caption> lstCaptions = getCaptionsListFromBoard(objBoard);
      if(Board.IsTypeArea(objBoard)) {
        BLCgSceneDistrict objSceneDistrict = (BLCgSceneDistrict)objSceneTags;

        ContestInfo objContest = getCboContest(CboTckRdgResultsContest);
        if(Globals.DebugLog) {
          ErrorLog.LogDebug("RefreshTckRdgResultsData: Contest='" + ContestInfo.MakeDisplayName(objContest, false, true, false) + "'");
        }

        // As for the parties board, program reuses its stored PlayoutInfo when
        // isPlsPlayoutInfoSame accepts it, so candidate paging continues across refreshes.
        PlayoutInfo objUpdPlayInfo = null;
        if(!bPreview &&
           (m_objTckRdgResultsPlayInfo != null)) {
          objUpdPlayInfo = m_objTckRdgResultsPlayInfo;

          if(objUpdPlayInfo != null) {
            PlaylistItem objTckRdgItem = new PlaylistItem() {
              scene = objBoard, contest = objContest,
              maxChoiceCount = Globals.GetMaxChoiceCount(Globals.TckRdgResultsCandsShowType, Globals.TckRdgResultsCandsShowMaxCand)
            };
            if(!isPlsPlayoutInfoSame(objTckRdgItem, objUpdPlayInfo)) {
              objUpdPlayInfo = null;
            }
          }
        }

        if(objUpdPlayInfo == null) {
          objUpdPlayInfo = new PlayoutInfo() {
            Contest = objContest
          };
        }
        objUpdPlayInfo.Board = objBoard;
        objUpdPlayInfo.ResSortType = objBoard.resultsSortType;
        if(!bPreview) {
          m_objTckRdgResultsCurContest = objContest;
          // Updated is set only when the reused info is already past the first page (ChoiceIndex
          // greater than 0).
          objUpdPlayInfo.Updated = (objUpdPlayInfo.ChoiceIndex > 0);
          objUpdPlayInfo.MaxChoiceCount = Globals.GetMaxChoiceCount(Globals.TckRdgResultsCandsShowType, Globals.TckRdgResultsCandsShowMaxCand);
          // MaxChoiceIndex is the last valid index below MaxChoiceLimit: a limit of 6 gives 5.
          objUpdPlayInfo.MaxChoiceIndex = (objUpdPlayInfo.MaxChoiceLimit - 1);
          m_objTckRdgResultsPlayInfo = objUpdPlayInfo;
        }

        objSceneDistrict.UpdateSceneData(objUpdPlayInfo, lstCaptions);
      } else {
        // A board that is not area type gets no results data. Its scene tag is cleared and, for
        // program, the current contest as well.
        if(!bPreview) {
          m_objTckRdgResultsCurContest = null;
        }
        objBoard.SceneTag = null;
        objBoard = null;
      }
      return (true);
    }
    #endregion
  }
}
