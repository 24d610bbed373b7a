// Stand-in for Telerik UI for WinForms (commercial, not available here), built on System.Windows.Forms:
// the drop-down list (a ComboBox holding RadListDataItem entries).
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Telerik.WinControls.UI.Data;

namespace Telerik.WinControls.UI
{
	public enum RadDropDownStyle
	{
		DropDown,
		DropDownList
	}

	public class RadListDataItem
	{
		public RadListDataItem(string strText)
		{
			Text = strText ?? "";
		}

		public string Text { get; set; }
		public object Tag { get; set; }

		public override string ToString()
		{
			return Text;
		}
	}

	public class RadListDataItemCollection
	{
		private readonly ComboBox.ObjectCollection m_objItems;

		internal RadListDataItemCollection(ComboBox.ObjectCollection objItems)
		{
			m_objItems = objItems;
		}

		public int Count => m_objItems.Count;

		public RadListDataItem this[int nIndex] => (RadListDataItem)m_objItems[nIndex];

		public void Add(RadListDataItem item)
		{
			m_objItems.Add(item);
		}

		public void Add(string strText)
		{
			m_objItems.Add(new RadListDataItem(strText));
		}

		public void Clear()
		{
			m_objItems.Clear();
		}

		/// <summary>Index of the first item whose Text is the given text, or -1.</summary>
		public int IndexOf(string strText)
		{
			for (int nNdx = 0; nNdx < m_objItems.Count; ++nNdx)
			{
				if (((RadListDataItem)m_objItems[nNdx]).Text == strText)
					return nNdx;
			}
			return -1;
		}
	}

	public class RadDropDownListArrowButtonElement
	{
		private readonly RadDropDownList m_cboOwner;

		internal RadDropDownListArrowButtonElement(RadDropDownList cboOwner)
		{
			m_cboOwner = cboOwner;
		}

		/// <summary>Opens (or closes) the list, as a click on the arrow does.</summary>
		public void PerformClick()
		{
			if (!m_cboOwner.Enabled)
				return;
			if (!m_cboOwner.Focused)
				m_cboOwner.Focus();
			m_cboOwner.DroppedDown = !m_cboOwner.DroppedDown;
		}
	}

	public class RadDropDownListElement
	{
		private readonly RadDropDownList m_cboOwner;

		internal RadDropDownListElement(RadDropDownList cboOwner)
		{
			m_cboOwner = cboOwner;
			ArrowButton = new RadDropDownListArrowButtonElement(cboOwner);
		}

		public RadDropDownListArrowButtonElement ArrowButton { get; }

		public bool ContainsFocus => m_cboOwner.ContainsFocus || m_cboOwner.DroppedDown;
	}

	/// <summary>
	/// This stub is a ComboBox, so it also carries ComboBox's own members and events, while
	/// Telerik's RadDropDownList is not a ComboBox.
	/// </summary>
	public class RadDropDownList : ComboBox
	{
		private readonly RadListDataItemCollection m_colItems;
		private readonly ToolTip m_tipText = new ToolTip();
		private bool m_bAllowShowFocusCues = true;
		private bool m_bRestoringSel;

		public RadDropDownList()
		{
			m_colItems = new RadListDataItemCollection(base.Items);
			DropDownListElement = new RadDropDownListElement(this);
		}

		public new RadListDataItemCollection Items => m_colItems;

		public new RadListDataItem SelectedItem
		{
			get { return base.SelectedItem as RadListDataItem; }
			set { base.SelectedItem = value; }
		}

		public new RadDropDownStyle DropDownStyle
		{
			get { return base.DropDownStyle == ComboBoxStyle.DropDownList ? RadDropDownStyle.DropDownList : RadDropDownStyle.DropDown; }
			set { base.DropDownStyle = value == RadDropDownStyle.DropDownList ? ComboBoxStyle.DropDownList : ComboBoxStyle.DropDown; }
		}

		public RadDropDownListElement DropDownListElement { get; }

		public bool AllowShowFocusCues
		{
			get { return m_bAllowShowFocusCues; }
			set
			{
				m_bAllowShowFocusCues = value;
				Invalidate();
			}
		}

		protected override bool ShowFocusCues => m_bAllowShowFocusCues && base.ShowFocusCues;

		public void SelectAllText()
		{
			SelectAll();
		}

		public new event PositionChangedEventHandler SelectedIndexChanged;

		/// <summary>Raised (with the DropDownListElement as sender) before the list opens.</summary>
		public event CancelEventHandler PopupOpening;

		/// <summary>Raised when the mouse comes over the control; the text set is shown as its tool tip.</summary>
		public event ToolTipTextNeededEventHandler ToolTipTextNeeded;

		protected override void OnSelectedIndexChanged(EventArgs e)
		{
			base.OnSelectedIndexChanged(e);
			if (!m_bRestoringSel)
				SelectedIndexChanged?.Invoke(this, new PositionChangedEventArgs(SelectedIndex));
		}

		protected override void OnDropDownClosed(EventArgs e)
		{
			base.OnDropDownClosed(e);
			int nSelNdx = SelectedIndex;
			if (nSelNdx >= 0 && IsHandleCreated)
				BeginInvoke(new MethodInvoker(() => restoreSelection(nSelNdx)));
		}

		/// <summary>Mono's editable ComboBox drops the selection, silently, when Enter closes its list:
		/// puts it back while the text still names the item chosen.</summary>
		private void restoreSelection(int nSelNdx)
		{
			if (SelectedIndex >= 0 || nSelNdx >= m_colItems.Count || m_colItems[nSelNdx].Text != Text)
				return;
			m_bRestoringSel = true;
			try
			{
				SelectedIndex = nSelNdx;
			}
			finally
			{
				m_bRestoringSel = false;
			}
		}

		/// <summary>
		/// A cancelled PopupOpening here closes the list on a later message, after it has already
		/// opened, while Telerik's cancelled PopupOpening keeps the popup from opening.
		/// </summary>
		protected override void OnDropDown(EventArgs e)
		{
			base.OnDropDown(e);
			if (PopupOpening != null)
			{
				CancelEventArgs args = new CancelEventArgs();
				PopupOpening(DropDownListElement, args);
				if (args.Cancel)
					BeginInvoke(new MethodInvoker(() => DroppedDown = false));
			}
		}

		protected override void OnMouseEnter(EventArgs e)
		{
			base.OnMouseEnter(e);
			if (ToolTipTextNeeded != null)
			{
				ToolTipTextNeededEventArgs args = new ToolTipTextNeededEventArgs(m_tipText.GetToolTip(this));
				ToolTipTextNeeded(this, args);
				m_tipText.SetToolTip(this, args.ToolTipText ?? "");
			}
		}

		protected override void Dispose(bool bDisposing)
		{
			if (bDisposing)
				m_tipText.Dispose();
			base.Dispose(bDisposing);
		}
	}
}
