using Xunit;

namespace SurfSense.Tests
{
	// The main window, created as the program does once the licence check has passed.
	public class MainFormTests
	{
		public MainFormTests()
		{
			TestEnvironment.StartAsFirstRun();
		}

		[Fact]
		public void StartLoadsTheEnginesFromTheServiceAndTheSettings()
		{
			using (new ParamsService())
			using (MainForm form = new MainForm())
			{
				form.Show();
				Assert.True(GlobalHelpers.GotFromWeb);
				Assert.Equal(3, GlobalHelpers.AppParams.Engines.Count);
				Assert.Equal("Google", GlobalHelpers.AllSettings.CurrentEngine.Name);
			}
		}
	}
}
