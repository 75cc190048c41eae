// Stand-in for Topten.JsonKit, which no registry here serves: hands on to Newtonsoft.Json.
using Newtonsoft.Json;

namespace Topten.JsonKit
{
	public static class Json
	{
		public static T Parse<T>(string json)
		{
			return JsonConvert.DeserializeObject<T>(json);
		}

		public static string Format(object value)
		{
			return JsonConvert.SerializeObject(value, Formatting.Indented);
		}
	}
}
