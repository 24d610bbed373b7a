using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Threading;
using Timer = System.Threading.Timer;

namespace ElectionsPlayer
{
	public class TimedMessageBox
	{
		#region User32 Dependency
		[DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
		static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

		[DllImport("user32.dll", CharSet = CharSet.Auto)]
		public static extern int EndDialog(IntPtr hDlg, IntPtr nResult);
		#endregion

		#region Private Member Variable Declarations
		Timer m_tmrTimeout;
		string m_strCaption;
		DialogResult m_dlgResult;
		DialogResult m_dlgTmrResult;
		bool m_bTimedOut = false;
		#endregion

		#region Static Methods
		/// <summary>
		/// Show a MessageBox with all options
		/// </summary>
		/// <param name="text">A System.String that specifies the text to display.</param>
		/// <param name="caption">A System.String that specifies the title bar caption to display.</param>
		/// <param name="buttons">A System.Windows.Forms.MessageBoxButton value that specifies which button or buttons to display.</param>
		/// <param name="icon">A System.Windows.Forms.MessageBoxIcon value that specifies the icon to display.</param>
		/// <param name="defaultButton">A System.Windows.Forms.MessageBoxDefaultButton value that specifies the default button for the message box.</param>
		/// <param name="timeout">Time in milliseconds after which the message box is dismissed</param>
		/// <param name="timerResult">Dialog result on timeout</param>
		/// <returns>One of the System.Windows.Forms.DialogResult values.</returns>
		public static DialogResult Show(
			string text,
			string caption,
			int timeout,
			MessageBoxButtons buttons = MessageBoxButtons.OK,
			MessageBoxIcon icon = MessageBoxIcon.Asterisk,
			MessageBoxDefaultButton defaultButton = MessageBoxDefaultButton.Button1,
			DialogResult timerResult = DialogResult.None)
		{
			return new TimedMessageBox(text, caption, timeout, buttons, icon, defaultButton, timerResult).m_dlgResult;
		}

		#endregion

		private TimedMessageBox(
			string text,
			string caption,
			int timeout,
			MessageBoxButtons buttons = MessageBoxButtons.OK,
			MessageBoxIcon icon = MessageBoxIcon.Asterisk,
			MessageBoxDefaultButton defaultButton = MessageBoxDefaultButton.Button1,
			DialogResult timerResult = DialogResult.None)
		{
			m_strCaption = caption;
			// One-shot timer: it fires once, after timeout milliseconds, because the period is
			// Timeout.Infinite.
			m_tmrTimeout = new Timer(OnTimerElapsed, null, timeout, Timeout.Infinite);
			m_dlgTmrResult = timerResult;
			// Disposing the timer once the box returns stops further ticks after the user has
			// answered.
			using (m_tmrTimeout)
			{
				m_dlgResult = MessageBox.Show(text, caption, buttons, icon, defaultButton);
			}

			// If the timer closed the box, the caller receives timerResult instead of the value
			// MessageBox.Show returned.
			if (m_bTimedOut)
				m_dlgResult = m_dlgTmrResult;
		}

		/// <summary>
		/// Runs on a thread-pool thread rather than the UI thread, so it closes the box through its
		/// window handle.
		/// </summary>
		void OnTimerElapsed(object state)
		{
			// The box is located by its dialog window class and its caption, so the caption passed
			// to Show is what picks out the window to close.
			IntPtr mbWnd = FindWindow("#32770", m_strCaption); // lpClassName is #32770 for MessageBox
			if (mbWnd != IntPtr.Zero)
				TimedMessageBox.EndDialog(mbWnd, IntPtr.Zero);
			m_tmrTimeout.Dispose();
			m_bTimedOut = true;
		}
	}
}
