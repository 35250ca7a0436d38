using System;

namespace SurfSense
{
	/// <summary>
	/// A search engine: its name and its search address, with {0} where the escaped term goes.
	/// </summary>
	[Serializable]
	public class LocalEngine
	{
		private string m_Name;
		private string m_Url;

		public LocalEngine()
		{
		}

		public string Name
		{
			get	{	return m_Name;	}
			set	{	m_Name = value;	}
		}

		public string Url
		{
			get	{	return m_Url;	}
			set	{	m_Url = value;	}
		}
	}
}
