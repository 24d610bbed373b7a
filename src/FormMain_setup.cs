/*
 * Builds and refreshes the main form's operator layout from the Globals settings. It decides which
 * rundown, scenes and ticker tabs appear, where the ticker group boxes stack, which numeric-keypad
 * hotkeys they get, the timer values and whether drop-downs accept typing. It also maps buttons
 * and scene types to on-air LED picture boxes, tab icons and web CG managers. Each output's play
 * status is kept only as its LED picture box's BackColor: setLEDState writes it, and
 * getLEDStatusCode decodes it through getStatusCodeFromLED. setupAllTabs keeps a first-call copy
 * of the designer pages in m_lstTabs and rebuilds TabsMain on every later call.
 */
using System.Windows.Forms;
using ElectionsPlayer.Properties;
using Telerik.WinControls;
using Telerik.WinControls.UI;
using Telerik.WinControls.UI.Docking;

namespace ElectionsPlayer;

public partial class FormMain : RadForm
{
    /// <summary>
    /// Rebuilds the tab strip from the visibility settings. With bInit false it reselects the page
    /// that was selected before the rebuild, matched by name. With bInit true, or when that name is
    /// no longer present, it selects the first page.
    /// </summary>
    private void setupAllTabs(bool bInit)
    {
        // The pages are about to be cleared, so the full designer set is copied into m_lstTabs
        // once. Later calls find the list non-empty and keep that first copy.
        if (m_lstTabs.Count < 1)
        {
            for (var intPage = 0; intPage < TabsMain.Pages.Count; intPage++)
            {
                m_lstTabs.Add(TabsMain.Pages[intPage]);
            }
        }
        // The selected name is captured before Pages.Clear so the same tab can be found again
        // after the pages are re-added.
        var selName = (TabsMain.SelectedPage != null) ? TabsMain.SelectedPage.Name : "";
        TabsMain.Pages.Clear();
        RadPageViewPage page = null;
        var intTabIndex = 0;
        // labShow and labClear are indexed in the same ticker order as ders, btnShows, btnClears,
        // types and shows below, so one index i refers to the same ticker in every array.
        var labShow = new[] { LblTckBugShow, LblTckBkgShow, LblTckTtlPartyShow, LblTckRdgResultsShow, LblTckBrkNewsShow, LblTckNewsShow, LblTckUtlPartyShow, LblTckSponsorShow, LblTckWidgetShow, LblTckTimerShow };
        var labClear = new[] { LblTckBugClear, LblTckBkgClear, LblTckTtlPartyClear, LblTckRdgResultsClear, LblTckBrkNewsClear, LblTckNewsClear, LblTckUtlPartyClear, LblTckSponsorClear, LblTckWidgetClear, LblTckTimerClear };
        if (Globals.TabRdn1Visible)
        {
            page = getTabPage("TbpgRundown1");
            page.Text = Globals.TabRdn1TabLabel;
            // The F-key tooltip counts only tabs that are actually added. For example, if rundown
            // 1 is hidden, rundown 2 gets "F1".
            intTabIndex = intTabIndex + 1;
            page.ToolTipText = "F" + intTabIndex.ToString();
            TabsMain.Pages.Add(page);
            // Indices 0 to 3 stand for rundowns 1 to 4, and the grid setup runs only for rundown
            // tabs that are shown.
            setupPlsTab(0);
            setupPlsGridLayout(0);
            setupPlsGridRowHeight(0);
        }
        if (Globals.TabRdn2Visible)
        {
            page = getTabPage("TbpgRundown2");
            page.Text = Globals.TabRdn2TabLabel;
            intTabIndex = intTabIndex + 1;
            page.ToolTipText = "F" + intTabIndex.ToString();
            TabsMain.Pages.Add(page);
            setupPlsTab(1);
            setupPlsGridLayout(1);
            setupPlsGridRowHeight(1);
        }
        if (Globals.TabRdn3Visible)
        {
            page = getTabPage("TbpgRundown3");
            page.Text = Globals.TabRdn3TabLabel;
            intTabIndex = intTabIndex + 1;
            page.ToolTipText = "F" + intTabIndex.ToString();
            TabsMain.Pages.Add(page);
            setupPlsTab(2);
            setupPlsGridLayout(2);
            setupPlsGridRowHeight(2);
        }

        if (Globals.TabRdn4Visible)
        {
            page = getTabPage("TbpgRundown4");
            page.Text = Globals.TabRdn4TabLabel;
            intTabIndex = intTabIndex + 1;
            page.ToolTipText = "F" + intTabIndex.ToString();
            TabsMain.Pages.Add(page);
            setupPlsTab(3);
            setupPlsGridLayout(3);
            setupPlsGridRowHeight(3);
        }
        // The scenes tab needs no grid setup, only its label and F-key tooltip.
        if (Globals.TabScnVisible)
        {
            page = getTabPage("TbpgScenes");
            page.Text = Globals.TabScnTabLabel;
            intTabIndex = intTabIndex + 1;
            page.ToolTipText = "F" + intTabIndex.ToString();
            TabsMain.Pages.Add(page);
        }
        if (Globals.TabTckVisible)
        {
            page = getTabPage("TbpgTickers");
            page.Text = Globals.TabTckTabLabel;
            intTabIndex = intTabIndex + 1;
            page.ToolTipText = "F" + intTabIndex.ToString();
            TabsMain.Pages.Add(page);

            GrpTckBug.Visible = Globals.TabTckBugVisible && Globals.TabTckVisible;
            GrpTckBackground.Visible = Globals.TabTckBackgroundVisible && Globals.TabTckVisible;
            GrpTckTtlParty.Visible = Globals.TabTckTtlPartyVisible && Globals.TabTckVisible;
            GrpTckRdgResults.Visible = Globals.TabTckRdgResultsVisible && Globals.TabTckVisible;
            GrpTckUtlParty.Visible = Globals.TabTckUtlPartyVisible && Globals.TabTckVisible;
            GrpTckSponsor.Visible = Globals.TabTckSponsorVisible && Globals.TabTckVisible;
            GrpTckTimer.Visible = Globals.TabTckTimerVisible && Globals.TabTckVisible;
            GrpTckBrkNews.Visible = Globals.TabTckBrkNewsVisible && Globals.TabTckVisible;
            GrpTckNews.Visible = Globals.TabTckNewsVisible && Globals.TabTckVisible;
            // The widget group is always hidden here, whatever TabTckWidgetVisible says.
            GrpTckWidget.Visible = false;

            GrpTckBug.Text = Globals.TckBugGrpLabel;
            GrpTckBackground.Text = Globals.TckBackgroundGrpLabel;
            GrpTckTtlParty.Text = Globals.TckTtlPartyGrpLabel;
            GrpTckRdgResults.Text = Globals.TckRdgResultsGrpLabel;
            GrpTckBrkNews.Text = Globals.TckBrkNewsGrpLabel;
            GrpTckNews.Text = Globals.TckNewsGrpLabel;
            GrpTckUtlParty.Text = Globals.TckUtlPartyGrpLabel;
            GrpTckSponsor.Text = Globals.TckSponsorGrpLabel;
            GrpTckWidget.Text = Globals.TckWidgetGrpLabel;
            GrpTckTimer.Text = Globals.TckTimerGrpLabel;

            // y is the top, in pixels, of the first ticker group slot. intMargin is the gap added
            // below each placed group.
            var y = 94;
            var intMargin = 5;
            var key = Keys.NumPad1;
            var ders = new RadGroupBox[]{ GrpTckBug, GrpTckBackground, GrpTckTtlParty, GrpTckRdgResults, GrpTckBrkNews, GrpTckNews, GrpTckUtlParty, GrpTckSponsor, GrpTckWidget, GrpTckTimer };
            var intPos = new[] { Globals.GrpPosTckBug, Globals.GrpPosTckBackground, Globals.GrpPosTckTtlParty, Globals.GrpPosTckRdgResults, Globals.GrpPosTckBrkNews, Globals.GrpPosTckNews, Globals.GrpPosTckUtlParty, Globals.GrpPosTckSponsor, Globals.GrpPosTckWidget, Globals.GrpPosTckTimer };
            var shows = new[] { Globals.TabTckBugVisible, Globals.TabTckBackgroundVisible, Globals.TabTckTtlPartyVisible, Globals.TabTckRdgResultsVisible, Globals.TabTckBrkNewsVisible, Globals.TabTckNewsVisible, Globals.TabTckUtlPartyVisible, Globals.TabTckSponsorVisible, Globals.TabTckWidgetVisible, Globals.TabTckTimerVisible };
            var btnShows = new[] { BtnTckBugShow, BtnTckBkgShow, BtnTckTtlPartyShow, BtnTckRdgResultsShow, BtnTckBrkNewsShow, BtnTckNewsShow, BtnTckUtlPartyShow, BtnTckSponsorShow, BtnTckWidgetShow, BtnTckTimerShow};
            var btnClears = new[] { BtnTckBugClear, BtnTckBkgClear, BtnTckTtlPartyClear, BtnTckRdgResultsClear, BtnTckBrkNewsClear, BtnTckNewsClear, BtnTckUtlPartyClear, BtnTckSponsorClear, BtnTckWidgetClear, BtnTckTimerClear};
            var types = new[] { OutputSceneType.TckBug, OutputSceneType.TckBackground, OutputSceneType.TckTtlParty, OutputSceneType.TckRdgResults, OutputSceneType.TckBrkNews, OutputSceneType.TckNews, OutputSceneType.TckUtlParty, OutputSceneType.TckSponsor, OutputSceneType.TckWidget, OutputSceneType.TckTimer };
            // The hotkey map is cleared and refilled on every rebuild so that keys follow the
            // current group order.
            m_dctTckSceneTypeHotKeys.Clear();
            var intOnPanels = 0;
            // The smallest group height becomes the spacer for a position slot that no visible
            // group claims.
            var intRowHeight = ders[0].Height;
            for (var i = 1; i < ders.Length; i++)
            {
                if (ders[i].Height < intRowHeight)
                {
                    intRowHeight = ders[i].Height;
                }
            }
            // Walks position slots 1 to 10 and places the first visible group, in array order,
            // whose configured position equals the slot. A second group with the same position, or
            // a group with a position outside 1 to 10, is never placed and keeps its existing Top.
            for (var intSeq = 1; intSeq <= ders.Length; intSeq++)
            {
                var bFound = false;
                for (var i = 0; i < ders.Length; i++)
                {
                    if (shows[i] && intPos[i] == intSeq)
                    {
                        bFound = true;
                        intOnPanels++;
                        // Groups stack downwards. For example, a 60-pixel group at y 94 moves the
                        // next slot to 94 + 60 + 5 = 159.
                        ders[i].Top = y;
                        // TabIndex is slot × 10, so keyboard tab order follows slot order.
                        ders[i].TabIndex = intSeq * 10;
                        y += ders[i].Height + intMargin;
                        // The Keys values NumPad1 to NumPad9 are consecutive, so the n-th placed
                        // group gets NumPad n. The first group gets NumPad1 and the eighth gets
                        // NumPad8. From the ninth group on, key is not recalculated and keeps its
                        // previous value.
                        if (intOnPanels < 9)
                        {
                            key = (Keys)(Keys.NumPad1 + (intOnPanels-1));
                        }
                        var strKey = key.ToString();
                        labShow[i].Text = strKey;
                        labShow[i].Refresh();
                        // Centres the label under its button. For example, an 80-pixel button at
                        // Left 10 with a 40-pixel label gives 10 + (80 − 40) / 2 = 30.
                        labShow[i].Left = btnShows[i].Left + (btnShows[i].Width - labShow[i].Width) / 2;
                        // The clear label shows the same key with a "Ctrl-" prefix, for instance
                        // "Ctrl-NumPad1".
                        strKey = "Ctrl-" + strKey;
                        labClear[i].Text = strKey;
                        labClear[i].Refresh();
                        labClear[i].Left = btnClears[i].Left + (btnClears[i].Width - labClear[i].Width) / 2;
                        // The ninth and later placed groups still get their position and labels
                        // but no entry in the hotkey map. This break leaves only the inner loop,
                        // so later slots are still laid out.
                        if (intOnPanels >= 9)
                        {
                            break;
                        }
                        // Dictionary.Add throws on a repeated key. Each of the first eight
                        // placements has a different intOnPanels, so each gets a distinct NumPad
                        // key.
                        m_dctTckSceneTypeHotKeys.Add(key, types[i]);
                        break;
                    }
                }
                if (!bFound)
                {
                    // An empty slot adds the smallest group height without the margin, leaving a
                    // visible gap where that position would be.
                    y += intRowHeight;
                }
            }
        }
        // These take and clear hotkey labels simply follow the global ShowHotkeyLabels switch.
        var labs = new[] { LblClearAll, LblBkgTake, LblBkgClear, LblScnTake, LblScnClear,
                              LblPls1Take, LblPls1Clear, LblPls2Take, LblPls2Clear, LblPls3Take, LblPls3Clear, LblPls4Take, LblPls4Clear,
                              LblTckShowAll, LblTckClearAll, };
        foreach (var lab in labs)
        {
            lab.Visible = Globals.ShowHotkeyLabels;
        }
        var labCues = new[] { LblPls1Cue, LblPls2Cue, LblPls3Cue, LblPls4Cue };
        var cueCues = new[] { Globals.Rdn1CueBeforeTake, Globals.Rdn2CueBeforeTake, Globals.Rdn3CueBeforeTake, Globals.Rdn4CueBeforeTake };
        for (var i = 0; i < labCues.Length; i++)
        {
            // A rundown's cue label is shown only when hotkey labels are on and that rundown cues
            // before take.
            labCues[i].Visible = Globals.ShowHotkeyLabels && cueCues[i];
        }
        // Ticker show and clear labels are touched only when the ticker tab exists. Otherwise they
        // keep whatever visibility they had.
        if (Globals.TabTckVisible)
        {
            for (var i = 0; i < labShow.Length; i++)
            {
                labShow[i].Visible = Globals.ShowHotkeyLabels;
            }
            for (var i = 0; i < labClear.Length; i++)
            {
                labClear[i].Visible = Globals.ShowHotkeyLabels;
            }
        }
        // With no visible tabs at all, nothing is selected, because indexing Pages[0] would fail
        // on an empty collection.
        if (TabsMain.Pages.Count > 0)
        {
            var intSelectedTabIndex = 0;
            if (!bInit)
            {
                for (var i = 0; i < TabsMain.Pages.Count; i++)
                {
                    if (TabsMain.Pages[i].Name == selName)
                    {
                        intSelectedTabIndex = i;
                        break;
                    }
                }
            }
            TabsMain.SelectedPage = TabsMain.Pages[intSelectedTabIndex];
        }
    }

    /// <summary>
    /// Pushes each stored timer and auto-update interval into its matching up-down control. bInit
    /// is passed through to setUpdTimerValue unchanged.
    /// </summary>
    private void setupTimers(bool bInit = false)
    {
        setUpdTimerValue(UpdScnAllContestTimer,  Globals.ScnAllContestTimer, bInit);
        setUpdTimerValue(UpdScnAutoUpdate,       Globals.ScnAutoUpdateTimer, bInit);
        setUpdTimerValue(UpdTckTtlPartyTimer,    Globals.TckTtlPartyTimer, bInit);
        setUpdTimerValue(UpdTckRdgResultsTimer,  Globals.TckRdgResultsTimer, bInit);
        setUpdTimerValue(UpdTckUtlPartyTimer,    Globals.TckUtlPartyTimer, bInit);
        setUpdTimerValue(UpdTckBrkNewsTimer,     Globals.TckBrkNewsTimer, bInit);
        setUpdTimerValue(UpdTckNewsTimer,        Globals.TckNewsTimer, bInit);
        setUpdTimerValue(UpdPls1AutoUpdList,     Globals.Rdn1AutoUpdList, bInit);
        setUpdTimerValue(UpdPls2AutoUpdList,     Globals.Rdn2AutoUpdList, bInit);
        setUpdTimerValue(UpdPls3AutoUpdList,     Globals.Rdn3AutoUpdList, bInit);
        setUpdTimerValue(UpdPls4AutoUpdList,     Globals.Rdn4AutoUpdList, bInit);
        setUpdTimerValue(UpdPls1Timer,           Globals.Rdn1Timer, bInit);
        setUpdTimerValue(UpdPls2Timer,           Globals.Rdn2Timer, bInit);
        setUpdTimerValue(UpdPls3Timer,           Globals.Rdn3Timer, bInit);
        setUpdTimerValue(UpdPls4Timer,           Globals.Rdn4Timer, bInit);
    }

    /// <summary>
    /// With DDListsAllowKeyEntry set, the rundown, scene and ticker-results combos use DropDown,
    /// which lets the operator type into them. Otherwise they use DropDownList, which allows
    /// picking from the list only. Focus cues are turned off for the editable style and on for the
    /// list-only style.
    /// </summary>
    private void setupDDListsAllowKeyEntry()
    {
        // Four rundowns, so m_acboPlsBin and m_acboPlsListID are read at indices 0 to 3.
        for (var i = 0; i < 4; i++)
        {
            if (Globals.DDListsAllowKeyEntry)
            {
                m_acboPlsBin[i].DropDownStyle = RadDropDownStyle.DropDown;
                m_acboPlsListID[i].DropDownStyle = RadDropDownStyle.DropDown;
                m_acboPlsBin[i].AllowShowFocusCues = false;
                m_acboPlsListID[i].AllowShowFocusCues = false;
            }
            else
            {
                m_acboPlsBin[i].DropDownStyle = RadDropDownStyle.DropDownList;
                m_acboPlsListID[i].DropDownStyle = RadDropDownStyle.DropDownList;
                m_acboPlsBin[i].AllowShowFocusCues = true;
                m_acboPlsListID[i].AllowShowFocusCues = true;
            }
        }
        var lstCboTypes = new[] { CboScnPlaylist, CboScnEvent, CboScnContest, CboTckRdgResultsPlaylist, CboTckRdgResultsEvent, CboTckRdgResultsContest };
        foreach (var cboType in lstCboTypes)
        {
            if (Globals.DDListsAllowKeyEntry)
            {
                cboType.DropDownStyle = RadDropDownStyle.DropDown;
                cboType.AllowShowFocusCues = false;
            }
            else
            {
                cboType.DropDownStyle = RadDropDownStyle.DropDownList;
                cboType.AllowShowFocusCues = true;
            }
        }
    }

    /// <summary>
    /// Turns a clicked button back into the output scene type it acts on. Rundown buttons are
    /// resolved through Globals.GetPlsSceneType(i) rather than a fixed RundownN value. Any button
    /// not listed returns OutputSceneType.None.
    /// </summary>
    private OutputSceneType getSceneTypeForBtn(RadButton btn)
    {
        // The main background buttons map to MainBkg. The ticker background buttons further down
        // map to TckBackground instead.
        if (btn == BtnBkgPreview || btn == BtnBkgTake)
        {
            return OutputSceneType.MainBkg;
        }
        if (btn == BtnScnPreview || btn == BtnScnTake || btn == BtnScnClear)
        {
            return OutputSceneType.Scene;
        }
        for (var i = 0; i < 4; i++)
        {
            if (btn == m_abtnPlsPreview[i] || btn == m_abtnPlsShow[i] || btn == m_abtnPlsUpdateList[i])
            {
                return Globals.GetPlsSceneType(i);
            }
        }
        if (btn == BtnTckBkgClear || btn == BtnTckBkgShow)
        {
            return OutputSceneType.TckBackground;
        }
        else if (btn == BtnTckRdgResultsClear || btn == BtnTckRdgResultsShow)
        {
            return OutputSceneType.TckRdgResults;
        }
        else if (btn == BtnTckTtlPartyClear || btn == BtnTckTtlPartyShow)
        {
            return OutputSceneType.TckTtlParty;
        }
        else if (btn == BtnTckBrkNewsClear || btn == BtnTckBrkNewsShow)
        {
            return OutputSceneType.TckBrkNews;
        }
        else if (btn == BtnTckNewsClear || btn == BtnTckNewsShow)
        {
            return OutputSceneType.TckNews;
        }
        else if (btn == BtnTckBugClear || btn == BtnTckBugShow)
        {
            return OutputSceneType.TckBug;
        }
        else if (btn == BtnTckSponsorClear || btn == BtnTckSponsorShow)
        {
            return OutputSceneType.TckSponsor;
        }
        else if (btn == BtnTckTimerClear || btn == BtnTckTimerShow)
        {
            return OutputSceneType.TckTimer;
        }
        else if (btn == BtnTckWidgetClear || btn == BtnTckWidgetShow)
        {
            return OutputSceneType.TckWidget;
        }
        else if (btn == BtnTckUtlPartyClear || btn == BtnTckUtlPartyShow)
        {
            return OutputSceneType.TckUtlParty;
        }
        return OutputSceneType.None;
    }

    /// <summary>
    /// Called from any thread. Off the UI thread it queues itself with BeginInvoke and returns at
    /// once, so the LED changes only after the UI thread processes the call. The LED image and
    /// BackColor are both set, and that BackColor is what getLEDStatusCode later decodes as the
    /// status.
    /// </summary>
    private void setLEDState(OutputSceneType eScnType, PlayStatus eStatus)
    {
        if (InvokeRequired)
        {
            BeginInvoke((MethodInvoker)delegate () { setLEDState(eScnType, eStatus); });
        }
        else
        {
            var imgLed = getLEDForStatusCode(eStatus);
            var colLed = getLEDColourForStatusCode(eStatus);
            RadPageViewPage tabPage = null;
            var bOtherOn = false;
            var bDoTimer = false;
            PictureBox picLed = null;
            // Each case names the LED and the tab it sits on, and says whether other outputs on
            // the same tab decide the tab icon. Rundown tabs have a single LED, so they never
            // check others.
            switch (eScnType)
            {
                case OutputSceneType.Scene:
                    picLed = PbxScnOnAir;
                    tabPage = TbpgScenes;
                    // Scene and MainBkg share the scenes tab, so each checks the other's LED
                    // before the tab icon can turn black.
                    bOtherOn = getLEDState(OutputSceneType.MainBkg);
                    bDoTimer = true;
                    break;
                case OutputSceneType.MainBkg:
                    picLed = PbxBkgOnAir;
                    tabPage = TbpgScenes;
                    bOtherOn = getLEDState(OutputSceneType.Scene);
                    bDoTimer = true;
                    break;
                case OutputSceneType.Rundown1:
                    picLed = PbxPls1OnAir;
                    tabPage = TbpgRundown1;
                    break;
                case OutputSceneType.Rundown2:
                    picLed = PbxPls2OnAir;
                    tabPage = TbpgRundown2;
                    break;
                case OutputSceneType.Rundown3:
                    picLed = PbxPls3OnAir;
                    tabPage = TbpgRundown3;
                    break;
                case OutputSceneType.Rundown4:
                    picLed = PbxPls4OnAir;
                    tabPage = TbpgRundown4;
                    break;
                // TckBackground does not set bDoTimer, so when it goes off air the ticker tab icon
                // is set black without looking at the other tickers.
                case OutputSceneType.TckBackground:
                    picLed = PbxTckBkgOnAir;
                    tabPage = TbpgTickers;
                    bOtherOn = isAnyTckOutputOn(OutputSceneType.TckBackground);
                    break;
                case OutputSceneType.TckTtlParty:
                    picLed = PbxTckTtlPartyOnAir;
                    tabPage = TbpgTickers;
                    bOtherOn = isAnyTckOutputOn(OutputSceneType.TckTtlParty);
                    bDoTimer = true;
                    break;
                case OutputSceneType.TckBrkNews:
                    picLed = PbxTckBrkNewsOnAir;
                    tabPage = TbpgTickers;
                    bOtherOn = isAnyTckOutputOn(OutputSceneType.TckBrkNews);
                    bDoTimer = true;
                    break;
                case OutputSceneType.TckNews:
                    picLed = PbxTckNewsOnAir;
                    tabPage = TbpgTickers;
                    bOtherOn = isAnyTckOutputOn(OutputSceneType.TckNews);
                    bDoTimer = true;
                    break;
                case OutputSceneType.TckRdgResults:
                    picLed = PbxTckRdgResultsOnAir;
                    tabPage = TbpgTickers;
                    bOtherOn = isAnyTckOutputOn(OutputSceneType.TckRdgResults);
                    bDoTimer = true;
                    break;
                case OutputSceneType.TckBug:
                    picLed = PbxTckBugOnAir;
                    tabPage = TbpgTickers;
                    bOtherOn = isAnyTckOutputOn(OutputSceneType.TckBug);
                    bDoTimer = true;
                    break;
                case OutputSceneType.TckSponsor:
                    picLed = PbxTckSponsorOnAir;
                    tabPage = TbpgTickers;
                    bOtherOn = isAnyTckOutputOn(OutputSceneType.TckSponsor);
                    bDoTimer = true;
                    break;
                case OutputSceneType.TckUtlParty:
                    picLed = PbxTckUtlPartyOnAir;
                    tabPage = TbpgTickers;
                    bOtherOn = isAnyTckOutputOn(OutputSceneType.TckUtlParty);
                    bDoTimer = true;
                    break;
                case OutputSceneType.TckTimer:
                    picLed = PbxTckTimerOnAir;
                    tabPage = TbpgTickers;
                    bOtherOn = isAnyTckOutputOn(OutputSceneType.TckTimer);
                    bDoTimer = true;
                    break;
                case OutputSceneType.TckWidget:
                    picLed = PbxTckWidgetOnAir;
                    tabPage = TbpgTickers;
                    bOtherOn = isAnyTckOutputOn(OutputSceneType.TckWidget);
                    bDoTimer = true;
                    break;
            }
            // Scene types without a case, such as None, leave picLed null, and then nothing is
            // changed.
            if (picLed != null)
            {
                picLed.Image = imgLed;
                picLed.BackColor = colLed;
                // The tab icon is red while this output is on air. When it is off, a shared tab
                // stays red if another output on it is still on, and otherwise it turns black.
                if (isStatusOnAir(eStatus))
                {
                    tabPage.Image = Resources.RDN_Red;
                }
                else if (bDoTimer)
                {
                    tabPage.Image = bOtherOn ? Resources.RDN_Red : Resources.RDN_Black;
                }
                else
                {
                    tabPage.Image = Resources.RDN_Black;
                }
                picLed.Refresh();
            }
        }
    }
    /// <summary>
    /// Uses the same type-to-LED table as setLEDState, but only reads the LED's BackColor back as a
    /// PlayStatus. Unmapped types give PlayStatus.None. Unlike setLEDState, it does not marshal to
    /// the UI thread.
    /// </summary>
    private PlayStatus getLEDStatusCode(OutputSceneType eScnType)
    {
        PictureBox picLed = null;
        switch (eScnType)
        {
            case OutputSceneType.Scene:
                picLed = PbxScnOnAir;
                break;
            case OutputSceneType.MainBkg:
                picLed = PbxBkgOnAir;
                break;
            case OutputSceneType.Rundown1:
                picLed = PbxPls1OnAir;
                break;
            case OutputSceneType.Rundown2:
                picLed = PbxPls2OnAir;
                break;
            case OutputSceneType.Rundown3:
                picLed = PbxPls3OnAir;
                break;
            case OutputSceneType.Rundown4:
                picLed = PbxPls4OnAir;
                break;
            case OutputSceneType.TckBackground:
                picLed = PbxTckBkgOnAir;
                break;
            case OutputSceneType.TckTtlParty:
                picLed = PbxTckTtlPartyOnAir;
                break;
            case OutputSceneType.TckBrkNews:
                picLed = PbxTckBrkNewsOnAir;
                break;
            case OutputSceneType.TckNews:
                picLed = PbxTckNewsOnAir;
                break;
            case OutputSceneType.TckRdgResults:
                picLed = PbxTckRdgResultsOnAir;
                break;
            case OutputSceneType.TckBug:
                picLed = PbxTckBugOnAir;
                break;
            case OutputSceneType.TckUtlParty:
                picLed = PbxTckUtlPartyOnAir;
                break;
            case OutputSceneType.TckSponsor:
                picLed = PbxTckSponsorOnAir;
                break;
            case OutputSceneType.TckTimer:
                picLed = PbxTckTimerOnAir;
                break;
            case OutputSceneType.TckWidget:
                picLed = PbxTckWidgetOnAir;
                break;
        }
        var eCode = PlayStatus.None;
        if (picLed != null)
        {
            eCode = getStatusCodeFromLED(picLed.BackColor);
        }
        return eCode;
    }

    /// <summary>
    /// True when the decoded LED status counts as on air according to isStatusOnAir.
    /// </summary>
    private bool getLEDState(OutputSceneType eScnType)
    {
        var eStatus = getLEDStatusCode(eScnType);
        return isStatusOnAir(eStatus);
    }

    /// <summary>
    /// Reports whether any ticker other than eExceptTckType is on air. It always returns false when
    /// the ticker tab is hidden. Groups hidden by their own setting are skipped, and TckWidget is
    /// never checked.
    /// </summary>
    private bool isAnyTckOutputOn(OutputSceneType eExceptTckType)
    {
        if (Globals.TabTckVisible)
        {
            if (eExceptTckType != OutputSceneType.TckBackground && Globals.TabTckBackgroundVisible && getLEDState(OutputSceneType.TckBackground))
            {
                return true;
            }
            if (eExceptTckType != OutputSceneType.TckTtlParty && Globals.TabTckTtlPartyVisible && getLEDState(OutputSceneType.TckTtlParty))
            {
                return true;
            }
            if (eExceptTckType != OutputSceneType.TckBrkNews && Globals.TabTckBrkNewsVisible && getLEDState(OutputSceneType.TckBrkNews))
            {
                return true;
            }
            if (eExceptTckType != OutputSceneType.TckNews && Globals.TabTckNewsVisible && getLEDState(OutputSceneType.TckNews))
            {
                return true;
            }
            if (eExceptTckType != OutputSceneType.TckRdgResults && Globals.TabTckRdgResultsVisible && getLEDState(OutputSceneType.TckRdgResults))
            {
                return true;
            }
            if (eExceptTckType != OutputSceneType.TckBug && Globals.TabTckBugVisible && getLEDState(OutputSceneType.TckBug))
            {
                return true;
            }
            if (eExceptTckType != OutputSceneType.TckSponsor && Globals.TabTckSponsorVisible && getLEDState(OutputSceneType.TckSponsor))
            {
                return true;
            }
            if (eExceptTckType != OutputSceneType.TckTimer && Globals.TabTckTimerVisible && getLEDState(OutputSceneType.TckTimer))
            {
                return true;
            }
            if (eExceptTckType != OutputSceneType.TckUtlParty && Globals.TabTckUtlPartyVisible && getLEDState(OutputSceneType.TckUtlParty))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Counts the configured, non-null CG managers and how many of them have a valid engine, then
    /// picks a single status message.
    /// </summary>
    private void showWebOutputsStatus(string strMsgIfAllAvailable)
    {
        var intValid = 0;
        var intTotal = 0;
        for (var i = 0; i < Globals.LstCGMgrs.Count; i++)
        {
            if (Globals.LstCGMgrs[i] != null)
            {
                intTotal++;
                if (Globals.LstCGMgrs[i].Engine.IsValid)
                {
                    intValid++;
                }
            }
        }
        // All-valid wins first, and this includes the case of no managers at all, where 0 equals
        // 0. For example, with three managers and none valid, the result is "No Outputs
        // available".
        if (intValid == intTotal)
        {
            statusMsg(strMsgIfAllAvailable);
        }
        else if (intValid == 0 && intTotal > 1)
        {
            statusMsg("No Outputs available");
        }
        else if (!Globals.LstCGMgrs[0].Engine.IsValid)
        {
            statusMsg("Output1 is not available");
        }
        else if (intValid > 0)
        {
            statusMsg("Some of the Outputs are not available");
        }
        else
        {
            statusMsg("Output1 is not available");
        }
    }

    /// <summary>
    /// Shows one menu item per non-null manager in the first five list slots and ticks it when its
    /// engine is valid. "Reconnect All" appears only when more than one output exists.
    /// </summary>
    private void setupWebMenus()
    {
        var lstMenus = new[] { MenuWebOutput1, MenuWebOutput2, MenuWebOutput3, MenuWebOutput4, MenuWebOutput5 };
        var intTotal = 0;
        for (var i = 0; i < 5; i++)
        {
            if (Globals.LstCGMgrs[i] == null)
            {
                lstMenus[i].Visibility = ElementVisibility.Collapsed;
            }
            else
            {
                lstMenus[i].Visibility = ElementVisibility.Visible;
                lstMenus[i].IsChecked = Globals.LstCGMgrs[i].Engine.IsValid;
                intTotal++;
            }
        }
        MenuWebReconnectAll.Visibility = ((intTotal > 1) ? ElementVisibility.Visible : ElementVisibility.Collapsed);
    }

    /// <summary>
    /// Each output label shows its configured WebOutputType name through the enum's ToString.
    /// </summary>
    private void setupWebOutputLabels()
    {
        var labs = new[] { LblPls1Output, LblPls2Output, LblPls3Output, LblPls4Output, LblBkgOutput, LblScnOutput, LblTckOutput };
        var types = new[] { Globals.OutTypeRundown1, Globals.OutTypeRundown2, Globals.OutTypeRundown3, Globals.OutTypeRundown4, Globals.OutTypeMainBkg, Globals.OutTypeScene, Globals.OutTypeTicker };
        for (var i = 0; i < labs.Length; i++)
        {
            labs[i].Text = types[i].ToString();
            labs[i].Visible = true;
        }
    }
    /// <summary>
    /// Chooses the web output for a scene. Preview takes precedence over live thumbnail, and live
    /// thumbnail takes precedence over the scene type. The chosen WebOutputType's integer value is
    /// used directly as the index into Globals.LstCGMgrs. For example, an output type whose value
    /// is 2 selects LstCGMgrs[2]. WebOutputType.None, including live thumbnails when they are
    /// disabled, returns null.
    /// </summary>
    private WebCG getCGMgr(OutputSceneType eScnType, bool bPreview = false, bool bLiveThumbnail = false)
    {
        var eOutput = WebOutputType.None;
        if (bPreview)
        {
           eOutput = Globals.OutTypePreview;
        }
        else if (bLiveThumbnail)
        {
            eOutput = Globals.EnableLiveThumbnails ? Globals.OutTypeLiveThumbnail : WebOutputType.None;
        }
        else
        {
            switch (eScnType)
            {
                case OutputSceneType.Rundown1:
                    eOutput = Globals.OutTypeRundown1;
                    break;
                case OutputSceneType.Rundown2:
                    eOutput = Globals.OutTypeRundown2;
                    break;
                case OutputSceneType.Rundown3:
                    eOutput = Globals.OutTypeRundown3;
                    break;
                case OutputSceneType.Rundown4:
                    eOutput = Globals.OutTypeRundown4;
                    break;
                case OutputSceneType.Scene:
                    eOutput = Globals.OutTypeScene;
                    break;
                case OutputSceneType.MainBkg:
                    eOutput = Globals.OutTypeMainBkg;
                    break;
                // All these ticker types share one ticker output. TckWidget has no case here, so
                // it resolves to None and the method returns null.
                case OutputSceneType.TckBackground:
                case OutputSceneType.TckBug:
                case OutputSceneType.TckSponsor:
                case OutputSceneType.TckTtlParty:
                case OutputSceneType.TckUtlParty:
                case OutputSceneType.TckRdgResults:
                case OutputSceneType.TckNews:
                case OutputSceneType.TckBrkNews:
                case OutputSceneType.TckTimer:
                    eOutput = Globals.OutTypeTicker;
                    break;
            }
        }
        if (eOutput != WebOutputType.None)
        {
            var iOutput = (int)eOutput;
            return Globals.LstCGMgrs[iOutput];
        }
        return null;
    }

    /// <summary>
    /// Finds the manager for the item's scene output and preview flag, then asks it to cancel the
    /// cued board. When no manager is resolved, it returns without doing anything. bLogMsgIfMissing
    /// and bQuiet are passed straight through to CancelCuedBoard.
    /// </summary>
    private void cancelCuedBoard(PlaylistItem objItem, bool bLogMsgIfMissing = true, bool bQuiet = false)
    {
        var objCGMgr = getCGMgr(objItem.scene.outputType, objItem.scene.isPreview);
        if (objCGMgr == null)
        {
            return;
        }
        objCGMgr.CancelCuedBoard(objItem.scene.outputType, objItem.scene, bLogMsgIfMissing, bQuiet);
    }
}
