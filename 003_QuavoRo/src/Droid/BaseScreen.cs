/*
 * Base activity shared by the app's screens: it fixes orientation and keyboard behaviour, makes
 * sure the dependency container is ready, styles the action bar from the store theme, and keeps a
 * cart badge in the action bar in step with cart-updated broadcasts. OnCreate builds a
 * CartUpdatedReceiver, OnResume registers it with the local broadcast manager and OnDestroy
 * unregisters it. Each broadcast reaches ProcessMessage, which writes the text into the badge view
 * that OnCreateOptionsMenu created when a subclass set ShowCartIcon. For HomeScreen it also sends
 * the user back through SplashScreen when the store data is at least an hour old.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Support.V4.Content;
using Android.Support.V4.Widget;
using Android.Util;
using Android.Views;
using Android.Widget;
using Calligraphy;
using QuavoRo.Services;

namespace QuavoRo.Droid
{
    public class BaseScreen : Activity
    {
        /// <summary>
        /// Resolved on first use by SessionService and cached, so later reads don't go back to the
        /// container.
        /// </summary>
        private ISessionService _sessionService;
        private bool _showCartIcon;
        private CartIconView _cartIconView;
        private IMenuItem _cartMenuItem;
        private CartUpdatedReceiver _cartUpdatedReceiver;

        public ISessionService SessionService
        {
            get
            {
                if (_sessionService == null)
                {
                    _sessionService = Container.Resolve<ISessionService>();
                }

                return _sessionService;
            }
        }

        /// <summary>
        /// Read in OnCreateOptionsMenu, so a subclass must set it before the options menu is built,
        /// for example in its own OnCreate.
        /// </summary>
        public bool ShowCartIcon
        {
            get
            {
                return _showCartIcon;
            }
            protected set
            {
                _showCartIcon = value;
            }
        }

        /// <summary>
        /// Writes straight to the badge view, which is assigned only when OnCreateOptionsMenu runs
        /// with ShowCartIcon true.
        /// </summary>
        public string CartIconText
        {
            set
            {
                _cartIconView.CartIconText = value;
            }
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            RequestedOrientation = ScreenOrientation.Portrait;
            Window.SetSoftInputMode(SoftInput.AdjustPan);

            // SplashScreen is left out here because it calls Container.Initialize itself in its
            // OnCreate.
            if (!Container.IsInitialized && !GetType().IsAssignableFrom(typeof(SplashScreen)))
            {
                Container.Initialize();
            }

            if (GetType().IsAssignableFrom(typeof(HomeScreen)))
            {
                // Store data 60 or more minutes old triggers a reload: with LastStoreUpdate at
                // 10:00 and now 11:05, 65 minutes have passed, so SplashScreen is started with
                // ClearTop and this activity finishes.
                if (DateTime.Now.Subtract(SessionService.LastStoreUpdate).TotalMinutes >= 60)
                {
                    Intent intent = new Intent(this, typeof(SplashScreen));
                    intent.AddFlags(ActivityFlags.ClearTop);
                    StartActivity(intent);
                    Finish();

                }
            }

            if (!GetType().IsAssignableFrom(typeof(SplashScreen)))
            {
                    
                    // The title TextView belongs to the platform action bar, so it is looked up by
                    // the framework id name; if no such view is found, both the title styling and
                    // the action bar background are skipped.
                    int resourceId = Resources.GetIdentifier("action_bar_title", "id", "android");
                    var actionBarTitle = (TextView)FindViewById(resourceId);

                    if (actionBarTitle != null)
                    {
                        actionBarTitle.SetTextSize(ComplexUnitType.Sp, 16);
                        // Theme colours are held without the leading '#', so one is added before
                        // parsing, e.g. "FF0000" becomes "#FF0000".
                        actionBarTitle.SetTextColor(Color.ParseColor(string.Format("#{0}", SessionService.Store.Theme.HeaderTextColor)));
                        ActionBar.SetBackgroundDrawable(new ColorDrawable(Color.ParseColor(string.Format("#{0}", SessionService.Store.Theme.HeaderBackgroundColor))));
                    }

                    ActionBar.SetDisplayHomeAsUpEnabled(true);
                
            }

            _cartUpdatedReceiver = new CartUpdatedReceiver(this);
    }

        protected override void AttachBaseContext(Context context)
        {
            base.AttachBaseContext(CalligraphyContextWrapper.Wrap(context));
        }

        #region broadcasting

        protected override void OnResume()
        {
            base.OnResume();
            // Registered on each resume and removed in OnDestroy, so badge updates reach the
            // screen while it is alive.
            LocalBroadcastManager.GetInstance(this).RegisterReceiver(_cartUpdatedReceiver, new IntentFilter(DataNotificationService.CartUpdatedNotification));
        }

        protected override void OnDestroy()
        {
            LocalBroadcastManager.GetInstance(this).UnregisterReceiver(_cartUpdatedReceiver);
            base.OnDestroy();
        }

        public void ProcessMessage(Intent intent)
        {
            string text = intent.GetStringExtra(DataNotificationService.CartUpdatedMessage);
            // Broadcasts can arrive before the menu exists or on screens without a cart icon; the
            // text is then dropped.
            if (_cartIconView != null)
            {
                _cartIconView.CartIconText = text;
            }
        }

        internal class CartUpdatedReceiver : BroadcastReceiver
        {
            private BaseScreen _owner;

            public CartUpdatedReceiver(BaseScreen owner)
            {
                _owner = owner;
            }

            public override void OnReceive(Context context, Intent intent)
            {
                _owner.ProcessMessage(intent);
            }
        }

        #endregion

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            if (_showCartIcon)
            {
                _cartIconView = new CartIconView(this);
                _cartIconView.CartIconText = SessionService.LastCartItemCount;
                _cartIconView.Click += (object sender, EventArgs e) =>
                {
                    Intent intent = new Intent(this, typeof(CartScreen));
                    StartActivity(intent);
                };

                // The item has no title; its content is the custom badge view, always shown in the
                // action bar.
                _cartMenuItem = menu.Add(null);
                _cartMenuItem.SetActionView(_cartIconView);
                _cartMenuItem.SetShowAsAction(ShowAsAction.Always);
            }

            return base.OnCreateOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // The up arrow enabled in OnCreate closes the current screen.
            if (item.ItemId == Android.Resource.Id.Home)
            {
                Finish();
                return true;
            }
            return base.OnOptionsItemSelected(item);
        }
    }
}
