using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Telerik.WinControls.UI;
using Telerik.WinControls.UI.Data;
using BLSoft;

namespace ElectionsPlayer
{
	/// <summary>
	/// Lays a dialog out in code: rows of a label and its controls, top to bottom, on the form or on pages,
	/// then the OK / Cancel buttons. A control made by Pref shows a Globals setting and SavePrefs copies it back.
	/// </summary>
	public class DlgLayout
	{
		#region DATA MEMBERS
		public const int MARGIN = 12;
		private const int ROW_HEIGHT = 30;
		private const int GAP = 6;

		private readonly Control m_ctlParent;
		private readonly int m_nLabelWidth;
		private readonly Dictionary<Control, FieldInfo> m_dctPrefs;
		private readonly List<DlgLayout> m_lstPages = new List<DlgLayout>();
		private int m_nTop = MARGIN;
		private int m_nRight = 0;
		#endregion

		public DlgLayout(Control ctlParent, int nLabelWidth)
			: this(ctlParent, nLabelWidth, new Dictionary<Control, FieldInfo>())
		{
		}

		private DlgLayout(Control ctlParent, int nLabelWidth, Dictionary<Control, FieldInfo> dctPrefs)
		{
			m_ctlParent = ctlParent;
			m_nLabelWidth = nLabelWidth;
			m_dctPrefs = dctPrefs;
		}

		/// <summary>Where the next row goes</summary>
		public int Top
		{
			get { return m_nTop; }
		}

		/// <summary>The height the pages made by AddPage need</summary>
		public int PagesHeight
		{
			get { return m_lstPages.Count > 0 ? m_lstPages.Max(lay => lay.Top) : 0; }
		}

		/// <summary>The control made for the Globals setting of that name</summary>
		public Control this[string strField]
		{
			get { return m_dctPrefs.First(kv => kv.Value.Name == strField).Key; }
		}

		#region Rows
		/// <summary>A row: the label, then the controls side by side</summary>
		public void AddRow(string strLabel, params Control[] actls)
		{
			if (!string.IsNullOrEmpty(strLabel))
				m_ctlParent.Controls.Add(new RadLabel { Text = strLabel, Location = new Point(MARGIN, m_nTop + 3) });

			int nLeft = MARGIN + m_nLabelWidth;
			int nHeight = ROW_HEIGHT;
			foreach (Control ctl in actls)
			{
				ctl.Location = new Point(nLeft, m_nTop + ((ctl is Label || ctl is CheckBox) ? 3 : 0));
				m_ctlParent.Controls.Add(ctl);
				nLeft += ctl.Width + GAP;
				nHeight = Math.Max(nHeight, ctl.Height + GAP);
			}
			m_nRight = Math.Max(m_nRight, nLeft);
			m_nTop += nHeight;
		}

		/// <summary>A row of one control, from the left margin</summary>
		public void AddWide(Control ctl)
		{
			ctl.Location = new Point(MARGIN, m_nTop);
			m_ctlParent.Controls.Add(ctl);
			m_nRight = Math.Max(m_nRight, ctl.Right + GAP);
			m_nTop += ctl.Height + GAP;
		}

		public void AddHeading(string strText)
		{
			AddWide(new RadLabel { Text = strText, Font = new Font(m_ctlParent.Font, FontStyle.Bold) });
		}

		/// <summary>A row for a Globals setting</summary>
		public void AddPref(string strLabel, string strField, params string[] astrChoices)
		{
			AddRow(strLabel, Pref(strField, null, astrChoices));
		}

		/// <summary>A row of a check box for a Globals setting</summary>
		public void AddCheck(string strField, string strText)
		{
			AddRow(null, Pref(strField, strText));
		}

		/// <summary>A row of an empty drop-down list, with the handler of its selection changes</summary>
		public RadDropDownList AddCombo(string strLabel, string strName, int nWidth, PositionChangedEventHandler hdlChanged = null)
		{
			RadDropDownList cbo = MakeCombo(strName, new string[0], null);
			cbo.Width = nWidth;
			if (hdlChanged != null)
				cbo.SelectedIndexChanged += hdlChanged;
			AddRow(strLabel, cbo);
			return cbo;
		}

		/// <summary>A page of the page view, with its own rows; its settings are saved with this layout's</summary>
		public DlgLayout AddPage(RadPageView pvwPages, string strTitle)
		{
			RadPageViewPage page = new RadPageViewPage { Name = "Tbpg" + strTitle.Replace(" ", ""), Text = strTitle };
			pvwPages.Pages.Add(page);
			DlgLayout layPage = new DlgLayout(page, m_nLabelWidth, m_dctPrefs);
			m_lstPages.Add(layPage);
			return layPage;
		}
		#endregion

		#region Settings
		/// <summary>
		/// The control that shows the Globals setting of that name, named after it: a check box (with strText) for a bool,
		/// a spin editor for an int, a drop-down list for an enum or a string with choices, else a text box
		/// </summary>
		public Control Pref(string strField, string strText = null, params string[] astrChoices)
		{
			FieldInfo fiPref = typeof(Globals).GetField(strField);
			if (fiPref == null)
				throw new ArgumentException("No setting Globals." + strField, nameof(strField));
			object objValue = fiPref.GetValue(null);
			Type type = fiPref.FieldType;

			Control ctl;
			if (type == typeof(bool))
				ctl = new RadCheckBox { Name = "Chk" + strField, Text = strText ?? "", Checked = (bool)objValue, AutoSize = true };
			else if (type == typeof(int))
			{
				RadSpinEditor upd = new RadSpinEditor { Name = "Upd" + strField, Maximum = 65535, Width = 80 };
				upd.Value = Math.Max(upd.Minimum, Math.Min(upd.Maximum, Convert.ToDecimal(objValue)));
				ctl = upd;
			}
			else if (type.IsEnum || astrChoices.Length > 0)
				ctl = MakeCombo("Cbo" + strField, type.IsEnum ? Enum.GetNames(type) : astrChoices, objValue.ToString());
			else
				ctl = new RadTextBox { Name = "Tbx" + strField, Text = (string)objValue, Width = 220, UseSystemPasswordChar = strField.EndsWith("Password") };

			m_dctPrefs[ctl] = fiPref;
			return ctl;
		}

		/// <summary>Copies every setting shown back into Globals</summary>
		public void SavePrefs()
		{
			foreach (KeyValuePair<Control, FieldInfo> kvPref in m_dctPrefs)
			{
				Type type = kvPref.Value.FieldType;
				object objValue;
				if (kvPref.Key is RadCheckBox)
					objValue = ((RadCheckBox)kvPref.Key).Checked;
				else if (kvPref.Key is RadSpinEditor)
					objValue = Convert.ChangeType(((RadSpinEditor)kvPref.Key).Value, type);
				else if (kvPref.Key is RadDropDownList)
					objValue = type.IsEnum ? Enum.Parse(type, ((RadDropDownList)kvPref.Key).SelectedItem.Text) : ((RadDropDownList)kvPref.Key).SelectedItem.Text;
				else
					objValue = kvPref.Key.Text.Trim();
				kvPref.Value.SetValue(null, objValue);
			}
		}
		#endregion

		#region Drop-down lists
		public static RadDropDownList MakeCombo(string strName, IEnumerable<string> lstItems, string strSelected)
		{
			RadDropDownList cbo = new RadDropDownList { Name = strName, DropDownStyle = RadDropDownStyle.DropDownList, Width = 220 };
			FillCombo(cbo, lstItems, s => s, s => s == strSelected);
			return cbo;
		}

		/// <summary>Fills the list with the items (each kept in its entry's Tag) and selects the first that fnIsSelected picks, else the first</summary>
		public static void FillCombo<T>(RadDropDownList cbo, IEnumerable<T> lstItems, Func<T, string> fnText, Func<T, bool> fnIsSelected)
		{
			cbo.BeginUpdate();
			cbo.Items.Clear();
			int nSel = -1;
			foreach (T objItem in lstItems)
			{
				if (nSel < 0 && fnIsSelected(objItem))
					nSel = cbo.Items.Count;
				cbo.Items.Add(new RadListDataItem(fnText(objItem)) { Tag = objItem });
			}
			cbo.EndUpdate();
			cbo.SelectedIndex = (nSel < 0 && cbo.Items.Count > 0) ? 0 : nSel;
		}

		/// <summary>The item of the selected entry, or the default when none is selected</summary>
		public static T SelectedTag<T>(RadDropDownList cbo)
		{
			return (cbo.SelectedItem != null && cbo.SelectedItem.Tag is T) ? (T)cbo.SelectedItem.Tag : default(T);
		}
		#endregion

		#region Dialog
		/// <summary>
		/// Makes the form a dialog of the given width (or its rows' width), with its rows, and an OK button below them (with a Cancel button
		/// when bCancel is set). OK runs hdlOK, which sets the DialogResult when all is well; without hdlOK OK gives OK.
		/// </summary>
		public RadButton Finish(Form frm, string strTitle, int nWidth, EventHandler hdlOK, bool bCancel = true)
		{
			nWidth = Math.Max(nWidth, m_nRight + MARGIN);
			RadButton btnOK = new RadButton { Name = "BtnOK", Text = "OK", Size = new Size(85, 26) };
			RadButton btnCancel = new RadButton { Name = "BtnCancel", Text = "Cancel", Size = btnOK.Size, DialogResult = DialogResult.Cancel };
			if (hdlOK != null)
				btnOK.Click += hdlOK;
			else
				btnOK.DialogResult = DialogResult.OK;

			btnOK.Location = new Point(nWidth - MARGIN - btnOK.Width, m_nTop + GAP);
			if (bCancel)
			{
				btnCancel.Location = btnOK.Location;
				btnOK.Left -= btnCancel.Width + GAP;
				frm.Controls.Add(btnCancel);
			}
			frm.Controls.Add(btnOK);
			frm.AcceptButton = btnOK;
			frm.CancelButton = bCancel ? btnCancel : btnOK;

			frm.Text = strTitle;
			frm.ClientSize = new Size(nWidth, btnOK.Bottom + MARGIN);
			frm.FormBorderStyle = FormBorderStyle.FixedDialog;
			frm.MaximizeBox = false;
			frm.MinimizeBox = false;
			frm.ShowInTaskbar = false;
			frm.StartPosition = FormStartPosition.CenterParent;
			return btnOK;
		}
		#endregion
	}

	/// <summary>Database look-ups of the dialogs, on an instance lent by Globals.DbInstMgr</summary>
	public static class DlgData
	{
		/// <summary>The query's result; objDefault when no database instance is to be had</summary>
		public static T Query<T>(string strCaller, Func<DbSupport, T> fnQuery, T objDefault)
		{
			DbPoolInst con = (Globals.DbInstMgr != null) ? Globals.DbInstMgr.GetDbInst(true, strCaller) : null;
			if (con == null || !con.Db.Inited)
			{
				ErrorLog.LogError(strCaller + " failed. Reason: Db Instance not available.");
				if (con != null)
					Globals.DbInstMgr.FreeDbInst(con);
				return objDefault;
			}

			try
			{
				return fnQuery(con.Db);
			}
			finally
			{
				Globals.DbInstMgr.FreeDbInst(con);
			}
		}
	}
}
