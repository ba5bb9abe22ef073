/*
 * Lists the outcome states a REST response can report, starting at None.
 */
namespace QuavoRo.Network
{
    public enum RestResponseStatus { None, Completed, Error, TimedOut, Aborted }
}
