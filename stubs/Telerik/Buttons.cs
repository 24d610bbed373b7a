// Stand-in for Telerik UI for WinForms (commercial, not available here), built on System.Windows.Forms:
// the push, toggle, check and radio buttons.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Telerik.WinControls.UI
{
	public class RadButton : Button
	{
	}

	/// <summary>A button that stays pressed (a CheckBox drawn as a button).</summary>
	public class RadToggleButton : CheckBox
	{
		public RadToggleButton()
		{
			Appearance = Appearance.Button;
			TextAlign = ContentAlignment.MiddleCenter;
		}

		/// <summary>Set through CheckState, so that CheckStateChanged is raised on every runtime.</summary>
		public new bool Checked
		{
			get { return base.Checked; }
			set { CheckState = value ? CheckState.Checked : CheckState.Unchecked; }
		}

		public bool IsChecked
		{
			get { return Checked; }
			set { Checked = value; }
		}

		public event StateChangedEventHandler ToggleStateChanged;

		protected override void OnCheckStateChanged(EventArgs e)
		{
			base.OnCheckStateChanged(e);
			ToggleStateChanged?.Invoke(this, new StateChangedEventArgs());
		}
	}

	public class RadCheckBox : RadToggleButton
	{
		public RadCheckBox()
		{
			Appearance = Appearance.Normal;
			TextAlign = ContentAlignment.MiddleLeft;
		}
	}

	/// <summary>A radio button: checking it unchecks the other radio buttons of its container.</summary>
	public class RadRadioButton : RadToggleButton
	{
		public RadRadioButton()
		{
			Appearance = Appearance.Normal;
			TextAlign = ContentAlignment.MiddleLeft;
			AutoCheck = false;
		}

		protected override void OnClick(EventArgs e)
		{
			if (!Checked)
				Checked = true;
			base.OnClick(e);
		}

		protected override void OnCheckedChanged(EventArgs e)
		{
			if (Checked && Parent != null)
			{
				foreach (Control ctl in Parent.Controls)
				{
					RadRadioButton rdo = ctl as RadRadioButton;
					if (rdo != null && rdo != this && rdo.Checked)
						rdo.Checked = false;
				}
			}
			base.OnCheckedChanged(e);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			const int nGlyph = 13;
			Rectangle rcGlyph = new Rectangle(1, (Height - nGlyph) / 2, nGlyph, nGlyph);
			ControlPaint.DrawRadioButton(e.Graphics, rcGlyph,
										 (Checked ? ButtonState.Checked : ButtonState.Normal) |
										 (Enabled ? ButtonState.Normal : ButtonState.Inactive));

			Rectangle rcText = new Rectangle(rcGlyph.Right + 3, 0, Width - rcGlyph.Right - 3, Height);
			TextRenderer.DrawText(e.Graphics, Text, Font, rcText, Enabled ? ForeColor : SystemColors.GrayText,
								  TextFormatFlags.VerticalCenter | TextFormatFlags.Left | TextFormatFlags.EndEllipsis);
			if (Focused && ShowFocusCues)
				ControlPaint.DrawFocusRectangle(e.Graphics, rcText);
		}
	}
}
