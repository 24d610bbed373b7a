// Stand-in for Telerik UI for WinForms (commercial, not available here), built on System.Windows.Forms:
// the form and the message box.
using System.Windows.Forms;

namespace Telerik.WinControls.UI
{
	/// <summary>
	/// Adds nothing to Form here, while Telerik's RadForm draws its own themed title bar and
	/// border.
	/// </summary>
	public class RadForm : Form
	{
	}
}

namespace Telerik.WinControls
{
	public enum RadMessageIcon
	{
		None,
		Info,
		Question,
		Exclamation,
		Error
	}

	public static class RadMessageBox
	{
		public static DialogResult Show(string strText, string strCaption, MessageBoxButtons eButtons,
										RadMessageIcon eIcon)
		{
			return Show(strText, strCaption, eButtons, eIcon, MessageBoxDefaultButton.Button1);
		}

		/// <summary>
		/// Shows the platform's MessageBox here, while Telerik's RadMessageBox shows a themed
		/// message form of its own.
		/// </summary>
		public static DialogResult Show(string strText, string strCaption, MessageBoxButtons eButtons,
										RadMessageIcon eIcon, MessageBoxDefaultButton eDefBtn)
		{
			// Shown on the thread of the first open form, owned by it, when there is one.
			Form frmOwner = Application.OpenForms.Count > 0 ? Application.OpenForms[0] : null;
			if (frmOwner != null && !frmOwner.IsDisposed && frmOwner.IsHandleCreated && frmOwner.InvokeRequired)
			{
				return (DialogResult)frmOwner.Invoke(new System.Func<DialogResult>(() =>
					MessageBox.Show(frmOwner, strText, strCaption, eButtons, toMessageBoxIcon(eIcon), eDefBtn)));
			}

			if (frmOwner != null && !frmOwner.IsDisposed && frmOwner.Visible)
				return MessageBox.Show(frmOwner, strText, strCaption, eButtons, toMessageBoxIcon(eIcon), eDefBtn);
			return MessageBox.Show(strText, strCaption, eButtons, toMessageBoxIcon(eIcon), eDefBtn);
		}

		private static MessageBoxIcon toMessageBoxIcon(RadMessageIcon eIcon)
		{
			switch (eIcon)
			{
				case RadMessageIcon.Info:
					return MessageBoxIcon.Information;
				case RadMessageIcon.Question:
					return MessageBoxIcon.Question;
				case RadMessageIcon.Exclamation:
					return MessageBoxIcon.Exclamation;
				case RadMessageIcon.Error:
					return MessageBoxIcon.Error;
				default:
					return MessageBoxIcon.None;
			}
		}
	}
}
