using System.Windows.Forms;

namespace SurfSense
{
	/// <summary>
	/// The results window: the search term as its caption and a browser filling it.
	/// </summary>
	public class ResultsDialog : Form
	{
		private WebBrowser m_WebBrowser = new WebBrowser();
		private string m_Url;

		public ResultsDialog(string searchTerm)
		{
			// BrowserOpener places the window itself.
			StartPosition = FormStartPosition.Manual;
			Text = searchTerm;
			m_WebBrowser.Dock = DockStyle.Fill;
			Controls.Add(m_WebBrowser);
		}

		public string Url
		{
			get	{	return m_Url;	}
			set	{	m_Url = value;	}
		}

		public WebBrowser WebBrowser
		{
			get	{	return m_WebBrowser;	}
		}
	}
}
