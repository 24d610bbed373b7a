// Stand-in for Telerik UI for WinForms (commercial, not available here), built on System.Windows.Forms:
// the label, text box and spin editor.
using System.Windows.Forms;

namespace Telerik.WinControls.UI
{
	public class RadLabel : Label
	{
		public RadLabel()
		{
			AutoSize = true;
		}
	}

	public class RadTextBox : TextBox
	{
	}

	public class RadSpinEditor : NumericUpDown
	{
	}
}
