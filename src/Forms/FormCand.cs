/*
 * Picks a candidate through three chained drop-down lists. Choosing an event loads its contests
 * from the database, and choosing a contest loads its candidates without the hidden ones. Each
 * fill preselects the entry that matches the candidate passed in, else the first entry, and that
 * selection runs the next list's handler. So filling the event list when the form is built
 * cascades down to the candidate list. GetCandidate reads the answer from the selected tags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Telerik.WinControls.UI;
using Telerik.WinControls.UI.Data;
using ReaderUtils;

namespace ElectionsPlayer
{
	/// <summary>
	/// Picks the candidate for a slot of a choice scene: the event, then the contest, then one of its candidates.
	/// Opens on the candidate given (or the current event when none is).
	/// </summary>
	public class FormCand : RadForm
	{
		#region DATA MEMBERS
		private readonly CandContest m_objCandSel;
		#endregion

		#region CONTROLS
		private RadDropDownList CboCandEvent;
		private RadDropDownList CboCandContest;
		private RadDropDownList CboCandCandidate;
		#endregion

		public FormCand(CandContest objCandSel)
		{
			m_objCandSel = objCandSel;
			InitializeComponent();
		}

		/// <summary>The candidate picked, with its contest; null when there is none to pick</summary>
		public CandContest GetCandidate()
		{
			Candidate objCand = DlgLayout.SelectedTag<Candidate>(CboCandCandidate);
			// Null when the contest has no candidates left or the query failed.
			return objCand != null ? new CandContest(objCand, DlgLayout.SelectedTag<ContestInfo>(CboCandContest)) : null;
		}

		#region Layout
		private void InitializeComponent()
		{
			DlgLayout lay = new DlgLayout(this, 80);
			CboCandEvent = lay.AddCombo("Event:", "CboCandEvent", 360, CboCandEvent_SelectedIndexChanged);
			CboCandContest = lay.AddCombo("Contest:", "CboCandContest", 360, CboCandContest_SelectedIndexChanged);
			CboCandCandidate = lay.AddCombo("Candidate:", "CboCandCandidate", 360);
			lay.Finish(this, "Candidate", 470, null);

			int nEventID = (m_objCandSel != null && m_objCandSel.Contest != null) ? m_objCandSel.Contest.eventID
				: (Globals.CurrentEvent != null ? Globals.CurrentEvent.ID : 0);
			DlgLayout.FillCombo(CboCandEvent, Globals.LstEvents, EventInfo.MakeDisplayName, ev => ev.ID == nEventID);
		}
		#endregion

		#region Handlers
		private void CboCandEvent_SelectedIndexChanged(object sender, PositionChangedEventArgs e)
		{
			EventInfo objEvent = DlgLayout.SelectedTag<EventInfo>(CboCandEvent);
			if (objEvent == null)
				return;
			// A failed query gives null, which becomes an empty list so the contest list is
			// cleared rather than left with the previous event's contests.
			List<ContestInfo> lstContests = DlgData.Query("FormCand: GetContests(" + objEvent.name + ")",
				db => db.GetContests(objEvent, ElectionSortOrder.ALPHA, false, Globals.AreaIgnoreSummaries), null) ?? new List<ContestInfo>();
			// The passed-in contest's ID is kept as the preference even after the user picks
			// another event; with no match the first contest is selected.
			int nContestID = (m_objCandSel != null && m_objCandSel.Contest != null) ? m_objCandSel.Contest.ID : 0;
			DlgLayout.FillCombo(CboCandContest, lstContests, c => c.DisplayName, c => c.ID == nContestID);
		}

		private void CboCandContest_SelectedIndexChanged(object sender, PositionChangedEventArgs e)
		{
			ContestInfo objContest = DlgLayout.SelectedTag<ContestInfo>(CboCandContest);
			List<Candidate> lstCands = new List<Candidate>();
			if (objContest != null)
			{
				// The starting empty list is also the default, so a failed query leaves the
				// candidate list empty.
				lstCands = DlgData.Query("FormCand: GetCandidates(" + objContest.DisplayName + ")",
					db => db.GetCandidates(objContest, Globals.ScnResultsSortType), lstCands);
				Globals.RemoveHiddenCandidates(lstCands, Globals.ChoiceScenesAllowIgnored);
			}
			int nCandID = (m_objCandSel != null && m_objCandSel.Candidate != null) ? m_objCandSel.Candidate.ID : 0;
			DlgLayout.FillCombo(CboCandCandidate, lstCands, Candidate.MakeDisplayName, c => c.ID == nCandID);
		}
		#endregion
	}
}
