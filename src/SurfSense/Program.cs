/*
 * Entry point: checks the MainForm licence, asks for a key when none is valid, and opens the main
 * window only once a licence is installed.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.VisualBasic;

namespace SurfSense
{
	internal static class Program
	{
		[STAThread]
		static void Main()
		{
			Application.EnableVisualStyles();

			// RosLicenseProvider, named on MainForm, is the provider asked.
			if (!LicenseManager.IsValid(typeof(MainForm)))
			{
				// Cancelling the box gives an empty string, which is then passed on like any typed
				// key.
				string key = Interaction.InputBox("Please enter your SurfSense licence key:", "SurfSense licence", "", -1, -1);
				if (new RosLicenseProvider().InstallLicense(typeof(MainForm), key) == null)
				{
					MessageBox.Show("The licence key is not valid.", "SurfSense licence");
					return;
				}
			}

			Application.Run(new MainForm());
		}
	}
}
