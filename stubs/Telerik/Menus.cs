// Stand-in for Telerik UI for WinForms (commercial, not available here), built on System.Windows.Forms:
// the menu (a MenuStrip) and its items, the status strip and its elements.
using System.ComponentModel;
using System.Windows.Forms;

namespace Telerik.WinControls
{
	/// <summary>An element that a menu or a status strip holds: a menu item, a separator or a label</summary>
	public interface RadItem
	{
	}
}

namespace Telerik.WinControls.UI
{
	public static class RadItemExtensions
	{
		public static void AddRange(this ToolStripItemCollection lstItems, params RadItem[] aitmItems)
		{
			foreach (RadItem objItem in aitmItems)
				lstItems.Add((ToolStripItem)objItem);
		}
	}

	public class RadMenu : MenuStrip
	{
	}

	public class RadMenuItem : ToolStripMenuItem, RadItem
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
				// Hidden and Collapsed both hide the item and free its space here; in Telerik a
				// Hidden element keeps its place.
				Visible = value == ElementVisibility.Visible;
			}
		}

		public new event CancelEventHandler DropDownOpening;
	}

	public class RadMenuSeparatorItem : ToolStripSeparator, RadItem
	{
	}

	public class RadStatusStrip : StatusStrip
	{
		public RadStatusStrip()
		{
			ShowItemToolTips = true;
		}
	}

	public class RadLabelElement : ToolStripStatusLabel, RadItem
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

	public class CommandBarSeparator : ToolStripSeparator, RadItem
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
