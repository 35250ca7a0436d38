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
		private HotKeyBase m_HotKey;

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

			SettingsContainer settings = GlobalHelpers.AllSettings;
			m_HotKey = new HotKeyBase(1, settings.HotKey, settings.HKModifier);
			m_HotKey.HotKeyPressed += new HotkeyEventHandler(HotKey_Pressed);
			Application.AddMessageFilter(m_HotKey);
		}

		/// <summary>
		/// Searches the current engine for the clipboard's text; with no text nothing opens.
		/// </summary>
		private void HotKey_Pressed(int HotKeyID)
		{
			string term = Clipboard.GetText();
			if (term == "")
			{
				return;
			}
			SettingsContainer settings = GlobalHelpers.AllSettings;
			m_BrowserOpener.SearchTerm = term;
			m_BrowserOpener.BrowserLocation = settings.BrowserLocation;
			m_BrowserOpener.Url = string.Format(settings.CurrentEngine.Url, Uri.EscapeDataString(term));
			m_BrowserOpener.Open();
		}

		protected override void Dispose(bool disposing)
		{
			if (m_HotKey != null)
			{
				Application.RemoveMessageFilter(m_HotKey);
			}
			base.Dispose(disposing);
		}
	}
}
