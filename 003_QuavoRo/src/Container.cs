/*
 * Builds the app-wide Unity container once. Initialize registers a platform configuration with a
 * 25-second socket timeout, then shared objects for storage, JSON, session, REST and assets, then
 * dialog types made fresh on each resolve, then service singletons. Registration order matters,
 * because each Resolve can only use what is already registered. The static flag turns repeat calls
 * into no-ops.
 */
using System;
using QuavoRo.DTO;
using Unity;
using Unity.Injection;

using QuavoRo.Services;
using QuavoRo.Network;
using QuavoRo.Helpers;
using QuavoRo.UI.Dialogs;

namespace QuavoRo
{
	public static partial class Container
	{
		private static UnityContainer instance { get { return DefaultContainer; } }
		private static bool _initialized;

		/// <summary>
		/// Setting this to false lets a later Initialize call register everything again.
		/// </summary>
		public static bool IsInitialized { get { return _initialized; } set { _initialized = value; } }

		public static UnityContainer Instance { get { return instance; } }

		public static void Initialize()
		{
			if (_initialized)
				return;

			var platformInfo = new PlatformInfo()
			{
				SocketTimeout = TimeSpan.FromSeconds(25),
			};

			instance.RegisterInstance<PlatformInfo>(platformInfo);
			instance.RegisterInstance<IDataService>(new DataService());
			instance.RegisterInstance<Helpers.IJsonHelper>(new JsonHelper());
			instance.RegisterInstance<ISessionService>(new SessionService(instance.Resolve<IDataService>(), instance.Resolve<IJsonHelper>()));
			instance.RegisterInstance<IRestClient>(new RestClient(instance.Resolve<PlatformInfo>(), instance.Resolve<IJsonHelper>()));
            instance.RegisterInstance<IAssetHelper>(new AssetHelper());
            // An empty InjectionConstructor makes Unity use the parameterless constructor, giving
            // a new dialog on each resolve.
            instance.RegisterType<IWaitingDialog, WaitingDialog>(new InjectionConstructor());
            instance.RegisterType<IMessageDialog, MessageDialog>(new InjectionConstructor());
            // Resolving a concrete class constructs it from the registrations above.
            // RegisterInstance then returns that one object on every later resolve.
            instance.RegisterInstance<IUserService>(instance.Resolve<UserService>());
			instance.RegisterInstance<INotificationService>(instance.Resolve<DataNotificationService>());
            instance.RegisterInstance<ShopService>(instance.Resolve<ShopService>());
            instance.RegisterInstance<IStoreService>(instance.Resolve<StoreService>());
            instance.RegisterInstance<SessionService>(instance.Resolve<SessionService>());
            instance.RegisterInstance<CartService>(instance.Resolve<CartService>());

			_initialized = true;
		}
	}
}
