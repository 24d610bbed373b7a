// Stand-in for Telerik UI for WinForms (commercial, not available here), built on System.Windows.Forms:
// the panel, group box, split container with its split panels, and the docking document container.
using System.Windows.Forms;
using Telerik.WinControls.Primitives;

namespace Telerik.WinControls.Primitives
{
	/// <summary>The border of a RadPanel: collapsing it takes the panel's border away.</summary>
	public class BorderPrimitive
	{
		private readonly Panel m_pnlOwner;
		private ElementVisibility m_eVisibility = ElementVisibility.Visible;

		internal BorderPrimitive(Panel pnlOwner)
		{
			m_pnlOwner = pnlOwner;
		}

		public ElementVisibility Visibility
		{
			get { return m_eVisibility; }
			set
			{
				m_eVisibility = value;
				m_pnlOwner.BorderStyle = value == ElementVisibility.Visible ? BorderStyle.FixedSingle : BorderStyle.None;
			}
		}
	}
}

namespace Telerik.WinControls.UI
{
	public class RadPanelElement
	{
		internal RadPanelElement(Panel pnlOwner)
		{
			PanelBorder = new BorderPrimitive(pnlOwner);
		}

		public BorderPrimitive PanelBorder { get; }
	}

	public class RadPanel : Panel
	{
		public RadPanel()
		{
			BorderStyle = BorderStyle.FixedSingle;
			PanelElement = new RadPanelElement(this);
		}

		public RadPanelElement PanelElement { get; }
	}

	public class RadGroupBox : GroupBox
	{
	}

	public class RadSplitContainer : SplitContainer
	{
	}

	/// <summary>
	/// A pane of a RadSplitContainer: it fills the container's Panel1 or Panel2 it is put in;
	/// collapsing it gives its room to the other pane.
	/// </summary>
	public class SplitPanel : Panel
	{
		private bool m_bCollapsed;

		public SplitPanel()
		{
			Dock = DockStyle.Fill;
		}

		public bool Collapsed
		{
			get { return m_bCollapsed; }
			set
			{
				m_bCollapsed = value;
				applyCollapsed();
			}
		}

		protected override void OnParentChanged(System.EventArgs e)
		{
			base.OnParentChanged(e);
			if (m_bCollapsed)
				applyCollapsed();
		}

		private void applyCollapsed()
		{
			SplitterPanel pnlHost = Parent as SplitterPanel;
			SplitContainer splOwner = pnlHost != null ? pnlHost.Parent as SplitContainer : null;
			if (splOwner == null)
				return;
			if (pnlHost == splOwner.Panel1)
				splOwner.Panel1Collapsed = m_bCollapsed;
			else
				splOwner.Panel2Collapsed = m_bCollapsed;
		}
	}
}

namespace Telerik.WinControls.UI.Docking
{
	public class DocumentContainer : RadSplitContainer
	{
	}
}
