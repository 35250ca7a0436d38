using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.IO.IsolatedStorage;
using System.Net.Sockets;
using System.Security.Policy;
using System.Threading;
using Microsoft.Win32;
using Xunit;

// The tests share the program's static state, its store and its registry key.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SurfSense.Tests
{
	internal static class TestEnvironment
	{
		public const string RegistryKeyName = @"Software\Priravel Software Ltd\SurfSense";

		/// <summary>The isolated store that GlobalHelpers and SettingsContainer use.</summary>
		public static IsolatedStorageFile ProgramStore()
		{
			return IsolatedStorageFile.GetStore(IsolatedStorageScope.User | IsolatedStorageScope.Assembly,
				null, null, typeof(GlobalHelpers).Assembly.Evidence, typeof(Url));
		}

		/// <summary>
		/// Empties the program's store, sets the locale to en-US and forgets what GlobalHelpers
		/// loaded, so that a test starts as a first run does.
		/// </summary>
		public static void StartAsFirstRun()
		{
			IsolatedStorageFile store = ProgramStore();
			foreach (string file in store.GetFileNames("*"))
			{
				store.DeleteFile(file);
			}
			GlobalHelpers.SetCurrentLocale("en-US");
			GlobalHelpers.GotFromWeb = false;
			GlobalHelpers.AppParams = null;
			GlobalHelpers.AllSettings = null;
		}

		public static string RegistryValue(string name)
		{
			using (RegistryKey key = Registry.CurrentUser.CreateSubKey(RegistryKeyName))
			{
				return (string)key.GetValue(name);
			}
		}
	}

	/// <summary>
	/// Runs the engine-parameters stand-in (stubs/params-service under Python's http.server) at
	/// the address that App.config gives RestGetter, until disposed.
	/// </summary>
	internal sealed class ParamsService : IDisposable
	{
		private readonly Process m_Process;

		public ParamsService()
		{
			Uri address = new Uri(ConfigurationManager.AppSettings["RestParamsUrl"]);
			string folder = AppDomain.CurrentDomain.BaseDirectory;
			while (!Directory.Exists(Path.Combine(folder, "stubs")))
			{
				folder = Path.GetDirectoryName(folder.TrimEnd(Path.DirectorySeparatorChar));
			}
			ProcessStartInfo start = new ProcessStartInfo("python3", string.Format("-m http.server {0} --bind {1} --directory \"{2}\"",
				address.Port, address.Host, Path.Combine(folder, "stubs", "params-service")));
			start.UseShellExecute = false;
			start.RedirectStandardOutput = true;
			start.RedirectStandardError = true;
			m_Process = Process.Start(start);

			for (int tries = 0; ; tries++)
			{
				try
				{
					using (new TcpClient(address.Host, address.Port))
					{
						return;
					}
				}
				catch (SocketException)
				{
					if (tries == 100)
					{
						Dispose();
						throw;
					}
					Thread.Sleep(100);
				}
			}
		}

		public void Dispose()
		{
			m_Process.Kill();
			m_Process.WaitForExit();
		}
	}
}
