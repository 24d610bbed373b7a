using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ElectionsPlayer.Properties;
using Telerik.WinControls.UI;

namespace ElectionsPlayer
{
    partial class FormMain
    {
        protected override void Dispose(bool bDisposing)
        {
            if (bDisposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(bDisposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
            SuspendLayout();

            // The controls' events are attached at the end, once every control is set up; timers', workers' and menu items' at once.
            List<Action> lstWiring = new List<Action>();
            string[] astrRdn = { "1", "2", "3", "4" };
            string[] astrTck = { "Bug", "Bkg", "TtlParty", "RdgResults", "BrkNews", "News", "UtlParty", "Sponsor", "Widget", "Timer" };

            T place<T>(T ctl, string strName, Control ctlParent, int nLeft, int nTop, int nWidth = 0, int nHeight = 0) where T : Control
            {
                ctl.Name = strName;
                ctl.Location = new Point(nLeft, nTop);
                if (nWidth > 0)
                {
                    if (ctl is Label lblFixed)
                    {
                        lblFixed.AutoSize = false;
                        lblFixed.Height = TextRenderer.MeasureText("Ag", lblFixed.Font).Height;   // a line of its font: Mono draws nothing in a lower label
                    }
                    ctl.Width = nWidth;
                }
                if (nHeight > 0)
                    ctl.Height = nHeight;
                ctlParent?.Controls.Add(ctl);
                return ctl;
            }

            // One control per key (rundown number or ticker group), each in its own parent.
            T[] many<T>(Func<T> fnNew, string strName, string[] astrKeys, Control[] actlParents, int nLeft, int nTop, int nWidth, int nHeight, Action<T, int> actWire) where T : Control
            {
                T[] actl = new T[astrKeys.Length];
                for (int nNdx = 0; nNdx < actl.Length; nNdx++)
                {
                    T ctl = place(fnNew(), string.Format(strName, astrKeys[nNdx]), actlParents[nNdx], nLeft, nTop, nWidth, nHeight);
                    int nWireNdx = nNdx;
                    if (actWire != null)
                        lstWiring.Add(() => actWire(ctl, nWireNdx));
                    actl[nNdx] = ctl;
                }
                return actl;
            }

            T[] rdn<T>(Func<T> fnNew, string strName, Control[] actlParents, int nLeft, int nTop, int nWidth = 0, int nHeight = 0, Action<T, int> actWire = null) where T : Control
                => many(fnNew, strName, astrRdn, actlParents, nLeft, nTop, nWidth, nHeight, actWire);

            // The same caption in each parent, for the designer-numbered labels radLabelN.
            RadLabel[] radLabels(string strText, string[] astrNumbers, Control[] actlParents, int nLeft, int nTop)
                => many(() => newLabel(strText), "radLabel{0}", astrNumbers, actlParents, nLeft, nTop, 0, 0, null);

            (T, T, T, T) four<T>(T[] actl) => (actl[0], actl[1], actl[2], actl[3]);

            (T, T, T, T, T, T, T, T, T, T) ten<T>(T[] actl) => (actl[0], actl[1], actl[2], actl[3], actl[4], actl[5], actl[6], actl[7], actl[8], actl[9]);

            // A caption and its text box on one row, for the four rundowns or for one parent.
            ((RadLabel, RadLabel, RadLabel, RadLabel), (RadTextBox, RadTextBox, RadTextBox, RadTextBox)) rdnRow(string strKey, string strCaption, Control[] actlParents, int nLabelLeft, int nTextLeft, int nTop, int nWidth)
                => (four(rdn(() => newLabel(strCaption), "LblPls{0}" + strKey, actlParents, nLabelLeft, nTop + 3)),
                    four(rdn(newText, "TbxPls{0}" + strKey, actlParents, nTextLeft, nTop, nWidth)));

            (RadLabel, RadTextBox) row(string strKey, string strCaption, Control ctlParent, int nTop, int nWidth)
                => (place(newLabel(strCaption), "Lbl" + strKey, ctlParent, 8, nTop + 3), place(newText(), "Tbx" + strKey, ctlParent, 90, nTop, nWidth));

            // A hot-key label centred under its button.
            RadLabel under(RadLabel lbl, string strName, Control ctlButton)
            {
                place(lbl, strName, ctlButton.Parent, 0, ctlButton.Bottom + 2);
                lbl.Left = ctlButton.Left + (ctlButton.Width - lbl.PreferredWidth) / 2;
                return lbl;
            }

            RadLabel newLabel(string strText) => new RadLabel { Text = strText };
            RadButton newButton(string strText) => new RadButton { Text = strText };
            RadCheckBox newCheck(string strText) => new RadCheckBox { Text = strText };
            RadRadioButton newRadio(string strText) => new RadRadioButton { Text = strText };
            RadToggleButton newToggle(string strText) => new RadToggleButton { Text = strText };
            RadTextBox newText() => new RadTextBox();
            RadDropDownList newList() => new RadDropDownList { DropDownStyle = RadDropDownStyle.DropDownList };
            RadSpinEditor newSpin() => new RadSpinEditor { Minimum = 1, Maximum = 3600, Value = 10 };
            PictureBox newLed() => new PictureBox { BackColor = Color.Black, Image = Resources.LED_Black, SizeMode = PictureBoxSizeMode.StretchImage, Size = new Size(16, 16) };
            PictureBox newThumb() => new PictureBox { BorderStyle = BorderStyle.FixedSingle, SizeMode = PictureBoxSizeMode.Zoom };

            RadDropDownList newRowHeightList()
            {
                RadDropDownList cbo = newList();
                foreach (string strSize in new[] { "Small", "Medium", "Large", "Extra Large", "Huge" })
                    cbo.Items.Add(strSize);
                return cbo;
            }

            Timer newTimer(int nInterval, EventHandler evtTick)
            {
                Timer tmr = new Timer(components) { Interval = nInterval };
                tmr.Tick += evtTick;
                return tmr;
            }

            Timer[] newTimers(int nInterval, EventHandler evtTick)
                => new[] { newTimer(nInterval, evtTick), newTimer(nInterval, evtTick), newTimer(nInterval, evtTick), newTimer(nInterval, evtTick) };

            RadMenuItem newMenu(string strName, string strText, EventHandler evtClick, params Telerik.WinControls.RadItem[] aitmSub)
            {
                RadMenuItem mnu = new RadMenuItem { Name = strName, Text = strText };
                if (evtClick != null)
                    mnu.Click += evtClick;
                if (aitmSub.Length > 0)
                    mnu.Items.AddRange(aitmSub);
                return mnu;
            }

            RadMenuSeparatorItem newMenuSep(string strName) => new RadMenuSeparatorItem { Name = strName };
            RadLabelElement newStatus(string strName, string strText) => new RadLabelElement { Name = strName, Text = strText };
            CommandBarSeparator newStatusSep(string strName) => new CommandBarSeparator { Name = strName };

            ImgLstButtons = new ImageList(components) { ColorDepth = ColorDepth.Depth32Bit, ImageSize = new Size(16, 16) };
            for (int nImg = 0; nImg < 8; nImg++)
                ImgLstButtons.Images.Add(Resources.LED_Black);

            documentContainer1 = new Telerik.WinControls.UI.Docking.DocumentContainer { Name = "documentContainer1" };
            components.Add(documentContainer1);

            #region Main tabs, menu and status strip
            TabsMain = place(new RadPageView { Dock = DockStyle.Fill }, "TabsMain", this, 0, 0);

            StatusLblClock = newStatus("StatusLblClock", "00:00");
            commandBarSeparator1 = newStatusSep("commandBarSeparator1");
            StatusLblDate = newStatus("StatusLblDate", "Date:");
            commandBarSeparator5 = newStatusSep("commandBarSeparator5");
            StatusLblHub = newStatus("StatusLblHub", "Content Group:");
            commandBarSeparator2 = newStatusSep("commandBarSeparator2");
            StatusLblEvent = newStatus("StatusLblEvent", "Event:");
            commandBarSeparator3 = newStatusSep("commandBarSeparator3");
            StatusLblMsgs = newStatus("StatusLblMsgs", "");
            StatusLblMsgs.Spring = true;
            StatusLblMsgs.TextAlign = ContentAlignment.MiddleLeft;
            StatusSepIPCmdServer = newStatusSep("StatusSepIPCmdServer");
            StatusIPCmdServer = newStatus("StatusIPCmdServer", "IP Commands");
            StatusIPCmdServer.ImageIndex = IPSTATUS_DISCONNECTED;
            commandBarSeparator4 = newStatusSep("commandBarSeparator4");
            StatusLblBuild = newStatus("StatusLblBuild", "Format:");
            StatusMain = place(new RadStatusStrip { ImageList = ImgLstButtons }, "StatusMain", this, 0, 0);
            StatusMain.Items.AddRange(new Telerik.WinControls.RadItem[] { StatusLblClock, commandBarSeparator1, StatusLblDate, commandBarSeparator5, StatusLblHub, commandBarSeparator2, StatusLblEvent, commandBarSeparator3, StatusLblMsgs, StatusSepIPCmdServer, StatusIPCmdServer, commandBarSeparator4, StatusLblBuild });

            MenuFilePrefs = newMenu("MenuFilePrefs", "&Preferences...", MenuFilePrefs_Click);
            MenuFileElections = newMenu("MenuFileElections", "&Elections...", MenuFileElections_Click);
            radMenuSeparatorItem1 = newMenuSep("radMenuSeparatorItem1");
            MenuFileTabsSetup = newMenu("MenuFileTabsSetup", "&Tabs Setup...", MenuFileTabsSetup_Click);
            radMenuSeparatorItem2 = newMenuSep("radMenuSeparatorItem2");
            MenuFileExit = newMenu("MenuFileExit", "E&xit", MenuFileExit_Click);
            MenuFile = newMenu("MenuFile", "&File", null, MenuFilePrefs, MenuFileElections, radMenuSeparatorItem1, MenuFileTabsSetup, radMenuSeparatorItem2, MenuFileExit);

            MenuWebOutput1 = newMenu("MenuWebOutput1", "Output 1", null, MenuWebReconnectOut1 = newMenu("MenuWebReconnectOut1", "Reconnect", MenuWebReconnectOut1_Click));
            MenuWebOutput2 = newMenu("MenuWebOutput2", "Output 2", null, MenuWebReconnectOut2 = newMenu("MenuWebReconnectOut2", "Reconnect", MenuWebReconnectOut2_Click));
            MenuWebOutput3 = newMenu("MenuWebOutput3", "Output 3", null, MenuWebReconnectOut3 = newMenu("MenuWebReconnectOut3", "Reconnect", MenuWebReconnectOut3_Click));
            MenuWebOutput4 = newMenu("MenuWebOutput4", "Output 4", null, MenuWebReconnectOut4 = newMenu("MenuWebReconnectOut4", "Reconnect", MenuWebReconnectOut4_Click));
            MenuWebOutput5 = newMenu("MenuWebOutput5", "Output 5", null, MenuWebReconnectOut5 = newMenu("MenuWebReconnectOut5", "Reconnect", MenuWebReconnectOut5_Click));
            MenuWebReconnectAll = newMenu("MenuWebReconnectAll", "Reconnect &All", MenuWebReconnectAll_Click);
            MenuWeb = newMenu("MenuWeb", "&Outputs", null, MenuWebOutput1, MenuWebOutput2, MenuWebOutput3, MenuWebOutput4, MenuWebOutput5, MenuWebReconnectAll);
            MenuWeb.DropDownOpening += MenuWeb_DropDownOpening;

            MenuHSFromBlade = newMenu("MenuHSFromBlade", "From &Blade", MenuHSFromBlade_Click);
            MenuHSFromBlade.CheckOnClick = true;
            SepHS1 = newMenuSep("SepHS1");
            MenuHSCacheOnAccess = newMenu("MenuHSCacheOnAccess", "Cache on &Access", MenuHSCacheOnAccess_Click);
            MenuHSCacheOnAccess.CheckOnClick = true;
            MenuHSCacheAllNow = newMenu("MenuHSCacheAllNow", "Cache All &Now...", MenuHSCacheAllNow_Click);
            SepHS2 = newMenuSep("SepHS2");
            MenuHSFlush = newMenu("MenuHSFlush", "&Flush Cache...", MenuHSFlush_Click);
            MenuHeadshots = newMenu("MenuHeadshots", "&Headshots", null, MenuHSFromBlade, SepHS1, MenuHSCacheOnAccess, MenuHSCacheAllNow, SepHS2, MenuHSFlush);

            MenuHelpOnline = newMenu("MenuHelpOnline", "Online &Help", MenuHelpOnline_Click);
            MenuHelpNotes = newMenu("MenuHelpNotes", "Release &Notes", MenuHelpNotes_Click);
            MenuHelpCheckForUpdates = newMenu("MenuHelpCheckForUpdates", "Check for &Updates", MenuHelpCheckForUpdates_Click);
            radMenuSeparatorItem6 = newMenuSep("radMenuSeparatorItem6");
            MenuHelpSupport = newMenu("MenuHelpSupport", "&Support", MenuHelpSupport_Click);
            MenuHelpContact = newMenu("MenuHelpContact", "&Contact", MenuHelpContact_Click);
            radMenuSeparatorItem4 = newMenuSep("radMenuSeparatorItem4");
            MenuHelpShowLogs = newMenu("MenuHelpShowLogs", "Show &Log", MenuHelpShowLogs_Click);
            MenuHelpClearLogs = newMenu("MenuHelpClearLogs", "C&lear Log", MenuHelpClearLogs_Click);
            radMenuSeparatorItem5 = newMenuSep("radMenuSeparatorItem5");
            MenuHelpAbout = newMenu("MenuHelpAbout", "&About...", MenuHelpAbout_Click);
            MenuHelp = newMenu("MenuHelp", "&Help", null, MenuHelpOnline, MenuHelpNotes, MenuHelpCheckForUpdates, radMenuSeparatorItem6, MenuHelpSupport, MenuHelpContact, radMenuSeparatorItem4, MenuHelpShowLogs, MenuHelpClearLogs, radMenuSeparatorItem5, MenuHelpAbout);

            MenuMain = place(new RadMenu(), "MenuMain", this, 0, 0);
            MenuMain.Items.AddRange(new Telerik.WinControls.RadItem[] { MenuFile, MenuWeb, MenuHeadshots, MenuHelp });
            #endregion

            #region Rundown tabs 1-4
            RadPageViewPage[] atbpRdn = rdn(() => new RadPageViewPage(), "TbpgRundown{0}", new Control[] { TabsMain, TabsMain, TabsMain, TabsMain }, 0, 0);
            (TbpgRundown1, TbpgRundown2, TbpgRundown3, TbpgRundown4) = four(atbpRdn);
            RadSplitContainer[] aspcon = rdn(() => new RadSplitContainer { Orientation = Orientation.Horizontal, Size = new Size(1376, 700), SplitterDistance = 220, FixedPanel = FixedPanel.Panel1, Dock = DockStyle.Fill }, "spconPls{0}", atbpRdn, 0, 0);
            (spconPls1, spconPls2, spconPls3, spconPls4) = four(aspcon);
            RadPanel[] apnlLists = rdn(() => new RadPanel { Dock = DockStyle.Top, Height = 34 }, "pnlPls{0}UpdRundowns", atbpRdn, 0, 0);
            (pnlPls1UpdRundowns, pnlPls2UpdRundowns, pnlPls3UpdRundowns, pnlPls4UpdRundowns) = four(apnlLists);
            RadPanel[] apnlButtons = rdn(() => new RadPanel { Dock = DockStyle.Bottom, Height = 56 }, "PnlPls{0}Buttons", atbpRdn, 0, 0);
            (PnlPls1Buttons, PnlPls2Buttons, PnlPls3Buttons, PnlPls4Buttons) = four(apnlButtons);
            SplitPanel[] aspnlTop = rdn(() => new SplitPanel(), "spnlPls{0}Top", Array.ConvertAll(aspcon, spcon => (Control)spcon.Panel1), 0, 0);
            (spnlPls1Top, spnlPls2Top, spnlPls3Top, spnlPls4Top) = four(aspnlTop);
            SplitPanel[] aspnlBot = rdn(() => new SplitPanel(), "spnlPls{0}Bot", Array.ConvertAll(aspcon, spcon => (Control)spcon.Panel2), 0, 0);
            (spnlPls1Bot, spnlPls2Bot, spnlPls3Bot, spnlPls4Bot) = four(aspnlBot);
            RadPageView[] atabsInfo = rdn(() => new RadPageView { Dock = DockStyle.Fill }, "TabsPls{0}Info", aspnlTop, 0, 0, 0, 0, (tabs, n) =>
            {
                tabs.Resize += TabsPlsInfo_Resize;
                tabs.SelectedPageChanged += TabsPlsInfo_SelectedPageChanged;
            });
            (TabsPls1Info, TabsPls2Info, TabsPls3Info, TabsPls4Info) = four(atabsInfo);
            RadPageViewPage[] atbpInfo = rdn(() => new RadPageViewPage { Text = "Info" }, "TbpgPls{0}Info", atabsInfo, 0, 0);
            (TbpgPls1Info, TbpgPls2Info, TbpgPls3Info, TbpgPls4Info) = four(atbpInfo);
            RadPageViewPage[] atbpThumb = rdn(() => new RadPageViewPage { Text = "Thumbnail" }, "TbpgPls{0}Thumb", atabsInfo, 0, 0);
            (TbpgPls1Thumb, TbpgPls2Thumb, TbpgPls3Thumb, TbpgPls4Thumb) = four(atbpThumb);
            RadPanel[] apnlCands = rdn(() => new RadPanel(), "PnlPls{0}Cands", atbpInfo, 386, 2, 436, 152);
            (PnlPls1Cands, PnlPls2Cands, PnlPls3Cands, PnlPls4Cands) = four(apnlCands);
            RadGridView[] adgvItems = rdn(() => new RadGridView { Dock = DockStyle.Fill }, "DgvPls{0}Items", aspnlBot, 0, 0, 0, 0, (dgv, n) =>
            {
                dgv.CellClick += DgvPlsItems_CellClick;
                dgv.CellValueChanged += DgvPlsItems_CellValueChanged;
                dgv.MouseUp += DgvPlsItems_MouseUp;
                dgv.SelectionChanged += DgvPlsItems_SelectionChanged;
                dgv.ToolTipTextNeeded += DgvPlsItems_ToolTipTextNeeded;
            });
            (DgvPls1Items, DgvPls2Items, DgvPls3Items, DgvPls4Items) = four(adgvItems);

            string[] astrColIDs = { "Order", "Output", "Status", "Type", "Contest", "Content", "Thumbnail" };
            string[] astrColHeaders = { "#", "Output", "Status", "Type", "Contest", "Content", "Thumbnail" };
            int[] anColWidths = { 40, 50, 50, 200, 300, 420, 120 };
            for (int nRdn = 0; nRdn < 4; nRdn++)
            {
                atbpRdn[nRdn].Text = "Rundown " + astrRdn[nRdn];
                for (int nCol = 0; nCol < astrColIDs.Length; nCol++)
                {
                    GridViewColumn dgvCol = nCol == 1 ? new GridViewCheckBoxColumn()
                                            : (nCol == 2 || nCol == 6) ? (GridViewColumn)new GridViewImageColumn()
                                            : new GridViewTextBoxColumn();
                    dgvCol.Name = "ColPls" + astrRdn[nRdn] + astrColIDs[nCol];
                    dgvCol.HeaderText = astrColHeaders[nCol];
                    dgvCol.Width = anColWidths[nCol];
                    dgvCol.ReadOnly = nCol != 1;
                    dgvCol.WrapText = nCol >= 3 && nCol <= 5;
                    adgvItems[nRdn].Columns.Add(dgvCol);
                }
            }

            // Bin, playlist, row height and list update
            (radLabel99, radLabel73, radLabel47, radLabel3) = four(radLabels("Bin:", new[] { "99", "73", "47", "3" }, apnlLists, 8, 9));
            (CboPls1ListBin, CboPls2ListBin, CboPls3ListBin, CboPls4ListBin) = four(rdn(newList, "CboPls{0}ListBin", apnlLists, 40, 6, 200, 0, (cbo, n) =>
            {
                cbo.SelectedIndexChanged += CboPlsListBin_SelectedIndexChanged;
                cbo.TextChanged += CboPlsListBin_TextChanged;
            }));
            (radLabel98, radLabel72, radLabel46, radLabel2) = four(radLabels("Playlist:", new[] { "98", "72", "46", "2" }, apnlLists, 252, 9));
            (CboPls1ListID, CboPls2ListID, CboPls3ListID, CboPls4ListID) = four(rdn(newList, "CboPls{0}ListID", apnlLists, 310, 6, 260, 0, (cbo, n) =>
            {
                cbo.SelectedIndexChanged += CboPlsListID_SelectedIndexChanged;
                cbo.TextChanged += CboPlsListID_TextChanged;
                cbo.PopupOpening += CboPlsListID_PopupOpening;
            }));
            (radLabel12, radLabel13, radLabel31, radLabel32) = four(radLabels("Row height:", new[] { "12", "13", "31", "32" }, apnlLists, 584, 9));
            (CboPls1RowHeight, CboPls2RowHeight, CboPls3RowHeight, CboPls4RowHeight) = four(rdn(newRowHeightList, "CboPls{0}RowHeight", apnlLists, 660, 6, 110, 0, (cbo, n) => cbo.SelectedIndexChanged += CboPlsRowHeight_SelectedIndexChanged));
            (ChkPls1AutoUpdList, ChkPls2AutoUpdList, ChkPls3AutoUpdList, ChkPls4AutoUpdList) = four(rdn(() => newCheck("Auto update every"), "ChkPls{0}AutoUpdList", apnlLists, 786, 5, 130, 24, (chk, n) => chk.CheckStateChanged += ChkPlsAutoUpdList_CheckStateChanged));
            (UpdPls1AutoUpdList, UpdPls2AutoUpdList, UpdPls3AutoUpdList, UpdPls4AutoUpdList) = four(rdn(newSpin, "UpdPls{0}AutoUpdList", apnlLists, 918, 6, 60, 0, (upd, n) => upd.ValueChanged += UpdPlsAutoUpdList_ValueChanged));
            (radLabel97, radLabel71, radLabel45, radLabel1) = four(radLabels("mins", new[] { "97", "71", "45", "1" }, apnlLists, 982, 9));
            (BtnPls1UpdateList, BtnPls2UpdateList, BtnPls3UpdateList, BtnPls4UpdateList) = four(rdn(() => newButton("Update List"), "BtnPls{0}UpdateList", apnlLists, 1024, 4, 100, 25, (btn, n) => btn.Click += BtnPlsUpdateList_Click));
            (LblPls1Output, LblPls2Output, LblPls3Output, LblPls4Output) = four(rdn(() => newLabel("Output"), "LblPls{0}Output", apnlLists, 1140, 9));

            // Output buttons, play-list timer and captions
            (PbxPls1OnAir, PbxPls2OnAir, PbxPls3OnAir, PbxPls4OnAir) = four(rdn(newLed, "PbxPls{0}OnAir", apnlButtons, 8, 9));
            (BtnPls1Take, BtnPls2Take, BtnPls3Take, BtnPls4Take) = four(rdn(() => newButton("Take"), "BtnPls{0}Take", apnlButtons, 30, 4, 80, 26, (btn, n) => btn.Click += BtnPlsTake_Click));
            (LblPls1Take, LblPls2Take, LblPls3Take, LblPls4Take) = four(rdn(() => newLabel("NumPad +"), "LblPls{0}Take", apnlButtons, 44, 33));
            (BtnPls1Preview, BtnPls2Preview, BtnPls3Preview, BtnPls4Preview) = four(rdn(() => newButton("Show Preview"), "BtnPls{0}Preview", apnlButtons, 116, 4, 100, 26, (btn, n) => btn.Click += BtnPlsPreview_Click));
            (BtnPls1Cue, BtnPls2Cue, BtnPls3Cue, BtnPls4Cue) = four(rdn(() => newButton("Cue"), "BtnPls{0}Cue", apnlButtons, 222, 4, 80, 26, (btn, n) => btn.Click += BtnPlsCue_Click));
            (LblPls1Cue, LblPls2Cue, LblPls3Cue, LblPls4Cue) = four(rdn(() => newLabel("NumPad *"), "LblPls{0}Cue", apnlButtons, 236, 33));
            (BtnPls1Clear, BtnPls2Clear, BtnPls3Clear, BtnPls4Clear) = four(rdn(() => newButton("Clear"), "BtnPls{0}Clear", apnlButtons, 308, 4, 80, 26, (btn, n) => btn.Click += BtnPlsClear_Click));
            (LblPls1Clear, LblPls2Clear, LblPls3Clear, LblPls4Clear) = four(rdn(() => newLabel("NumPad -"), "LblPls{0}Clear", apnlButtons, 322, 33));
            (BtnPls1Loop, BtnPls2Loop, BtnPls3Loop, BtnPls4Loop) = four(rdn(() => newToggle("Loop"), "BtnPls{0}Loop", apnlButtons, 404, 4, 70, 26));
            (BtnPls1PlayList, BtnPls2PlayList, BtnPls3PlayList, BtnPls4PlayList) = four(rdn(() => newToggle("Play Rundown"), "BtnPls{0}PlayList", apnlButtons, 480, 4, 110, 26, (btn, n) => btn.ToggleStateChanged += BtnPlsPlayList_ToggleStateChanged));
            (radLabel94, radLabel68, radLabel42, radLabel5) = four(radLabels("Play every", new[] { "94", "68", "42", "5" }, apnlButtons, 600, 9));
            (UpdPls1Timer, UpdPls2Timer, UpdPls3Timer, UpdPls4Timer) = four(rdn(newSpin, "UpdPls{0}Timer", apnlButtons, 668, 6, 60, 0, (upd, n) => upd.ValueChanged += UpdPlsTimer_ValueChanged));
            (radLabel93, radLabel67, radLabel41, radLabel4) = four(radLabels("secs", new[] { "93", "67", "41", "4" }, apnlButtons, 732, 9));
            (BtnPls1CaptionsUp, BtnPls2CaptionsUp, BtnPls3CaptionsUp, BtnPls4CaptionsUp) = four(rdn(() => newButton("Captions Up"), "BtnPls{0}CaptionsUp", apnlButtons, 780, 4, 100, 26, (btn, n) => btn.Click += BtnPlsCaptionsUp_Click));
            (BtnPls1CaptionsDown, BtnPls2CaptionsDown, BtnPls3CaptionsDown, BtnPls4CaptionsDown) = four(rdn(() => newButton("Captions Down"), "BtnPls{0}CaptionsDown", apnlButtons, 886, 4, 110, 26, (btn, n) => btn.Click += BtnPlsCaptionsDown_Click));
            (ChkPls1UseUpdateIfSameScene, ChkPls2UseUpdateIfSameScene, ChkPls3UseUpdateIfSameScene, ChkPls4UseUpdateIfSameScene) = four(rdn(() => newCheck("Use update if same scene"), "ChkPls{0}UseUpdateIfSameScene", apnlButtons, 1010, 5, 190, 24));
            (BtnPls1ShowHideInfo, BtnPls2ShowHideInfo, BtnPls3ShowHideInfo, BtnPls4ShowHideInfo) = four(rdn(() => new RadButton { Text = "Info", ImageList = ImgLstButtons, ImageIndex = 3, TextImageRelation = TextImageRelation.ImageBeforeText }, "BtnPls{0}ShowHideInfo", apnlButtons, 1210, 4, 90, 26, (btn, n) => btn.Click += BtnPlsShowHideInfo_Click));

            // Info tab: event, office, district, captions' labels; candidates; scene
            ((LblPls1Event, LblPls2Event, LblPls3Event, LblPls4Event), (TbxPls1Event, TbxPls2Event, TbxPls3Event, TbxPls4Event)) = rdnRow("Event", "Event:", atbpInfo, 8, 70, 6, 300);
            ((LblPls1Office, LblPls2Office, LblPls3Office, LblPls4Office), (TbxPls1Office, TbxPls2Office, TbxPls3Office, TbxPls4Office)) = rdnRow("Office", "Office:", atbpInfo, 8, 70, 30, 300);
            ((LblPls1District, LblPls2District, LblPls3District, LblPls4District), (TbxPls1District, TbxPls2District, TbxPls3District, TbxPls4District)) = rdnRow("District", "District:", atbpInfo, 8, 70, 54, 300);
            ((LblPls1Label1, LblPls2Label1, LblPls3Label1, LblPls4Label1), (TbxPls1Label1, TbxPls2Label1, TbxPls3Label1, TbxPls4Label1)) = rdnRow("Label1", "Label 1:", atbpInfo, 8, 70, 78, 300);
            ((LblPls1Label2, LblPls2Label2, LblPls3Label2, LblPls4Label2), (TbxPls1Label2, TbxPls2Label2, TbxPls3Label2, TbxPls4Label2)) = rdnRow("Label2", "Label 2:", atbpInfo, 8, 70, 102, 300);
            ((LblPls1Label3, LblPls2Label3, LblPls3Label3, LblPls4Label3), (TbxPls1Label3, TbxPls2Label3, TbxPls3Label3, TbxPls4Label3)) = rdnRow("Label3", "Label 3:", atbpInfo, 8, 70, 126, 300);

            ((LblPls1Cand1, LblPls2Cand1, LblPls3Cand1, LblPls4Cand1), (TbxPls1Cand1, TbxPls2Cand1, TbxPls3Cand1, TbxPls4Cand1)) = rdnRow("Cand1", "Cand 1:", apnlCands, 6, 70, 4, 356);
            ((LblPls1Cand2, LblPls2Cand2, LblPls3Cand2, LblPls4Cand2), (TbxPls1Cand2, TbxPls2Cand2, TbxPls3Cand2, TbxPls4Cand2)) = rdnRow("Cand2", "Cand 2:", apnlCands, 6, 70, 28, 356);
            ((LblPls1Cand3, LblPls2Cand3, LblPls3Cand3, LblPls4Cand3), (TbxPls1Cand3, TbxPls2Cand3, TbxPls3Cand3, TbxPls4Cand3)) = rdnRow("Cand3", "Cand 3:", apnlCands, 6, 70, 52, 356);
            ((LblPls1Cand4, LblPls2Cand4, LblPls3Cand4, LblPls4Cand4), (TbxPls1Cand4, TbxPls2Cand4, TbxPls3Cand4, TbxPls4Cand4)) = rdnRow("Cand4", "Cand 4:", apnlCands, 6, 70, 76, 356);
            ((LblPls1Cand5, LblPls2Cand5, LblPls3Cand5, LblPls4Cand5), (TbxPls1Cand5, TbxPls2Cand5, TbxPls3Cand5, TbxPls4Cand5)) = rdnRow("Cand5", "Cand 5:", apnlCands, 6, 70, 100, 356);
            (LblPls1CandOthers, LblPls2CandOthers, LblPls3CandOthers, LblPls4CandOthers) = four(rdn(() => newLabel(""), "LblPls{0}CandOthers", apnlCands, 70, 127, 356));

            (radLabel90, radLabel64, radLabel38, radLabel6) = four(radLabels("Item ID:", new[] { "90", "64", "38", "6" }, atbpInfo, 840, 9));
            (TbxPls1ItemID, TbxPls2ItemID, TbxPls3ItemID, TbxPls4ItemID) = four(rdn(newText, "TbxPls{0}ItemID", atbpInfo, 940, 6, 90));
            (radLabel89, radLabel63, radLabel37, radLabel7) = four(radLabels("Scene:", new[] { "89", "63", "37", "7" }, atbpInfo, 840, 33));
            (TbxPls1SceneName, TbxPls2SceneName, TbxPls3SceneName, TbxPls4SceneName) = four(rdn(newText, "TbxPls{0}SceneName", atbpInfo, 940, 30, 300));
            (radLabel88, radLabel62, radLabel36, radLabel8) = four(radLabels("Type:", new[] { "88", "62", "36", "8" }, atbpInfo, 840, 57));
            (TbxPls1SceneType, TbxPls2SceneType, TbxPls3SceneType, TbxPls4SceneType) = four(rdn(newText, "TbxPls{0}SceneType", atbpInfo, 940, 54, 200));
            (radLabel87, radLabel61, radLabel35, radLabel9) = four(radLabels("Captions:", new[] { "87", "61", "35", "9" }, atbpInfo, 840, 81));
            (TbxPls1NumCaptions, TbxPls2NumCaptions, TbxPls3NumCaptions, TbxPls4NumCaptions) = four(rdn(newText, "TbxPls{0}NumCaptions", atbpInfo, 940, 78, 60));
            ((LblPls1CaptionsShown, LblPls2CaptionsShown, LblPls3CaptionsShown, LblPls4CaptionsShown), (TbxPls1CaptionsShown, TbxPls2CaptionsShown, TbxPls3CaptionsShown, TbxPls4CaptionsShown)) = rdnRow("CaptionsShown", "Captions shown:", atbpInfo, 840, 940, 102, 60);

            // Thumbnail tab: the live thumbnail and the notes beside it
            (PbxPls1Img, PbxPls2Img, PbxPls3Img, PbxPls4Img) = four(rdn(newThumb, "PbxPls{0}Img", atbpThumb, 0, 0, 320, 180));
            (LblPls1Notes, LblPls2Notes, LblPls3Notes, LblPls4Notes) = four(rdn(() => newLabel("Notes:"), "LblPls{0}Notes", atbpThumb, 340, 4));
            (TbxPls1Notes, TbxPls2Notes, TbxPls3Notes, TbxPls4Notes) = four(rdn(() => new RadTextBox { Multiline = true, ScrollBars = ScrollBars.Vertical }, "TbxPls{0}Notes", atbpThumb, 340, 24, 600, 140));

            (TmrPls1Timer, TmrPls2Timer, TmrPls3Timer, TmrPls4Timer) = four(newTimers(10000, TmrPlsTimer_Tick));
            (TmrPls1PvwTimer, TmrPls2PvwTimer, TmrPls3PvwTimer, TmrPls4PvwTimer) = four(newTimers(500, TmrPlsPvwTimer_Tick));
            (TmrPls1AutoUpdList, TmrPls2AutoUpdList, TmrPls3AutoUpdList, TmrPls4AutoUpdList) = four(newTimers(5000, TmrPlsAutoUpdList_Tick));
            (TmrPls1SelChange, TmrPls2SelChange, TmrPls3SelChange, TmrPls4SelChange) = four(newTimers(100, TmrPlsSelChange_Tick));
            (TmrPls1CheckOnState, TmrPls2CheckOnState, TmrPls3CheckOnState, TmrPls4CheckOnState) = four(newTimers(1000, TmrPlsCheckOnState_Tick));
            (TmrPls1UpdGrid, TmrPls2UpdGrid, TmrPls3UpdGrid, TmrPls4UpdGrid) = four(newTimers(100, TmrPlsUpdGrid_Tick));
            (TmrPls1ListBinSelChange, TmrPls2ListBinSelChange, TmrPls3ListBinSelChange, TmrPls4ListBinSelChange) = four(newTimers(250, TmrPlsListBinSelChange_Tick));
            (TmrPls1ListIDSelChange, TmrPls2ListIDSelChange, TmrPls3ListIDSelChange, TmrPls4ListIDSelChange) = four(newTimers(250, TmrPlsListIDSelChange_Tick));
            (TmrPls1ListBinTextChanged, TmrPls2ListBinTextChanged, TmrPls3ListBinTextChanged, TmrPls4ListBinTextChanged) = four(newTimers(500, TmrPlsListBinTextChanged_Tick));
            (TmrPls1ListIDTextChanged, TmrPls2ListIDTextChanged, TmrPls3ListIDTextChanged, TmrPls4ListIDTextChanged) = four(newTimers(500, TmrPlsListIDTextChanged_Tick));
            (TmrPls1ListIDFocused, TmrPls2ListIDFocused, TmrPls3ListIDFocused, TmrPls4ListIDFocused) = four(newTimers(300, TmrPlsListIDFocused_Tick));
            TmrPlsLiveThumbnail = newTimer(1000, TmrPlsLiveThumbnail_Tick);
            #endregion

            #region Scenes tab: scene, contest and candidates; main background
            TbpgScenes = place(new RadPageViewPage { Text = "Scenes" }, "TbpgScenes", TabsMain, 0, 0);
            GrpScenes = place(new RadGroupBox { Text = "Scene" }, "GrpScenes", TbpgScenes, 6, 4, 1000, 770);
            radLabel48 = place(newLabel("Scene:"), "radLabel48", GrpScenes, 10, 27);
            CboScnScene = place(newList(), "CboScnScene", GrpScenes, 90, 24, 300);
            radLabel65 = place(newLabel("Background:"), "radLabel65", GrpScenes, 400, 27);
            CboScnBkgScene = place(newList(), "CboScnBkgScene", GrpScenes, 480, 24, 240);
            LblScnOutput = place(newLabel("Output"), "LblScnOutput", GrpScenes, 90, 55);
            ChkScnBkgImg = place(newCheck("Background in thumbnail"), "ChkScnBkgImg", GrpScenes, 480, 52, 240, 24);
            PbxScnOnAir = place(newLed(), "PbxScnOnAir", GrpScenes, 10, 89);
            BtnScnTake = place(newButton("Take"), "BtnScnTake", GrpScenes, 32, 84, 80, 26);
            LblScnTake = under(newLabel("NumPad +"), "LblScnTake", BtnScnTake);
            BtnScnPreview = place(newButton("Show Preview"), "BtnScnPreview", GrpScenes, 118, 84, 100, 26);
            BtnScnCue = place(newButton("Cue"), "BtnScnCue", GrpScenes, 224, 84, 80, 26);
            LblScnCue = under(newLabel("NumPad ."), "LblScnCue", BtnScnCue);
            BtnScnClear = place(newButton("Clear"), "BtnScnClear", GrpScenes, 310, 84, 80, 26);
            LblScnClear = under(newLabel("NumPad -"), "LblScnClear", BtnScnClear);
            ChkScnUseUpdateIfSameScene = place(newCheck("Use update if same scene"), "ChkScnUseUpdateIfSameScene", GrpScenes, 400, 85, 200, 24);
            PbxScnImg = place(newThumb(), "PbxScnImg", GrpScenes, 740, 24, 248, 140);

            TabsScnInfo = place(new RadPageView(), "TabsScnInfo", GrpScenes, 10, 170, 980, 592);
            TbpgScnContestInfo = place(new RadPageViewPage { Text = "Contest" }, "TbpgScnContestInfo", TabsScnInfo, 0, 0);
            TbpgScnCaptionInfo = place(new RadPageViewPage { Text = "Captions" }, "TbpgScnCaptionInfo", TabsScnInfo, 0, 0);

            PnlScnContest = place(new RadPanel(), "PnlScnContest", TbpgScnContestInfo, 6, 6, 956, 186);
            PnlScnEventOrPlaylist = place(new RadPanel(), "PnlScnEventOrPlaylist", PnlScnContest, 6, 4, 560, 62);
            RdoScnEvent = place(newRadio("Event"), "RdoScnEvent", PnlScnEventOrPlaylist, 6, 6, 80, 22);
            CboScnEvent = place(newList(), "CboScnEvent", PnlScnEventOrPlaylist, 90, 6, 360);
            RdoScnPlaylist = place(newRadio("Playlist"), "RdoScnPlaylist", PnlScnEventOrPlaylist, 6, 33, 80, 22);
            CboScnPlaylist = place(newList(), "CboScnPlaylist", PnlScnEventOrPlaylist, 90, 33, 360);
            BtnScnRefreshEventPlaylist = place(newButton("Refresh"), "BtnScnRefreshEventPlaylist", PnlScnEventOrPlaylist, 460, 5, 90, 25);
            GrpScnSortOrder = place(new RadGroupBox { Text = "Sort" }, "GrpScnSortOrder", PnlScnContest, 580, 0, 370, 70);
            radLabel70 = place(newLabel("Contests:"), "radLabel70", GrpScnSortOrder, 8, 21);
            RdoScnAllContestSortAlpha = place(newRadio("Alphabetical"), "RdoScnAllContestSortAlpha", GrpScnSortOrder, 80, 18, 110, 22);
            RdoScnAllContestSortID = place(newRadio("By ID"), "RdoScnAllContestSortID", GrpScnSortOrder, 196, 18, 80, 22);
            radLabel69 = place(newLabel("Results:"), "radLabel69", GrpScnSortOrder, 8, 45);
            CboScnSortResType = place(newList(), "CboScnSortResType", GrpScnSortOrder, 80, 42, 200);
            RdoScnContest = place(newRadio("Contest"), "RdoScnContest", PnlScnContest, 6, 78, 80, 22);
            RdoScnContest.IsChecked = true;
            CboScnContest = place(newList(), "CboScnContest", PnlScnContest, 90, 78, 360);
            LblScnContestCount = place(newLabel(""), "LblScnContestCount", PnlScnContest, 460, 81, 120);
            LblScnContestShow = place(newLabel("Showing:"), "LblScnContestShow", PnlScnContest, 30, 107);
            TbxScnContest = place(new RadTextBox { ReadOnly = true }, "TbxScnContest", PnlScnContest, 90, 104, 560);
            RdoScnAllContests = place(newRadio("All contests"), "RdoScnAllContests", PnlScnContest, 6, 146, 100, 22);
            GrpScnContestLoop = place(new RadGroupBox { Text = "Loop" }, "GrpScnContestLoop", PnlScnContest, 110, 130, 300, 50);
            radLabel74 = place(newLabel("Every"), "radLabel74", GrpScnContestLoop, 8, 23);
            UpdScnAllContestTimer = place(newSpin(), "UpdScnAllContestTimer", GrpScnContestLoop, 50, 20, 60);
            radLabel91 = place(newLabel("secs"), "radLabel91", GrpScnContestLoop, 114, 23);
            LblScnRdgLoopNote = place(newLabel("The loop shows every result page of each contest in turn."), "LblScnRdgLoopNote", PnlScnContest, 420, 149, 530);

            PnlScnCands = place(new RadPanel(), "PnlScnCands", TbpgScnContestInfo, 6, 198, 560, 156);
            (RadLabel, RadTextBox, RadButton) scnCand(int nCand)
            {
                int nTop = 6 + 24 * (nCand - 1);
                (RadLabel lblCand, RadTextBox tbxCand) = row("ScnCand" + nCand, "Candidate" + nCand + ":", PnlScnCands, nTop, 360);
                return (lblCand, tbxCand, place(newButton("..."), "BtnScnGetCand" + nCand, PnlScnCands, 456, nTop - 1, 36, 23));
            }
            (LblScnCand1, TbxScnCand1, BtnScnGetCand1) = scnCand(1);
            (LblScnCand2, TbxScnCand2, BtnScnGetCand2) = scnCand(2);
            (LblScnCand3, TbxScnCand3, BtnScnGetCand3) = scnCand(3);
            (LblScnCand4, TbxScnCand4, BtnScnGetCand4) = scnCand(4);
            (LblScnCand5, TbxScnCand5, BtnScnGetCand5) = scnCand(5);
            LblScnCandOthers = place(newLabel(""), "LblScnCandOthers", PnlScnCands, 90, 130, 460);
            PnlScnCands.BringToFront();

            PnlScnAutoUpdate = place(new RadPanel(), "PnlScnAutoUpdate", TbpgScnContestInfo, 580, 198, 370, 34);
            ChkScnAutoUpdate = place(newCheck("Auto update every"), "ChkScnAutoUpdate", PnlScnAutoUpdate, 6, 4, 140, 24);
            UpdScnAutoUpdate = place(newSpin(), "UpdScnAutoUpdate", PnlScnAutoUpdate, 150, 5, 60);
            radLabel10 = place(newLabel("secs"), "radLabel10", PnlScnAutoUpdate, 214, 8);
            GrpScnResPages = place(new RadGroupBox { Text = "Result pages" }, "GrpScnResPages", TbpgScnContestInfo, 580, 238, 370, 80);
            BtnScnResPages = place(newButton("Candidate Paging Settings"), "BtnScnResPages", GrpScnResPages, 8, 20, 200, 25);
            LblScnResPages = place(newLabel(""), "LblScnResPages", GrpScnResPages, 8, 52, 350);

            radLabel66 = place(newLabel("Type:"), "radLabel66", TbpgScnCaptionInfo, 8, 9);
            TbxScnType = place(newText(), "TbxScnType", TbpgScnCaptionInfo, 90, 6, 250);
            radLabel92 = place(newLabel("Captions:"), "radLabel92", TbpgScnCaptionInfo, 8, 33);
            TbxScnNumCaptions = place(newText(), "TbxScnNumCaptions", TbpgScnCaptionInfo, 90, 30, 60);
            (LblScnLabel1, TbxScnLabel1) = row("ScnLabel1", "Label 1:", TbpgScnCaptionInfo, 64, 500);
            (LblScnLabel2, TbxScnLabel2) = row("ScnLabel2", "Label 2:", TbpgScnCaptionInfo, 88, 500);
            (LblScnLabel3, TbxScnLabel3) = row("ScnLabel3", "Label 3:", TbpgScnCaptionInfo, 112, 500);
            (LblScnLabel4, TbxScnLabel4) = row("ScnLabel4", "Label 4:", TbpgScnCaptionInfo, 136, 500);
            (LblScnLabel5, TbxScnLabel5) = row("ScnLabel5", "Label 5:", TbpgScnCaptionInfo, 160, 500);
            (LblScnLabel6, TbxScnLabel6) = row("ScnLabel6", "Label 6:", TbpgScnCaptionInfo, 184, 500);

            GrpBkgMain = place(new RadGroupBox { Text = "Main Background" }, "GrpBkgMain", TbpgScenes, 1012, 4, 362, 336);
            radLabel22 = place(newLabel("Background:"), "radLabel22", GrpBkgMain, 8, 27);
            CboBkgScene = place(newList(), "CboBkgScene", GrpBkgMain, 90, 24, 262);
            ChkBkgLinkedShow = place(newCheck("Show with the scene"), "ChkBkgLinkedShow", GrpBkgMain, 90, 52, 200, 24);
            PbxBkgOnAir = place(newLed(), "PbxBkgOnAir", GrpBkgMain, 8, 89);
            BtnBkgTake = place(newButton("Take"), "BtnBkgTake", GrpBkgMain, 30, 84, 70, 26);
            LblBkgTake = under(newLabel("Ctrl-NumPad +"), "LblBkgTake", BtnBkgTake);
            BtnBkgPreview = place(newButton("Show Preview"), "BtnBkgPreview", GrpBkgMain, 106, 84, 100, 26);
            BtnBkgClear = place(newButton("Clear"), "BtnBkgClear", GrpBkgMain, 212, 84, 70, 26);
            LblBkgClear = under(newLabel("Ctrl-NumPad -"), "LblBkgClear", BtnBkgClear);
            LblBkgOutput = place(newLabel("Output"), "LblBkgOutput", GrpBkgMain, 290, 90);
            PbxBkgImg = place(newThumb(), "PbxBkgImg", GrpBkgMain, 8, 134, 344, 194);

            BtnClearOutput = place(newButton("Clear All Outputs"), "BtnClearOutput", TbpgScenes, 1012, 350, 200, 30);
            LblClearAll = under(newLabel("F12"), "LblClearAll", BtnClearOutput);

            TmrScnAllContest = newTimer(10000, TmrScnAllContest_Tick);
            TmrScnAutoUpdate = newTimer(30000, TmrScnAutoUpdate_Tick);
            TmrScnSettingsChanged = newTimer(500, TmrScnSettingsChanged_Tick);
            TmrScnEventTextChanged = newTimer(500, TmrScnComboTextChanged_Tick);
            TmrScnPlaylistTextChanged = newTimer(500, TmrScnComboTextChanged_Tick);
            TmrScnContestTextChanged = newTimer(500, TmrScnComboTextChanged_Tick);
            TmrScnEventSelChange = newTimer(250, TmrScnComboSelChange_Tick);
            TmrScnPlaylistSelChange = newTimer(250, TmrScnComboSelChange_Tick);
            TmrScnContestSelChange = newTimer(250, TmrScnComboSelChange_Tick);
            #endregion

            #region Tickers tab: show / clear / preview all, thumbnail, the ten groups
            TbpgTickers = place(new RadPageViewPage { Text = "Tickers", AutoScroll = true }, "TbpgTickers", TabsMain, 0, 0);
            BtnTckShow = place(newButton("Show Selected"), "BtnTckShow", TbpgTickers, 8, 8, 120, 26);
            LblTckShowAll = under(newLabel("NumPad +"), "LblTckShowAll", BtnTckShow);
            BtnTckClear = place(newButton("Clear Selected"), "BtnTckClear", TbpgTickers, 136, 8, 120, 26);
            LblTckClearAll = under(newLabel("NumPad -"), "LblTckClearAll", BtnTckClear);
            BtnTckPreview = place(newButton("Show Preview"), "BtnTckPreview", TbpgTickers, 264, 8, 120, 26);
            LblTckOutput = place(newLabel("Output"), "LblTckOutput", TbpgTickers, 400, 14);
            radLabel43 = place(newLabel("Thumbnail:"), "radLabel43", TbpgTickers, 1140, 8);
            PbxTckThumb = place(newThumb(), "PbxTckThumb", TbpgTickers, 1210, 2, 160, 90);

            // Stacked from the top that setupAllTabs gives the first group.
            int nTckTop = 94;
            RadGroupBox newTckGroup(string strName, string strText, int nHeight)
            {
                RadGroupBox grp = place(new RadGroupBox { Text = strText }, strName, TbpgTickers, 4, nTckTop, 1368, nHeight);
                nTckTop += nHeight + 5;
                return grp;
            }
            GrpTckBug = newTckGroup("GrpTckBug", "Bug", 60);
            GrpTckBackground = newTckGroup("GrpTckBackground", "Background", 60);
            GrpTckTtlParty = newTckGroup("GrpTckTtlParty", "Total Party", 60);
            GrpTckRdgResults = newTckGroup("GrpTckRdgResults", "Riding Results", 84);
            GrpTckBrkNews = newTckGroup("GrpTckBrkNews", "Breaking News", 60);
            GrpTckNews = newTckGroup("GrpTckNews", "News", 60);
            GrpTckUtlParty = newTckGroup("GrpTckUtlParty", "Utility Party", 60);
            GrpTckSponsor = newTckGroup("GrpTckSponsor", "Sponsor", 60);
            GrpTckWidget = newTckGroup("GrpTckWidget", "Widget", 60);
            GrpTckTimer = newTckGroup("GrpTckTimer", "Timer", 60);
            RadGroupBox[] agrpTck = { GrpTckBug, GrpTckBackground, GrpTckTtlParty, GrpTckRdgResults, GrpTckBrkNews, GrpTckNews, GrpTckUtlParty, GrpTckSponsor, GrpTckWidget, GrpTckTimer };

            T[] tck<T>(Func<T> fnNew, string strName, int nLeft, int nTop, int nWidth = 0, int nHeight = 0, Action<T, int> actWire = null) where T : Control
                => many(fnNew, strName, astrTck, agrpTck, nLeft, nTop, nWidth, nHeight, actWire);

            // What every group has, in the order of astrTck: select, on-air LED, show and clear with their hot keys, thumbnail, scene
            EventHandler[] aevtTckShow = { BtnTckBugShow_Click, BtnTckBkgShow_Click, BtnTckTtlPartyShow_Click, BtnTckRdgResultsShow_Click, BtnTckBrkNewsShow_Click, BtnTckNewsShow_Click, BtnTckUtlPartyShow_Click, BtnTckSponsorShow_Click, BtnTckWidgetShow_Click, BtnTckTimerShow_Click };
            EventHandler[] aevtTckClear = { BtnTckBugClear_Click, BtnTckBkgClear_Click, BtnTckTtlPartyClear_Click, BtnTckRdgResultsClear_Click, BtnTckBrkNewsClear_Click, BtnTckNewsClear_Click, BtnTckUtlPartyClear_Click, BtnTckSponsorClear_Click, BtnTckWidgetClear_Click, BtnTckTimerClear_Click };
            EventHandler[] aevtTckThumb = { ChkTckBugThumb_CheckStateChanged, ChkTckBkgThumb_CheckStateChanged, ChkTckTtlPartyThumb_CheckStateChanged, ChkTckRdgResultsThumb_CheckStateChanged, ChkTckBrkNewsThumb_CheckStateChanged, ChkTckNewsThumb_CheckStateChanged, ChkTckUtlPartyThumb_CheckStateChanged, ChkTckSponsorThumb_CheckStateChanged, ChkTckWidgetThumb_CheckStateChanged, ChkTckTimerThumb_CheckStateChanged };
            Telerik.WinControls.UI.Data.PositionChangedEventHandler[] aevtTckScene = { CboTckBugScene_SelectedIndexChanged, CboTckBkgScene_SelectedIndexChanged, CboTckTtlPartyScene_SelectedIndexChanged, CboTckRdgResultsScene_SelectedIndexChanged, CboTckBrkNewsScene_SelectedIndexChanged, CboTckNewsScene_SelectedIndexChanged, CboTckUtlPartyScene_SelectedIndexChanged, CboTckSponsorScene_SelectedIndexChanged, CboTckWidgetScene_SelectedIndexChanged, CboTckTimerScene_SelectedIndexChanged };
            Telerik.WinControls.ToolTipTextNeededEventHandler[] aevtTckSceneTip = { CboTckBugScene_ToolTipTextNeeded, CboTckBkgScene_ToolTipTextNeeded, CboTckTtlPartyScene_ToolTipTextNeeded, CboTckRdgResultsScene_ToolTipTextNeeded, CboTckBrkNewsScene_ToolTipTextNeeded, CboTckNewsScene_ToolTipTextNeeded, CboTckUtlPartyScene_ToolTipTextNeeded, CboTckSponsorScene_ToolTipTextNeeded, CboTckWidgetScene_ToolTipTextNeeded, CboTckTimerScene_ToolTipTextNeeded };
            (ChkTckBug, ChkTckBkg, ChkTckTtlParty, ChkTckRdgResults, ChkTckBrkNews, ChkTckNews, ChkTckUtlParty, ChkTckSponsor, ChkTckWidget, ChkTckTimer) = ten(tck(() => newCheck("Select"), "ChkTck{0}", 8, 14, 62, 22, (chk, n) => chk.CheckStateChanged += ChkTckSelect_CheckStateChanged));
            (PbxTckBugOnAir, PbxTckBkgOnAir, PbxTckTtlPartyOnAir, PbxTckRdgResultsOnAir, PbxTckBrkNewsOnAir, PbxTckNewsOnAir, PbxTckUtlPartyOnAir, PbxTckSponsorOnAir, PbxTckWidgetOnAir, PbxTckTimerOnAir) = ten(tck(newLed, "PbxTck{0}OnAir", 74, 17));
            (BtnTckBugShow, BtnTckBkgShow, BtnTckTtlPartyShow, BtnTckRdgResultsShow, BtnTckBrkNewsShow, BtnTckNewsShow, BtnTckUtlPartyShow, BtnTckSponsorShow, BtnTckWidgetShow, BtnTckTimerShow) = ten(tck(() => newButton("Show"), "BtnTck{0}Show", 96, 12, 70, 23, (btn, n) => btn.Click += aevtTckShow[n]));
            (LblTckBugShow, LblTckBkgShow, LblTckTtlPartyShow, LblTckRdgResultsShow, LblTckBrkNewsShow, LblTckNewsShow, LblTckUtlPartyShow, LblTckSponsorShow, LblTckWidgetShow, LblTckTimerShow) = ten(tck(() => newLabel("NumPad"), "LblTck{0}Show", 110, 38));
            (BtnTckBugClear, BtnTckBkgClear, BtnTckTtlPartyClear, BtnTckRdgResultsClear, BtnTckBrkNewsClear, BtnTckNewsClear, BtnTckUtlPartyClear, BtnTckSponsorClear, BtnTckWidgetClear, BtnTckTimerClear) = ten(tck(() => newButton("Clear"), "BtnTck{0}Clear", 172, 12, 70, 23, (btn, n) => btn.Click += aevtTckClear[n]));
            (LblTckBugClear, LblTckBkgClear, LblTckTtlPartyClear, LblTckRdgResultsClear, LblTckBrkNewsClear, LblTckNewsClear, LblTckUtlPartyClear, LblTckSponsorClear, LblTckWidgetClear, LblTckTimerClear) = ten(tck(() => newLabel("Ctrl-NumPad"), "LblTck{0}Clear", 174, 38));
            (ChkTckBugThumb, ChkTckBkgThumb, ChkTckTtlPartyThumb, ChkTckRdgResultsThumb, ChkTckBrkNewsThumb, ChkTckNewsThumb, ChkTckUtlPartyThumb, ChkTckSponsorThumb, ChkTckWidgetThumb, ChkTckTimerThumb) = ten(tck(() => newCheck("Thumbnail"), "ChkTck{0}Thumb", 250, 13, 86, 22, (chk, n) => chk.CheckStateChanged += aevtTckThumb[n]));
            (CboTckBugScene, CboTckBkgScene, CboTckTtlPartyScene, CboTckRdgResultsScene, CboTckBrkNewsScene, CboTckNewsScene, CboTckUtlPartyScene, CboTckSponsorScene, CboTckWidgetScene, CboTckTimerScene) = ten(tck(newList, "CboTck{0}Scene", 342, 13, 230, 0, (cbo, n) =>
            {
                cbo.SelectedIndexChanged += aevtTckScene[n];
                cbo.ToolTipTextNeeded += aevtTckSceneTip[n];
            }));

            ChkTckBkgLinkedShow = place(newCheck("Show with the tickers"), "ChkTckBkgLinkedShow", GrpTckBackground, 342, 36, 200, 22);

            // Total Party, Utility Party and Riding Results: event or playlist; results sort, loop timer and paging
            RadGroupBox[] agrpResults = { GrpTckTtlParty, GrpTckUtlParty, GrpTckRdgResults };
            string[] astrResults = { "TtlParty", "UtlParty", "RdgResults" };
            T[] results<T>(Func<T> fnNew, string strName, int nLeft, int nTop, int nWidth = 0, int nHeight = 0) where T : Control
                => many(fnNew, strName, astrResults, agrpResults, nLeft, nTop, nWidth, nHeight, null);
            (T, T, T) three<T>(T[] actl) => (actl[0], actl[1], actl[2]);
            (RdoTckTtlPartyEvent, RdoTckUtlPartyEvent, RdoTckRdgResultsEvent) = three(results(() => newRadio("Event"), "RdoTck{0}Event", 584, 13, 64, 22));
            (CboTckTtlPartyEvent, CboTckUtlPartyEvent, CboTckRdgResultsEvent) = three(results(newList, "CboTck{0}Event", 652, 13, 230));
            (RdoTckTtlPartyPlaylist, RdoTckUtlPartyPlaylist, RdoTckRdgResultsPlaylist) = three(results(() => newRadio("Playlist"), "RdoTck{0}Playlist", 890, 13, 72, 22));
            (CboTckTtlPartyPlaylist, CboTckUtlPartyPlaylist, CboTckRdgResultsPlaylist) = three(results(newList, "CboTck{0}Playlist", 966, 13, 196));
            (radLabel83, radLabel84, radLabel57) = three(radLabels("Results:", new[] { "83", "84", "57" }, agrpResults, 584, 39));
            (CboTckTtlPartySortResType, CboTckUtlPartySortResType, CboTckRdgResultsSortResType) = three(results(newList, "CboTck{0}SortResType", 652, 36, 200));
            (radLabel39, radLabel34, radLabel44) = three(radLabels("Every", new[] { "39", "34", "44" }, agrpResults, 864, 39));
            (UpdTckTtlPartyTimer, UpdTckUtlPartyTimer, UpdTckRdgResultsTimer) = three(results(newSpin, "UpdTck{0}Timer", 906, 36, 56));
            (radLabel40, radLabel60, radLabel33) = three(radLabels("secs", new[] { "40", "60", "33" }, agrpResults, 966, 39));
            (BtnTckTtlPartyPages, BtnTckUtlPartyPages, BtnTckRdgResultsCandPages) = three(many(() => newButton("Paging..."), "{0}", new[] { "BtnTckTtlPartyPages", "BtnTckUtlPartyPages", "BtnTckRdgResultsCandPages" }, agrpResults, 1004, 35, 80, 23, null));
            (LblTckTtlPartyPages, LblTckUtlPartyPages, LblTckRdgResultsCandPages) = three(many(() => newLabel(""), "{0}", new[] { "LblTckTtlPartyPages", "LblTckUtlPartyPages", "LblTckRdgResultsCandPages" }, agrpResults, 1090, 39, 0, 0, null));
            ChkTckTtlPartyUseUpdate = place(newCheck("Use update"), "ChkTckTtlPartyUseUpdate", GrpTckTtlParty, 342, 36, 120, 22);
            ChkTckUtlPartyUseUpdate = place(newCheck("Use update"), "ChkTckUtlPartyUseUpdate", GrpTckUtlParty, 342, 36, 120, 22);
            radGroupBox1 = place(new RadGroupBox { Text = "Contest order" }, "radGroupBox1", GrpTckRdgResults, 342, 34, 234, 46);
            RdoTckRdgResultsSortAlpha = place(newRadio("Alphabetical"), "RdoTckRdgResultsSortAlpha", radGroupBox1, 8, 18, 110, 22);
            RdoTckRdgResultsSortID = place(newRadio("By ID"), "RdoTckRdgResultsSortID", radGroupBox1, 124, 18, 90, 22);
            radLabel59 = place(newLabel("Contest:"), "radLabel59", GrpTckRdgResults, 584, 62);
            CboTckRdgResultsContest = place(newList(), "CboTckRdgResultsContest", GrpTckRdgResults, 652, 59, 420);
            radLabel58 = place(newLabel("Loop:"), "radLabel58", GrpTckRdgResults, 1084, 62);
            BtnTckRdgResultsPause = place(newButton("Pause"), "BtnTckRdgResultsPause", GrpTckRdgResults, 1124, 58, 64, 23);
            ChkTckRdgResultsUseUpdate = place(newCheck("Use update"), "ChkTckRdgResultsUseUpdate", GrpTckRdgResults, 1200, 59, 120, 22);

            PnlTckBrkNewsPageCtrls = place(new RadPanel(), "PnlTckBrkNewsPageCtrls", GrpTckBrkNews, 584, 10, 290, 28);
            radLabel15 = place(newLabel("Every"), "radLabel15", PnlTckBrkNewsPageCtrls, 2, 6);
            UpdTckBrkNewsTimer = place(newSpin(), "UpdTckBrkNewsTimer", PnlTckBrkNewsPageCtrls, 44, 3, 56);
            radLabel77 = place(newLabel("secs"), "radLabel77", PnlTckBrkNewsPageCtrls, 104, 6);
            ChkTckBrkNewsUseUpdate = place(newCheck("Use update"), "ChkTckBrkNewsUseUpdate", PnlTckBrkNewsPageCtrls, 144, 2, 120, 22);
            BtnTckBrkNewsRefresh = place(newButton("Refresh"), "BtnTckBrkNewsRefresh", GrpTckBrkNews, 884, 12, 80, 23);
            LblTckBrkNewsInfo = place(newLabel(""), "LblTckBrkNewsInfo", GrpTckBrkNews, 584, 40, 760);

            PnlTckNewsPageCtrls = place(new RadPanel(), "PnlTckNewsPageCtrls", GrpTckNews, 584, 10, 290, 28);
            radLabel27 = place(newLabel("Every"), "radLabel27", PnlTckNewsPageCtrls, 2, 6);
            UpdTckNewsTimer = place(newSpin(), "UpdTckNewsTimer", PnlTckNewsPageCtrls, 44, 3, 56);
            radLabel51 = place(newLabel("secs"), "radLabel51", PnlTckNewsPageCtrls, 104, 6);
            ChkTckNewsUseUpdate = place(newCheck("Use update"), "ChkTckNewsUseUpdate", PnlTckNewsPageCtrls, 144, 2, 120, 22);
            BtnTckNewsRefresh = place(newButton("Refresh"), "BtnTckNewsRefresh", GrpTckNews, 884, 12, 80, 23);
            LblTckNewsInfo = place(newLabel(""), "LblTckNewsInfo", GrpTckNews, 584, 40, 760);

            radLabel53 = place(newLabel("Type:"), "radLabel53", GrpTckTimer, 584, 16);
            CboTckTimerType = place(newList(), "CboTckTimerType", GrpTckTimer, 630, 13, 160);
            CboTckTimerType.Items.Add("Clock");
            CboTckTimerType.Items.Add("Countdown");
            CboTckTimerType.Items.Add("Count-up");
            CboTckTimerType.Items.Add("Countdown to clock");
            CboTckTimerType.Items.Add("Stopwatch");
            radLabel11 = place(newLabel("Format:"), "radLabel11", GrpTckTimer, 800, 16);
            CboTckTimerFormat = place(newList(), "CboTckTimerFormat", GrpTckTimer, 852, 13, 120);
            BtnTckTimerProps = place(newButton("Properties..."), "BtnTckTimerProps", GrpTckTimer, 982, 12, 96, 23);
            BtnTckTimerPause = place(newButton("Pause"), "BtnTckTimerPause", GrpTckTimer, 584, 35, 70, 23);
            BtnTckTimerReset = place(newButton("Reset"), "BtnTckTimerReset", GrpTckTimer, 660, 35, 70, 23);
            LblTckTimerData = place(newLabel(""), "LblTckTimerData", GrpTckTimer, 740, 39, 400);

            radLabel14 = place(newLabel("Widget:"), "radLabel14", GrpTckWidget, 584, 16);
            CboTckWidget = place(newList(), "CboTckWidget", GrpTckWidget, 640, 13, 200);
            TbxTckWidgetHours = place(newText(), "TbxTckWidgetHours", GrpTckWidget, 584, 36, 30);
            radLabel25 = place(newLabel(":"), "radLabel25", GrpTckWidget, 616, 39);
            TbxTckWidgetMins = place(newText(), "TbxTckWidgetMins", GrpTckWidget, 626, 36, 30);
            radLabel16 = place(newLabel(":"), "radLabel16", GrpTckWidget, 658, 39);
            TbxTckWidgetSecs = place(newText(), "TbxTckWidgetSecs", GrpTckWidget, 668, 36, 30);
            BtnTckWidgetSet = place(newButton("Set"), "BtnTckWidgetSet", GrpTckWidget, 706, 35, 56, 23);
            BtnTckWidgetStart = place(newButton("Start"), "BtnTckWidgetStart", GrpTckWidget, 768, 35, 56, 23);
            BtnTckWidgetStop = place(newButton("Stop"), "BtnTckWidgetStop", GrpTckWidget, 830, 35, 56, 23);

            TmrTckRdgResultsTimer = newTimer(10000, TmrTckRdgResultsTimer_Tick);
            TmrTckTtlPartyTimer = newTimer(10000, TmrTckTtlPartyTimer_Tick);
            TmrTckUtlPartyTimer = newTimer(10000, TmrTckUtlPartyTimer_Tick);
            TmrTckBrkNewsTimer = newTimer(10000, TmrTckBrkNewsTimer_Tick);
            TmrTckNewsTimer = newTimer(10000, TmrTckNewsTimer_Tick);
            TmrTckBrkNewsUpdate = newTimer(1000, TmrTckBrkNewsUpdate_Tick);
            TmrTckBrkNewsInfoUpdt = newTimer(1000, TmrTckBrkNewsInfoUpdt_Tick);
            TmrTckNewsUpdate = newTimer(1000, TmrTckNewsUpdate_Tick);
            TmrTckNewsInfoUpdt = newTimer(1000, TmrTckNewsInfoUpdt_Tick);
            TmrTckTimer = newTimer(1000, TmrTckTimer_Tick);
            TmrTckRdgResEventTextChanged = newTimer(500, TmrTckRdgResComboTextChanged_Tick);
            TmrTckRdgResPlaylistTextChanged = newTimer(500, TmrTckRdgResComboTextChanged_Tick);
            TmrTckRdgResContestTextChanged = newTimer(500, TmrTckRdgResComboTextChanged_Tick);
            TmrTckRdgResEventSelChange = newTimer(250, TmrTckRdgResComboSelChange_Tick);
            TmrTckRdgResPlaylistSelChange = newTimer(250, TmrTckRdgResComboSelChange_Tick);
            TmrTckRdgResContestSelChange = newTimer(250, TmrTckRdgResComboSelChange_Tick);
            #endregion

            #region Start-up, clock, IP commands, agent status; workers
            TmrInit = newTimer(500, TmrInit_Tick);
            TmrClock = newTimer(1000, TmrClock_Tick);
            TmrCheckFillScenes = newTimer(1000, TmrCheckFillScenes_Tick);
            TmrRestart = newTimer(1000, TmrRestart_Tick);
            TmrIPCmdConnect = newTimer(5000, TmrIPCmdConnect_Tick);
            TmrIPCmdClearStatus = newTimer(3000, TmrIPCmdClearStatus_Tick);
            TmrAgentStatus = newTimer(60000, TmrAgentStatus_Tick);

            BgwrkrXpr = new BackgroundWorker { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
            BgwrkrXpr.DoWork += BgwrkrXpr_DoWork;
            BgwrkrXpr.ProgressChanged += BgwrkrXpr_ProgressChanged;
            BgwrkrXpr.RunWorkerCompleted += BgwrkrXpr_RunWorkerCompleted;
            BgwrkrXpr2 = new BackgroundWorker { WorkerSupportsCancellation = true };
            BgwrkrXpr2.DoWork += BgwrkrXpr2_DoWork;
            BgwrkrXpr2.ProgressChanged += BgwrkrXpr2_ProgressChanged;
            BgwrkrUICmd = new BackgroundWorker { WorkerSupportsCancellation = true };
            BgwrkrUICmd.DoWork += BgwrkrUICmd_DoWork;
            BgwrkrIPCmd = new BackgroundWorker { WorkerReportsProgress = true };
            BgwrkrIPCmd.DoWork += BgwrkrIPCmd_DoWork;
            BgwrkrIPCmd.ProgressChanged += BgwrkrIPCmd_ProgressChanged;
            BackgroundWorker newDbWorker()
            {
                BackgroundWorker bgwrkr = new BackgroundWorker { WorkerSupportsCancellation = true };
                bgwrkr.DoWork += BgwrkrDb_DoWork;
                return bgwrkr;
            }
            (BgwrkrDb1, BgwrkrDb2, BgwrkrDb3, BgwrkrDb4) = (newDbWorker(), newDbWorker(), newDbWorker(), newDbWorker());
            #endregion

            #region Events of the scenes, background and tickers controls
            TabsMain.SelectedPageChanged += TabsMain_SelectedPageChanged;

            BtnScnTake.Click += BtnScnTake_Click;
            BtnScnPreview.Click += BtnScnPreview_Click;
            BtnScnCue.Click += BtnScnCue_Click;
            BtnScnClear.Click += BtnScnClear_Click;
            BtnScnRefreshEventPlaylist.Click += BtnScnRefreshEventPlaylist_Click;
            BtnScnResPages.Click += BtnScnResPages_Click;
            foreach (RadButton btnGetCand in new[] { BtnScnGetCand1, BtnScnGetCand2, BtnScnGetCand3, BtnScnGetCand4, BtnScnGetCand5 })
                btnGetCand.Click += BtnScnGetCand_Click;
            CboScnScene.SelectedIndexChanged += CboScnScene_SelectedIndexChanged;
            CboScnScene.ToolTipTextNeeded += CboScnScene_ToolTipTextNeeded;
            CboScnBkgScene.SelectedIndexChanged += CboScnBkgScene_SelectedIndexChanged;
            CboScnBkgScene.ToolTipTextNeeded += CboScnBkgScene_ToolTipTextNeeded;
            foreach (RadDropDownList cboScn in new[] { CboScnEvent, CboScnPlaylist, CboScnContest })
            {
                cboScn.SelectedIndexChanged += CboScnCombo_SelectedIndexChanged;
                cboScn.TextChanged += CboScnCombo_TextChanged;
            }
            CboScnEvent.Enter += CboScnEvent_Enter;
            CboScnPlaylist.Enter += CboScnPlaylist_Enter;
            CboScnSortResType.SelectedIndexChanged += CboScnSortResType_SelectedIndexChanged;
            ChkScnAutoUpdate.CheckStateChanged += ChkScnAutoUpdate_CheckStateChanged;
            ChkScnBkgImg.CheckStateChanged += ChkScnBkgImg_CheckStateChanged;
            RdoScnEvent.CheckStateChanged += RdoScnEvent_CheckStateChanged;
            RdoScnPlaylist.CheckStateChanged += RdoScnPlaylist_CheckStateChanged;
            RdoScnContest.CheckStateChanged += RdoScnContest_CheckStateChanged;
            RdoScnAllContests.CheckStateChanged += RdoScnAllContests_CheckStateChanged;
            RdoScnAllContestSortAlpha.CheckStateChanged += RdoScnAllContestSort_CheckStateChanged;
            RdoScnAllContestSortID.CheckStateChanged += RdoScnAllContestSort_CheckStateChanged;
            UpdScnAllContestTimer.ValueChanged += UpdScnAllContestTimer_ValueChanged;
            UpdScnAutoUpdate.ValueChanged += UpdScnAutoUpdate_ValueChanged;

            BtnBkgTake.Click += BtnBkgTake_Click;
            BtnBkgPreview.Click += BtnBkgPreview_Click;
            BtnBkgClear.Click += BtnBkgClear_Click;
            CboBkgScene.SelectedIndexChanged += CboBkgScene_SelectedIndexChanged;
            CboBkgScene.ToolTipTextNeeded += CboBkgScene_ToolTipTextNeeded;
            ChkBkgLinkedShow.CheckStateChanged += ChkBkgLinkedShow_CheckStateChanged;
            BtnClearOutput.Click += BtnClearOutput_Click;

            BtnTckShow.Click += BtnTckShow_Click;
            BtnTckClear.Click += BtnTckClear_Click;
            BtnTckPreview.Click += BtnTckPreview_Click;
            ChkTckBkgLinkedShow.CheckStateChanged += ChkTckBkgLinkedShow_CheckStateChanged;
            RdoTckTtlPartyEvent.CheckStateChanged += RdoTckTtlPartyEvent_CheckStateChanged;
            RdoTckTtlPartyPlaylist.CheckStateChanged += RdoTckTtlPartyPlaylist_CheckStateChanged;
            CboTckTtlPartyEvent.Enter += CboTckTtlPartyEvent_Enter;
            CboTckTtlPartyEvent.SelectedIndexChanged += CboTckTtlPartyEvent_SelectedIndexChanged;
            CboTckTtlPartyPlaylist.Enter += CboTckTtlPartyPlaylist_Enter;
            CboTckTtlPartyPlaylist.SelectedIndexChanged += CboTckTtlPartyPlaylist_SelectedIndexChanged;
            CboTckTtlPartySortResType.SelectedIndexChanged += CboTckTtlPartySortResType_SelectedIndexChanged;
            UpdTckTtlPartyTimer.ValueChanged += UpdTckTtlPartyTimer_ValueChanged;
            BtnTckTtlPartyPages.Click += BtnTckTtlPartyPages_Click;
            RdoTckUtlPartyEvent.CheckStateChanged += RdoTckUtlPartyEvent_CheckStateChanged;
            RdoTckUtlPartyPlaylist.CheckStateChanged += RdoTckUtlPartyPlaylist_CheckStateChanged;
            CboTckUtlPartyEvent.Enter += CboTckUtlPartyEvent_Enter;
            CboTckUtlPartyEvent.SelectedIndexChanged += CboTckUtlPartyEvent_SelectedIndexChanged;
            CboTckUtlPartyPlaylist.Enter += CboTckUtlPartyPlaylist_Enter;
            CboTckUtlPartyPlaylist.SelectedIndexChanged += CboTckUtlPartyPlaylist_SelectedIndexChanged;
            CboTckUtlPartySortResType.SelectedIndexChanged += CboTckUtlPartySortResType_SelectedIndexChanged;
            UpdTckUtlPartyTimer.ValueChanged += UpdTckUtlPartyTimer_ValueChanged;
            BtnTckUtlPartyPages.Click += BtnTckUtlPartyPages_Click;
            RdoTckRdgResultsEvent.CheckStateChanged += RdoTckRdgResultsEvent_CheckStateChanged;
            RdoTckRdgResultsPlaylist.CheckStateChanged += RdoTckRdgResultsPlaylist_CheckStateChanged;
            RdoTckRdgResultsSortAlpha.CheckStateChanged += RdoTckRdgResultsSort_CheckStateChanged;
            RdoTckRdgResultsSortID.CheckStateChanged += RdoTckRdgResultsSort_CheckStateChanged;
            CboTckRdgResultsEvent.Enter += CboTckRdgResultsEvent_Enter;
            CboTckRdgResultsPlaylist.Enter += CboTckRdgResultsPlaylist_Enter;
            foreach (RadDropDownList cboRdgRes in new[] { CboTckRdgResultsEvent, CboTckRdgResultsPlaylist, CboTckRdgResultsContest })
            {
                cboRdgRes.SelectedIndexChanged += CboTckRdgResCombo_SelectedIndexChanged;
                cboRdgRes.TextChanged += CboTckRdgResCombo_TextChanged;
                cboRdgRes.Leave += CboTckRdgResCombo_Leave;
            }
            CboTckRdgResultsSortResType.SelectedIndexChanged += CboTckRdgResultsSortResType_SelectedIndexChanged;
            UpdTckRdgResultsTimer.ValueChanged += UpdTckRdgResultsTimer_ValueChanged;
            BtnTckRdgResultsPause.Click += BtnTckRdgResultsPause_Click;
            BtnTckRdgResultsCandPages.Click += BtnTckRdgResultsCandPages_Click;
            UpdTckBrkNewsTimer.ValueChanged += UpdTckBrkNewsTimer_ValueChanged;
            BtnTckBrkNewsRefresh.Click += BtnTckBrkNewsRefresh_Click;
            UpdTckNewsTimer.ValueChanged += UpdTckNewsTimer_ValueChanged;
            BtnTckNewsRefresh.Click += BtnTckNewsRefresh_Click;
            CboTckTimerType.SelectedIndexChanged += CboTckTimerType_SelectedIndexChanged;
            BtnTckTimerProps.Click += BtnTckTimerProps_Click;
            BtnTckTimerPause.Click += BtnTckTimerPause_Click;
            BtnTckTimerReset.Click += BtnTckTimerReset_Click;
            CboTckWidget.SelectedIndexChanged += CboTckWidget_SelectedIndexChanged;
            BtnTckWidgetSet.Click += BtnTckWidgetSet_Click;
            BtnTckWidgetStart.Click += BtnTckWidgetStart_Click;
            BtnTckWidgetStop.Click += BtnTckWidgetStop_Click;

            foreach (Action actWire in lstWiring)
                actWire();
            #endregion

            #region FormMain
            Name = "FormMain";
            Text = "Elections Player";
            Size = new Size(1400, 900);
            StartPosition = FormStartPosition.CenterScreen;
            KeyPreview = true;
            MainMenuStrip = MenuMain;
            Load += FormMain_Load;
            KeyDown += FormMain_KeyDown;
            FormClosing += FormMain_FormClosing;
            FormClosed += FormMain_FormClosed;
            ResumeLayout(false);
            PerformLayout();
            #endregion
        }
    }
}
