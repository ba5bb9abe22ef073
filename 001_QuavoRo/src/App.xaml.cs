/*
 * Starts the app by taking the session service, the user service and the splash page from the
 * shared Unity container. The push notification string is handed to the splash page by constructor
 * parameter name. On start, it turns on App Center analytics and crash reporting. It also
 * registers a callback that builds a text attachment from whatever session and user state exists
 * when a crash report is prepared.
 */
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using QuavoRo.Services;
using System;
using System.Linq;
using System.Text;
using Unity.Injection;
using Unity.Resolution;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuavoRo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Application
    {
        private ISessionService _sessionService;
        private IUserService _userService;
        public App(string pushNotification)
        {
            InitializeComponent();

            // These flags are set before MainPage is resolved, so pages built after this point can
            // use the flagged controls.
            Device.SetFlags(new string[]
            {
                "IndicatorView_Experimental",
                "Markup_Experimental",
                "SwipeView_Experimental"
            });
            _sessionService = Container.Resolve<ISessionService>();
            _userService = Container.Resolve<IUserService>();
            // The override binds by parameter name, so the SplashPage constructor parameter must
            // keep the name pushNotification for the value to reach it.
            MainPage = Container.Resolve<SplashPage>(new ParameterOverride("pushNotification", new InjectionParameter<string>(pushNotification)));
        }

        protected override void OnStart()
        {
            AppCenter.Start("android=YOUR_APPCENTER_APP_SECRET;", typeof(Analytics), typeof(Crashes));
            // The lambda reads the services when the attachment is built, not when OnStart runs.
            // Each section is added only when its value is present, so an empty session still
            // yields a file with just the crash time.
            Crashes.GetErrorAttachments = (ErrorReport report) =>
            {
                StringBuilder errorMessage = new StringBuilder();

                if (_sessionService.Store != null)
                {
                    errorMessage.Append("StoreID: " + _sessionService.Store.ID + "    StoreName: " + _sessionService.Store.Name + " </br>");
                }
                if (!string.IsNullOrWhiteSpace(_userService.CartToken))
                {
                    errorMessage.Append(string.Format("CartToken: {0}     CartTokenCreatedDate: {1} </br>", _userService.CartToken, _userService.CartTokenCreatedDate));
                }
                if (_userService.Customer != null)
                {
                    errorMessage.Append("CustomerID: " + _userService.Customer.ID + " CustomerEmail: " + _userService.Customer.Email + "</br>");
                }
                if (!string.IsNullOrWhiteSpace(_userService.DeviceToken))
                {
                    errorMessage.Append("DeviceToken: " + _userService.DeviceToken + "</br>");
                }
                // DateTime.UtcNow gives the time in UTC, not local time.
                errorMessage.Append(string.Format("Crashed Time: {0} </br>", DateTime.UtcNow));


                return new[]
               {
                   ErrorAttachmentLog.AttachmentWithText(errorMessage.ToString(), "CrashFile.txt")
               };
            };
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }
    }
}
