/*
 * Checks that MainForm is refused without a licence, that a key is refused, and that the
 * provider's licence folder exists afterwards.
 */
using System;
using System.ComponentModel;
using System.IO;
using Xunit;

namespace SurfSense.Tests
{
	public class LicenceTests
	{
		[Fact]
		public void MainFormIsRefusedAndNoKeyInstalls()
		{
			Assert.False(LicenseManager.IsValid(typeof(MainForm)));
			Assert.Throws<LicenseException>(() => LicenseManager.Validate(typeof(MainForm)));

			Assert.Null(new RosLicenseProvider().InstallLicense(typeof(MainForm), "ABCD-1234-EFGH"));
			// The test expects this folder under common application data after the install call.
			string folder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\SurfSense";
			Assert.True(Directory.Exists(folder));
		}
	}
}
