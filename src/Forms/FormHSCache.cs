/*
 * Copies each candidate's headshot into the headshots folder on a BackgroundWorker, so the dialog
 * stays responsive. OnShown starts the worker. cacheAll runs on the worker thread and reports each
 * candidate to ProgressChanged, which updates the bar and label on the UI thread. One button
 * serves as Stop while the worker runs and as Close after RunWorkerCompleted renames it. Closing
 * the window is held back until the worker has stopped.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Telerik.WinControls.UI;
using BLSoft;

namespace ElectionsPlayer
{
	/// <summary>
	/// Headshots > Cache all now: fetches the headshot of every candidate of the current event (or of all events
	/// loaded) from the database into the headshots folder, showing its progress. Stop ends it early.
	/// </summary>
	public class FormHSCache : RadForm
	{
		#region DATA MEMBERS
		/// <summary>
		/// Set when the window was closed during a run, so that RunWorkerCompleted closes it again
		/// once the worker has stopped.
		/// </summary>
		private bool m_bCloseWhenStopped = false;
		#endregion

		#region CONTROLS
		private RadLabel LblHSCacheStatus;
		private ProgressBar PbrHSCache;
		private RadButton BtnHSCacheClose;
		private BackgroundWorker BgwrkrHSCache;
		#endregion

		public FormHSCache()
		{
			InitializeComponent();
		}

		#region Layout
		private void InitializeComponent()
		{
			DlgLayout lay = new DlgLayout(this, 0);
			LblHSCacheStatus = new RadLabel { Name = "LblHSCacheStatus", AutoSize = false, Size = new Size(420, 40), Text = "Reading the candidates..." };
			PbrHSCache = new ProgressBar { Name = "PbrHSCache", Size = new Size(420, 20) };
			lay.AddWide(LblHSCacheStatus);
			lay.AddWide(PbrHSCache);
			BtnHSCacheClose = lay.Finish(this, "Cache All Headshots", 444, BtnHSCacheClose_Click, false);
			BtnHSCacheClose.Text = "Stop";

			BgwrkrHSCache = new BackgroundWorker { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
			BgwrkrHSCache.DoWork += BgwrkrHSCache_DoWork;
			BgwrkrHSCache.ProgressChanged += BgwrkrHSCache_ProgressChanged;
			BgwrkrHSCache.RunWorkerCompleted += BgwrkrHSCache_RunWorkerCompleted;
		}
		#endregion

		#region Handlers
		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			BgwrkrHSCache.RunWorkerAsync();
		}

		/// <summary>While it runs, closing stops it first</summary>
		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			if (BgwrkrHSCache.IsBusy)
			{
				// The worker still reports to this form's controls, so the close is refused and
				// the worker is asked to stop. RunWorkerCompleted then repeats the Close, which
				// passes because IsBusy is already false by then.
				e.Cancel = true;
				m_bCloseWhenStopped = true;
				BgwrkrHSCache.CancelAsync();
			}
			base.OnFormClosing(e);
		}

		private void BtnHSCacheClose_Click(object sender, EventArgs e)
		{
			if (BgwrkrHSCache.IsBusy)
				BgwrkrHSCache.CancelAsync();
			else
				DialogResult = DialogResult.OK;
		}

		private void BgwrkrHSCache_DoWork(object sender, DoWorkEventArgs e)
		{
			// The last argument stands as the result when the database cannot be reached, so the
			// status label then shows that message.
			e.Result = DlgData.Query("FormHSCache: cache headshots", db => cacheAll(db, e), "The database cannot be reached: no headshot cached.");
		}

		private void BgwrkrHSCache_ProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			PbrHSCache.Value = e.ProgressPercentage;
			LblHSCacheStatus.Text = "Cached: " + e.UserState;
		}

		private void BgwrkrHSCache_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			if (e.Error != null)
				ErrorLog.LogError("FormHSCache: caching the headshots failed. Reason: " + e.Error.Message);
			// Cancelled and Error are checked before Result, because reading Result of a cancelled
			// or failed run throws.
			LblHSCacheStatus.Text = e.Cancelled ? "Stopped." : (e.Error != null ? "Failed: " + e.Error.Message : (string)e.Result);
			BtnHSCacheClose.Text = "Close";
			if (m_bCloseWhenStopped)
				Close();
		}

		/// <summary>Fetches the headshot of each candidate of the current event's contests (of all events' when none is chosen)</summary>
		/// <returns>What it did; null when stopped</returns>
		private string cacheAll(DbSupport db, DoWorkEventArgs e)
		{
			EventInfo objEvent = Globals.CurrentEvent;
			List<ContestInfo> lstContests = (objEvent != null && objEvent.ID > 0) ? db.GetContests(objEvent) : db.GetContestsForEvents(Globals.LstEvents);
			// A candidate who is in several contests is fetched only once, since duplicate IDs
			// keep only their first entry.
			List<Candidate> lstCands = (lstContests ?? new List<ContestInfo>()).SelectMany(c => db.GetCandidatesForContest(c.ID))
				.GroupBy(c => c.ID).Select(grp => grp.First()).ToList();

			int nSaved = 0;
			string strFolder = "";
			for (int n = 0; n < lstCands.Count; n++)
			{
				if (BgwrkrHSCache.CancellationPending)
				{
					e.Cancel = true;
					return null;
				}
				string strFile = Globals.GetHeadshotFilename(lstCands[n]);
				strFolder = Path.GetDirectoryName(strFile);
				Directory.CreateDirectory(strFolder);
				if (db.GetCandHeadshotFile(lstCands[n].ID, strFile).Length > 0)
					nSaved++;
				// Percent done after this candidate: the 3rd of 8 gives 300 / 8 = 37. The division
				// only runs when there is at least one candidate.
				BgwrkrHSCache.ReportProgress((n + 1) * 100 / lstCands.Count, Candidate.MakeDisplayName(lstCands[n]));
			}
			// The folder named is the last candidate's folder, or empty when there were no
			// candidates.
			return string.Format("Cached {0} headshots of {1} candidates in {2}", nSaved, lstCands.Count, strFolder);
		}
		#endregion
	}
}
