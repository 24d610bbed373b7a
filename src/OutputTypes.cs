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

namespace ElectionsPlayer {
  /// <summary>Where an item is in its way to air (grid status, tab LEDs)</summary>
  public enum PlayStatus {
    None,
    Cueing,
    Cued,
    OnAir,
    CueingAndOnAir,
    CuedAndOnAir
  }
}
