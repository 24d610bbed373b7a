using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Telerik.WinControls.UI;
using Telerik.WinControls.UI.Data;

namespace ElectionsPlayer
{
	/// <summary>
	/// File > Elections: the content group (hub), the date and the event whose elections the program works with.
	/// The hubs are those loaded; the dates and events are those of the hub chosen.
	/// </summary>
	public class FormDates : RadForm
	{
		#region DATA MEMBERS
		private const string ALL_DATES = "<All Dates>";

		private List<EventInfo> m_lstHubEvents = new List<EventInfo>();
		private string m_strDateSelected = "";
		private EventInfo m_objEventSelected = null;
		#endregion

		#region CONTROLS
		private RadDropDownList CboHub;
		private RadDropDownList CboDate;
		private RadDropDownList CboEvent;
		#endregion

		public FormDates()
		{
			InitializeComponent();
		}

		#region Properties
		/// <summary>yyyy-MM-dd of the events to work with; empty for all dates</summary>
		public string DateSelected
		{
			get { return CboDate.SelectedIndex > 0 ? CboDate.SelectedItem.Text : ""; }
			set
			{
				m_strDateSelected = value ?? "";
				fillDates();
			}
		}

		public HubInfo HubSelected
		{
			get { return DlgLayout.SelectedTag<HubInfo>(CboHub); }
			set { DlgLayout.FillCombo(CboHub, Globals.LstHubs, h => h.name, h => value != null && h.ID == value.ID); }
		}

		/// <summary>The event to work with; the "all events" entry (ID 0) for all of them</summary>
		public EventInfo EventSelected
		{
			get { return DlgLayout.SelectedTag<EventInfo>(CboEvent); }
			set
			{
				m_objEventSelected = value;
				fillEvents();
			}
		}
		#endregion

		#region Layout
		private void InitializeComponent()
		{
			DlgLayout lay = new DlgLayout(this, 110);
			CboHub = lay.AddCombo("Content group:", "CboHub", 220, CboHub_SelectedIndexChanged);
			CboDate = lay.AddCombo("Date:", "CboDate", 220, CboDate_SelectedIndexChanged);
			CboEvent = lay.AddCombo("Event:", "CboEvent", 320, CboEvent_SelectedIndexChanged);
			lay.Finish(this, "Election Settings", 460, null);
			HubSelected = Globals.HubSelected;
		}
		#endregion

		#region Handlers
		/// <summary>The events of the hub chosen: read from the database, or those loaded when it cannot be reached</summary>
		private void CboHub_SelectedIndexChanged(object sender, PositionChangedEventArgs e)
		{
			HubInfo objHub = HubSelected;
			m_lstHubEvents = DlgData.Query("FormDates: GetEvents", db =>
			{
				List<EventInfo> lstEvents = new List<EventInfo>();
				db.GetEvents(lstEvents, objHub, "", false);
				return lstEvents;
			}, Globals.LstEvents.Where(ev => ev.ID > 0).ToList());
			fillDates();
		}

		private void CboDate_SelectedIndexChanged(object sender, PositionChangedEventArgs e)
		{
			if (CboDate.SelectedIndex >= 0)
				m_strDateSelected = DateSelected;
			fillEvents();
		}

		private void CboEvent_SelectedIndexChanged(object sender, PositionChangedEventArgs e)
		{
			if (CboEvent.SelectedIndex >= 0)
				m_objEventSelected = EventSelected;
		}

		private void fillDates()
		{
			List<string> lstDates = new List<string> { ALL_DATES };
			lstDates.AddRange(m_lstHubEvents.Select(ev => ev.date).Where(d => d.Length > 0).Distinct());
			DlgLayout.FillCombo(CboDate, lstDates, d => d, d => d == m_strDateSelected);
		}

		private void fillEvents()
		{
			string strDate = DateSelected;
			List<EventInfo> lstEvents = new List<EventInfo> { new EventInfo { ID = 0, name = "<All Events>", nameShort = "<All Events>" } };
			lstEvents.AddRange(m_lstHubEvents.Where(ev => strDate.Length == 0 || ev.date == strDate));
			DlgLayout.FillCombo(CboEvent, lstEvents, EventInfo.MakeDisplayName, ev => m_objEventSelected != null && ev.ID == m_objEventSelected.ID);
		}
		#endregion
	}
}
