/*
 * Shows a web page in a modal results dialog placed over a screen rectangle chosen by the caller.
 * Callers set Url, SearchTerm and BrowserLocation, then call Open, which builds the dialog from
 * those values, points its embedded browser at the URL and blocks until the dialog closes. It also
 * declares two user32 window calls.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Windows.Forms;
using Infralution.Licensing;

namespace SurfSense
{
    public class BrowserOpener
    {
        [DllImport("user32.dll")]
        static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);
        [DllImport("user32.dll")]
        public static extern bool SetWindowPos(int hWnd,               // window handle
   int hWndInsertAfter,     // placement-order handle
   int X,                   // horizontal position
   int Y,                   // vertical position
   int cx,                  // width
   int cy,                  // height
   uint uFlags);
        const int SW_HIDE = 0;
        const int SW_SHOW = 5;
        const int SW_SHOWNORMAL = 1;
        const int SW_SHOWNOACTIVATE = 4;
        public const int HWND_BOTTOM = 1;
        public const UInt32 SWP_NOSIZE = 0x0001;
        public const UInt32 SWP_NOMOVE = 0x0002;
        public const UInt32 SWP_SHOWWINDOW = 0x0040;
        public const int HWND_NOTOPMOST = -2;
        MainForm m_ParentForm = null;

        public Rectangle BrowserLocation;
        public bool SingleBrowserInstance = false;
        

        public string Url
        {
            get { return m_Url; }
            // Each assignment moves the current value into m_OldUrl, so after setting A and then
            // B, m_OldUrl holds A and m_Url holds B.
            set
            {
                m_OldUrl = m_Url;
                m_Url = value;
            }
        }
        string m_Url ="";

        internal BrowserOpener(MainForm parentForm)
        {
            m_ParentForm = parentForm;
        }

        private void MoveToBackground(int hWnd)
        {
            // SWP_NOSIZE and SWP_NOMOVE make the four zero coordinates ignored, so the window
            // keeps its size and position, leaves the topmost band and is shown.
            SetWindowPos(hWnd, HWND_NOTOPMOST, 0, 0, 0, 0, SWP_NOSIZE | SWP_NOMOVE |
SWP_SHOWWINDOW);
        }

        public string SearchTerm;
        string m_OldUrl;


        public bool BrowserExistsNow = false;
        public int BrowserHandle = 0;

        public void Open()
        {

            // The dialog's size and position come from BrowserLocation, so that rectangle must be
            // set before Open is called.
            ResultsDialog f = new ResultsDialog(this.SearchTerm);
            f.Width = this.BrowserLocation.Width;            
            f.Left = this.BrowserLocation.X;
            f.Top = this.BrowserLocation.Y;

            f.Height = this.BrowserLocation.Height;
            f.Url = m_Url;
                        
            f.WebBrowser.Navigate(m_Url);

            // ShowDialog blocks until the user closes the dialog, and Dispose then frees the form
            // along with its child browser control.
            f.ShowDialog();
            f.Dispose();
        }

        
    }
}
