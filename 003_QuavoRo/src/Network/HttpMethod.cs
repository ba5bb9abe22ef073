/*
 * The two request verbs the network layer distinguishes.
 */
namespace QuavoRo.Network
{
    public enum HttpMethod
    {
        GET, POST
    }
}
