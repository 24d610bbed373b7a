using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Telerik.WinControls;
using Telerik.WinControls.UI;

namespace ElectionsPlayer
{
	/// <summary>
	/// File > Tabs setup: which main tabs and ticker groups show, their labels, and the groups' positions
	/// (1-10, top to bottom) on the Tickers tab. OK copies them into Globals; the caller saves and applies them.
	/// </summary>
	public class FormTabs : RadForm
	{
		#region DATA MEMBERS
		// Main tabs: the part of their settings' names (TabXVisible, TabXTabLabel) and their captions
		private static readonly string[] TAB_KEYS = { "Rdn1", "Rdn2", "Rdn3", "Rdn4", "Scn", "Tck" };
		private static readonly string[] TAB_CAPTIONS = { "Rundown 1", "Rundown 2", "Rundown 3", "Rundown 4", "Scenes", "Tickers" };

		// Ticker groups (TabTckXVisible, TckXGrpLabel, GrpPosTckX); the Widget group has nothing to play and stays hidden
		private static readonly string[] GRP_KEYS = { "Bug", "Background", "TtlParty", "RdgResults", "BrkNews", "News", "UtlParty", "Sponsor", "Timer" };
		private static readonly string[] GRP_CAPTIONS = { "Bug", "Background", "Total Party", "Riding Results", "Breaking News", "News", "Utility Party", "Sponsor", "Timer" };

		private DlgLayout m_objLayout;
		#endregion

		public FormTabs()
		{
			InitializeComponent();
		}

		#region Layout
		private void InitializeComponent()
		{
			m_objLayout = new DlgLayout(this, 120);
			m_objLayout.AddHeading("Tabs (shown, label)");
			for (int n = 0; n < TAB_KEYS.Length; n++)
				m_objLayout.AddRow(TAB_CAPTIONS[n] + ":", m_objLayout.Pref("Tab" + TAB_KEYS[n] + "Visible", "Show"), m_objLayout.Pref("Tab" + TAB_KEYS[n] + "TabLabel"));

			m_objLayout.AddHeading("Ticker groups (shown, label, position)");
			for (int n = 0; n < GRP_KEYS.Length; n++)
			{
				RadSpinEditor updPos = (RadSpinEditor)m_objLayout.Pref("GrpPosTck" + GRP_KEYS[n]);
				updPos.Minimum = 1;
				updPos.Maximum = 10;
				updPos.Width = 50;
				m_objLayout.AddRow(GRP_CAPTIONS[n] + ":", m_objLayout.Pref("TabTck" + GRP_KEYS[n] + "Visible", "Show"),
					m_objLayout.Pref("Tck" + GRP_KEYS[n] + "GrpLabel"), updPos);
			}
			m_objLayout.Finish(this, "Tabs Setup", 490, BtnOK_Click);
		}
		#endregion

		#region Handlers
		private void BtnOK_Click(object sender, EventArgs e)
		{
			List<decimal> lstPositions = GRP_KEYS.Where(strKey => ((RadCheckBox)m_objLayout["TabTck" + strKey + "Visible"]).Checked)
				.Select(strKey => ((RadSpinEditor)m_objLayout["GrpPosTck" + strKey]).Value).ToList();
			if (lstPositions.Distinct().Count() < lstPositions.Count)
			{
				RadMessageBox.Show("Each ticker group shown needs a position of its own.", Text, MessageBoxButtons.OK, RadMessageIcon.Exclamation);
				return;
			}

			m_objLayout.SavePrefs();
			DialogResult = DialogResult.OK;
		}
		#endregion
	}
}
