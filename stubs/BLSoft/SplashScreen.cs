// Stand-in for the maker's BLSoft library (SplashScreen): a plain start-up window with two status lines.
using System.Drawing;
using System.Windows.Forms;

namespace BLSoft
{
	public static class SplashScreen
	{
		#region Methods
		public static void ShowSplashScreen(string strTitle = "")
		{
			if (ms_frmSplash == null || ms_frmSplash.IsDisposed)
			{
				ms_frmSplash = new Form { FormBorderStyle = FormBorderStyle.FixedToolWindow, StartPosition = FormStartPosition.CenterScreen, Size = new Size(420, 140), TopMost = true, ShowInTaskbar = false };
				ms_lblStatus = new Label { Location = new Point(12, 20), Size = new Size(390, 24) };
				ms_lblStatus1 = new Label { Location = new Point(12, 56), Size = new Size(390, 24) };
				ms_frmSplash.Controls.Add(ms_lblStatus);
				ms_frmSplash.Controls.Add(ms_lblStatus1);
			}
			ms_frmSplash.Text = strTitle;
			ms_frmSplash.Show();
			ms_frmSplash.Refresh();
		}
		public static void SetStatus(string strMsg) { setText(ms_lblStatus, strMsg); }
		public static void SetStatus1(string strMsg) { setText(ms_lblStatus1, strMsg); }
		public static void CloseForm()
		{
			Form frmSplash = ms_frmSplash;
			ms_frmSplash = null;
			if (frmSplash != null && !frmSplash.IsDisposed)
				frmSplash.BeginInvoke(new MethodInvoker(frmSplash.Close));
		}
		#endregion

		#region Internals
		private static Form ms_frmSplash;
		private static Label ms_lblStatus;
		private static Label ms_lblStatus1;

		private static void setText(Label lblStatus, string strMsg)
		{
			if (lblStatus == null || lblStatus.IsDisposed || !lblStatus.IsHandleCreated)
				return;
			lblStatus.BeginInvoke(new MethodInvoker(() => { lblStatus.Text = strMsg; lblStatus.Refresh(); }));
		}
		#endregion
	}
}
