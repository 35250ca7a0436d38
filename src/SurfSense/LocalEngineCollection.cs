/*
 * Typed list of LocalEngine over CollectionBase; the indexer casts each stored item back to
 * LocalEngine.
 */
using System;
using System.Collections;

namespace SurfSense
{
	[Serializable]
	public class LocalEngineCollection : CollectionBase
	{
		public LocalEngine this[int index]
		{
			get	{	return (LocalEngine)List[index];	}
			set	{	List[index] = value;	}
		}

		public int Add(LocalEngine engine)
		{
			return List.Add(engine);
		}
	}
}
