using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace SurfSense
{
	/// <summary>
	/// The main window. Program.Main lets only a valid licence reach it.
	/// </summary>
	[LicenseProvider(typeof(RosLicenseProvider))]
	public class MainForm : Form
	{
		private BrowserOpener m_BrowserOpener;

		public MainForm()
		{
			Text = "SurfSense";
			Load += new EventHandler(MainForm_Load);
		}

		private void MainForm_Load(object sender, EventArgs e)
		{
			GlobalHelpers.GetCurrentLocale();
			// GlobalHelpers has already said why the parameters could not be had.
			if (!GlobalHelpers.GetGlobalParameters())
			{
				Close();
				return;
			}
			m_BrowserOpener = new BrowserOpener(this);
		}
	}
}
