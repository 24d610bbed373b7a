using System.Reflection;
using System.Windows.Forms;
using Telerik.WinControls.UI;
using BLSoft;

namespace ElectionsPlayer
{
	/// <summary>Help > About: the program, its version, and where it keeps its settings and log</summary>
	public class FormAbout : RadForm
	{
		public FormAbout()
		{
			InitializeComponent();
		}

		#region Layout
		/// <summary>
		/// Finish gets no OK handler and no Cancel button, so OK closes the box with
		/// DialogResult.OK and Escape also presses OK.
		/// </summary>
		private void InitializeComponent()
		{
			AssemblyCopyrightAttribute attCopyright = Assembly.GetExecutingAssembly().GetCustomAttribute<AssemblyCopyrightAttribute>();
			DlgLayout lay = new DlgLayout(this, 110);
			lay.AddHeading(Application.ProductName + " " + Application.ProductVersion);
			lay.AddWide(new RadLabel { Text = "Plays election results to the Chameleon render engines." });
			if (attCopyright != null)
				lay.AddWide(new RadLabel { Text = attCopyright.Copyright });
			lay.AddRow("Database:", new RadLabel { Text = Globals.DatabaseName + " on " + Globals.MySQLServer });
			lay.AddRow("Flow:", new RadLabel { Text = Globals.GetFlowUrl(Globals.FlowURL) });
			lay.AddRow("Settings file:", new RadLabel { Text = Globals.SettingsFile });
			lay.AddRow("Log file:", new RadLabel { Text = ErrorLog.CurrentLogFile });
			lay.Finish(this, "About " + Application.ProductName, 420, null, false);
		}
		#endregion
	}
}
