using System.Collections.Generic;
using System.IO;

namespace ElectionsPlayer {
  public static partial class Globals {
    #region Preferences
    // Scene data: number formats, percentages, parties grouped as "Other"
    [Preference] public static string VotesFmt = "#,##0";
    [Preference] public static string SeatsFmt = "#,##0";
    [Preference] public static string PollsFmt = "#,##0";
    [Preference] public static int PercentDecimalPlaces = -1; // below 0: as many as the graphics' own text shows
    [Preference] public static PctShowType PercentShowType = PctShowType.Auto;
    [Preference] public static string CandidateCustomIncumbentText = "(I)";
    [Preference] public static string CandidateCustomElectedText = "(E)";
    [Preference] public static bool ChoiceScenesAllowIgnored = false;
    [Preference] public static bool SetNonMainPartyCandAsOther = false;
    [Preference] public static bool GroupNonMainPartiesAsOther = false;
    [Preference] public static string OtherPartyCode = "OTH";
    [Preference] public static string OtherPartyName = "Other";
    [Preference] public static string OtherPartyColour = "#808080";
    [Preference] public static string CurrentRegion = string.Empty;

    // Headshots and party logos
    [Preference] public static bool HeadshotsFromBlade = false;
    [Preference] public static bool CacheHeadshots = true;
    [Preference] public static string LogosPath = Path.Combine(Path.GetTempPath(), "ElectionsPlayerLogos");
    #endregion

    #region CG state
    public static int MaxCaptions = 5;
    public static string HeadshotsFolderDB = string.Empty; // the headshot cache of the database in use
    public static List<string> LstPrvDates = new List<string>(); // dates (yyyy-MM-dd) of the previous elections
    public static List<string> LstProjects = new List<string>();
    public static Dictionary<string, CgTagInfo> DctTagInfo = new Dictionary<string, CgTagInfo>();
    public static Dictionary<string, int> DctPartyMaxTagNdxs = new Dictionary<string, int>();
    public static FormMain formMain = null; // refreshes a board's scene data for the CG managers
    #endregion

    #region CG helpers
    public static string GetHeadshotFilename(Candidate objCand) {
      string strFolder = string.IsNullOrEmpty(HeadshotsFolderDB) ? HeadshotsFolder : HeadshotsFolderDB;
      return Path.Combine(strFolder, objCand.ID + "." + HeadshotsExt);
    }

    /// <summary>Removes the candidates not to be shown: ignored ones (unless bKeepIgnored) and,
    /// as the preferences say, those without votes or seats</summary>
    public static void RemoveHiddenCandidates(List<Candidate> lstCands, bool bKeepIgnored) {
      if (lstCands == null)
        return;
      lstCands.RemoveAll(c => (c.ignore && !bKeepIgnored) ||
        (ContestHideCandsWithNoVotes && c.votes == 0) || (ContestHideCandsWithNoSeats && c.votes2 == 0));
    }

    /// <summary>Whether the output's scenes are cued before they are taken</summary>
    public static void GetOnTakeVars(OutputSceneType eScnType, ref bool bIsOnTake) {
      switch (eScnType) {
        case OutputSceneType.Rundown1: bIsOnTake = Rdn1CueBeforeTake; break;
        case OutputSceneType.Rundown2: bIsOnTake = Rdn2CueBeforeTake; break;
        case OutputSceneType.Rundown3: bIsOnTake = Rdn3CueBeforeTake; break;
        case OutputSceneType.Rundown4: bIsOnTake = Rdn4CueBeforeTake; break;
        default: bIsOnTake = false; break;
      }
    }
    #endregion
  }
}
