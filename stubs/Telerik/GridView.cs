// Stand-in for Telerik UI for WinForms (commercial, not available here), built on System.Windows.Forms:
// the grid view (a DataGridView) with its columns, rows, cells and table element.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using System.Xml;

namespace Telerik.WinControls.UI
{
	#region Columns

	public class GridViewColumn
	{
		internal readonly DataGridViewColumn m_dgvCol;

		internal GridViewColumn(DataGridViewColumn dgvCol)
		{
			m_dgvCol = dgvCol;
			m_dgvCol.Tag = this;
			m_dgvCol.SortMode = DataGridViewColumnSortMode.NotSortable;
		}

		public string Name
		{
			get { return m_dgvCol.Name; }
			set { m_dgvCol.Name = value; }
		}

		public string HeaderText
		{
			get { return m_dgvCol.HeaderText; }
			set { m_dgvCol.HeaderText = value; }
		}

		public string FieldName
		{
			get { return m_dgvCol.DataPropertyName; }
			set { m_dgvCol.DataPropertyName = value; }
		}

		public int Width
		{
			get { return m_dgvCol.Width; }
			set { m_dgvCol.Width = value; }
		}

		public bool IsVisible
		{
			get { return m_dgvCol.Visible; }
			set { m_dgvCol.Visible = value; }
		}

		public bool ReadOnly
		{
			get { return m_dgvCol.ReadOnly; }
			set { m_dgvCol.ReadOnly = value; }
		}

		public bool WrapText
		{
			get { return m_dgvCol.DefaultCellStyle.WrapMode == DataGridViewTriState.True; }
			set { m_dgvCol.DefaultCellStyle.WrapMode = value ? DataGridViewTriState.True : DataGridViewTriState.False; }
		}

		public int Index => m_dgvCol.Index;
	}

	public class GridViewTextBoxColumn : GridViewColumn
	{
		public GridViewTextBoxColumn()
			: base(new DataGridViewTextBoxColumn())
		{
		}
	}

	public class GridViewCheckBoxColumn : GridViewColumn
	{
		public GridViewCheckBoxColumn()
			: base(new DataGridViewCheckBoxColumn())
		{
		}
	}

	public class GridViewImageColumn : GridViewColumn
	{
		public GridViewImageColumn()
			: base(new DataGridViewImageColumn())
		{
			((DataGridViewImageColumn)m_dgvCol).ImageLayout = DataGridViewImageCellLayout.Zoom;
		}

		/// <summary>Shown for a cell without image (instead of the "missing image" cross).</summary>
		internal static readonly Bitmap BlankImage = new Bitmap(1, 1);
	}

	public class GridViewColumnCollection
	{
		private readonly RadGridView m_dgvOwner;

		internal GridViewColumnCollection(RadGridView dgvOwner)
		{
			m_dgvOwner = dgvOwner;
		}

		public int Count => m_dgvOwner.BaseColumns.Count;

		public GridViewColumn this[int nIndex] => columnOf(m_dgvOwner.BaseColumns[nIndex]);

		/// <summary>The column with the given Name, or null.</summary>
		public GridViewColumn this[string strName]
		{
			get
			{
				DataGridViewColumn dgvCol = m_dgvOwner.BaseColumns[strName];
				return dgvCol != null ? columnOf(dgvCol) : null;
			}
		}

		public void Add(GridViewColumn col)
		{
			m_dgvOwner.BaseColumns.Add(col.m_dgvCol);
		}

		internal static GridViewColumn columnOf(DataGridViewColumn dgvCol)
		{
			return dgvCol.Tag as GridViewColumn ?? new GridViewColumn(dgvCol);
		}
	}

	#endregion

	#region Rows and cells

	/// <summary>The view a row belongs to; rows made for it take its grid's columns.</summary>
	public class GridViewInfo
	{
		internal GridViewInfo(RadGridView dgvOwner)
		{
			Grid = dgvOwner;
			TableHeaderRow = new GridViewTableHeaderRowInfo(this);
		}

		internal RadGridView Grid { get; }

		public GridViewTableHeaderRowInfo TableHeaderRow { get; }
	}

	/// <summary>
	/// A grid row. Before it is added to the grid's Rows it keeps its own cell values and height;
	/// once added it reads and writes those of its DataGridView row.
	/// </summary>
	public class GridViewRowInfo
	{
		internal readonly RadGridView m_dgvOwner;
		internal DataGridViewRow m_dgvRow;
		private object[] m_aobjValues = new object[0];
		private int m_nHeight = -1;

		public GridViewRowInfo(GridViewInfo viewInfo)
		{
			m_dgvOwner = viewInfo != null ? viewInfo.Grid : null;
			Cells = new GridViewCellInfoCollection(this);
		}

		public GridViewCellInfoCollection Cells { get; }

		public object Tag { get; set; }

		public int Index => m_dgvRow != null && m_dgvRow.DataGridView != null ? m_dgvRow.Index : -1;

		public int Height
		{
			get
			{
				if (m_dgvRow != null)
					return m_dgvRow.Height;
				if (m_nHeight > 0)
					return m_nHeight;
				return m_dgvOwner != null ? m_dgvOwner.RowTemplate.Height : 0;
			}
			set
			{
				m_nHeight = value;
				if (m_dgvRow != null)
					m_dgvRow.Height = value;
			}
		}

		public bool IsSelected
		{
			get { return m_dgvRow != null && m_dgvRow.Selected; }
			set
			{
				if (m_dgvRow != null && m_dgvRow.DataGridView != null)
					m_dgvRow.Selected = value;
			}
		}

		public void InvalidateRow()
		{
			if (Index >= 0)
				m_dgvOwner.InvalidateRow(Index);
		}

		internal object getValue(int nColNdx)
		{
			if (m_dgvRow != null)
				return m_dgvRow.Cells[nColNdx].Value;
			return nColNdx >= 0 && nColNdx < m_aobjValues.Length ? m_aobjValues[nColNdx] : null;
		}

		internal void setValue(int nColNdx, object objValue)
		{
			if (m_dgvRow != null)
			{
				m_dgvRow.Cells[nColNdx].Value = objValue;
				return;
			}
			if (nColNdx < 0)
				throw new ArgumentOutOfRangeException(nameof(nColNdx));
			if (nColNdx >= m_aobjValues.Length)
				Array.Resize(ref m_aobjValues, nColNdx + 1);
			m_aobjValues[nColNdx] = objValue;
		}

		/// <summary>Makes the DataGridView row that shows this row.</summary>
		internal DataGridViewRow createGridRow()
		{
			DataGridViewRow dgvRow = (DataGridViewRow)m_dgvOwner.RowTemplate.Clone();
			dgvRow.CreateCells(m_dgvOwner);
			for (int nColNdx = 0; nColNdx < m_aobjValues.Length && nColNdx < dgvRow.Cells.Count; ++nColNdx)
				dgvRow.Cells[nColNdx].Value = m_aobjValues[nColNdx];
			if (m_nHeight > 0)
				dgvRow.Height = m_nHeight;
			dgvRow.Tag = this;
			return dgvRow;
		}

		internal void attach(DataGridViewRow dgvRow)
		{
			m_dgvRow = dgvRow;
			m_aobjValues = new object[0];
		}

		internal void detach()
		{
			if (m_dgvRow == null)
				return;
			m_aobjValues = new object[m_dgvRow.Cells.Count];
			for (int nColNdx = 0; nColNdx < m_aobjValues.Length; ++nColNdx)
				m_aobjValues[nColNdx] = m_dgvRow.Cells[nColNdx].Value;
			m_nHeight = m_dgvRow.Height;
			m_dgvRow = null;
		}
	}

	public class GridViewDataRowInfo : GridViewRowInfo
	{
		public GridViewDataRowInfo(GridViewInfo viewInfo)
			: base(viewInfo)
		{
		}
	}

	public class GridViewGroupRowInfo : GridViewRowInfo
	{
		internal GridViewGroupRowInfo(GridViewInfo viewInfo)
			: base(viewInfo)
		{
		}
	}

	public class GridViewTableHeaderRowInfo : GridViewRowInfo
	{
		internal GridViewTableHeaderRowInfo(GridViewInfo viewInfo)
			: base(viewInfo)
		{
		}
	}

	public class GridViewCellInfo
	{
		private readonly GridViewRowInfo m_rowOwner;
		private readonly int m_nColNdx;

		internal GridViewCellInfo(GridViewRowInfo rowOwner, int nColNdx)
		{
			m_rowOwner = rowOwner;
			m_nColNdx = nColNdx;
		}

		public object Value
		{
			get { return m_rowOwner.getValue(m_nColNdx); }
			set { m_rowOwner.setValue(m_nColNdx, value); }
		}
	}

	public class GridViewCellInfoCollection
	{
		private readonly GridViewRowInfo m_rowOwner;

		internal GridViewCellInfoCollection(GridViewRowInfo rowOwner)
		{
			m_rowOwner = rowOwner;
		}

		public GridViewCellInfo this[int nColNdx] => new GridViewCellInfo(m_rowOwner, nColNdx);

		public GridViewCellInfo this[string strColName]
		{
			get
			{
				DataGridViewColumn dgvCol = m_rowOwner.m_dgvOwner != null ? m_rowOwner.m_dgvOwner.BaseColumns[strColName] : null;
				if (dgvCol == null)
					throw new ArgumentException("Column '" + strColName + "' not found.", nameof(strColName));
				return new GridViewCellInfo(m_rowOwner, dgvCol.Index);
			}
		}
	}

	public class GridViewRowCollection : IEnumerable<GridViewRowInfo>
	{
		private readonly RadGridView m_dgvOwner;

		internal GridViewRowCollection(RadGridView dgvOwner)
		{
			m_dgvOwner = dgvOwner;
		}

		public int Count => m_dgvOwner.BaseRows.Count;

		public GridViewRowInfo this[int nIndex] => m_dgvOwner.rowInfoOf(m_dgvOwner.BaseRows[nIndex]);

		public void Add(GridViewRowInfo row)
		{
			if (row.m_dgvOwner != m_dgvOwner)
				throw new ArgumentException("The row was made for another grid.", nameof(row));
			if (row.m_dgvRow != null)
				throw new InvalidOperationException("The row is already in the grid.");
			int nIndex = m_dgvOwner.BaseRows.Add(row.createGridRow());
			row.attach(m_dgvOwner.BaseRows[nIndex]);
		}

		public void Clear()
		{
			foreach (DataGridViewRow dgvRow in m_dgvOwner.BaseRows)
			{
				GridViewRowInfo row = dgvRow.Tag as GridViewRowInfo;
				if (row != null)
					row.detach();
			}
			m_dgvOwner.BaseRows.Clear();
		}

		public IEnumerator<GridViewRowInfo> GetEnumerator()
		{
			for (int nIndex = 0; nIndex < Count; ++nIndex)
				yield return this[nIndex];
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}

	#endregion

	#region Visual elements

	public class GridRowElement
	{
		internal GridRowElement(GridViewRowInfo rowInfo)
		{
			RowInfo = rowInfo;
		}

		public GridViewRowInfo RowInfo { get; }
	}

	/// <summary>The cell under the mouse: the sender of RadGridView.ToolTipTextNeeded.</summary>
	public class GridDataCellElement
	{
		internal GridDataCellElement(GridViewColumn colInfo, int nRowIndex)
		{
			ColumnInfo = colInfo;
			RowIndex = nRowIndex;
		}

		public GridViewColumn ColumnInfo { get; }
		public int RowIndex { get; }
	}

	public class GridTableElement
	{
		private readonly RadGridView m_dgvOwner;
		private int m_nUpdates;

		internal GridTableElement(RadGridView dgvOwner)
		{
			m_dgvOwner = dgvOwner;
		}

		public void BeginUpdate()
		{
			if (m_nUpdates++ == 0)
				m_dgvOwner.SuspendLayout();
		}

		public void EndUpdate()
		{
			if (m_nUpdates == 0)
				return;
			if (--m_nUpdates == 0)
			{
				m_dgvOwner.ResumeLayout();
				m_dgvOwner.Invalidate();
			}
		}

		/// <summary>The rows on screen: the header row, then the data rows shown, top to bottom.</summary>
		public IList<GridRowElement> VisualRows
		{
			get
			{
				List<GridRowElement> lstRows = new List<GridRowElement>();
				if (m_dgvOwner.ColumnHeadersVisible)
					lstRows.Add(new GridRowElement(m_dgvOwner.MasterView.TableHeaderRow));

				int nFirst = m_dgvOwner.BaseRows.Count > 0 ? m_dgvOwner.FirstDisplayedScrollingRowIndex : -1;
				if (nFirst >= 0)
				{
					int nLast = Math.Min(nFirst + m_dgvOwner.DisplayedRowCount(true), m_dgvOwner.BaseRows.Count);
					for (int nRowNdx = nFirst; nRowNdx < nLast; ++nRowNdx)
						lstRows.Add(new GridRowElement(m_dgvOwner.rowInfoOf(m_dgvOwner.BaseRows[nRowNdx])));
				}
				return lstRows.AsReadOnly();
			}
		}

		/// <summary>Scrolls the grid so that the row is the top one shown (as far as it can scroll).</summary>
		public void ScrollToRow(GridViewRowInfo row)
		{
			int nIndex = row != null ? row.Index : -1;
			if (nIndex < 0 || !m_dgvOwner.BaseRows[nIndex].Visible)
				return;
			m_dgvOwner.FirstDisplayedScrollingRowIndex = nIndex;
		}
	}

	#endregion

	public class RadGridView : DataGridView
	{
		private readonly GridViewColumnCollection m_colColumns;
		private readonly GridViewRowCollection m_colRows;
		private bool m_bInCellValueChanged;

		public RadGridView()
		{
			// The user can neither add nor delete rows from the start here, while Telerik's grid
			// has its new-row line and row deletion on by default.
			AllowUserToAddRows = false;
			AllowUserToDeleteRows = false;
			AllowUserToResizeRows = false;
			AutoGenerateColumns = false;
			MultiSelect = false;
			RowHeadersVisible = false;
			SelectionMode = DataGridViewSelectionMode.FullRowSelect;
			BackgroundColor = SystemColors.Window;

			MasterView = new GridViewInfo(this);
			TableElement = new GridTableElement(this);
			m_colColumns = new GridViewColumnCollection(this);
			m_colRows = new GridViewRowCollection(this);
		}

		internal DataGridViewColumnCollection BaseColumns => base.Columns;
		internal DataGridViewRowCollection BaseRows => base.Rows;

		public new GridViewColumnCollection Columns => m_colColumns;

		public new GridViewRowCollection Rows => m_colRows;

		public new int RowCount => base.Rows.Count;

		public GridViewInfo MasterView { get; }

		public GridTableElement TableElement { get; }

		public GridTableElement CurrentView => TableElement;

		/// <summary>The current row; setting it moves the current cell to that row.</summary>
		public new GridViewRowInfo CurrentRow
		{
			get { return base.CurrentRow != null ? rowInfoOf(base.CurrentRow) : null; }
			set
			{
				if (value == null || value.m_dgvRow == null || value.m_dgvRow.DataGridView != this)
				{
					CurrentCell = null;
					return;
				}

				DataGridViewColumn dgvFirstCol = null;
				foreach (DataGridViewColumn dgvCol in base.Columns)
				{
					if (dgvCol.Visible && (dgvFirstCol == null || dgvCol.DisplayIndex < dgvFirstCol.DisplayIndex))
						dgvFirstCol = dgvCol;
				}
				if (dgvFirstCol != null)
					CurrentCell = value.m_dgvRow.Cells[dgvFirstCol.Index];
			}
		}

		public new event GridViewCellEventHandler CellClick;

		public new event GridViewCellEventHandler CellValueChanged;

		/// <summary>Raised after the click events of the same button release (as the Telerik grid does).</summary>
		public new event MouseEventHandler MouseUp;

		/// <summary>Raised when the mouse comes over a data cell (sender: its GridDataCellElement).</summary>
		public event ToolTipTextNeededEventHandler ToolTipTextNeeded;

		internal GridViewRowInfo rowInfoOf(DataGridViewRow dgvRow)
		{
			GridViewRowInfo row = dgvRow.Tag as GridViewRowInfo;
			if (row == null)
			{
				row = new GridViewDataRowInfo(MasterView);
				row.attach(dgvRow);
				dgvRow.Tag = row;
			}
			return row;
		}

		private GridViewCellEventArgs makeCellEventArgs(int nRowNdx, int nColNdx)
		{
			GridViewRowInfo row = nRowNdx >= 0 ? rowInfoOf(base.Rows[nRowNdx]) : MasterView.TableHeaderRow;
			GridViewColumn col = nColNdx >= 0 ? GridViewColumnCollection.columnOf(base.Columns[nColNdx]) : null;
			return new GridViewCellEventArgs(row, col);
		}

		protected override void OnCellClick(DataGridViewCellEventArgs e)
		{
			base.OnCellClick(e);
			if (e.RowIndex >= 0)
				CellClick?.Invoke(this, makeCellEventArgs(e.RowIndex, e.ColumnIndex));
		}

		/// <summary>A click on a column header is a CellClick on the table header row
		/// (Mono's DataGridView raises no CellClick for it).</summary>
		protected override void OnColumnHeaderMouseClick(DataGridViewCellMouseEventArgs e)
		{
			base.OnColumnHeaderMouseClick(e);
			if (e.Button == MouseButtons.Left)
				CellClick?.Invoke(this, makeCellEventArgs(-1, e.ColumnIndex));
		}

		/// <summary>Commits the cell being edited; called from a CellValueChanged handler it does nothing,
		/// as that commit is already under way (Mono's DataGridView would commit again and again).</summary>
		public new bool EndEdit()
		{
			if (m_bInCellValueChanged)
				return true;
			return base.EndEdit();
		}

		protected override void OnCellValueChanged(DataGridViewCellEventArgs e)
		{
			bool bWasIn = m_bInCellValueChanged;
			m_bInCellValueChanged = true;
			try
			{
				base.OnCellValueChanged(e);
				if (e.RowIndex >= 0 && e.ColumnIndex >= 0)
					CellValueChanged?.Invoke(this, makeCellEventArgs(e.RowIndex, e.ColumnIndex));
			}
			finally
			{
				m_bInCellValueChanged = bWasIn;
			}
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			if (MouseUp != null && IsHandleCreated)
				BeginInvoke(new MethodInvoker(() => MouseUp?.Invoke(this, e)));
		}

		protected override void OnCellFormatting(DataGridViewCellFormattingEventArgs e)
		{
			base.OnCellFormatting(e);
			if (e.Value == null && e.ColumnIndex >= 0 && base.Columns[e.ColumnIndex] is DataGridViewImageColumn)
			{
				e.Value = GridViewImageColumn.BlankImage;
				e.FormattingApplied = true;
			}
		}

		protected override void OnCellMouseEnter(DataGridViewCellEventArgs e)
		{
			base.OnCellMouseEnter(e);
			if (ToolTipTextNeeded == null || e.RowIndex < 0 || e.ColumnIndex < 0)
				return;

			DataGridViewCell dgvCell = base.Rows[e.RowIndex].Cells[e.ColumnIndex];
			GridDataCellElement cell = new GridDataCellElement(GridViewColumnCollection.columnOf(base.Columns[e.ColumnIndex]),
															   e.RowIndex);
			ToolTipTextNeededEventArgs args = new ToolTipTextNeededEventArgs(dgvCell.ToolTipText);
			ToolTipTextNeeded(cell, args);
			dgvCell.ToolTipText = args.ToolTipText ?? "";
		}

		/// <summary>Writes the columns' layout (name, header, width, visibility, order, wrapping) to an XML file.</summary>
		public void SaveLayout(string strFile)
		{
			XmlDocument xdoc = new XmlDocument();
			XmlElement xeGrid = xdoc.CreateElement("RadGridView");
			xdoc.AppendChild(xeGrid);
			XmlElement xeCols = xdoc.CreateElement("Columns");
			xeGrid.AppendChild(xeCols);
			foreach (DataGridViewColumn dgvCol in base.Columns)
			{
				XmlElement xeCol = xdoc.CreateElement("Column");
				xeCol.SetAttribute("Name", dgvCol.Name);
				xeCol.SetAttribute("HeaderText", dgvCol.HeaderText);
				xeCol.SetAttribute("Width", dgvCol.Width.ToString(CultureInfo.InvariantCulture));
				xeCol.SetAttribute("IsVisible", dgvCol.Visible ? "true" : "false");
				xeCol.SetAttribute("DisplayIndex", dgvCol.DisplayIndex.ToString(CultureInfo.InvariantCulture));
				xeCol.SetAttribute("WrapText", dgvCol.DefaultCellStyle.WrapMode == DataGridViewTriState.True ? "true" : "false");
				xeCols.AppendChild(xeCol);
			}
			xdoc.Save(strFile);
		}

		/// <summary>Applies a layout written by SaveLayout to the grid's columns of the same names.</summary>
		public void LoadLayout(string strFile)
		{
			XmlDocument xdoc = new XmlDocument();
			xdoc.Load(strFile);
			XmlNodeList lstCols = xdoc.SelectNodes("/RadGridView/Columns/Column");
			if (lstCols == null)
				throw new XmlException("'" + strFile + "' is not a grid layout file.");

			SortedList<int, DataGridViewColumn> lstOrder = new SortedList<int, DataGridViewColumn>();
			foreach (XmlElement xeCol in lstCols)
			{
				DataGridViewColumn dgvCol = base.Columns[xeCol.GetAttribute("Name")];
				if (dgvCol == null)
					continue;

				dgvCol.HeaderText = xeCol.GetAttribute("HeaderText");
				dgvCol.Width = int.Parse(xeCol.GetAttribute("Width"), CultureInfo.InvariantCulture);
				dgvCol.Visible = xeCol.GetAttribute("IsVisible") == "true";
				dgvCol.DefaultCellStyle.WrapMode = xeCol.GetAttribute("WrapText") == "true"
													? DataGridViewTriState.True
													: DataGridViewTriState.False;
				int nDisplayNdx = int.Parse(xeCol.GetAttribute("DisplayIndex"), CultureInfo.InvariantCulture);
				if (!lstOrder.ContainsKey(nDisplayNdx))
					lstOrder.Add(nDisplayNdx, dgvCol);
			}

			int nNext = 0;
			foreach (DataGridViewColumn dgvCol in lstOrder.Values)
			{
				if (nNext < base.Columns.Count)
					dgvCol.DisplayIndex = nNext++;
			}
		}
	}
}
