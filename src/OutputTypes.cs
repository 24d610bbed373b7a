namespace ElectionsPlayer {
  /// <summary>Render engine output (Chameleon 1-5), the index into Globals.LstCGMgrs</summary>
  public enum WebOutputType {
    None = -1,
    Output1,
    Output2,
    Output3,
    Output4,
    Output5
  }
}
