/*
 * Declares one parameterless method with no result, named for sending a token to the server.
 */
namespace QuavoRo.Services
{
    public interface IPushNotificationSubscribeService
    {
        void SendTokenToServer();
    }
}
