using System;
using BLSoft;

namespace ElectionsPlayer {
  public static partial class Globals {
    #region Preferences
    // Flow sign-in (the Flow URL and API key are with the other settings)
    [Preference] public static string FlowUserid = string.Empty;
    [Preference] public static string FlowPassword = string.Empty;
    #endregion

    #region Flow sign-in
    /// <summary>Signs in to Flow (BLCore) at FlowURL as FlowUserid with FlowPassword and FlowApiKey</summary>
    /// <param name="strErrMsg">Why the sign-in failed; empty when it worked</param>
    /// <returns>True when Flow accepted the user</returns>
    public static bool ValidateFlowCredentials(out string strErrMsg) {
      strErrMsg = string.Empty;
      if (string.IsNullOrWhiteSpace(FlowURL))
        strErrMsg = "No Flow URL is set in the preferences.";
      else if (string.IsNullOrWhiteSpace(FlowUserid))
        strErrMsg = "No Flow user is set in the preferences.";
      else if (new DbBlade().ValidateFlowUser(FlowURL, FlowUserid, FlowPassword, FlowApiKey, ref strErrMsg)) {
        ErrorLog.Log("Signed in to Flow at " + GetFlowUrl(FlowURL) + " as '" + FlowUserid + "'.");
        return true;
      }
      else if (string.IsNullOrEmpty(strErrMsg))
        strErrMsg = "Flow at " + GetFlowUrl(FlowURL) + " refused user '" + FlowUserid + "': wrong user or password.";

      ErrorLog.LogError("Globals::ValidateFlowCredentials failed. Reason: " + strErrMsg);
      return false;
    }
    #endregion
  }
}
