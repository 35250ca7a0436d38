/*
 * Tests of GlobalHelpers and SettingsContainer against the real isolated store and registry key.
 * They cover how the engine parameters are loaded (service, then cache, then built-in resource),
 * how a lost current engine is replaced, and how settings are saved, read back, cloned, cleared
 * and rejected. They also cover how the locale, custom engines and the splash preference are kept.
 * Each test reads state left by the calls before it, so the order of calls inside a test matters.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;
using Microsoft.Win32;
using Xunit;

namespace SurfSense.Tests
{
	public class GlobalHelpersTests
	{
		public GlobalHelpersTests()
		{
			// xUnit makes a new instance for each test, so every test begins from an empty store,
			// the en-US locale and no loaded parameters.
			TestEnvironment.StartAsFirstRun();
		}

		/// <summary>
		/// Engine names in list order, so whole lists can be compared with a single Assert.Equal.
		/// </summary>
		private static string[] Names(LocalInitContainer parameters)
		{
			string[] names = new string[parameters.Engines.Count];
			for (int i = 0; i < names.Length; i++)
			{
				names[i] = parameters.Engines[i].Name;
			}
			return names;
		}

		private static LocalEngine Engine(string name, string url)
		{
			LocalEngine engine = new LocalEngine();
			engine.Name = name;
			engine.Url = url;
			return engine;
		}

		/// <summary>
		/// Runs the call and closes any window it shows (a message box blocks under Xvfb); true if
		/// one was shown.
		/// </summary>
		private static bool ShowsAMessage(Action call)
		{
			bool shown = false;
			// Timer comes from System.Windows.Forms here, so its Tick runs on this thread. It can
			// still fire while call is blocked, because a modal message box pumps messages.
			using (Timer timer = new Timer())
			{
				timer.Interval = 1000;
				timer.Tick += delegate
				{
					// OpenForms is copied first because closing a form removes it from the
					// collection being enumerated.
					foreach (Form open in new List<Form>(Application.OpenForms.OfType<Form>()))
					{
						shown = true;
						open.Close();
					}
				};
				timer.Start();
				call();
			}
			return shown;
		}

		[Fact]
		public void ParametersComeFromTheServiceElseTheCacheElseTheBuiltInResource()
		{
			using (new ParamsService())
			{
				Assert.True(GlobalHelpers.GetGlobalParameters());
				Assert.True(GlobalHelpers.GotFromWeb);
				Assert.Equal(new string[] { "Google", "Bing", "Yahoo" }, Names(GlobalHelpers.AppParams));
				// Writing en-US_Params.xml now lets the next load succeed from the cache once the
				// service is stopped.
				GlobalHelpers.CacheParams("en-US");
			}

			// The service process has been killed, so the web request fails and the cache is read.
			Assert.True(GlobalHelpers.GetGlobalParameters());
			Assert.False(GlobalHelpers.GotFromWeb);
			Assert.Equal(new string[] { "Google", "Bing", "Yahoo" }, Names(GlobalHelpers.AppParams));

			GlobalHelpers.ClearParamsFromLocalCache("en-US");
			Assert.Null(GlobalHelpers.AppParams);
			Assert.False(TestEnvironment.ProgramStore().FileExists("en-US_Params.xml"));
			Assert.True(GlobalHelpers.GetGlobalParameters());
			// With no cache and no service, only the built-in resource is left, and it lists two
			// engines.
			Assert.Equal(new string[] { "Google", "Bing" }, Names(GlobalHelpers.AppParams));
			Assert.True(TestEnvironment.ProgramStore().FileExists("en-US_Params.xml"));

			// A corrupt cache is read past and rewritten from the built-in resource, with no error box.
			using (IsolatedStorageFileStream file = new IsolatedStorageFileStream("en-US_Params.xml", FileMode.Create, TestEnvironment.ProgramStore()))
			{
				// A single '<' cannot be parsed as XML, so reading the cache fails.
				file.WriteByte((byte)'<');
			}
			Assert.False(ShowsAMessage(delegate { Assert.True(GlobalHelpers.GetGlobalParameters()); }));
			using (IsolatedStorageFileStream file = new IsolatedStorageFileStream("en-US_Params.xml", FileMode.Open, TestEnvironment.ProgramStore()))
			{
				// The file parses again and holds the resource's two engines, which shows the
				// cache was rewritten.
				Assert.Equal(new string[] { "Google", "Bing" }, Names((LocalInitContainer)new XmlSerializer(typeof(LocalInitContainer)).Deserialize(file)));
			}
		}

		[Fact]
		public void ACurrentEngineMissingFromTheListBecomesTheFirstEngine()
		{
			Assert.True(GlobalHelpers.GetGlobalParameters());
			// With no service running, the list is the built-in Google and Bing, so removing index
			// 0 caches Bing alone.
			GlobalHelpers.AppParams.Engines.RemoveAt(0);
			GlobalHelpers.CacheParams("en-US");
			GlobalHelpers.AllSettings.CurrentEngine = Engine("Gone", "http://gone.invalid/?q={0}");
			GlobalHelpers.AllSettings.CacheSettings();

			Assert.True(GlobalHelpers.GetGlobalParameters());
			// The saved engine "Gone" is not in the reloaded list, so the first listed engine,
			// Bing, replaces it.
			Assert.Equal("Bing", GlobalHelpers.AllSettings.CurrentEngine.Name);
		}

		[Fact]
		public void SettingsAreSavedReadBackClonedAndCleared()
		{
			LocalInitContainer parameters = GlobalHelpers.GetGlobalParamsTemporarily("en-US");
			SettingsContainer settings = new SettingsContainer(parameters);
			// A new container with nothing saved has these defaults; the current engine is the
			// first engine in the list.
			Assert.Equal(SettingsContainer.OperationMode.HOTKEY, settings.OpMode);
			Assert.Equal('1', settings.HotKey);
			Assert.Equal(SettingsContainer.HotKeyModifier.CTRL, settings.HKModifier);
			Assert.Equal(new Rectangle(0, 0, 157, 208), settings.BrowserLocation);
			Assert.Equal(80, settings.Opacity);
			Assert.Equal("Google", settings.CurrentEngine.Name);

			settings.HotKey = '2';
			settings.HKModifier = SettingsContainer.HotKeyModifier.ALT;
			settings.BrowserLocation = new Rectangle(10, 20, 300, 400);
			settings.Opacity = 55;
			settings.ShowSplash = true;
			// Engines[1] is Bing in the built-in en-US list.
			settings.CurrentEngine = parameters.Engines[1];
			settings.CacheSettings();

			// A second container reads back the file that CacheSettings wrote, not the first
			// object.
			SettingsContainer loaded = new SettingsContainer(parameters);
			Assert.Equal('2', loaded.HotKey);
			Assert.Equal(SettingsContainer.HotKeyModifier.ALT, loaded.HKModifier);
			Assert.Equal(new Rectangle(10, 20, 300, 400), loaded.BrowserLocation);
			Assert.Equal(55, loaded.Opacity);
			Assert.True(loaded.ShowSplash);
			Assert.Equal("Bing", loaded.CurrentEngine.Name);

			SettingsContainer clone = (SettingsContainer)((ICloneable)loaded).Clone();
			Assert.Equal('2', clone.HotKey);
			Assert.Equal(loaded.BrowserLocation, clone.BrowserLocation);
			// The clone gets its own engine list, holding the same engines in the same order.
			Assert.NotSame(parameters.Engines, clone.IC.Engines);
			Assert.Equal(Names(parameters), Names(clone.IC));

			GlobalHelpers.ClearAllSettingsFromLocalCache();
			// After the saved file is cleared, the hot key is back to its default '1'.
			Assert.Equal('1', new SettingsContainer(parameters).HotKey);
		}

		/// <summary>
		/// Each row sets one field to a value the test expects the loader to refuse: TYPING mode,
		/// or opacity 0.
		/// </summary>
		[Theory]
		[InlineData(SettingsContainer.OperationMode.TYPING, 80)]
		[InlineData(SettingsContainer.OperationMode.HOTKEY, 0)]
		public void AnInvalidSavedFileGivesTheDefaults(SettingsContainer.OperationMode mode, int opacity)
		{
			LocalInitContainer parameters = GlobalHelpers.GetGlobalParamsTemporarily("en-US");
			SettingsContainer settings = new SettingsContainer(parameters);
			settings.HotKey = '2';
			settings.OpMode = mode;
			settings.Opacity = opacity;
			settings.CacheSettings();

			SettingsContainer loaded = new SettingsContainer(parameters);
			// Even the valid hot key '2' is lost, so the whole file is dropped, not just the bad
			// field.
			Assert.Equal('1', loaded.HotKey);
			Assert.Equal(SettingsContainer.OperationMode.HOTKEY, loaded.OpMode);
			Assert.Equal(80, loaded.Opacity);
		}

		[Fact]
		public void TheLocaleIsKeptInTheRegistryAndOtherLocalesAreReadTemporarily()
		{
			using (RegistryKey key = Registry.CurrentUser.CreateSubKey(TestEnvironment.RegistryKeyName))
			{
				// false makes DeleteValue quiet when the value is already missing.
				key.DeleteValue("Locale", false);
			}
			GlobalHelpers.GetCurrentLocale();
			Assert.Equal("en-US", GlobalHelpers.CurrentLocale);
			// A missing locale is both returned as en-US and written back to the registry.
			Assert.Equal("en-US", TestEnvironment.RegistryValue("Locale"));

			GlobalHelpers.SetCurrentLocale("de-DE");
			// Clearing the cached value forces GetCurrentLocale to read the registry again.
			GlobalHelpers.CurrentLocale = null;
			GlobalHelpers.GetCurrentLocale();
			Assert.Equal("de-DE", GlobalHelpers.CurrentLocale);
			GlobalHelpers.SetCurrentLocale("en-US");

			Assert.True(GlobalHelpers.GetGlobalParameters());
			LocalInitContainer appParams = GlobalHelpers.AppParams;
			// The temporary read takes de-DE from the built-in resource because no service runs.
			// It must not replace the loaded en-US parameters.
			LocalInitContainer german = GlobalHelpers.GetGlobalParamsTemporarily("de-DE");
			Assert.Equal(new string[] { "Google", "WEB.DE" }, Names(german));
			Assert.Equal("https://www.google.de/search?q={0}", german.Engines[0].Url);
			using (new ParamsService())
			{
				Assert.Equal(new string[] { "Google", "WEB.DE", "Bing" }, Names(GlobalHelpers.GetGlobalParamsTemporarily("de-DE")));
			}
			// Both temporary reads leave AppParams as the very same object.
			Assert.Same(appParams, GlobalHelpers.AppParams);
			Assert.Equal(new string[] { "Google", "Bing" }, Names(appParams));
		}

		[Fact]
		public void CustomEnginesComeFromTheBuiltInListUntilOthersAreSet()
		{
			// The first read falls back to the built-in list of custom engines and saves it to
			// CustomParams.xml.
			Assert.Equal(new string[] { "Wikipedia" }, Names(GlobalHelpers.GetCustomParamsTemporarily()));
			Assert.True(TestEnvironment.ProgramStore().FileExists("CustomParams.xml"));

			Assert.True(GlobalHelpers.GetGlobalParameters());
			LocalEngineCollection engines = new LocalEngineCollection();
			engines.Add(Engine("Mine", "http://search.example/?q={0}"));
			GlobalHelpers.SetCustomParams(engines);
			Assert.Equal(new string[] { "Mine" }, Names(GlobalHelpers.GetCustomParamsTemporarily()));
		}

		[Fact]
		public void TheSplashPreferenceIsStoredAsText()
		{
			GlobalHelpers.SetShowSplash(true);
			// The value is stored as bool's text form, "True" or "False".
			Assert.Equal("True", TestEnvironment.RegistryValue("ShowSplash"));
			GlobalHelpers.SetShowSplash(false);
			Assert.Equal("False", TestEnvironment.RegistryValue("ShowSplash"));
		}
	}
}
