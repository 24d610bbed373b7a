/*
 * Holds the election data the player works with: events, contests, scene boards, playlists and
 * their items, and the enums that classify them. ContestInfo links its event, office and district
 * from the lists loaded into Globals, so FillData and the display names built from it are only
 * complete once those lists are filled. Board and PlaylistItem have copy constructors that give an
 * item to play its own Board, so the playout flags set on the copy leave the source board alone.
 * Most other referenced objects stay shared between copy and source. PlaylistItem.IsSameAs
 * compares items by IDs and values, not by reference.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;

namespace ElectionsPlayer {
  #region Enums
  public enum DbCmdType {
    None,
    SleepUntil,
    InitHubs,
    InitDbSceneTypes,
    InitResultsSortTypes,
    InitEvents,
    InitDistricts,
    InitOffices,
    InitBoards,
    InitContestPlaylists,
    InitPlaylistBins,
    InitParties,
    GetCandidate,
    GetCandidatesForContest,
    GetPartiesForContestPlaylist,
    GetPartiesForEvent
  }

  public enum OutputSceneType {
    None,
    Rundown1,
    Rundown2,
    Rundown3,
    Rundown4,
    Scene,
    MainBkg,
    TckBackground,
    TckBug,
    TckSponsor,
    TckTtlParty,
    TckUtlParty,
    TckRdgResults,
    TckNews,
    TckBrkNews,
    TckTimer,
    TckWidget
  }

  /// <summary>How many candidates (or parties) a page of results shows</summary>
  public enum CandPageShowType {
    All,      // every one in the contest, over as many pages as needed
    Board,    // as many as the board has tags for
    TopCount  // a fixed maximum
  }

  public enum NewsRssContentType {
    Title,
    Story
  }
  #endregion

  #region Structures and Classes
  public class HubInfo {
    public int ID = 0;
    public string name = string.Empty;
  }

  public class EventInfo {
    /// <summary>
    /// A date in brackets is added only for a stored event (ID above zero) that has a date; name
    /// "General" with date "D" gives "General [D]", and ID 0 gives just "General".
    /// </summary>
    public static string MakeDisplayName(EventInfo objEvent) {
      if (objEvent == null)
        return string.Empty;
      if (objEvent.ID <= 0 || string.IsNullOrEmpty(objEvent.date))
        return objEvent.name;
      return objEvent.name + " [" + objEvent.date + "]";
    }

    public int ID = 0;
    public string date = string.Empty;
    public string name = string.Empty;
    public string nameShort = string.Empty;
    public string notes = string.Empty;
    public int genericHeadshotMediaID = 0;
  }

  public class ResultsSortTypeInfo {
    public static ResultsSortTypeInfo ResultsDesc { get; set; }

    /// <summary>
    /// Compares case-insensitively, so "ResultsDesc" and "resultsdesc" name the same type.
    /// </summary>
    public bool IsType(string strName) { return Name.Equals(strName, StringComparison.OrdinalIgnoreCase); }

    public int ID = 0;
    public string Name = string.Empty;
    public string DisplayName = string.Empty;
    public bool ForContest = false;
    public bool ForParty = false;
  }

  public class DbSceneType {
    public static DbSceneType TypeOther { get; set; }

    /// <summary>Scene type of the given database id; Other when unknown and bOtherIfUnknown is set</summary>
    public static DbSceneType TypeFromId(int nID, bool bOtherIfUnknown) {
      // Find returns the first type with that id. With no match the result is TypeOther when
      // bOtherIfUnknown is set, else null.
      DbSceneType objType = Globals.LstDbSceneTypes.Find(t => t.id == nID);
      return (objType == null && bOtherIfUnknown) ? TypeOther : objType;
    }

    public int id = 0;
    public string type = string.Empty;
  }

  public class SceneType {
    public SceneType() { }
    /// <summary>
    /// A null type becomes the empty string, not "None", so IsTypeNone is false for it; only the
    /// parameterless constructor starts at "None".
    /// </summary>
    public SceneType(string strType) { TypeString = strType ?? string.Empty; }

    /// <summary>
    /// Case-insensitive, so the Board.IsType helpers accept "choice" as well as "Choice".
    /// </summary>
    public bool IsType(string strType) { return TypeString.Equals(strType, StringComparison.OrdinalIgnoreCase); }
    public bool IsTypeNone { get { return IsType("None"); } }

    public string TypeString = "None";
  }

  public class Caption {
    public Caption() { }
    public Caption(string strLabel, string strText) { Label = strLabel; Text = strText; }

    public int ID = 0;
    public int Number = 0;
    public string Label = string.Empty;
    public string Text = string.Empty;
  }

  public class Region {
    public Region(string strName) { name = strName; }
    public string name = string.Empty;
  }

  public class Story {
    public int ID = 0;
  }

  public class Board {
    public Board() { }
    /// <summary>Copy of the scene's data, kept with a playlist item while the loaded scene may go</summary>
    public Board(Board objBoard) {
      // A null source leaves every field at its default.
      if (objBoard == null)
        return;
      // The playout state (outputType, the cue and on-air flags, Tag and the three scene-data
      // fields), thumbImage and resultsSortType are not copied, so the copy starts idle.
      ID = objBoard.ID;
      name = objBoard.name;
      project = objBoard.project;
      scene = objBoard.scene;
      type = objBoard.type;
      captionCount = objBoard.captionCount;
      // The caption list is a new list, so editing the copy's captions leaves the source's
      // unchanged; type and image stay shared references.
      captions = new List<string>(objBoard.captions);
      candidates = objBoard.candidates;
      available = objBoard.available;
      image = objBoard.image;
      defaultFb = objBoard.defaultFb;
      defaultLayer = objBoard.defaultLayer;
      // A new BLWebTag is made from each tag, so the copy's tag list is its own.
      foreach (BLWebTag objTag in objBoard.LstSceneTags)
        LstSceneTags.Add(new BLWebTag(objTag));
    }

    /// <summary>
    /// Returns the first board with that ID, or null when none has it.
    /// </summary>
    public static Board FindBoardInList(List<Board> lstBoards, int nID) { return lstBoards.Find(b => b.ID == nID); }
    /// <summary>
    /// These checks are false for a null board and match the type string case-insensitively.
    /// </summary>
    public static bool IsTypeChoice(Board objBoard) { return objBoard != null && objBoard.type.IsType("Choice"); }
    public static bool IsTypeArea(Board objBoard) { return objBoard != null && objBoard.type.IsType("Area"); }
    public static bool IsTypeParty(Board objBoard) { return objBoard != null && objBoard.type.IsType("Party"); }
    public static bool IsTypeCrawl(Board objBoard) { return objBoard != null && objBoard.type.IsType("Crawl"); }
    /// <summary>
    /// A timer is an "Other" board whose scene name starts with "Timer"; this StartsWith is
    /// case-sensitive, so "timerA" is not a timer.
    /// </summary>
    public static bool IsTypeTimer(Board objBoard) { return objBoard != null && objBoard.type.IsType("Other") && objBoard.scene.StartsWith("Timer"); }

    public int ID = 0;
    public string name = string.Empty;
    public string project = string.Empty;
    public string scene = string.Empty;
    public SceneType type = new SceneType();
    public int captionCount = 0;
    public List<string> captions = new List<string>();
    public int candidates = 0;
    public bool available = false;
    public Image image = null;
    public int defaultFb = 0;
    public int defaultLayer = 0;
    public List<BLWebTag> LstSceneTags = new List<BLWebTag>();
    public Image thumbImage = null; // live thumbnail
    public ResultsSortTypeInfo resultsSortType = null;

    // Playout state: the output it plays to, and its scene data on air, in preview and as live thumbnail
    public OutputSceneType outputType = OutputSceneType.None;
    public bool isPreview = false;
    public bool cueOnly = false;
    public bool cancel = false;
    public bool cueing = false;
    public bool cued = false;
    public bool onair = false;
    public object Tag = null; // uint: the on-air board ID that tells its scene instances apart
    public BLCgSceneAutoData SceneTag = null;
    public BLCgSceneAutoData PvwSceneTag = null;
    public BLCgSceneAutoData ThumbSceneTag = null;
  }

  public class ContestInfo {
    /// <summary>Links the contest's event, office and district from the loaded lists</summary>
    public void FillData() {
      // Each lookup leaves its field null when nothing matches.
      Event = Globals.GetEvent(eventID);
      Office = Globals.LstOffices.Find(o => o.ID == officeID);
      // A district tied to this contest by contestID is preferred over the contest's area.
      District = Globals.LstDistricts.Find(d => d.contestID == ID);
      if (District == null) {
        // Falling back to the area, the district is copied with this contest's ID, so the shared
        // area entry in LstDistricts is never changed. Each call makes a fresh copy.
        District objArea = Globals.LstDistricts.Find(d => d.ID == areaID);
        if (objArea != null)
          District = new District(objArea) { contestID = ID };
      }
    }

    public void FillDisplayName(bool bShowDistrictNum) {
      // The links are refreshed first, so the name reflects the current Globals lists; the stored
      // name leaves out the event and keeps the office.
      FillData();
      DisplayName = MakeDisplayName(this, false, true, bShowDistrictNum);
    }

    /// <summary>"[Event: ][Office - ]District", the district's number first when the preferences say so</summary>
    public static string MakeDisplayName(ContestInfo objContest, bool bShowEvent, bool bShowOffice, bool bShowDistrictNum) {
      if (objContest == null)
        return string.Empty;
      // When ContestNamesIDFirst is set, the district's own name is asked for without its number,
      // because the number is put in front below.
      string strName = District.MakeDisplayName(objContest.District, bShowDistrictNum && !Globals.ContestNamesIDFirst);
      // With no district name the contest ID stands in, e.g. "Contest 42".
      if (string.IsNullOrEmpty(strName))
        strName = "Contest " + objContest.ID;
      else if (Globals.ContestNamesIDFirst && !string.IsNullOrEmpty(objContest.District.DistrictNum))
        strName = "[" + objContest.District.DistrictNum + "] " + strName;
      if (bShowOffice && objContest.Office != null)
        strName = objContest.Office.name + " - " + strName;
      if (bShowEvent && objContest.Event != null)
        strName = objContest.Event.nameShort + ": " + strName;
      return strName;
    }
    /// <summary>Name in a contest list: with event and office when the list is not of one event</summary>
    public static string MakeComboBoxDisplayName(ContestInfo objContest, bool bShowEventOffice, bool bShowDistrictNum) {
      // One flag controls both the event and the office part.
      return MakeDisplayName(objContest, bShowEventOffice, bShowEventOffice, bShowDistrictNum);
    }

    public int ID = 0;
    public int eventID = 0;
    public int officeID = 0;
    public int areaID = 0;
    public int datafeedID = 0;
    public string datafeedStringID = string.Empty;
    public uint pollsTotal = 0;
    public uint pollsReported = 0;
    public int positions = 0;
    public uint totalVotes = 0;
    public uint totalVotesPrevious = 0;
    public double votePct = 0;
    public double votePreviousPct = 0;
    public uint eligibleVotes = 0;
    public bool isSummary = false;
    public int maxChoiceCount = 0; // of the playlist item showing it
    public string DisplayName = string.Empty;
    public EventInfo Event = null;
    public Office Office = null;
    public District District = null;
  }

  public class ContestPlaylistItem {
    public int ID = 0;
    public int priority = 0;
    public int contestID = 0;
    public int playlistID = 0;
  }

  public class ContestPlaylist {
    public ContestPlaylist() { }
    public ContestPlaylist(int nID, string strName) { ID = (uint)nID; name = strName; }

    public uint ID = 0;
    public string name = string.Empty;
    public int dynamicPlaylistId = 0;
    public List<ContestPlaylistItem> items = new List<ContestPlaylistItem>();
  }

  public class PlaylistBin {
    public int ID = 0;
    public string name = string.Empty;
  }

  public class Playlist {
    public int ID = 0;
    public string name = string.Empty;
    public int binID = 0;
    public PlaylistBin bin = null;
    public string notes = string.Empty;
    public int dynamicPlaylistId = 0;
    public List<PlaylistItem> items = new List<PlaylistItem>();
  }

  public class PlaylistItem {
    public PlaylistItem() { }
    /// <summary>Copy to play out: its own scene board, so the output's state stays with it</summary>
    public PlaylistItem(PlaylistItem objItem) {
      // A null source throws here at once, since nothing checks it.
      ID = objItem.ID;
      playListID = objItem.playListID;
      order = objItem.order;
      // Only the scene board is copied, so its playout flags and scene data belong to this copy.
      // The background and tab scenes, contest, contest playlist, sort type and parties list stay
      // shared with the source.
      scene = objItem.scene != null ? new Board(objItem.scene) : null;
      backgroundScene = objItem.backgroundScene;
      tabScene = objItem.tabScene;
      eventID = objItem.eventID;
      contestID = objItem.contestID;
      contestListID = objItem.contestListID;
      output = objItem.output;
      captionCount = objItem.captionCount;
      choiceCount = objItem.choiceCount;
      maxChoiceCount = objItem.maxChoiceCount;
      candPageShowType = objItem.candPageShowType;
      resultsSortType = objItem.resultsSortType;
      contest = objItem.contest;
      contestPlaylist = objItem.contestPlaylist;
      // Captions and choices get new lists, but the Candidate objects in them are the source's.
      captions = new List<string>(objItem.captions);
      choices = new List<Candidate>(objItem.choices);
      parties = objItem.parties;
      sceneNdx = objItem.sceneNdx;
      choiceIndex = objItem.choiceIndex;
    }

    public string DisplayName {
      // ID 12, scene "Results" and contest "Mayor - North" give "12: Results - Mayor - North";
      // with no scene and no contest it is "12: <no scene>".
      get { return string.Format("{0}: {1}{2}", ID, scene != null ? scene.name : "<no scene>", contest != null ? " - " + contest.DisplayName : ""); }
    }

    /// <summary>Whether the other item shows the same: scenes, event, contest, lists, captions and choices</summary>
    public bool IsSameAs(PlaylistItem objItem) {
      // A missing scene or background counts as ID 0, so a scene whose ID is 0 matches none.
      // Captions and choice IDs must match in order, and the sort type must be the same object.
      // Tab scene, page type, counts other than maxChoiceCount, order, sceneNdx and choiceIndex
      // are ignored, so two pages of one item compare as the same.
      return objItem != null && ID == objItem.ID && (scene != null ? scene.ID : 0) == (objItem.scene != null ? objItem.scene.ID : 0) &&
        (backgroundScene != null ? backgroundScene.ID : 0) == (objItem.backgroundScene != null ? objItem.backgroundScene.ID : 0) &&
        eventID == objItem.eventID && contestID == objItem.contestID && contestListID == objItem.contestListID &&
        output == objItem.output && maxChoiceCount == objItem.maxChoiceCount && resultsSortType == objItem.resultsSortType &&
        captions.SequenceEqual(objItem.captions) && choices.Select(c => c.choiceID).SequenceEqual(objItem.choices.Select(c => c.choiceID));
    }

    public int ID = 0;
    public int playListID = 0;
    public int order = 0;
    public Board scene = null;
    public Board backgroundScene = null;
    public int eventID = 0;
    public int contestID = 0;
    public uint contestListID = 0;
    public bool output = false;
    public int captionCount = 0;
    public int choiceCount = 0;
    public int maxChoiceCount = 0;
    /// <summary>
    /// Unless set otherwise, a page shows as many candidates as the board has tags for.
    /// </summary>
    public CandPageShowType candPageShowType = CandPageShowType.Board;
    public ResultsSortTypeInfo resultsSortType = null;
    public ContestInfo contest = null;
    public ContestPlaylist contestPlaylist = null;
    public List<string> captions = new List<string>();
    public List<Candidate> choices = new List<Candidate>();
    public List<Party> parties = null;
    public Board tabScene = null; // foreground of the tab the item plays on
    public int sceneNdx = -1; // its row in the rundown
    public int choiceIndex = 0; // first choice of the page shown
  }

  /// <summary>A rundown row: the playlist item, its status and the copy cued to play</summary>
  public class PlaylistItemGroup {
    public PlaylistItemGroup(PlaylistItem objItem) { SourceItem = objItem; }
    public PlaylistItem SourceItem;
    public PlaylistItem CueOnlyItem = null;
    public PlayStatus Status = PlayStatus.None;
  }
  #endregion
}
