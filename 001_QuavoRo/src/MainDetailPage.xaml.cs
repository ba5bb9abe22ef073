/*
 * Hosts the side menu and detail area, sending menu choices to other pages through
 * MessagingCenter. Picking a menu item makes sure the detail is a MainTabbedPage and shows its
 * first tab. It then sends the item's category as "categories" when it has children, or "products"
 * otherwise. An "infoMasterPage" message from a BaseSlidingScreen closes the menu and passes on
 * "infoHomePage".
 */
using System.Transactions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Unity;
using Xamarin.Essentials;

using FFImageLoading.Forms;

using QuavoRo.Services;

using QuavoRo.UI.Dialogs;

using QuavoRo.DTO;
using System;
using FFImageLoading;

namespace QuavoRo
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MainDetailPage : MasterDetailPage
	{
		private ISessionService _sessionService;
		private IWaitingDialog _waitingDialog;

		/// <summary>
		/// Resolves the session service on first read and reuses it afterwards.
		/// </summary>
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

		public static bool IsPresentMasterPage { get; set; }

		public MainDetailPage(string pushNotification = null)
		{
			InitializeComponent();

			this.masterPage.ListView.ItemSelected += ListView_ItemSelected;
			this.Detail = new MainTabbedPage(pushNotification);

			SubsicribeInfoPage();
		}

		public MainDetailPage(Page detailPage)
		{
			InitializeComponent();

			// Unlike the other constructor, the detail here is a NavigationPage, so the first menu
			// selection replaces it with a new tabbed page.
			this.Detail = new NavigationPage(detailPage);
			this.masterPage.ListView.ItemSelected += ListView_ItemSelected;

			SubsicribeInfoPage();
		}

		void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
		{
			MasterPageItem item = e.SelectedItem as MasterPageItem;
			if (item != null)
			{
				MainTabbedPage tabbedPage = this.Detail as MainTabbedPage;
				if (tabbedPage == null)
				{
					tabbedPage = new MainTabbedPage();
					this.Detail = tabbedPage;
				}
				// Switches to the first tab before the category is sent.
				tabbedPage.CurrentPage = tabbedPage.Children[0];
				SendCategory(item.Category);

				// Clearing the selection lets the same item raise ItemSelected again when it is
				// picked a second time.
				this.masterPage.ListView.SelectedItem = null;
				IsPresented = false;
			}
		}

		public void SendCategory(CategoryDTO category)
		{
			if (category.HasChild)
			{
				MessagingCenter.Send(this, "categories", category);
			}
			else
			{
				MessagingCenter.Send(this, "products", category);
			}
		}

		public void SubsicribeInfoPage()
		{
			// Only messages whose sender is a BaseSlidingScreen reach this handler.
			MessagingCenter.Subscribe<BaseSlidingScreen>(this, "infoMasterPage", (load)=>
			{
				IsPresented = false;
				MessagingCenter.Send(this, "infoHomePage");
			});
		}
	}
}
