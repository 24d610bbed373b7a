using System;
using System.Globalization;

namespace ElectionsPlayer {
  /// <summary>The Timer ticker's settings and run state. StartAt and EndAt hold times of day: for the count timers
  /// the value counted from and the value to stop at, for the clock its offset, for the countdown to clock
  /// (EndAt) the clock time counted down to.</summary>
  public class TimerInfo {
    /// <summary>When a trigger acts: as the timer is taken on air, or as it is taken off air</summary>
    public enum TriggerType {
      OnOnAir,
      OnOffAir
    }

    public TimerInfo(TimerType eType) {
      Type = eType;
      if (eType == TimerType.CountdownTimer)
        StartAt = DateTime.MinValue.AddMinutes(5);
      else if (eType == TimerType.CountdownToClock)
        EndAt = DateTime.Today.AddHours(DateTime.Now.Hour + 1);
    }

    /// <summary>Copy of the settings and run state</summary>
    public TimerInfo Clone() { return (TimerInfo)MemberwiseClone(); }

    /// <summary>Whether a count timer has an end value to stop at, one it reaches counting its way</summary>
    public bool HasValidEndAtTime() {
      if (!UseEndTime || EndAt == DateTime.MinValue)
        return false;
      if (Type == TimerType.CountdownTimer)
        return EndAt.TimeOfDay < StartAt.TimeOfDay;
      if (Type == TimerType.CountupTimer)
        return EndAt.TimeOfDay > StartAt.TimeOfDay;
      return true;
    }

    #region Settings file
    /// <summary>The settings (not the run state) as one line for the settings file</summary>
    public string ToSetting() {
      return string.Join(";", Type, StartAt.Ticks, EndAt.Ticks, UseEndTime, NegativeOffset, StartTrigger, StopTrigger, ResetTrigger);
    }

    public static TimerInfo FromSetting(string strSetting) {
      string[] astrParts = strSetting.Split(';');
      return new TimerInfo((TimerType)Enum.Parse(typeof(TimerType), astrParts[0])) {
        StartAt = new DateTime(long.Parse(astrParts[1], CultureInfo.InvariantCulture)),
        EndAt = new DateTime(long.Parse(astrParts[2], CultureInfo.InvariantCulture)),
        UseEndTime = bool.Parse(astrParts[3]),
        NegativeOffset = bool.Parse(astrParts[4]),
        StartTrigger = (TriggerType)Enum.Parse(typeof(TriggerType), astrParts[5]),
        StopTrigger = (TriggerType)Enum.Parse(typeof(TriggerType), astrParts[6]),
        ResetTrigger = (TriggerType)Enum.Parse(typeof(TriggerType), astrParts[7])
      };
    }
    #endregion

    public TimerType Type = TimerType.Undefined;
    public DateTime StartAt = DateTime.MinValue;
    public DateTime EndAt = DateTime.MinValue;
    public bool UseEndTime = false;
    public bool NegativeOffset = false;               // the clock's offset is taken off the time
    public TriggerType StartTrigger = TriggerType.OnOnAir;  // OnOffAir: started with Resume only
    public TriggerType StopTrigger = TriggerType.OnOffAir;  // OnOnAir: keeps counting off air
    public TriggerType ResetTrigger = TriggerType.OnOnAir;

    // Run state
    public DateTime CurrentStartTime = DateTime.MinValue;
    public DateTime CurrentStopTime = DateTime.MinValue;
    public bool IsPaused = false;
  }
}
