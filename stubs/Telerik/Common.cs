// Stand-in for Telerik UI for WinForms (commercial, not available here), built on System.Windows.Forms:
// the shared enums, event arguments and delegates.
using System;

namespace Telerik.WinControls
{
	public enum ElementVisibility
	{
		Visible,
		Hidden,
		Collapsed
	}

	public class ToolTipTextNeededEventArgs : EventArgs
	{
		public ToolTipTextNeededEventArgs(string strToolTipText)
		{
			ToolTipText = strToolTipText;
		}

		public string ToolTipText { get; set; }
	}

	public delegate void ToolTipTextNeededEventHandler(object sender, ToolTipTextNeededEventArgs e);
}

namespace Telerik.WinControls.UI.Data
{
	public class PositionChangedEventArgs : EventArgs
	{
		public PositionChangedEventArgs(int nPosition)
		{
			Position = nPosition;
		}

		public int Position { get; }
	}

	public delegate void PositionChangedEventHandler(object sender, PositionChangedEventArgs e);
}

namespace Telerik.WinControls.UI
{
	/// <summary>
	/// Holds no data in this stub, unlike Telerik's StateChangedEventArgs, which carries the new
	/// ToggleState.
	/// </summary>
	public class StateChangedEventArgs : EventArgs
	{
	}

	public delegate void StateChangedEventHandler(object sender, StateChangedEventArgs args);

	public class GridViewCellEventArgs : EventArgs
	{
		public GridViewCellEventArgs(GridViewRowInfo row, GridViewColumn column)
		{
			Row = row;
			Column = column;
		}

		public GridViewRowInfo Row { get; }
		public GridViewColumn Column { get; }
		public int RowIndex => Row != null ? Row.Index : -1;
		public int ColumnIndex => Column != null ? Column.Index : -1;
	}

	public delegate void GridViewCellEventHandler(object sender, GridViewCellEventArgs e);
}
