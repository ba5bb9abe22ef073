/*
 * Builds the app's root tab page with four navigation stacks (home, categories, cart, more), each
 * resolved from the container and colored from the store theme held by the session service. The
 * cart tab carries a badge seeded from the last known cart item count. On each tab switch the new
 * stack is popped to its root and the IActiveAware flag moves from the previous tab's page to the
 * current one. The constructor also publishes the instance through a static property.
 */
using System;
using System.Globalization;
using Plugin.Badge.Abstractions;
using QuavoRo.Behaviors;
using QuavoRo.Services;
using QuavoRo.UI;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.Xaml;
using TabbedPage = Xamarin.Forms.TabbedPage;

namespace QuavoRo
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MainTabbedPage : TabbedPage
	{
		/// <summary>
		/// Tab that was current at the previous switch, so its page can be marked inactive at the
		/// next one; null until the first switch.
		/// </summary>
		Page _lastActivePage;
		/// <summary>
		/// Set in the constructor, so it holds the most recently built page and is null before any
		/// is built.
		/// </summary>
		static MainTabbedPage _instance;
		public static MainTabbedPage Instance { get { return MainTabbedPage._instance; } }

		IUserService _userService;
		/// <summary>
		/// Resolved from the container on first access and cached; the session service below
		/// follows the same pattern.
		/// </summary>
		public IUserService UserService { get { if (_userService == null) _userService = Container.Resolve<IUserService>(); return _userService; } }

		ISessionService _sessionService;
		public ISessionService SessionService { get { if (_sessionService == null) _sessionService = Container.Resolve<ISessionService>(); return _sessionService; } }

		public MainTabbedPage(string pushNotification = null)
		{
			InitializeComponent();

			// Set right after InitializeComponent and before any child page is resolved.
			MainTabbedPage._instance = this;

			// Android only: moves the tabs to the bottom and turns off swiping between them, so
			// tabs change only by tapping.
			this.On<Xamarin.Forms.PlatformConfiguration.Android>().SetToolbarPlacement(ToolbarPlacement.Bottom);

			On<Xamarin.Forms.PlatformConfiguration.Android>().SetIsSwipePagingEnabled(false);
			// Unity parameter overrides supply the constructor arguments that matter only for the
			// root instance, such as isTabbedRoot = true and the optional push notification
			// payload.
			NavigationPage home = new NavigationPage(Container.Resolve<HomePage>(new Unity.Resolution.ParameterOverride("isTabbedRoot",true),
				new Unity.Resolution.ParameterOverride("pushNotification", new Unity.Injection.InjectionParameter<string>(pushNotification))))
			{
				IconImageSource = "home_page.png",
				Title = Lang.Get(LangKey.TABBED_HOME_PAGE),
				BarBackgroundColor = Color.FromHex(this.SessionService.Store.Theme.HeaderBackgroundColor),
				BarTextColor = Color.FromHex(this.SessionService.Store.Theme.HeaderTextColor)
			};

			Children.Add(home);

			NavigationPage categories = new NavigationPage(Container.Resolve<CategoriesPage>(
				new Unity.Resolution.ParameterOverride("parentCategoryID", new Unity.Injection.InjectionParameter<String>(null)),
				new Unity.Resolution.ParameterOverride("parentCategoryName", new Unity.Injection.InjectionParameter<String>(null)),
				new Unity.Resolution.ParameterOverride("isTabbedRoot", true),
				new Unity.Resolution.ParameterOverride("isFromLeftMenu", false)))
			{
				IconImageSource = "category.png",
				Title = Lang.Get(LangKey.CATEGORIES),
				BarBackgroundColor = Color.FromHex(this.SessionService.Store.Theme.HeaderBackgroundColor),
				BarTextColor = Color.FromHex(this.SessionService.Store.Theme.HeaderTextColor)
			};

			Children.Add(categories);

			var cart = new NavigationPage(Container.Resolve<CartPage>(new Unity.Resolution.ParameterOverride("isTabbedRoot", true)));
			var tabbedItem = cart.CurrentPage;
			// Binds the badge to Count and BadgeColor on the cart page's binding context, so later
			// cart changes can update it; the code below sets the initial state.
			tabbedItem.SetBinding(TabBadge.BadgeTextProperty, new Binding("Count"));
			tabbedItem.SetBinding(TabBadge.BadgeColorProperty, new Binding("BadgeColor"));

			// Short-circuit order keeps ToDecimal from running on a blank count. A missing cart
			// token, a blank count or "0" clears the badge; "3" shows "3" in red. The count must
			// parse with the invariant culture.
			if (String.IsNullOrWhiteSpace(this.UserService.CartToken) == true || String.IsNullOrWhiteSpace(this.SessionService.LastCartItemCount) == true || System.Convert.ToDecimal(this.SessionService.LastCartItemCount, CultureInfo.InvariantCulture) == decimal.Zero)
			{
				TabBadge.SetBadgeColor(tabbedItem, Color.FromHex(this.SessionService.Store.Theme.HeaderBackgroundColor));
				TabBadge.SetBadgeText(tabbedItem, null);
			}
			else
			{
				TabBadge.SetBadgeText(tabbedItem, this.SessionService.LastCartItemCount);
				TabBadge.SetBadgeColor(tabbedItem, Color.FromHex("#ff0000"));
			}

			cart.IconImageSource = "cart.png";
			cart.Title = Lang.Get(LangKey.MY_CART);
			cart.BarBackgroundColor = Color.FromHex(this.SessionService.Store.Theme.HeaderBackgroundColor);
			cart.BarTextColor = Color.FromHex(this.SessionService.Store.Theme.HeaderTextColor);
			this.Children.Add(cart);

			NavigationPage more = new NavigationPage(Container.Resolve<MorePage>())
			{
				IconImageSource = "more.png",
				Title = Lang.Get(LangKey.MORE),
				BarBackgroundColor = Color.FromHex(this.SessionService.Store.Theme.HeaderBackgroundColor),
				BarTextColor = Color.FromHex(this.SessionService.Store.Theme.HeaderTextColor)
			};
			Children.Add(more);

			// Subscribed after all four tabs are added.
			this.CurrentPageChanged += MainTabbedPage_CurrentPageChanged;

			BarBackgroundColor = Color.FromHex(this.SessionService.Store.Theme.MenuBackgroundColor);
			SelectedTabColor = Color.FromHex(this.SessionService.Store.Theme.MenuTextColor);
			UnselectedTabColor = Color.FromHex(this.SessionService.Store.Theme.UnSelectedTabColor);
		}

		/// <summary>
		/// Works on the wrapper level and one level down: a tab page that is IActiveAware is
		/// flagged directly, otherwise the current page of its NavigationPage is checked.
		/// </summary>
		void MainTabbedPage_CurrentPageChanged(object sender, EventArgs e)
		{
			((NavigationPage)CurrentPage).PopToRootAsync();

			TabbedPage tabs = (TabbedPage)sender;
			if (_lastActivePage != null)
			{
				if (_lastActivePage is IActiveAware lastActiveAware)
					lastActiveAware.IsActive = false;
				else
				{
					NavigationPage lastActiveNavigation = _lastActivePage as NavigationPage;
					if (lastActiveNavigation != null)
						if (lastActiveNavigation.CurrentPage is IActiveAware)
							((IActiveAware)lastActiveNavigation.CurrentPage).IsActive = false;
				}
			}

			if (tabs.CurrentPage is IActiveAware)
				((IActiveAware)tabs.CurrentPage).IsActive = true;
			else
			{
				NavigationPage currentNavigation = tabs.CurrentPage as NavigationPage;
				if (currentNavigation != null)
					if (currentNavigation.CurrentPage is IActiveAware)
						((IActiveAware)currentNavigation.CurrentPage).IsActive = true;
			}

			// Saved last, after the old page is deactivated, so the next switch deactivates this
			// tab.
			_lastActivePage = tabs.CurrentPage;
		}
	}
}
