namespace ElectionsPlayer {
  public static partial class Globals {
    #region Preferences
    // Database
    public static string MySQLServer = "127.0.0.1";
    public static string MySQLPort = "3306";
    public static string MySQLUserid = "elections";
    public static string MySQLPassword = string.Empty;
    public static string DatabaseName = "elections";
    public static string MySQLParams = string.Empty;
    public static int MySQLTimeout = 15;

    // Flow
    public static string FlowURL = "127.0.0.1:8090";
    public static string FlowApiKey = string.Empty;

    // Scenes and data
    public static string SceneFormat = "Chameleon";
    public static string HeadshotsExt = "png";
    public static bool DebugLog = false;
    public static bool IncumbentFirstIfNoResults = false;
    public static bool CandDisplayShowID = false;
    public static bool AreaIgnoreSummaries = true;
    #endregion
  }
}
