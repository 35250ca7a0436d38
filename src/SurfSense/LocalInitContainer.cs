using System;

namespace SurfSense
{
	/// <summary>
	/// The engine parameters of one locale, as the web service, the cache and the built-in
	/// resources hold them.
	/// </summary>
	[Serializable]
	public class LocalInitContainer : ICloneable
	{
		private LocalEngineCollection m_Engines = new LocalEngineCollection();

		public LocalInitContainer()
		{
		}

		public LocalEngineCollection Engines
		{
			get	{	return m_Engines;	}
			set	{	m_Engines = value;	}
		}

		/// <summary>
		/// The clone has an engine list of its own, holding the same engines.
		/// </summary>
		public object Clone()
		{
			LocalInitContainer NewInstance = new LocalInitContainer();
			foreach (LocalEngine engine in m_Engines)
			{
				NewInstance.Engines.Add(engine);
			}
			return NewInstance;
		}
	}
}
