using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Telerik.WinControls.UI;

namespace ElectionsPlayer.Tests
{
	/// <summary>
	/// The program started as Program.Main does (its own UI thread), on the test database, the Flow stand-in and two
	/// engine outputs, with a settings file that opens Rundown 1 on the sample bin and playlist; ready when the tabs
	/// are enabled and Rundown 1 holds its items. Closed (if a test has not) when the test class is done.
	/// </summary>
	public class FormMainFixture : IDisposable
	{
		public readonly FlowServerFixture Flow;
		public FormMain Form { get; private set; }
		public readonly bool Ready;
		/// <summary>
		/// A unique temporary settings file per fixture, so test classes and runs share no
		/// preferences. Dispose deletes it.
		/// </summary>
		public readonly string SettingsFile = Path.Combine(Path.GetTempPath(), "EPFormMain" + Guid.NewGuid().ToString("N") + ".xml");

		private readonly Thread m_thrUI;
		/// <summary>
		/// Taken at construction so Dispose can restore the process-wide setting.
		/// </summary>
		private readonly string m_strSettingsFile = Globals.SettingsFile;

		public FormMainFixture(DatabaseFixture objDatabase)
		{
			// Each fixture runs its own Flow server and disposes it last.
			Flow = new FlowServerFixture(objDatabase);
			Globals.SettingsFile = SettingsFile;
			Globals.FlowURL = Flow.Url;
			Globals.FlowUserid = FlowServerFixture.User;
			Globals.FlowPassword = FlowServerFixture.Password;
			Globals.UseChameleonServer2 = true;
			Globals.OutTypePreview = WebOutputType.Output2;
			Globals.HubSelected = null;
			Globals.HubSelectedName = "";
			Globals.CurrentEvent = null;
			Globals.Rdn1BinName = "Election Night";
			Globals.Rdn1ListName = "Main Results";
			// Written before FormMain starts, so it opens with these settings.
			Globals.WritePreferences();

			m_thrUI = new Thread(() =>
			{
				// Mono's WinForms posts every BackgroundWorker's progress and completion through one control, made on the first
				// thread of the process that touches it: make it on this program's UI thread, whatever ran before in the process.
				Control ctlInvoke = new Control();
				ctlInvoke.CreateControl();
				// The ?. skips the assignment where that field does not exist.
				typeof(WindowsFormsSynchronizationContext).GetField("invoke_control", BindingFlags.NonPublic | BindingFlags.Static)?.SetValue(null, ctlInvoke);
				Form = new FormMain();
				Application.Run(Form);
			});
			// WinForms needs a single-threaded apartment on its UI thread.
			m_thrUI.SetApartmentState(ApartmentState.STA);
			m_thrUI.Start();
			// Up to 120 × 500 ms = 60 s. If the form is not ready by then, Ready stays false and
			// each test fails at ProgramDriver's check.
			for (int nWait = 0; nWait < 120 && !Ready; nWait++)
			{
				Thread.Sleep(500);
				// Invoke needs the form's handle, so nothing is asked before it exists.
				if (Form != null && Form.IsHandleCreated)
					Ready = Ui(() => Field<RadPageView>("TabsMain").Enabled && Field<RadGridView>("DgvPls1Items").RowCount > 0);
			}
		}

		/// <summary>A control or member of the form, by its name</summary>
		public T Field<T>(string strName)
		{
			// Private instance fields only. A wrong name gives a null FieldInfo and a
			// NullReferenceException.
			return (T)typeof(FormMain).GetField(strName, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Form);
		}
		/// <summary>Runs on the form's UI thread, as the operator's actions do</summary>
		public T Ui<T>(Func<T> fnAction) { return (T)Form.Invoke(fnAction); }
		public void Ui(Action fnAction) { Form.Invoke(fnAction); }

		/// <summary>Closes the program as the operator does; true when its UI thread ended</summary>
		public bool Close()
		{
			if (m_thrUI.IsAlive && Form != null && Form.IsHandleCreated)
				Ui(() => Form.Close());
			// True only when the UI thread ended within 60 s.
			return m_thrUI.Join(60000);
		}

		public void Dispose()
		{
			Close();
			// Globals are static and shared, so the next fixture's program must not start as
			// closing.
			Globals.IsClosing = false;
			File.Delete(SettingsFile);
			Globals.SettingsFile = m_strSettingsFile;
			Flow.Dispose();
		}
	}
}
