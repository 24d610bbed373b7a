// Stand-in for Telerik UI for WinForms (commercial, not available here), built on System.Windows.Forms:
// the menu (a MenuStrip) and its items, the status strip and its elements.
using System.ComponentModel;
using System.Windows.Forms;

namespace Telerik.WinControls.UI
{
	public class RadMenu : MenuStrip
	{
	}

	public class RadMenuItem : ToolStripMenuItem
	{
		private ElementVisibility m_eVisibility = ElementVisibility.Visible;

		public RadMenuItem()
		{
			base.DropDownOpening += (sender, e) => DropDownOpening?.Invoke(this, new CancelEventArgs());
		}

		public ToolStripItemCollection Items => DropDownItems;

		public bool IsChecked
		{
			get { return Checked; }
			set { Checked = value; }
		}

		public ElementVisibility Visibility
		{
			get { return m_eVisibility; }
			set
			{
				m_eVisibility = value;
				Visible = value == ElementVisibility.Visible;
			}
		}

		public new event CancelEventHandler DropDownOpening;
	}

	public class RadMenuSeparatorItem : ToolStripSeparator
	{
	}

	public class RadStatusStrip : StatusStrip
	{
		public RadStatusStrip()
		{
			ShowItemToolTips = true;
		}
	}

	public class RadLabelElement : ToolStripStatusLabel
	{
		private ElementVisibility m_eVisibility = ElementVisibility.Visible;

		public ElementVisibility Visibility
		{
			get { return m_eVisibility; }
			set
			{
				m_eVisibility = value;
				Visible = value == ElementVisibility.Visible;
			}
		}
	}

	public class CommandBarSeparator : ToolStripSeparator
	{
		private ElementVisibility m_eVisibility = ElementVisibility.Visible;

		public ElementVisibility Visibility
		{
			get { return m_eVisibility; }
			set
			{
				m_eVisibility = value;
				Visible = value == ElementVisibility.Visible;
			}
		}
	}
}
