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

	/// <summary>
	/// A SplitContainer: the first SplitPanel added to its Controls fills Panel1, the second fills Panel2.
	/// </summary>
	public class RadSplitContainer : SplitContainer
	{
		protected override Control.ControlCollection CreateControlsInstance()
		{
			return new SplitPanelControlCollection(this);
		}

		private class SplitPanelControlCollection : Control.ControlCollection
		{
			private readonly RadSplitContainer m_splOwner;

			public SplitPanelControlCollection(RadSplitContainer splOwner)
				: base(splOwner)
			{
				m_splOwner = splOwner;
			}

			public override void Add(Control value)
			{
				SplitPanel pnl = value as SplitPanel;
				if (pnl == null)
				{
					base.Add(value);
					return;
				}

				SplitterPanel pnlHost = m_splOwner.Panel1.Controls.Count == 0 ? m_splOwner.Panel1 : m_splOwner.Panel2;
				pnl.Dock = DockStyle.Fill;
				pnlHost.Controls.Add(pnl);
			}
		}
	}

	/// <summary>A pane of a RadSplitContainer; collapsing it gives its room to the other pane.</summary>
	public class SplitPanel : Panel
	{
		private bool m_bCollapsed;

		public bool Collapsed
		{
			get { return m_bCollapsed; }
			set
			{
				m_bCollapsed = value;
				SplitterPanel pnlHost = Parent as SplitterPanel;
				SplitContainer splOwner = pnlHost != null ? pnlHost.Parent as SplitContainer : null;
				if (splOwner == null)
					Visible = !value;
				else if (pnlHost == splOwner.Panel1)
					splOwner.Panel1Collapsed = value;
				else
					splOwner.Panel2Collapsed = value;
			}
		}

		protected override void OnParentChanged(System.EventArgs e)
		{
			base.OnParentChanged(e);
			if (m_bCollapsed)
				Collapsed = true;
		}
	}
}

namespace Telerik.WinControls.UI.Docking
{
	public class DocumentContainer : RadSplitContainer
	{
	}
}
