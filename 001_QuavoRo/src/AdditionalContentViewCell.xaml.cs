/*
 * Shows one extra content entry for a product as a tappable row whose title label is colored with
 * the current store's theme primary color. The constructor stores the content and product ID, then
 * fills the label from them. A tap resolves a content page through the shared Container, passing
 * both values as constructor parameters, and pushes it onto the navigation stack.
 */
using System;


using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using QuavoRo.Services;

using Unity;
using Unity.Resolution;

using QuavoRo.DTO;

namespace QuavoRo
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AdditionalContentViewCell : StackLayout
	{
		private ISessionService _sessionService;

		ProductAdditionalContentDTO _productAdditionalContent;
		string _productID;

		public AdditionalContentViewCell (ProductAdditionalContentDTO productAdditionalContent, string productID)
		{
			InitializeComponent ();

			// Resolved before InitializeViewControls runs, because that method reads the store
			// theme from this service.
			_sessionService = Container.Resolve<ISessionService>();

			_productAdditionalContent = productAdditionalContent;
			_productID = productID;
            InitializeViewControls();
        }

		public void InitializeViewControls()
        {
			AddtionalTitleLabel.Text = _productAdditionalContent.Title;
            AddtionalTitleLabel.TextColor = Color.FromHex(_sessionService.Store.Theme.PrimaryColor);

        }

		public void OnAdditionalContentTabbed(object sender, EventArgs e)
        {
			// Only the exact string "iOS" picks the first page type; every other platform gets the
			// Droid page.
			if (Device.RuntimePlatform == "iOS")
            {
				// ParameterOverride names must match the page constructor's parameter names, or
				// the override is not applied to those arguments.
				ProductAdditionalContentPage page = Container.Resolve<ProductAdditionalContentPage>(new ParameterOverride("productAdditionalContent", _productAdditionalContent), new ParameterOverride("productID", _productID));
				Navigation.PushAsync(page);
            }
            else
            {
				ProductAdditionalDroidContentPage page = Container.Resolve<ProductAdditionalDroidContentPage>(new ParameterOverride("productAdditionalContent", _productAdditionalContent), new ParameterOverride("productID", _productID));
				Navigation.PushAsync(page);
            }
           
        }
	}
}
