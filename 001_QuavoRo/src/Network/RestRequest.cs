using System.Collections.Generic;

namespace QuavoRo.Network
{
    /// <summary>
    /// One call to the web API: the resource path under the base URL, the verb, and the
    /// parameters in the order they were added. GET sends them in the query, POST as a form.
    /// </summary>
    public class RestRequest
    {
        public string Resource { get; private set; }

        public HttpMethod Method { get; private set; }

        public List<KeyValuePair<string, object>> Parameters { get; private set; }

        public RestRequest(string resource, HttpMethod method)
        {
            Resource = resource;
            Method = method;
            Parameters = new List<KeyValuePair<string, object>>();
        }

        public void AddParameter(string name, object value)
        {
            Parameters.Add(new KeyValuePair<string, object>(name, value));
        }
    }
}
