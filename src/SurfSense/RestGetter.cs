using System.Configuration;
using System.IO;
using System.Net;
using System.Xml.Serialization;

namespace SurfSense
{
	/// <summary>
	/// Gets a locale's engine parameters from the web service named by the RestParamsUrl app
	/// setting. Any failure throws; the callers fall back to the cache.
	/// </summary>
	internal class RestGetter
	{
		public LocalInitContainer GetRestParams(string locale)
		{
			using (WebClient client = new WebClient())
			using (Stream stream = client.OpenRead(ConfigurationManager.AppSettings["RestParamsUrl"] + locale))
			{
				XmlSerializer xmlSerializer = new XmlSerializer(typeof(LocalInitContainer));
				return (LocalInitContainer)xmlSerializer.Deserialize(stream);
			}
		}
	}
}
