using System;
using System.Windows.Forms;
using Telerik.WinControls.UI;

namespace ElectionsPlayer
{
	/// <summary>
	/// Result pages: how many candidates (or parties) a page of a results scene shows - all of them over as many
	/// pages as needed, as many as the scene has room for, or at most a given count.
	/// </summary>
	public class FormCandPage : RadForm
	{
		#region DATA MEMBERS
		private bool m_bIsParty = false;
		#endregion

		#region CONTROLS
		private RadRadioButton RdoAll;
		private RadRadioButton RdoBoard;
		private RadRadioButton RdoTopCount;
		private RadSpinEditor UpdMaxChoiceCount;
		#endregion

		public FormCandPage()
		{
			InitializeComponent();
		}

		#region Properties
		/// <summary>Whether the pages show parties rather than candidates</summary>
		public bool IsParty
		{
			get { return m_bIsParty; }
			set
			{
				m_bIsParty = value;
				setTexts();
			}
		}

		public CandPageShowType ShowType
		{
			get { return RdoAll.Checked ? CandPageShowType.All : (RdoTopCount.Checked ? CandPageShowType.TopCount : CandPageShowType.Board); }
			set
			{
				RdoAll.Checked = value == CandPageShowType.All;
				RdoBoard.Checked = value == CandPageShowType.Board;
				RdoTopCount.Checked = value == CandPageShowType.TopCount;
			}
		}

		/// <summary>The count a page shows at most (for TopCount)</summary>
		public int MaxChoiceCount
		{
			get { return (int)UpdMaxChoiceCount.Value; }
			set { UpdMaxChoiceCount.Value = Math.Max(UpdMaxChoiceCount.Minimum, Math.Min(UpdMaxChoiceCount.Maximum, value)); }
		}
		#endregion

		#region Layout
		private void InitializeComponent()
		{
			DlgLayout lay = new DlgLayout(this, 0);
			RdoAll = new RadRadioButton { Name = "RdoAll", Width = 330 };
			RdoBoard = new RadRadioButton { Name = "RdoBoard", Width = 330 };
			RdoTopCount = new RadRadioButton { Name = "RdoTopCount", Text = "At most", Width = 80 };
			UpdMaxChoiceCount = new RadSpinEditor { Name = "UpdMaxChoiceCount", Minimum = 1, Maximum = 99, Width = 60 };
			lay.AddRow(null, RdoAll);
			lay.AddRow(null, RdoBoard);
			lay.AddRow(null, RdoTopCount, UpdMaxChoiceCount, new RadLabel { Text = "a page" });
			lay.Finish(this, "Result Pages", 360, null);

			ShowType = CandPageShowType.Board;
			setTexts();
		}

		private void setTexts()
		{
			string strWhat = m_bIsParty ? "parties" : "candidates";
			RdoAll.Text = "All " + strWhat + ", over as many pages as needed";
			RdoBoard.Text = "As many " + strWhat + " as the scene shows";
			Text = (m_bIsParty ? "Party" : "Candidate") + " Pages";
		}
		#endregion
	}
}
