using System;
using System.ComponentModel;

namespace ElectionsPlayer {
  /// <summary>Which of a board's scenes a playout uses: on air (Program), preview or the live thumbnail</summary>
  public enum PlayoutType {
    Program,
    Preview,
    CueOnly,
    ThumbnailRender,
    Normal = Program,
    TakeTo = Program
  }

  /// <summary>Whether percentages get a '%' sign: never, always, or as the graphics' own text shows</summary>
  public enum PctShowType {
    Hide,
    Show,
    Auto
  }

  public enum TimerType {
    Undefined = -1,
    [Description("Clock")] ClockTime,
    [Description("Countdown")] CountdownTimer,
    [Description("Count-up")] CountupTimer,
    [Description("Countdown to clock")] CountdownToClock,
    [Description("Stopwatch")] Stopwatch
  }

  /// <summary>What a timer scene shows: the clock time, or the time left or gone</summary>
  public class TimerOutput {
    public TimerType TimerType = TimerType.Undefined;
    public DateTime OutputDateTime = DateTime.MinValue;
    public TimeSpan OutputTimeSpan = TimeSpan.Zero;
  }
}
