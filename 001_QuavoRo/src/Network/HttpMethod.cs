/*
 * Names two HTTP verbs, GET and POST, as an enumeration.
 */
namespace QuavoRo.Network
{
    public enum HttpMethod { GET, POST }
}
