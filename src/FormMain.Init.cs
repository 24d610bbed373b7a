/*
 * Sets up and tears down the main player window, which runs four rundown tabs side by side. The
 * constructor copies each tab's designer controls and timers into arrays of four, so slot n always
 * belongs to the controls numbered n+1 and other code can work on any rundown by index. Load reads
 * preferences, checks credentials, runs the tab, hotkey, headshot and thumbnail setup, starts
 * three background workers and the init and clock timers, and ends with the menu and tabs
 * disabled. FormClosing stops the per-rundown timers, closes command outputs, clears the outputs,
 * waits a bounded time for two command engines to drain, and saves grid layouts for visible
 * rundown tabs. RefreshBoardSceneData turns a rundown scene type into its zero-based index and
 * reloads that rundown's playlist data.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading;
using System.Windows.Forms;
using BLSoft;
using ElectionsPlayer.Properties;
using Telerik.WinControls;
using Telerik.WinControls.Primitives;
using Telerik.WinControls.UI;
using MessageBox = Telerik.WinControls.RadMessageBox;
using Timer = System.Windows.Forms.Timer;
using System.Web;
using System.Security.Cryptography;
using Chameleon.API;
using System.Security.Cryptography.X509Certificates;
using static ElectionsPlayer.Globals;

namespace ElectionsPlayer
{
    public partial class FormMain : RadForm
    {
        /// <summary>
        /// Maps Rundown1..Rundown4 to rundown index 0..3 (for example, Rundown3 goes to index 2).
        /// Other scene types fall through the switch and nothing happens.
        /// </summary>
        public void RefreshBoardSceneData(Board objBoard, OutputSceneType eScnType, PlayoutType ePlayoutType)
        {
            switch (eScnType)
            {
                case OutputSceneType.Rundown1:
                    // Every case clears the board's scene tag first and then refreshes that
                    // rundown's playlist data. Each case passes the same flags and differs only in
                    // the index.
                    clearBoardSceneTag(objBoard, ePlayoutType);
                    refreshPlsData(0, ePlayoutType, true, false);
                    break;
                case OutputSceneType.Rundown2:
                    clearBoardSceneTag(objBoard, ePlayoutType);
                    refreshPlsData(1, ePlayoutType, true, false);
                    break;
                case OutputSceneType.Rundown3:
                    clearBoardSceneTag(objBoard, ePlayoutType);
                    refreshPlsData(2, ePlayoutType, true, false);
                    break;
                case OutputSceneType.Rundown4:
                    clearBoardSceneTag(objBoard, ePlayoutType);
                    refreshPlsData(3, ePlayoutType, true, false);
                    break;
            }
        }

        #region rundown data members
        /// <summary>
        /// Every array in this region holds exactly four slots, one per rundown tab. Index n
        /// matches the designer controls named with the number n+1.
        /// </summary>
        private bool[] m_abInitDBDone = new bool[4];
        private bool[] m_abDBWorkerStopped = new bool[4];
        private bool[] m_abPlsUpdate = new bool[4];
        private bool[] m_abPlsSelfChange = new bool[4];
        private bool[] m_abPlsQuickTimer = new bool[4];
        /// <summary>
        /// The show index and previous show index start at -1, set in the constructor, which no
        /// grid row index can equal.
        /// </summary>
        private int[] m_anPlsShowNdx = new int[4];
        private int[] m_anPlsPrvShowNdx = new int[4];
        /// <summary>
        /// Row heights start at Globals.BoardHeight for each rundown, and the extra top row count
        /// starts at 5.
        /// </summary>
        private int[] m_anPlsRowHeights = new int[4];
        private bool[] m_abPlsRowHeightChanged = new bool[4];
        private int[] m_anPlsExtraTopRows = new int[4];
        /// <summary>
        /// Unlike the fields around it, this is a single value rather than a per-rundown array, and
        /// it starts at -1.
        /// </summary>
        private int m_nPlsRenderTabList = -1;
        private RadGridView[] m_adgvPlsItems = new RadGridView[4];
        private PictureBox[] m_apbxPlsImg = new PictureBox[4];
        private Playlist[] m_aobjPlsCur = new Playlist[4];
        private RadTextBox[] m_atbxPlsNotes = new RadTextBox[4];
        private RadTextBox[] m_atbxPlsEvent = new RadTextBox[4];
        private RadTextBox[] m_atbxPlsDistrict = new RadTextBox[4];
        private RadDropDownList[] m_acboPlsRowHeight = new RadDropDownList[4];
        private RadDropDownList[] m_acboPlsListID = new RadDropDownList[4];
        private RadDropDownList[] m_acboPlsBin = new RadDropDownList[4];
        private RadCheckBox[] m_achkPlsAutoUpdList = new RadCheckBox[4];
        private RadToggleButton[] m_abtnPlsPlayList = new RadToggleButton[4];
        private RadToggleButton[] m_abtnPlsShowLoop = new RadToggleButton[4];
        private RadButton[] m_achkPlsHideInfo = new RadButton[4];
        private TimeSpan[] m_atspPlsItemShow = new TimeSpan[4];
        private RadSpinEditor[] m_aupdPlsAutoUpdList = new RadSpinEditor[4];
        private RadSpinEditor[] m_aupdPlsTimer = new RadSpinEditor[4];
        private bool[] m_abPlsIDHasFocus = new bool[4];
        private Timer[] m_atmrPlsListIDFocused = new Timer[4];
        private RadButton[] m_abtnPlsShow = new RadButton[4];
        private RadButton[] m_abtnPlsHide = new RadButton[4];
        private RadButton[] m_abtnPlsPreview = new RadButton[4];
        private RadButton[] m_abtnPlsUpdateList = new RadButton[4];
        private RadButton[] m_abtnPlsCaptionsUp = new RadButton[4];
        private RadButton[] m_abtnPlsCaptionsDown = new RadButton[4];
        private RadButton[] m_abtnPlsCueSelect = new RadButton[4];
        private PlaylistItem[] m_aobjPlsSelChangeItem = new PlaylistItem[4];
        /// <summary>
        /// These lists, and the two UpdGrid lists below, are created empty in the constructor, so
        /// after construction no slot is null.
        /// </summary>
        private List<DbCmdInfo>[] m_alstPlsSelChangeDbCmdInfos = new List<DbCmdInfo>[4];
        private RadCheckBox[] m_achkPlsUseUpdateIfSameScene = new RadCheckBox[4];
        private Timer[] m_atmrPlsListBinTextChanged = new Timer[4];
        private Timer[] m_atmrPlsListIDTextChanged = new Timer[4];
        private Timer[] m_atmrPlsListBinSelChange = new Timer[4];
        private Timer[] m_atmrPlsListIDSelChange = new Timer[4];
        private Timer[] m_atmrPlsTimer = new Timer[4];
        private Timer[] m_atmrPlsAutoUpdList = new Timer[4];
        private Timer[] m_atmrPlsPvwTimer = new Timer[4];
        private Timer[] m_atmrPlsSelChange = new Timer[4];
        private Timer[] m_atmrPlsCheckOnState = new Timer[4];
        private Timer[] m_atmrPlsUpdGrid = new Timer[4];
        private List<DbCmdInfo>[] m_alstPlsUpdGridDbCmdInfos = new List<DbCmdInfo>[4];
        private Playlist[] m_aobjPlsUpdGridPlaylist = new Playlist[4];
        private List<PlaylistItem>[] m_alstPlsUpdGridPlaylistItem = new List<PlaylistItem>[4];
        private PlaylistItem[] m_aobjPlsCurAsyncItem = new PlaylistItem[4];
        private PlaylistItem[] m_aobjPlsCurPvwAsyncItem = new PlaylistItem[4];
        /// <summary>
        /// Only this one lock object serves all four rundowns, so thumbnail work for one rundown
        /// can block the other three.
        /// </summary>
        private object m_objThumbnailLock = new object();       // Thumbnail Sync object for all 4 Rundowns
        #endregion

        #region general members
        private List<RadPageViewPage> m_lstTabs = new List<RadPageViewPage>();
        private Dictionary<Keys, OutputSceneType> m_dctTckSceneTypeHotKeys = new Dictionary<Keys, OutputSceneType>();
        private Dictionary<string, DbCmdInfo> m_dctFillScenes = new Dictionary<string, DbCmdInfo>();
        private List<TickerItem> m_lstTckBrkNewsInfo = new List<TickerItem>();
        /// <summary>
        /// Both ticker indexes start at -1, before any item in their lists has been picked.
        /// </summary>
        private int m_nTckBrkNewsNdx = -1;
        private List<TickerItem> m_lstTckNewsInfo = new List<TickerItem>();
        private int m_nTckNewsNdx = -1;
        /// <summary>
        /// Starts at DateTime.MinValue, so it is earlier than any real time.
        /// </summary>
        private DateTime m_dtTckTimerShown = DateTime.MinValue;
        private DateTime m_dtCurTime = DateTime.Now;

        private object m_objXPrCmdThreadLock = new object();
        private object m_objUICmdThreadLock = new object();
        #endregion

        public FormMain()
        {
            // Must run first, because the rest of the constructor copies designer-created controls
            // and timers into the arrays. Before this call those controls would still be null.
            InitializeComponent();

            // Logging options are set here, before Load writes its "launched" entry, so that entry
            // already follows these settings.
            ErrorLog.LogFileUsePID = false;
            ErrorLog.LogTimeShowMilliseconds = true;

            #region rundown data members init
            // Resets the per-rundown state for all four slots. Arrays not touched here, such as
            // m_abInitDBDone, m_abDBWorkerStopped, m_abPlsIDHasFocus and the async item slots,
            // keep their default false or null.
            for (int n = 0; n < 4; n++)
            {
                m_abPlsUpdate[n] = false;
                m_abPlsSelfChange[n] = false;
                m_abPlsQuickTimer[n] = false;
                m_anPlsShowNdx[n] = -1;
                m_anPlsPrvShowNdx[n] = -1;
                m_aobjPlsCur[n] = null;
                m_anPlsRowHeights[n] = Globals.BoardHeight;
                m_anPlsExtraTopRows[n] = 5;
                m_abPlsRowHeightChanged[n] = false;
            }

            // Each block below maps array slot n to the control numbered n+1. For example,
            // m_adgvPlsItems[2] becomes DgvPls3Items. If the slot order in any block is changed, a
            // rundown index would reach another tab's control.
            m_adgvPlsItems[0] = DgvPls1Items;
            m_adgvPlsItems[1] = DgvPls2Items;
            m_adgvPlsItems[2] = DgvPls3Items;
            m_adgvPlsItems[3] = DgvPls4Items;

            m_atbxPlsNotes[0] = TbxPls1Notes;
            m_atbxPlsNotes[1] = TbxPls2Notes;
            m_atbxPlsNotes[2] = TbxPls3Notes;
            m_atbxPlsNotes[3] = TbxPls4Notes;

            m_atbxPlsEvent[0] = TbxPls1Event;
            m_atbxPlsEvent[1] = TbxPls2Event;
            m_atbxPlsEvent[2] = TbxPls3Event;
            m_atbxPlsEvent[3] = TbxPls4Event;

            m_atbxPlsDistrict[0] = TbxPls1District;
            m_atbxPlsDistrict[1] = TbxPls2District;
            m_atbxPlsDistrict[2] = TbxPls3District;
            m_atbxPlsDistrict[3] = TbxPls4District;

            m_apbxPlsImg[0] = PbxPls1Img;
            m_apbxPlsImg[1] = PbxPls2Img;
            m_apbxPlsImg[2] = PbxPls3Img;
            m_apbxPlsImg[3] = PbxPls4Img;

            m_acboPlsRowHeight[0] = CboPls1RowHeight;
            m_acboPlsRowHeight[1] = CboPls2RowHeight;
            m_acboPlsRowHeight[2] = CboPls3RowHeight;
            m_acboPlsRowHeight[3] = CboPls4RowHeight;

            m_acboPlsListID[0] = CboPls1ListID;
            m_acboPlsListID[1] = CboPls2ListID;
            m_acboPlsListID[2] = CboPls3ListID;
            m_acboPlsListID[3] = CboPls4ListID;

            m_acboPlsBin[0] = CboPls1ListBin;
            m_acboPlsBin[1] = CboPls2ListBin;
            m_acboPlsBin[2] = CboPls3ListBin;
            m_acboPlsBin[3] = CboPls4ListBin;

            m_achkPlsAutoUpdList[0] = ChkPls1AutoUpdList;
            m_achkPlsAutoUpdList[1] = ChkPls2AutoUpdList;
            m_achkPlsAutoUpdList[2] = ChkPls3AutoUpdList;
            m_achkPlsAutoUpdList[3] = ChkPls4AutoUpdList;

            m_abtnPlsPlayList[0] = BtnPls1PlayList;
            m_abtnPlsPlayList[1] = BtnPls2PlayList;
            m_abtnPlsPlayList[2] = BtnPls3PlayList;
            m_abtnPlsPlayList[3] = BtnPls4PlayList;

            m_abtnPlsShowLoop[0] = BtnPls1Loop;
            m_abtnPlsShowLoop[1] = BtnPls2Loop;
            m_abtnPlsShowLoop[2] = BtnPls3Loop;
            m_abtnPlsShowLoop[3] = BtnPls4Loop;

            m_achkPlsHideInfo[0] = BtnPls1ShowHideInfo;
            m_achkPlsHideInfo[1] = BtnPls2ShowHideInfo;
            m_achkPlsHideInfo[2] = BtnPls3ShowHideInfo;
            m_achkPlsHideInfo[3] = BtnPls4ShowHideInfo;

            m_atmrPlsAutoUpdList[0] = TmrPls1AutoUpdList;
            m_atmrPlsAutoUpdList[1] = TmrPls2AutoUpdList;
            m_atmrPlsAutoUpdList[2] = TmrPls3AutoUpdList;
            m_atmrPlsAutoUpdList[3] = TmrPls4AutoUpdList;

            m_atmrPlsSelChange[0] = TmrPls1SelChange;
            m_atmrPlsSelChange[1] = TmrPls2SelChange;
            m_atmrPlsSelChange[2] = TmrPls3SelChange;
            m_atmrPlsSelChange[3] = TmrPls4SelChange;

            // These slots get new empty lists rather than controls. Code that adds command infos
            // for a rundown can then use the slot directly.
            m_alstPlsSelChangeDbCmdInfos[0] = new List<DbCmdInfo>();
            m_alstPlsSelChangeDbCmdInfos[1] = new List<DbCmdInfo>();
            m_alstPlsSelChangeDbCmdInfos[2] = new List<DbCmdInfo>();
            m_alstPlsSelChangeDbCmdInfos[3] = new List<DbCmdInfo>();

            m_atmrPlsCheckOnState[0] = TmrPls1CheckOnState;
            m_atmrPlsCheckOnState[1] = TmrPls2CheckOnState;
            m_atmrPlsCheckOnState[2] = TmrPls3CheckOnState;
            m_atmrPlsCheckOnState[3] = TmrPls4CheckOnState;

            m_atmrPlsUpdGrid[0] = TmrPls1UpdGrid;
            m_atmrPlsUpdGrid[1] = TmrPls2UpdGrid;
            m_atmrPlsUpdGrid[2] = TmrPls3UpdGrid;
            m_atmrPlsUpdGrid[3] = TmrPls4UpdGrid;

            m_alstPlsUpdGridDbCmdInfos[0] = new List<DbCmdInfo>();
            m_alstPlsUpdGridDbCmdInfos[1] = new List<DbCmdInfo>();
            m_alstPlsUpdGridDbCmdInfos[2] = new List<DbCmdInfo>();
            m_alstPlsUpdGridDbCmdInfos[3] = new List<DbCmdInfo>();

            m_alstPlsUpdGridPlaylistItem[0] = new List<PlaylistItem>();
            m_alstPlsUpdGridPlaylistItem[1] = new List<PlaylistItem>();
            m_alstPlsUpdGridPlaylistItem[2] = new List<PlaylistItem>();
            m_alstPlsUpdGridPlaylistItem[3] = new List<PlaylistItem>();

            m_aupdPlsAutoUpdList[0] = UpdPls1AutoUpdList;
            m_aupdPlsAutoUpdList[1] = UpdPls2AutoUpdList;
            m_aupdPlsAutoUpdList[2] = UpdPls3AutoUpdList;
            m_aupdPlsAutoUpdList[3] = UpdPls4AutoUpdList;

            m_aupdPlsTimer[0] = UpdPls1Timer;
            m_aupdPlsTimer[1] = UpdPls2Timer;
            m_aupdPlsTimer[2] = UpdPls3Timer;
            m_aupdPlsTimer[3] = UpdPls4Timer;

            m_atmrPlsTimer[0] = TmrPls1Timer;
            m_atmrPlsTimer[1] = TmrPls2Timer;
            m_atmrPlsTimer[2] = TmrPls3Timer;
            m_atmrPlsTimer[3] = TmrPls4Timer;

            m_atmrPlsListBinTextChanged[0] = TmrPls1ListBinTextChanged;
            m_atmrPlsListBinTextChanged[1] = TmrPls2ListBinTextChanged;
            m_atmrPlsListBinTextChanged[2] = TmrPls3ListBinTextChanged;
            m_atmrPlsListBinTextChanged[3] = TmrPls4ListBinTextChanged;

            m_atmrPlsListIDTextChanged[0] = TmrPls1ListIDTextChanged;
            m_atmrPlsListIDTextChanged[1] = TmrPls2ListIDTextChanged;
            m_atmrPlsListIDTextChanged[2] = TmrPls3ListIDTextChanged;
            m_atmrPlsListIDTextChanged[3] = TmrPls4ListIDTextChanged;

            m_atmrPlsListBinSelChange[0] = TmrPls1ListBinSelChange;
            m_atmrPlsListBinSelChange[1] = TmrPls2ListBinSelChange;
            m_atmrPlsListBinSelChange[2] = TmrPls3ListBinSelChange;
            m_atmrPlsListBinSelChange[3] = TmrPls4ListBinSelChange;

            m_atmrPlsListIDSelChange[0] = TmrPls1ListIDSelChange;
            m_atmrPlsListIDSelChange[1] = TmrPls2ListIDSelChange;
            m_atmrPlsListIDSelChange[2] = TmrPls3ListIDSelChange;
            m_atmrPlsListIDSelChange[3] = TmrPls4ListIDSelChange;

            m_atmrPlsListIDFocused[0] = TmrPls1ListIDFocused;
            m_atmrPlsListIDFocused[1] = TmrPls2ListIDFocused;
            m_atmrPlsListIDFocused[2] = TmrPls3ListIDFocused;
            m_atmrPlsListIDFocused[3] = TmrPls4ListIDFocused;

            // Sets each rundown's item show time to a zero-length TimeSpan.
            for (int n = 0; n < 4; n++)
                m_atspPlsItemShow[n] = new TimeSpan(0);

            m_atmrPlsPvwTimer[0] = TmrPls1PvwTimer;
            m_atmrPlsPvwTimer[1] = TmrPls2PvwTimer;
            m_atmrPlsPvwTimer[2] = TmrPls3PvwTimer;
            m_atmrPlsPvwTimer[3] = TmrPls4PvwTimer;

            m_abtnPlsShow[0] = BtnPls1Take;
            m_abtnPlsShow[1] = BtnPls2Take;
            m_abtnPlsShow[2] = BtnPls3Take;
            m_abtnPlsShow[3] = BtnPls4Take;

            m_abtnPlsHide[0] = BtnPls1Clear;
            m_abtnPlsHide[1] = BtnPls2Clear;
            m_abtnPlsHide[2] = BtnPls3Clear;
            m_abtnPlsHide[3] = BtnPls4Clear;

            m_abtnPlsPreview[0] = BtnPls1Preview;
            m_abtnPlsPreview[1] = BtnPls2Preview;
            m_abtnPlsPreview[2] = BtnPls3Preview;
            m_abtnPlsPreview[3] = BtnPls4Preview;

            m_abtnPlsUpdateList[0] = BtnPls1UpdateList;
            m_abtnPlsUpdateList[1] = BtnPls2UpdateList;
            m_abtnPlsUpdateList[2] = BtnPls3UpdateList;
            m_abtnPlsUpdateList[3] = BtnPls4UpdateList;

            m_abtnPlsCaptionsUp[0] = BtnPls1CaptionsUp;
            m_abtnPlsCaptionsUp[1] = BtnPls2CaptionsUp;
            m_abtnPlsCaptionsUp[2] = BtnPls3CaptionsUp;
            m_abtnPlsCaptionsUp[3] = BtnPls4CaptionsUp;

            m_abtnPlsCaptionsDown[0] = BtnPls1CaptionsDown;
            m_abtnPlsCaptionsDown[1] = BtnPls2CaptionsDown;
            m_abtnPlsCaptionsDown[2] = BtnPls3CaptionsDown;
            m_abtnPlsCaptionsDown[3] = BtnPls4CaptionsDown;

            m_abtnPlsCueSelect[0] = BtnPls1Cue;
            m_abtnPlsCueSelect[1] = BtnPls2Cue;
            m_abtnPlsCueSelect[2] = BtnPls3Cue;
            m_abtnPlsCueSelect[3] = BtnPls4Cue;

            m_achkPlsUseUpdateIfSameScene[0] = ChkPls1UseUpdateIfSameScene;
            m_achkPlsUseUpdateIfSameScene[1] = ChkPls2UseUpdateIfSameScene;
            m_achkPlsUseUpdateIfSameScene[2] = ChkPls3UseUpdateIfSameScene;
            m_achkPlsUseUpdateIfSameScene[3] = ChkPls4UseUpdateIfSameScene;
            #endregion

            // Now Hide the panel borders used by Ticker & Ticker-Brkg-News
            PnlTckBrkNewsPageCtrls.PanelElement.PanelBorder.Visibility = Telerik.WinControls.ElementVisibility.Collapsed;
            PnlTckNewsPageCtrls.PanelElement.PanelBorder.Visibility = Telerik.WinControls.ElementVisibility.Collapsed;

        }

        private void FormMain_Load(object sender, EventArgs e)
        {
            // While this flag is true, FormClosing returns at once. So the Close calls below, on
            // Cancel or on bad credentials, skip the whole shutdown sequence of stopping timers,
            // clearing outputs and saving layouts.
            m_bIniting = true;

            // The title becomes the product name and version, and the same text is logged as
            // launched.
            this.Text = Application.ProductName + " " + Application.ProductVersion;
            BLSoft.ErrorLog.Log(this.Text + " launched");

            MenuHelpAbout.Text = "About " + Application.ProductName + "...";


            // Calls the resize handler directly, with the first rundown's info tabs as sender and
            // no event args.
            TabsPlsInfo_Resize(TabsPls1Info, null);     // Force Layout Correction

            BLWebGlobals.InitAutoDataClasses();

            // Globals.formMain is set before the preferences dialog and the setup calls below run.
            Globals.formMain = this;


            // Load the News Source definitions
            LstNewsSources = Globals.LoadNewsSourceList(NewsSourceInfoFile);


            // With no settings file, the Preferences menu action runs first and the settings are
            // read afterwards. With a file, the settings are read first and the user is then
            // offered a chance to change them.
            if (!Globals.SettingsFileExists()) {	// no settings file
                MenuFilePrefs.PerformClick();	// go ahead and setup settings
                Globals.ReadPreferences();
            }
            else {                               // settings file exists
                Globals.ReadPreferences();
                var messageBoxButtons = MessageBoxButtons.YesNoCancel;
                // The box closes itself after 10000 ms, with the second button (No) as the
                // default. Cancel closes the form, Yes opens Preferences, and any other result
                // goes on with the settings already read.
                DialogResult dr = TimedMessageBox.Show("Do you wish to change the Database, Preferences or Chameleon Ticker settings?" +
                    "\r\n\r\n"  +
                    "Render Engine is currently set to: '" + Globals.SceneFormat + "'" +
                    "\r\n\r\n"  +
                    "This dialog will close automatically after 10 seconds.",
                Application.ProductName, 10000, messageBoxButtons, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2, DialogResult.None);
                if (dr == DialogResult.Cancel)	// user canceled from doing anything else
                {
                    this.Close();
                    return;
                }
                if (dr == DialogResult.Yes)
                {
                    MenuFilePrefs.PerformClick();
                }
            }

            // Error and Command entries are always logged. Debug entries are added only when
            // Globals.DebugLog is set.
            if (Globals.DebugLog) {
                ErrorLog.SetLogFilter(ErrorLogType.Error | ErrorLogType.Debug | ErrorLogType.Command);
            }
            else {
                ErrorLog.SetLogFilter(ErrorLogType.Error | ErrorLogType.Command);
            }

            string strErr;
            // Credential failure shows the reason and closes the form. This happens before
            // m_bLoggedIn is set and before any setup or worker starts.
            if (!Globals.ValidateFlowCredentials(out strErr))
            {
                MessageBox.Show("Flow Credentials are invalid.\n\n" + "Reason: " + strErr,
                    Application.ProductName, MessageBoxButtons.OK, RadMessageIcon.Exclamation);
                this.Close();
                return;
            }

            m_bLoggedIn = true;

            // These setup steps run only after preferences are read and credentials pass.
            setupAllTabs(true);
            setupPlsHotKeys();
            setupHeadshotCache();
            setupDDListsAllowKeyEntry();
            setupPlsCueButtons();

            // Live Thumbnail Support
            setupLiveThumbnails();
            // Thumbnail setup runs before cleanup, in that order.
            cleanUpLiveThumbnails();

            // Enable Preview Thumbnails
            Globals.EnablePreview = (OutTypePreview == WebOutputType.None) ? false : true;
            showPreviewButtons(Globals.EnablePreview);

            // By default USE_UPDATE_IF_SAME_SCENE is enabled when using Chameleon-XPression
            // When using Caspar-CT output, USE_UPDATE_IF_SAME_SCENE must be enabled, but
            // this dialog boolean modifies ChkPls#UseUpdateIfSameScene value to false.
            setupUseUpdateIfSameScenes(!Globals.IsSceneFmtXPression);

            // The three background workers start before m_bInitCGMgr2Done is set, so they are
            // already running when the flag signals readiness.
            BgwrkrXpr.RunWorkerAsync();
            BgwrkrXpr2.RunWorkerAsync();
            BgwrkrUICmd.RunWorkerAsync();

            m_bInitCGMgr2Done = true;	// let tickers and Input Queue thread know we're ready

            // The status bar shows the scene format that was read from preferences.
            StatusLblBuild.Text = "Format: " + Globals.SceneFormat;
            StatusMain.Refresh();

            // The init timer starts before the clock timer.
            TmrInit.Start();

            TmrClock.Start();

            // Load always ends with the main menu and tab control disabled.
            MenuMain.Enabled = false;
            TabsMain.Enabled = false;

            //
            // These events happen because the ComboBoxes have allowKeyEntry=true
            // which seems like a nice feature to allow manual entry of a 'listID'.
            // 
            // But, the side effects of TextChanged and SelectionChanged events must be
            // handled to ignore the results until stability is reached.
            //

            foreach (RadDropDownList dd in m_acboPlsListID)
            {
                // Each of the four list-ID dropdowns gets the same focus handlers, which work
                // alongside the per-rundown ListID focus and text or selection timers.
                dd.GotFocus += CboPlsListID_GotFocus;
                dd.LostFocus += CboPlsListID_LostFocus;
            }

        }

        private void FormMain_FormClosing(object sender, FormClosingEventArgs e)
        {
            // While Load is still in progress, closing skips all cleanup. This covers the Cancel
            // and bad-credential paths in Load.
            if (m_bIniting)
                return;

            // The splash and shutdown message appear only when the application is not restarting.
            if (!m_bRestarting) {
                BLSoft.SplashScreen.ShowSplashScreen(Application.ProductName + " " +
    Application.ProductVersion);
                startupMsg("Shutting down. Please wait...");
            }

            // The live thumbnail timer is turned off before the per-rundown timers stop and before
            // outputs are cleared.
            enableLiveThumbnailTimer(false, false);

            // For each rundown, stops the auto-update, item, preview, selection-change, on-state
            // check and grid-update timers.
            for (int n = 0; n < 4; n++)
            {
                m_atmrPlsAutoUpdList[n].Stop();
                m_atmrPlsTimer[n].Stop();
                m_atmrPlsPvwTimer[n].Stop();
                m_atmrPlsSelChange[n].Stop();
                m_atmrPlsCheckOnState[n].Stop();
                m_atmrPlsUpdGrid[n].Stop();
            }

            // Close all Command and Comm Output Sockets
            closeIPCmds();

            // Clear Outputs
            BtnClearOutput_Click(null, null);
            // Waits 500 ms after the clear command so the clear has time to take effect.
            Thread.Sleep(500);  // Allow time to clear

            // Cancels the second XPr worker and drops the queued commands of XPr2CmdEng. It then
            // polls XPrCmdEng and XPr3CmdEng every 500 ms, for at most 10 checks (about 5 s), and
            // stops early once both are empty. This wait blocks the closing thread for that time.
            BgwrkrXpr2.CancelAsync();
            Globals.XPr2CmdEng.ClearCommands();
            for (int nChk = 0; nChk < 10; nChk++)
            {
                Thread.Sleep(500);
                if (Globals.XPrCmdEng.IsEmpty && Globals.XPr3CmdEng.IsEmpty)
                    break;
            }


            // A rundown grid's layout is saved only when its tab is visible, and each tab is
            // checked on its own.
            if (Globals.TabRdn1Visible)
                saveRundownGridLayout(DgvPls1Items);

            if (Globals.TabRdn2Visible)
                saveRundownGridLayout(DgvPls2Items);

            if (Globals.TabRdn3Visible)
                saveRundownGridLayout(DgvPls3Items);

            if (Globals.TabRdn4Visible)
                saveRundownGridLayout(DgvPls4Items);


            // Menu and tabs are disabled again at the end of closing. Any exception from this step
            // is caught and ignored.
            try
            {
                MenuMain.Enabled = false;
                TabsMain.Enabled = false;
            }
            catch { }
        }
    }
}
