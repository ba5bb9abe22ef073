/*
 * Registers the Android app's objects in the shared Unity container. It adds a PlatformInfo
 * instance with a 15-second socket timeout, then services, helpers, the REST client and dialogs as
 * container-held singletons, keyed by interface or by concrete type. Initialize must run before
 * anything resolves these types from Container.DefaultContainer.
 */
using System;
using QuavoRo;
using QuavoRo.DTO;
using QuavoRo.Helpers;
using QuavoRo.Network;
using QuavoRo.Services;
using QuavoRo.UI.Dialogs;
using Unity;

namespace Magnet.Mobile.Droid
{
    public static class AppContainer
    {
        public static void Initialize()
        {
            var platformInfo = new PlatformInfo();
            platformInfo.SocketTimeout = TimeSpan.FromSeconds(15);
            // Registered as an existing object, so each resolve returns this instance with its
            // timeout already set.
            Container.DefaultContainer.RegisterInstance(platformInfo);

            //Services
            Container.DefaultContainer.RegisterSingleton<IDataService, DataService>();
            Container.DefaultContainer.RegisterSingleton<ISessionService, SessionService>();
            Container.DefaultContainer.RegisterSingleton<IJsonHelper, JsonHelper>();
            Container.DefaultContainer.RegisterSingleton<IRestClient, RestClient>();
            Container.DefaultContainer.RegisterSingleton<IAssetHelper, AssetHelper>();
            Container.DefaultContainer.RegisterSingleton<ISessionService, SessionService>();
            Container.DefaultContainer.RegisterSingleton<IStoreService, StoreService>();
            Container.DefaultContainer.RegisterSingleton<IUserService, UserService>();
            // Registered by concrete type, so consumers resolve ShopService directly rather than
            // through an interface.
            Container.DefaultContainer.RegisterSingleton<ShopService>();
            Container.DefaultContainer.RegisterSingleton<IWaitingDialog, WaitingDialog>();
            Container.DefaultContainer.RegisterSingleton<IMessageDialog, MessageDialog>();

            Container.DefaultContainer.RegisterSingleton<CartService>();
            Container.DefaultContainer.RegisterSingleton<DataNotificationService>();
            // DataNotificationService is registered both under its own type and under
            // INotificationService.
            Container.DefaultContainer.RegisterSingleton<INotificationService, DataNotificationService>();
        }
    }
}
