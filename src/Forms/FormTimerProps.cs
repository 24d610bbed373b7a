/*
 * Edits a clone of the caller's TimerInfo, so nothing changes until the caller reads GetTimerInfo
 * after OK. InitializeComponent shows only the rows that the timer type uses. It disables the time
 * fields unless bFmtData is set. BtnOK_Click validates both time boxes before GetTimerInfo parses
 * them, so parsing after OK cannot fail.
 */
using System;
using System.Globalization;
using System.Windows.Forms;
using Telerik.WinControls;
using Telerik.WinControls.UI;

namespace ElectionsPlayer
{
	/// <summary>
	/// Timer ticker properties for the timer type chosen on the Tickers tab: the value a count timer starts from and
	/// stops at, the clock's offset, the clock time a countdown to clock ends at, and when the timer starts, pauses
	/// and resets. The times of a timer on air (bFmtData not set) stay as they are; its triggers can change.
	/// </summary>
	public class FormTimerProps : RadForm
	{
		#region DATA MEMBERS
		/// <summary>
		/// The escaped colons make this a TimeSpan custom format, so 01:30:00 reads as an hour and
		/// a half.
		/// </summary>
		private const string TIME_FMT = @"hh\:mm\:ss";

		private readonly TimerInfo m_objInfo;
		private readonly bool m_bFmtData;
		#endregion

		#region CONTROLS
		private RadTextBox TbxStartAt;
		private RadCheckBox ChkNegativeOffset;
		private RadCheckBox ChkUseEndTime;
		private RadTextBox TbxEndAt;
		private RadCheckBox ChkStartOnAir;
		private RadCheckBox ChkPauseOffAir;
		private RadDropDownList CboResetTrigger;
		#endregion

		/// <param name="objInfo">The timer's settings and run state</param>
		/// <param name="bFmtData">Set when the timer is neither on air nor in preview: its times can change</param>
		public FormTimerProps(TimerInfo objInfo, bool bFmtData)
		{
			// With no timer given, a clock-time timer is edited instead.
			m_objInfo = (objInfo ?? new TimerInfo(TimerType.ClockTime)).Clone();
			m_bFmtData = bFmtData;
			InitializeComponent();
		}

		/// <summary>The settings made; the run state goes on unless the times changed, which restarts the count</summary>
		public TimerInfo GetTimerInfo()
		{
			TimerInfo objInfo = m_objInfo.Clone();
			if (m_bFmtData)
			{
				bool bCountDownToClock = objInfo.Type == TimerType.CountdownToClock;
				// Times are stored as DateTime.MinValue plus the span, so 00:05:00 becomes the
				// fifth minute of day one.
				objInfo.StartAt = DateTime.MinValue + parseTime(TbxStartAt);
				objInfo.NegativeOffset = ChkNegativeOffset.Checked;
				objInfo.UseEndTime = ChkUseEndTime.Checked || bCountDownToClock;
				objInfo.EndAt = objInfo.UseEndTime ? DateTime.MinValue + parseTime(TbxEndAt) : DateTime.MinValue;
				// A countdown to clock always has an end time, set to today at the time given, or
				// tomorrow if that time has passed. At 21:00, a target of 20:00 becomes 20:00
				// tomorrow.
				if (bCountDownToClock)
					objInfo.EndAt = DateTime.Today + objInfo.EndAt.TimeOfDay;
				if (bCountDownToClock && objInfo.EndAt <= DateTime.Now)
					objInfo.EndAt = objInfo.EndAt.AddDays(1);
				// Any change in the saved settings clears both run times, which restarts the
				// count.
				if (objInfo.ToSetting() != m_objInfo.ToSetting())
					objInfo.CurrentStartTime = objInfo.CurrentStopTime = DateTime.MinValue;
			}
			objInfo.StartTrigger = ChkStartOnAir.Checked ? TimerInfo.TriggerType.OnOnAir : TimerInfo.TriggerType.OnOffAir;
			objInfo.StopTrigger = ChkPauseOffAir.Checked ? TimerInfo.TriggerType.OnOffAir : TimerInfo.TriggerType.OnOnAir;
			// The combo's two entries follow the enum's order, so its index is the trigger value;
			// InitializeComponent sets it the same way.
			objInfo.ResetTrigger = (TimerInfo.TriggerType)CboResetTrigger.SelectedIndex;
			return objInfo;
		}

		#region Layout
		private void InitializeComponent()
		{
			TimerType eType = m_objInfo.Type;
			bool bCount = eType == TimerType.CountdownTimer || eType == TimerType.CountupTimer;

			DlgLayout lay = new DlgLayout(this, 130);
			TbxStartAt = new RadTextBox { Name = "TbxStartAt", Width = 90, Text = m_objInfo.StartAt.TimeOfDay.ToString(TIME_FMT) };
			ChkNegativeOffset = new RadCheckBox { Name = "ChkNegativeOffset", Text = "Behind the clock", Checked = m_objInfo.NegativeOffset, Width = 150 };
			ChkUseEndTime = new RadCheckBox { Name = "ChkUseEndTime", Text = "Stop at", Checked = m_objInfo.UseEndTime, Width = 75 };
			TbxEndAt = new RadTextBox { Name = "TbxEndAt", Width = 90, Text = m_objInfo.EndAt.TimeOfDay.ToString(TIME_FMT) };
			ChkStartOnAir = new RadCheckBox { Name = "ChkStartOnAir", Text = "Start when taken on air", Width = 300,
				Checked = m_objInfo.StartTrigger == TimerInfo.TriggerType.OnOnAir };
			ChkPauseOffAir = new RadCheckBox { Name = "ChkPauseOffAir", Text = "Pause when taken off air", Width = 300,
				Checked = m_objInfo.StopTrigger == TimerInfo.TriggerType.OnOffAir };
			CboResetTrigger = DlgLayout.MakeCombo("CboResetTrigger", new[] { "When taken on air", "When taken off air" }, null);
			CboResetTrigger.SelectedIndex = (int)m_objInfo.ResetTrigger;

			lay.AddRow("Timer:", new RadLabel { Text = Globals.GetEnumDescription(eType) });
			if (eType == TimerType.ClockTime)
				lay.AddRow("Offset (hh:mm:ss):", TbxStartAt, ChkNegativeOffset);
			else if (bCount)
			{
				lay.AddRow((eType == TimerType.CountdownTimer ? "Count down from:" : "Count up from:"), TbxStartAt);
				lay.AddRow(null, ChkUseEndTime, TbxEndAt);
			}
			else if (eType == TimerType.CountdownToClock)
				lay.AddRow("Count down to:", TbxEndAt);
			TbxStartAt.Enabled = TbxEndAt.Enabled = ChkNegativeOffset.Enabled = ChkUseEndTime.Enabled = m_bFmtData;

			if (eType != TimerType.ClockTime)
				lay.AddRow(null, ChkStartOnAir);
			if (bCount)
			{
				lay.AddRow(null, ChkPauseOffAir);
				lay.AddRow("Reset:", CboResetTrigger);
			}
			lay.Finish(this, "Timer Properties", 400, BtnOK_Click);
		}
		#endregion

		#region Handlers
		private void BtnOK_Click(object sender, EventArgs e)
		{
			foreach (RadTextBox tbx in new[] { TbxStartAt, TbxEndAt })
			{
				TimeSpan tsTime;
				// Both boxes are checked even when they are hidden or disabled. They were filled
				// from TimeOfDay in this same format, so unchanged boxes pass.
				if (!TimeSpan.TryParseExact(tbx.Text.Trim(), TIME_FMT, CultureInfo.InvariantCulture, out tsTime) || tsTime.TotalDays >= 1)
				{
					RadMessageBox.Show("Times are given as hh:mm:ss, below 24:00:00.", Text, MessageBoxButtons.OK, RadMessageIcon.Exclamation);
					tbx.Focus();
					return;
				}
			}
			TimerInfo objInfo = GetTimerInfo();
			// Only an editable timer with a stop time is checked, and a countdown to clock is left
			// out.
			if (m_bFmtData && objInfo.UseEndTime && objInfo.Type != TimerType.CountdownToClock && !objInfo.HasValidEndAtTime())
			{
				RadMessageBox.Show("A countdown stops below the value it starts from, a count-up above it.", Text, MessageBoxButtons.OK, RadMessageIcon.Exclamation);
				return;
			}
			DialogResult = DialogResult.OK;
		}

		private static TimeSpan parseTime(RadTextBox tbx)
		{
			return TimeSpan.ParseExact(tbx.Text.Trim(), TIME_FMT, CultureInfo.InvariantCulture);
		}
		#endregion
	}
}
