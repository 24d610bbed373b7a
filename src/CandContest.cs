namespace ElectionsPlayer {
  /// <summary>A candidate picked for a slot of a choice scene, with the contest it runs in</summary>
  public class CandContest {
    public CandContest() { }
    public CandContest(Candidate objCand, ContestInfo objContest) { Candidate = objCand; Contest = objContest; }

    /// <summary>The candidate's display name, followed by its contest's when bShowContest is set</summary>
    public static string MakeDisplayName(CandContest objCandContest, bool bShowContest) {
      if (objCandContest == null)
        return string.Empty;
      string strName = Candidate.MakeDisplayName(objCandContest.Candidate);
      if (bShowContest && objCandContest.Contest != null)
        strName += " - " + objCandContest.Contest.DisplayName;
      return strName;
    }

    public Candidate Candidate = null;
    public ContestInfo Contest = null;
  }
}
