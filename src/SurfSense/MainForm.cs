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
		public MainForm()
		{
			Text = "SurfSense";
		}
	}
}
