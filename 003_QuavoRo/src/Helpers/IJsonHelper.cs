/*
 * Contract for JSON serialization. The city/town screen uses it to put its result into an intent
 * extra.
 */
using Newtonsoft.Json;

namespace QuavoRo.Helpers
{
    public interface IJsonHelper
    {
        string SerializeObject(object o);

        T DeserializeObject<T>(string s);
    }
}
