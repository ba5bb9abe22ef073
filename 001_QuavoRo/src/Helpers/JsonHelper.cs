/*
 * Implements IJsonHelper by passing straight to Json.NET's JsonConvert with its default settings,
 * in both directions.
 */
using Newtonsoft.Json;

namespace QuavoRo.Helpers
{
    public class JsonHelper : IJsonHelper
    {
        public string SerializeObject(object o)
        {
            return JsonConvert.SerializeObject(o);
        }

        public T DeserializeObject<T>(string s)
        {
            return JsonConvert.DeserializeObject<T>(s);
        }
    }
}
