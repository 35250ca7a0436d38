/*
 * Drives the real main window on an STA thread. xclip puts text on the clipboard and xdotool
 * presses the hotkey; the test then looks for a ResultsDialog through Invoke on the UI thread and
 * checks its caption, URL and position. A second test checks each settings modifier against its
 * Keys flags.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace SurfSense.Tests
{
	// The search as a user makes it: text put on the X clipboard, the hotkey pressed in the main
	// window, which runs on its own UI thread as under Application.Run.
	public class HotKeyTests
	{
		private static void Run(string file, string arguments, string input)
		{
			ProcessStartInfo start = new ProcessStartInfo(file, arguments);
			start.UseShellExecute = false;
			// Standard input is redirected only when there is text to feed, so the xdotool calls
			// keep the default input.
			start.RedirectStandardInput = input != null;
			using (Process process = Process.Start(start))
			{
				if (input != null)
				{
					process.StandardInput.Write(input);
					// Closing standard input ends xclip's input, and xclip then takes the text.
					process.StandardInput.Close();
				}
				process.WaitForExit();
				// A nonzero exit from either tool fails the test at once.
				Assert.Equal(0, process.ExitCode);
			}
		}

		private static void PressHotKey()
		{
			// ctrl+1 matches the default hot key '1' with CTRL. ^SurfSense$ matches only the main
			// window's exact caption.
			Run("xdotool", "search --name ^SurfSense$ windowfocus --sync key ctrl+1", null);
		}

		private static ResultsDialog OpenResults(MainForm form)
		{
			// Forms belong to the UI thread, so the search runs there through Invoke; it returns
			// null when no results window is open.
			return (ResultsDialog)form.Invoke(new Func<ResultsDialog>(delegate
			{
				foreach (Form open in Application.OpenForms)
				{
					if (open is ResultsDialog)
					{
						return (ResultsDialog)open;
					}
				}
				return null;
			}));
		}

		[Fact]
		public void TheHotkeyOpensTheCurrentEnginesResultsForTheClipboardText()
		{
			TestEnvironment.StartAsFirstRun();
			MainForm form = null;
			ManualResetEvent shown = new ManualResetEvent(false);
			Thread ui = new Thread(delegate()
			{
				form = new MainForm();
				form.Shown += delegate { shown.Set(); };
				Application.Run(form);
			});
			// WinForms and the clipboard need a single-threaded apartment.
			ui.SetApartmentState(ApartmentState.STA);
			// As a background thread, a message loop that never ends cannot keep the test process
			// alive.
			ui.IsBackground = true;
			ui.Start();
			Assert.True(shown.WaitOne(20000));
			try
			{
				Run("xclip", "-selection clipboard", "");
				PressHotKey();
				// An empty clipboard makes HotKey_Pressed return, so after this wait no window
				// should have opened.
				Thread.Sleep(1500);
				Assert.Null(OpenResults(form));

				Run("xclip", "-selection clipboard", "surf sense");
				PressHotKey();
				ResultsDialog results = null;
				// Polls up to 100 times every 100 ms, about 10 seconds in all.
				for (int tries = 0; results == null && tries < 100; tries++)
				{
					Thread.Sleep(100);
					results = OpenResults(form);
				}
				Assert.NotNull(results);
				string caption = null, url = null;
				Rectangle bounds = Rectangle.Empty;
				form.Invoke(new MethodInvoker(delegate
				{
					caption = results.Text;
					url = results.Url;
					bounds = results.Bounds;
					results.Close();
				}));
				Assert.Equal("surf sense", caption);
				// Uri.EscapeDataString turns the space into %20 before it fills {0} in the Google
				// template.
				Assert.Equal("https://www.google.com/search?q=surf%20sense", url);
				// The window is placed at the default BrowserLocation.
				Assert.Equal(new Rectangle(0, 0, 157, 208), bounds);
			}
			finally
			{
				// Runs on failure too, so no results window or message loop is left behind for the
				// next test.
				ResultsDialog left = OpenResults(form);
				if (left != null)
				{
					form.Invoke(new MethodInvoker(left.Close));
				}
				form.Invoke(new MethodInvoker(form.Close));
				ui.Join(10000);
			}
		}

		[Fact]
		public void EachSettingsModifierMapsToItsKeys()
		{
			Assert.Equal(Keys.Control, HotKeyBase.GetModifierKeys(SettingsContainer.HotKeyModifier.CTRL));
			Assert.Equal(Keys.Alt, HotKeyBase.GetModifierKeys(SettingsContainer.HotKeyModifier.ALT));
			Assert.Equal(Keys.Control | Keys.Alt, HotKeyBase.GetModifierKeys(SettingsContainer.HotKeyModifier.CTRLALT));
			Assert.Equal(Keys.Control | Keys.Shift, HotKeyBase.GetModifierKeys(SettingsContainer.HotKeyModifier.CTRLSHIFT));
			Assert.Equal(Keys.Alt | Keys.Shift, HotKeyBase.GetModifierKeys(SettingsContainer.HotKeyModifier.ALTSHIFT));
			Assert.Equal(Keys.Control | Keys.Alt | Keys.Shift, HotKeyBase.GetModifierKeys(SettingsContainer.HotKeyModifier.CTRLALTSHIFT));
		}
	}
}
