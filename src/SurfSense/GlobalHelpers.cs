/*
 * Loads the parameter container for a locale and keeps it, plus settings, locale and splash flag,
 * in static fields for the whole process. GetGlobalParameters tries the web through RestGetter
 * first, then an isolated-storage XML cache named locale + "_Params.xml", then an embedded
 * resource read with SoapFormatter, which is then written back to the cache as XML. The locale
 * comes from the current-user registry and must be loaded before GetGlobalParameters runs. The
 * "Temp" methods return containers without touching m_AppParams. Custom engines go to
 * CustomParams.xml.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using System.Windows.Forms;
using System.IO.IsolatedStorage;
using System.Runtime.Serialization.Formatters.Soap;
using System.Configuration;
using System.Reflection;
using Microsoft.Win32;

namespace SurfSense
{
	/// <summary>
	/// Static helper; every member works on shared static state, so callers in any part of the
	/// program see the same parameters.
	/// </summary>
	internal class GlobalHelpers
	{
		/// <summary>
		/// Only ClearAllSettingsFromLocalCache uses this name.
		/// </summary>
		private const string ALLSETTINGS_FILENAME="AllSettings.xml";
		private const string PARAMS_FILENAME="Params.xml";
		/// <summary>
		/// Shared by the custom-params reader and both custom-params writers, so all of them see
		/// the same isolated-storage file.
		/// </summary>
		private const string CUSTOMPARAMS_FILENAME="CustomParams.xml";

		/// <summary>
		/// Replaced by each successful web, cache or resource load, and set to null by both clear
		/// methods after a successful delete.
		/// </summary>
		private static LocalInitContainer m_AppParams;
		/// <summary>
		/// Set by GetGlobalParameters: true only when the web fetch returned without throwing.
		/// </summary>
		private static bool m_GotFromWeb;
		/// <summary>
		/// Filled by GetCurrentLocale or SetCurrentLocale; GetGlobalParameters and the
		/// custom-params fallback read it.
		/// </summary>
		private static string m_CurrentLocale;
		/// <summary>
		/// SetShowSplash stores this in the registry as well; this class has no method that reads
		/// it back from there.
		/// </summary>
		private static bool m_ShowSplash;

		/// <summary>
		/// Rebuilt from m_AppParams by each successful GetGlobalParameters call.
		/// </summary>
		private static SettingsContainer m_AllSettings;

		/// <summary>
		/// Linear search with exact, case-sensitive comparison; returns the first match, or null
		/// when nothing matches or the collection is empty.
		/// </summary>
		public static LocalEngine GetEngineByName(string name, LocalEngineCollection engines)
		{
			foreach (LocalEngine engine in engines)
			{
				if (engine.Name == name)
				{
					return engine;
				}
			}

			return null;
		}
		#region properties
		public static bool GotFromWeb
		{
			get
			{
				return m_GotFromWeb;
			}
			set
			{
				m_GotFromWeb = value;
			}
		}
		public static LocalInitContainer AppParams
		{
			get
			{
				return m_AppParams;
			}
			set
			{
				m_AppParams = value;
			}
		}
		public static bool ShowSplash
		{
			get
			{
				return m_ShowSplash;
			}
			set
			{
				m_ShowSplash = value;
			}
		}
		public static SettingsContainer AllSettings
		{
			get
			{
				return m_AllSettings;
			}
			set
			{
				m_AllSettings = value;
			}
		}
		public static string CurrentLocale
		{
			get
			{
				return m_CurrentLocale;
			}
			set
			{
				m_CurrentLocale=value;
			}
		}
		#endregion
		/// <summary>
		/// The resource name is built from the locale, e.g. "en-US" gives
		/// "SurfSense.Resources.en-US_Params.xml". A missing resource yields a null stream, and
		/// Deserialize throws on it. That case lands in the catch, shows the message and returns
		/// false, and m_AppParams keeps its old value.
		/// </summary>
		public static bool ReadParamsResourceAndWriteToIsolatedStore(string locale)
		{
			bool success = false;
			try
			{
				Assembly myAssembly = Assembly.GetExecutingAssembly();
				Stream myStream = myAssembly.GetManifestResourceStream("SurfSense.Resources."+ locale +"_Params.xml");
				SoapFormatter soapFormatter = new SoapFormatter();
				m_AppParams = (LocalInitContainer)soapFormatter.Deserialize(myStream);

				myStream.Close();
				success = true;
				// Runs only after deserialization succeeded, so the cache is overwritten only with
				// parsed defaults. If CacheParams throws, the message box is still shown, but
				// success is already true and true is returned.
				CacheParams(locale);
			}
			catch (Exception exc)
			{
				MessageBox.Show("There was a problem obtaining the local resource file..."+exc.Message);
			}
			return success;
		}
		/// <summary>
		/// The resource name does not depend on the locale. Every failure is swallowed. If only the
		/// caching step throws, the parsed container is still returned; otherwise the result is
		/// null.
		/// </summary>
		public static LocalInitContainer ReadTempCustomParamsResourceAndWriteToIsolatedStore(string locale)
		{
			LocalInitContainer result = null;
			try
			{
				Assembly myAssembly = Assembly.GetExecutingAssembly();
				Stream myStream = myAssembly.GetManifestResourceStream("SurfSense.Resources.CustomParams.xml");
				SoapFormatter soapFormatter = new SoapFormatter();
				result = (LocalInitContainer)soapFormatter.Deserialize(myStream);

				myStream.Close();

				CacheCustomParams(result);
			}
			catch (Exception)
			{
			}
			return result;
		}
		/// <summary>
		/// Errors are shown only when the Debug app setting is exactly "1"; otherwise a failure
		/// returns false silently and leaves m_AppParams unchanged.
		/// </summary>
		public static bool GetParamsFromWeb(string locale)
		{
			bool success = false;
			RestGetter rest = new RestGetter();
			try
			{
				m_AppParams = rest.GetRestParams(locale);
				success = true;
			}
			catch (Exception exc)
			{
				if (ConfigurationManager.AppSettings["Debug"] == "1")
				{
					MessageBox.Show(exc.Message);
				}
			}
			return success;
		}
		/// <summary>
		/// The cache file is XML written by CacheParams, while the fallback resource is SOAP. Any
		/// failure falls back to the resource, and that call also rewrites this cache.
		/// </summary>
		public static bool GetParamsFromLocalCache(string locale)
		{
			bool success = false;
			StreamReader sr = null;
			try
			{
				XmlSerializer xmlSerializer = new XmlSerializer(typeof (LocalInitContainer));
				IsolatedStorageFile foldersStore;
				foldersStore = IsolatedStorageFile.GetStore(IsolatedStorageScope.User | IsolatedStorageScope.Assembly, null, null);
				IsolatedStorageFileStream serialisedStream;
				serialisedStream = new IsolatedStorageFileStream(locale+"_Params.xml",
					FileMode.Open, FileAccess.Read, FileShare.None, foldersStore);
				sr = new StreamReader(serialisedStream);
				m_AppParams =
					(LocalInitContainer) xmlSerializer.Deserialize(sr);
				if (m_AppParams == null)
				{
					// Turns an empty deserialization result into an exception so it takes the same
					// resource fallback as a missing or corrupt file.
					throw new NullReferenceException();
				}
				sr.Close();
				success = true;
			}
			catch (Exception)
			{
				if (sr != null)
				{
					// Closed before the fallback, which rewrites this same file.
					sr.Close();
				}
				success = ReadParamsResourceAndWriteToIsolatedStore(locale);
			}
			return success;
		}
		/// <summary>
		/// Returns null when both the cache and the resource fail. The fallback writes
		/// CustomParams.xml but never assigns m_AppParams.
		/// </summary>
		public static LocalInitContainer GetTempCustomParamsFromLocalCache()
		{
			LocalInitContainer result;
			StreamReader sr = null;
			try
			{
				XmlSerializer xmlSerializer = new XmlSerializer(typeof (LocalInitContainer));
				IsolatedStorageFile foldersStore;
				foldersStore = IsolatedStorageFile.GetStore(IsolatedStorageScope.User | IsolatedStorageScope.Assembly, null, null);
				IsolatedStorageFileStream serialisedStream;
				serialisedStream = new IsolatedStorageFileStream(CUSTOMPARAMS_FILENAME,
					FileMode.Open, FileAccess.Read, FileShare.None, foldersStore);
				sr = new StreamReader(serialisedStream);
				result =
					(LocalInitContainer) xmlSerializer.Deserialize(sr);
				sr.Close();
			}
			catch (Exception)
			{
				if (sr != null)
				{
					// Closed before the fallback, which rewrites this same file.
					sr.Close();
				}
				result = ReadTempCustomParamsResourceAndWriteToIsolatedStore(m_CurrentLocale);
			}
			return result;
		}
		/// <summary>
		/// Serializes the current m_AppParams, not a parameter. FileMode.Create truncates any
		/// existing cache. Exceptions go to the caller, and the finally disposes the stream even
		/// when the writer was never created.
		/// </summary>
		public static void CacheParams(string locale)
		{
			IsolatedStorageFileStream serialisedStream = null;
			try
			{
				XmlSerializer xmlSerializer = new XmlSerializer(typeof (LocalInitContainer));
				IsolatedStorageFile foldersStore;
				foldersStore = IsolatedStorageFile.GetStore(IsolatedStorageScope.User | IsolatedStorageScope.Assembly, null, null);
				serialisedStream = new IsolatedStorageFileStream(locale + "_Params.xml",
					FileMode.Create, FileAccess.Write, FileShare.None, foldersStore);
				StreamWriter sw = new StreamWriter(serialisedStream);
				xmlSerializer.Serialize(sw, m_AppParams);
				sw.Close();
			}
			catch (Exception exc)
			{
				throw exc;
			}
			finally
			{
				if (serialisedStream != null)
				{
					serialisedStream.Dispose();
				}
			}
		}
		/// <summary>
		/// Same write path as CacheParams, but it stores the given container in the fixed
		/// custom-params file.
		/// </summary>
		public static void CacheCustomParams(LocalInitContainer customParams)
		{
			IsolatedStorageFileStream serialisedStream = null;
			try
			{
				XmlSerializer xmlSerializer = new XmlSerializer(typeof (LocalInitContainer));
				IsolatedStorageFile foldersStore;
				foldersStore = IsolatedStorageFile.GetStore(IsolatedStorageScope.User | IsolatedStorageScope.Assembly, null, null);
				serialisedStream = new IsolatedStorageFileStream(CUSTOMPARAMS_FILENAME,
					FileMode.Create, FileAccess.Write, FileShare.None, foldersStore);
				StreamWriter sw = new StreamWriter(serialisedStream);
				xmlSerializer.Serialize(sw, customParams);
				sw.Close();
			}
			catch (Exception exc)
			{
				throw exc;
			}
			finally
			{
				if (serialisedStream != null)
				{
					serialisedStream.Dispose();
				}
			}
		}
		/// <summary>
		/// CreateSubKey opens the key or creates it, so this works on first run. The registry is
		/// written before the field is updated.
		/// </summary>
		internal static void SetCurrentLocale(string locale)
		{
			string REG_CU_SURFSENSE_KEY = @"Software\Priravel Software Ltd\SurfSense";
			RegistryKey keyCU;
			keyCU = Registry.CurrentUser.CreateSubKey(REG_CU_SURFSENSE_KEY);
			keyCU.SetValue("Locale", locale);
			keyCU.Close();
			m_CurrentLocale = locale;
		}
		/// <summary>
		/// A missing or empty registry value becomes "en-US" and is written back, so later runs
		/// read a stored value.
		/// </summary>
		internal static void GetCurrentLocale()
		{
			string locale = "";
			string REG_CU_SURFSENSE_KEY = @"Software\Priravel Software Ltd\SurfSense";
			RegistryKey keyCU;
			keyCU = Registry.CurrentUser.CreateSubKey(REG_CU_SURFSENSE_KEY);
			locale = (string)keyCU.GetValue("Locale");
			keyCU.Close();
			if (locale == null || locale == "")
			{
				locale="en-US";
				SetCurrentLocale(locale);
			}
			m_CurrentLocale = locale;
		}
		/// <summary>
		/// Web first, then the locale cache, then the embedded resource. Nothing here assigns
		/// m_AppParams or writes a cache file. Returns null when all three fail.
		/// </summary>
		internal static LocalInitContainer GetGlobalParamsTemporarily(string locale)
		{
			LocalInitContainer result = GetTempParamsFromWeb(locale);
			if (result == null)
			{
				result = GetTempParamsFromLocalCache(locale);
			}
			return result;
		}
		/// <summary>
		/// May write CustomParams.xml when it falls back to the embedded resource.
		/// </summary>
		internal static LocalInitContainer GetCustomParamsTemporarily()
		{
			return GetTempCustomParamsFromLocalCache();
		}
		private static LocalInitContainer GetTempParamsFromLocalCache(string locale)
		{
			LocalInitContainer result;
			StreamReader sr = null;
			try
			{
				XmlSerializer xmlSerializer = new XmlSerializer(typeof (LocalInitContainer));
				IsolatedStorageFile foldersStore;
				foldersStore = IsolatedStorageFile.GetStore(IsolatedStorageScope.User | IsolatedStorageScope.Assembly, null, null);
				IsolatedStorageFileStream serialisedStream;
				serialisedStream = new IsolatedStorageFileStream(locale + "_Params.xml",
					FileMode.Open, FileAccess.Read, FileShare.None, foldersStore);
				sr = new StreamReader(serialisedStream);
				result =
					(LocalInitContainer) xmlSerializer.Deserialize(sr);
				sr.Close();
			}
			catch (Exception)
			{
				if (sr != null)
				{
					sr.Close();
				}
				result = ReadTempParamsResource(locale);
			}
			return result;
		}
		private static LocalInitContainer ReadTempParamsResource(string locale)
		{
			LocalInitContainer result = null;
			try
			{
				Assembly myAssembly = Assembly.GetExecutingAssembly();
				Stream myStream = myAssembly.GetManifestResourceStream("SurfSense.Resources."+ locale +"_Params.xml");
				SoapFormatter soapFormatter = new SoapFormatter();
				result = (LocalInitContainer)soapFormatter.Deserialize(myStream);

				myStream.Close();
			}
			catch (Exception)
			{
			}
			return result;
		}
		private static LocalInitContainer GetTempParamsFromWeb(string locale)
		{
			LocalInitContainer result;
			RestGetter rest = new RestGetter();
			try
			{
				result = rest.GetRestParams(locale);
			}
			catch (Exception)
			{
				result = null;
			}
			return result;
		}
		/// <summary>
		/// Requires m_CurrentLocale to be set first. Returns true when the web fetch succeeded, or
		/// when the cache or resource fallback did; m_GotFromWeb records which. Exceptions from
		/// building the settings are passed on to the caller.
		/// </summary>
		internal static bool GetGlobalParameters()
		{
			try
			{
				m_GotFromWeb = GetParamsFromWeb(m_CurrentLocale);
				bool success=false;

				if (!m_GotFromWeb)
				{
					success = GetParamsFromLocalCache(m_CurrentLocale);
				}

				if (m_GotFromWeb || success)
				{
					m_AllSettings = new SettingsContainer(m_AppParams);

					// Prevent the current engine name to point at a non-existing engine
					if (!m_AllSettings.UsingCustomEngine)
					{
						// Example: a saved current engine named "X" that is missing from the newly
						// loaded list is replaced with the first engine in that list.
						if (GetEngineByName(m_AllSettings.CurrentEngine.Name, m_AppParams.Engines) == null )
						{
							m_AllSettings.CurrentEngine = m_AppParams.Engines[0];	// Any engine
						}
					}
					return true;
				}

                return false;
			}
			catch (Exception exc)
			{
				throw exc;
			}
		}
		/// <summary>
		/// A missing file or any other error is swallowed. AppParams becomes null only when the
		/// delete succeeded, because DeleteFile throws first.
		/// </summary>
		public static void ClearParamsFromLocalCache(string locale)
		{
			try
			{
				IsolatedStorageFile foldersStore;
				foldersStore = IsolatedStorageFile.GetStore(IsolatedStorageScope.User | IsolatedStorageScope.Assembly, null, null);
				foldersStore.DeleteFile(locale + "_Params.xml");
				AppParams = null;
			}
			catch (Exception)
			{
			}
		}
		/// <summary>
		/// Same as ClearParamsFromLocalCache for the settings file; it also nulls AppParams, and
		/// only after a successful delete.
		/// </summary>
		public static void ClearAllSettingsFromLocalCache()
		{
			try
			{
				IsolatedStorageFile foldersStore;
				foldersStore = IsolatedStorageFile.GetStore(IsolatedStorageScope.User | IsolatedStorageScope.Assembly, null, null);
				foldersStore.DeleteFile(ALLSETTINGS_FILENAME);
				AppParams = null;
			}
			catch (Exception)
			{
			}
		}

		internal static LocalEngineCollection GetEngines(string locale)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		/// <summary>
		/// The stream is opened before Engines is replaced. If opening fails, the shared container
		/// keeps its old engines; if serializing fails, the replacement has already happened in
		/// memory.
		/// </summary>
		internal static void SetCustomParams(LocalEngineCollection customEngines)
		{
			IsolatedStorageFileStream serialisedStream = null;
			try
			{
				XmlSerializer xmlSerializer = new XmlSerializer(typeof (LocalInitContainer));
				IsolatedStorageFile foldersStore;
				foldersStore = IsolatedStorageFile.GetStore(IsolatedStorageScope.User | IsolatedStorageScope.Assembly, null, null);
				serialisedStream = new IsolatedStorageFileStream(CUSTOMPARAMS_FILENAME,
					FileMode.Create, FileAccess.Write, FileShare.None, foldersStore);
				StreamWriter sw = new StreamWriter(serialisedStream);
				m_AppParams.Engines = customEngines;
				xmlSerializer.Serialize(sw, m_AppParams);
				sw.Close();
			}
			catch (Exception exc)
			{
				throw exc;
			}
			finally
			{
				if (serialisedStream != null)
				{
					serialisedStream.Dispose();
				}
			}
		}

		/// <summary>
		/// Stored as the string "True" or "False" rather than a number, then mirrored into the
		/// field.
		/// </summary>
		internal static void SetShowSplash(bool showSplash)
        {
			string REG_CU_SURFSENSE_KEY = @"Software\Priravel Software Ltd\SurfSense";
			RegistryKey keyCU;
			keyCU = Registry.CurrentUser.CreateSubKey(REG_CU_SURFSENSE_KEY);
			keyCU.SetValue("ShowSplash", showSplash ? "True" : "False");
			keyCU.Close();
			m_ShowSplash = showSplash;
		}
	}
}
