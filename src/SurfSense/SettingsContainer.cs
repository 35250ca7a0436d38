/*
 * Holds the user's preferences (mode, search type, hotkey, engine, browser rectangle, opacity,
 * database and file source settings) and stores them as XML in isolated storage scoped to user and
 * assembly. The constructor that takes a LocalInitContainer loads the cached file and falls back
 * to defaults if loading throws or VerifyParams rejects what was loaded. CacheSettings writes the
 * object back. XmlSerializer builds instances through the public parameterless constructor and
 * reads and writes public fields and read/write properties, so private fields reach the file only
 * through their properties.
 */
namespace SurfSense
{
	using System;
	using System.Drawing;
	using System.IO;
	using System.Xml.Serialization;
	using System.IO.IsolatedStorage;
	using System.Runtime.Serialization;
	using System.Runtime.Serialization.Formatters.Soap;

	[Serializable]
	public class SettingsContainer:ICloneable
	{

  #region Constants
      /// <summary>
      /// Load and save use the same file name within the same isolated store, so a save overwrites
      /// the file that the next load reads.
      /// </summary>
      private const string ALLSETTINGS_FILENAME = "AllSettings.xml";
  #endregion

  #region Enum
		//Mode for the program.
		public enum OperationMode
		{
			/// <summary>
			/// Only HOTKEY survives VerifyParams, so a cached TYPING value causes every setting to
			/// be reset to defaults.
			/// </summary>
			TYPING = 0,
			HOTKEY = 1,
		}

		//Different ways to search..
		public enum SearchType
		{
			WORD = 0,
			IMAGES = 1
		}

		/// <summary>
		/// HotKeyBase.GetModifierKeys turns these values into Keys flags.
		/// </summary>
		public enum HotKeyModifier
		{
			CTRL=0,
			ALT=1,
			CTRLALT=2,
			CTRLSHIFT=3,
			ALTSHIFT = 4,
			CTRLALTSHIFT = 5
		}
  #endregion

  #region Variables
		/// <summary>
		/// Not read from or written to by the load step, so it keeps whatever the constructor or
		/// setter assigned.
		/// </summary>
		private LocalInitContainer m_IC;

		public LocalInitContainer IC 
    {
			get	{	return m_IC;	}
    	set  {  m_IC = value;  }
		}

	  private Rectangle m_BrowserLocation;
    private bool m_IgnoreCommonWords;
    private bool m_UsingCustomEngine;
   
    //Database settings
    public string DB_SystemDsn;
    public string DB_UserDsn;
    public string DB_Username;
    public string DB_Password;
    public string DB_Tablename;
    public string DB_WhereColumn;
    /// <summary>
    /// OptionalField applies only to formatter-based deserialization. With XmlSerializer, a missing
    /// element leaves the initializer value "*".
    /// </summary>
    [OptionalField]
    public string DB_SelectColumn="*";

    //File Settings
    public string F_Filename;
    public int F_ColumnNumber;
    public string F_Delimiter;

		public bool UsingCustomEngine 
    {
			get	{	return m_UsingCustomEngine;	}
			set	{	m_UsingCustomEngine = value;	}
		}

		private string m_ConnectionString;
    private string m_DatabaseQuery;
    
		public string ConnectionString 
    {
			get	{	return m_ConnectionString;	}
			set	{	m_ConnectionString = value;	}
		}

		public string DatabaseQuery 
    {
			get	{	return m_DatabaseQuery;	}
			set	{	m_DatabaseQuery = value;	}
		}

    /// <summary>
    /// If the element is absent from an older file, this stays 0, and VerifyParams then rejects the
    /// whole cached state.
    /// </summary>
    [OptionalField]
		private int m_Opacity;

    private bool m_SingleBrowserInstance;
    private bool m_WordRecorder;

    [OptionalField]
    private bool m_ShowSplash;

		private char m_HotKey;
		private HotKeyModifier m_HotKeyModifier;
		private SearchType m_SearchType;
		private OperationMode m_OperationMode;
		private LocalEngine m_CurrentEngine;

		public int Opacity 
    {
      get	{	return m_Opacity;	}
			set	{	m_Opacity = value;	}
    }

		public bool IgnoreCommonWords 
    {
			get	{	return m_IgnoreCommonWords;	}
			set	{	m_IgnoreCommonWords = value;	}
		}

		public bool SingleBrowserInstance 
    {
			get	{	return m_SingleBrowserInstance;	}
			set	{	m_SingleBrowserInstance = value;	}
		}

		public bool WordRecorder 
    {
			get	{	return m_WordRecorder;	}
			set	{	m_WordRecorder = value;	}
		}

		public bool ShowSplash 
    {
      get	{	return m_ShowSplash;	}
			set	{	m_ShowSplash = value; }
    }

		public Rectangle BrowserLocation 
    {
			get 	{	return m_BrowserLocation;	}
			set	{	m_BrowserLocation = value;	}
		}

		public char HotKey 
    {
			get	{	return m_HotKey;	}
			set	{	m_HotKey = value;	}
		}

		public HotKeyModifier HKModifier 
    {
			get	{	return m_HotKeyModifier;	}
			set	{	m_HotKeyModifier = value;	}
		}

		public SearchType SrchType
    {
			get	{	return m_SearchType;	}
			set	{	m_SearchType = value;	}
		}

		public OperationMode OpMode 
    {
			get	{	return m_OperationMode;	}
			set	{	m_OperationMode = value;	}
		}

		public LocalEngine CurrentEngine 
    {
			get	{	return m_CurrentEngine;	}
			set	{	m_CurrentEngine = value;	}
    }
  #endregion

	  #region Constructors
		/// <summary>
		/// m_IC is assigned before loading, so it is set on both the loaded path and the default
		/// path.
		/// </summary>
		public SettingsContainer(LocalInitContainer ic)
		{
			m_IC = ic;

			if (!GetSettingsFromLocalCache())
			{
				SetSettingsToDefaultValues(ic);
			}
			else if (!VerifyParams(ic))
			{
				SetSettingsToDefaultValues(ic);
			}
		}

		/// <summary>
		/// Returns false for any mode other than HOTKEY, for a search type outside the two enum
		/// values, or for zero opacity. Any single failure discards all loaded values, database and
		/// file settings included.
		/// </summary>
		private bool VerifyParams(LocalInitContainer ic)
		{
			if (m_OperationMode != OperationMode.HOTKEY)
				return false;

			if (m_SearchType != SearchType.IMAGES &&
				  m_SearchType != SearchType.WORD)
				return false;

			if (m_Opacity == 0)
				return false;

			return true;
		}

		/// <summary>
		/// Overwrites every value except ShowSplash and IC. The engine is looked up by the name
		/// "Google" in ic.Engines.
		/// </summary>
		private void SetSettingsToDefaultValues(LocalInitContainer ic)
		{
			m_OperationMode						= OperationMode.HOTKEY;
			m_SearchType						= SearchType.WORD;
			m_CurrentEngine						= GlobalHelpers.GetEngineByName("Google", ic.Engines);
			m_UsingCustomEngine					= false;
			m_HotKey							= '1';
			m_HotKeyModifier					= HotKeyModifier.CTRL;
			// Places the browser at the screen origin with a size of 157 by 208.
			m_BrowserLocation					= new Rectangle(0, 0, 157, 208);
			m_IgnoreCommonWords					= true;
			m_SingleBrowserInstance				= true;
			m_WordRecorder						= false;
			m_Opacity							= 80;
			
			//We default everything else to empty..
			m_DatabaseQuery						= "";
			m_ConnectionString					= "";
			DB_SystemDsn						= "";
			DB_UserDsn							= "";
			DB_Username							= "";
			DB_Password							= "";
			DB_Tablename						= "";
			DB_WhereColumn						= "";
			DB_SelectColumn						= "*";
			F_Filename							= "";
			F_ColumnNumber						= -1;
			F_Delimiter							= "";
		}

    /// <summary>
    /// Used by XmlSerializer and Clone. Performs no load, so all fields keep their language
    /// defaults, except DB_SelectColumn, which is "*".
    /// </summary>
    public SettingsContainer() 
    {
    }

		#endregion
    #region Load/Save Settings
		/// <summary>
		/// Returns true only if the file opened, deserialized and its values were copied. Any
		/// exception, such as a missing file or malformed XML, is swallowed and yields false,
		/// leaving this instance unchanged.
		/// </summary>
		public bool GetSettingsFromLocalCache()
		{
			bool ret = false;
			IsolatedStorageFileStream isfs	= null;

			try
			{
				//Allow read access to any storage
				IsolatedStorageFile isf = IsolatedStorageFile.GetStore(IsolatedStorageScope.User |
					IsolatedStorageScope.Assembly, null, null);

				//Our serializer
				XmlSerializer allSettingsSerializer = new XmlSerializer(typeof(SettingsContainer));

				//Get the file
				isfs = new IsolatedStorageFileStream(ALLSETTINGS_FILENAME,
					FileMode.Open,
					FileAccess.Read,
					FileShare.None,
					isf);

				//Attach a streamreader to it
				StreamReader allSettingsReader = new StreamReader(isfs);

				//Load the object
				SettingsContainer sc =
					(SettingsContainer)allSettingsSerializer.Deserialize(allSettingsReader);

				//Copy needed stuff over.
				this.m_CurrentEngine			= sc.CurrentEngine;
				// Values are copied field by field into this instance because a constructor cannot
				// replace itself with the deserialized object.
				this.m_OperationMode			= sc.OpMode;
				this.m_SearchType				= sc.SrchType;
				this.m_HotKey					= sc.HotKey;
				this.m_HotKeyModifier			= sc.m_HotKeyModifier;
				this.m_UsingCustomEngine		= sc.UsingCustomEngine;
				this.m_BrowserLocation			= sc.m_BrowserLocation;
				this.m_IgnoreCommonWords		= sc.IgnoreCommonWords;
				this.m_SingleBrowserInstance	= sc.m_SingleBrowserInstance;
				this.m_WordRecorder				= sc.m_WordRecorder;
				this.m_Opacity					= sc.m_Opacity;
				this.m_ShowSplash				= sc.m_ShowSplash;

				this.m_ConnectionString			= sc.ConnectionString;
				this.m_DatabaseQuery			= sc.m_DatabaseQuery;
				this.DB_SystemDsn				= sc.DB_SystemDsn;
				this.DB_UserDsn					= sc.DB_UserDsn;
				this.DB_Username				= sc.DB_Username;
				this.DB_Password				= sc.DB_Password;
				this.DB_Tablename				= sc.DB_Tablename;
				this.DB_WhereColumn				= sc.DB_WhereColumn;
				this.DB_SelectColumn			= sc.DB_SelectColumn;
				this.F_Filename					= sc.F_Filename;
				this.F_ColumnNumber				= sc.F_ColumnNumber;
				this.F_Delimiter				= sc.F_Delimiter;
				
				//Clean up
				allSettingsReader.Close();
				ret = true;
			}
			catch(Exception)
			{
				//File doesnt exist. Thats ok..
			}
			finally
			{
				// The stream is disposed on every path. On success the reader has already closed
				// it, and disposing it again has no effect.
				if (isfs != null)
				{
					isfs.Dispose();
				}
			}

			return ret;
		}

		/// <summary>
		/// FileMode.Create truncates any existing file, so each call replaces the whole cached
		/// document.
		/// </summary>
		public void CacheSettings()
		{
			IsolatedStorageFileStream	isfs = null;
			try
			{
				//Create the serializer
				XmlSerializer allSettingsSerializer = new XmlSerializer(typeof(SettingsContainer));

				//Allow read/write access to any storage
				IsolatedStorageFile isf = IsolatedStorageFile.GetStore(IsolatedStorageScope.User |
					IsolatedStorageScope.Assembly, null, null);

				//Get the isolated storage file stream
				isfs = new IsolatedStorageFileStream(ALLSETTINGS_FILENAME,
					FileMode.Create,
					FileAccess.Write,
					FileShare.None,
					isf);

				//Attach a streamwriter to it
				StreamWriter allSettingsWriter = new StreamWriter(isfs);

				//Do the serialization
				allSettingsSerializer.Serialize(allSettingsWriter, this);

				//Clean up resources
				allSettingsWriter.Close();
			}
			catch(Exception ex)
			{
				// Unlike loading, saving does not swallow failures. They surface as this wrapper,
				// with the original error as the inner exception.
				throw new Exception("Error Caching Settings", ex);
			}
			finally
			{
				if (isfs != null)
				{
					isfs.Dispose();
				}
			}
		}
		#endregion
		
		#region ICloneable Members

		/// <summary>
		/// IC is cloned, while the engine and all other values are assigned directly.
		/// </summary>
		object ICloneable.Clone()
		{
			// The parameterless constructor is used so that cloning does not trigger a load from
			// storage.
			SettingsContainer NewInstance = new SettingsContainer();

			// IC must be non-null here, otherwise calling Clone on it throws.
			NewInstance.IC						= m_IC.Clone() as LocalInitContainer;
			NewInstance.BrowserLocation			= BrowserLocation;
			NewInstance.CurrentEngine			= CurrentEngine;
			NewInstance.ShowSplash				= ShowSplash;
			NewInstance.HKModifier				= HKModifier;
			NewInstance.UsingCustomEngine		= UsingCustomEngine;
			NewInstance.HotKey					= HotKey;
			NewInstance.IgnoreCommonWords		= IgnoreCommonWords;
			NewInstance.Opacity					= Opacity;
			NewInstance.OpMode					= OpMode;
			NewInstance.SingleBrowserInstance	= SingleBrowserInstance;
			NewInstance.WordRecorder			= WordRecorder;
			NewInstance.SrchType				= SrchType;
			NewInstance.m_DatabaseQuery			= DatabaseQuery;
			NewInstance.ConnectionString		= ConnectionString;
			NewInstance.DB_SystemDsn			= DB_SystemDsn;
			NewInstance.DB_UserDsn				= DB_UserDsn;
			NewInstance.DB_Username				= DB_Username;
			NewInstance.DB_Password				= DB_Password;
			NewInstance.DB_Tablename			= DB_Tablename;
			NewInstance.DB_WhereColumn			= DB_WhereColumn;
			NewInstance.DB_SelectColumn			= DB_SelectColumn;
			NewInstance.F_Filename				= F_Filename;
			NewInstance.F_Delimiter				= F_Delimiter;
			NewInstance.F_ColumnNumber			= F_ColumnNumber;

			return NewInstance;
		}

		#endregion
	}
}
