/*
 * A product detail screen that fetches one product by ID, shows its name, brand, SKU, images,
 * review summary and quantity controls, and then adds the selected variant to the cart or requests
 * a stock alert. The constructor hides the main layouts until the product arrives. OnAppearing
 * calls LoadProduct, which only fetches while _product is still null. The fetch callback returns
 * to the main thread, stores the product, and builds the view and stock controls. A tap on the
 * cart button runs stock and quantity checks before AddToCart posts the variant and quantity, and
 * the cart callback updates the cart badge and then switches tab or pops the page.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using QuavoRo.DTO;
using QuavoRo.Helpers;
using QuavoRo.Network;
using QuavoRo.Services;
using QuavoRo.UI;
using QuavoRo.UI.Dialogs;
using Unity.Resolution;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuavoRo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProductDetailPage : ContentPage
    {
        private IMessageDialog _messageDialog;
        private IWaitingDialog _waitingDialog;
        /// <summary>
        /// Option cells that AddToCart walks in order, and every one of them must have a
        /// SelectedOptionValue before the cart request is sent.
        /// </summary>
        private List<ProductOptionViewCell> _productOptionCellList;
        private string _productID;
        /// <summary>
        /// Stays null until a fetch succeeds. LoadProduct uses that null to decide whether to
        /// fetch, so a failed fetch is tried again on the next appearance.
        /// </summary>
        private ProductDTO _product;
        /// <summary>
        /// Starts as an empty list and is replaced by the product's Images in
        /// ProductDetailViewUpdateData. Its Count chooses between real images and the single
        /// placeholder, and between the two height rules in SizeProductImagesListView.
        /// </summary>
        private List<ProductImageDTO> _productImageList;
        private ShopService _shopService;
        private IUserService _userService;
        private ISessionService _sessionService;
        /// <summary>
        /// Remembers which action started the cart request, because HandleAddToCartCompleted reads
        /// it only after the asynchronous response arrives.
        /// </summary>
        private bool _buyNow;
        /// <summary>
        /// OnAddToCartTabbed reads this for the stock check and AddToCart sends its ID, so it must
        /// be set before the cart button is tapped.
        /// </summary>
        private ProductVariantDTO _selectedProductVariant;
        /// <summary>
        /// The amount sent to the cart. It starts at 1, is reset from StockSetting.Default, and is
        /// overwritten by each successful parse of the quantity entry.
        /// </summary>
        private decimal _quantity = 1;
        private decimal _interval = 1;
        private FavouritedProductDTO _favouritedProduct;
        /// <summary>
        /// Holds the first variant's ExternalUrl when that URL is non-blank, and stays empty
        /// otherwise.
        /// </summary>
        private string _externalUrl = "";
        
        public decimal Quantity
        {
            get => _quantity;
            set => _quantity = value;
        }


        public decimal Interval
        {
            get => _interval;
            set => _interval = value;
        }

        public ProductDetailPage(ISessionService sessionService, ShopService shopService, IUserService userService,
            IMessageDialog messageDialog, IWaitingDialog waitingDialog, string productID, FavouritedProductDTO favouritedProduct = null)
        {
            InitializeComponent();
            _sessionService = sessionService;
            _shopService = shopService;
            _userService = userService;
            _messageDialog = messageDialog;
            _waitingDialog = waitingDialog;
            _productID = productID;
            _productImageList = new List<ProductImageDTO>();
            _favouritedProduct = favouritedProduct;
            // Runs inside the constructor, so the product layouts are already hidden and the image
            // template is set before any data arrives.
            ViewLoad();
        }

        public void ViewLoad()
        {
            InitializeScreen();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // OnAppearing runs each time the page becomes visible, for example on returning from
            // the login page, but LoadProduct skips the request once a product is held.
            LoadProduct();
        }

        public void InitializeScreen()
        {
            // Both layouts stay hidden until InitializeViewControls has filled them and sets them
            // visible again.
            ProductMainLayout.IsVisible = false;
            ProductDetailMainLayout.IsVisible = false;
            FavouritedLayout.IsVisible = false;
            ProductImagesListView.ItemTemplate = CreateProductImageTemplate();
        }

        private void InitializeViewControls()
        {
            MainScrollView.Scrolled += MainScrollView_Scrolled;
            HeaderPancakeViewStartGradient.Color = Color.FromHex("000000");
            HeaderPancakeViewEndGradient.Color = Color.FromHex("f2f2f2");
            HeaderPancakeView.Opacity = 0.20;
            // Converts the screen height from pixels to device-independent units and subtracts 50.
            // For example, 2400 px at density 3 gives 800 − 50 = 750.
            MainScrollView.HeightRequest = (DeviceDisplay.MainDisplayInfo.Height / DeviceDisplay.MainDisplayInfo.Density) - 50;

            // ReplaceStringMap swaps the SVG's black fill for white before the image source is
            // loaded.
            FirstBackButtonImage.ReplaceStringMap = new System.Collections.Generic.Dictionary<string, string> { { "000000", "FFFFFF" } };
            FirstBackButtonImage.Source = FFImageLoading.Svg.Forms.SvgImageSource.FromResource(ImageResourcePath.GetImageResourcePath("previous_page_button.svg"));

            // With PositionProportional, x is a fraction of the parent's width while the 48×45
            // size stays absolute. When favourites exist, the share button moves to 0.75 and the
            // favourite button takes 0.9; without them, share takes the 0.9 slot alone.
            if (_sessionService.Store.HasFavoritesFeature)
            {
                AbsoluteLayout.SetLayoutBounds(FirstShareLayout, new Rectangle(0.75, 0, 48, 45));
                AbsoluteLayout.SetLayoutFlags(FirstShareLayout, AbsoluteLayoutFlags.PositionProportional);
                MainAbsoluteLayout.Children.Add(FirstShareLayout);

                AbsoluteLayout.SetLayoutBounds(FavouritedLayout, new Rectangle(0.9, 0, 48, 45));
                AbsoluteLayout.SetLayoutFlags(FavouritedLayout, AbsoluteLayoutFlags.PositionProportional);
                MainAbsoluteLayout.Children.Add(FavouritedLayout);
                FavouritedLayout.IsVisible = true;
            }
            else
            {
                AbsoluteLayout.SetLayoutBounds(FirstShareLayout, new Rectangle(0.9, 0, 48, 45));
                AbsoluteLayout.SetLayoutFlags(FirstShareLayout, AbsoluteLayoutFlags.PositionProportional);
                MainAbsoluteLayout.Children.Add(FirstShareLayout);

                FavouritedLayout.IsVisible = false;
            }

            FavouritedImage.Source = FFImageLoading.Svg.Forms.SvgImageSource.FromResource(ImageResourcePath.GetImageResourcePath("favourited.svg"));
            // The selected heart is tinted with the store's primary colour, and the plain heart is
            // the one shown at first.
            FavouritedImageSelected.ReplaceStringMap = new System.Collections.Generic.Dictionary<string, string> { { "000000", _sessionService.Store.Theme.PrimaryColor } };
            FavouritedImageSelected.Source = FFImageLoading.Svg.Forms.SvgImageSource.FromResource(ImageResourcePath.GetImageResourcePath("favourited_selected.svg"));
            FavouritedImage.IsVisible = true;
            FavouritedImageSelected.IsVisible = false;

            AddToCartFrame.BackgroundColor = Color.FromHex(_sessionService.Store.Theme.PrimaryColor);
            AddToCartLabel.Text = Lang.Get(LangKey.ADD_TO_CART_ACTION);

            // Must run before the image check below, because it replaces _productImageList with
            // the product's Images.
            ProductDetailViewUpdateData(_product);

            LoadOptions();

            LoadProductDescription();

            LoadAdditionalContents();

            LoadProductReviews();

            ProductMainLayout.IsVisible = true;
            ProductDetailMainLayout.IsVisible = true;

            // With no product images, a single DefaultImage with the bundled placeholder is bound
            // instead, so the list never renders empty.
            if (_productImageList.Count > 0)
            {
                ProductImagesListView.ItemsSource = _productImageList;
            }
            else
            {
                ProductImagesListView.ItemsSource = new List<DefaultImage>()
                {
                    new DefaultImage()
                    {
                        LargeUrl = ImageSource.FromResource(ImageResourcePath.GetImageResourcePath("default_image_icon.png"))
                    }
                };
            }

            // Width is often still 0 before the first layout pass, so sizing is tried now and
            // again on every later size change of the main layout.
            SizeProductImagesListView();
            ProductDetailMainLayout.SizeChanged += (s, e) => SizeProductImagesListView();
        }

        /// <summary>
        /// Height follows the store's aspect ratio for real images and is half the width for the
        /// placeholder. For example, width 360 with ratio 1.25 gives 450, and with no images it
        /// gives 180. A width of 0 or less returns without changing anything.
        /// </summary>
        private void SizeProductImagesListView()
        {
            var width = ProductDetailMainLayout.Width;
            if (width <= 0)
            {
                return;
            }

            ProductImagesListView.WidthRequest = width;
            ProductImagesListView.HeightRequest = _productImageList.Count > 0
                ? width * (double)_sessionService.Store.Settings.ImageAspectRatio
                : width / 2;
        }

        /// <summary>
        /// Resets Quantity and Interval from the product's stock settings and writes the default
        /// into the entry. Piece and any unlisted stock type show the default after
        /// Convert.ToInt32, while kg and None show it unconverted. Invariant culture keeps a dot as
        /// the decimal mark.
        /// </summary>
        public void InitializeStockTypeControls()
        {
            Quantity = Convert.ToDecimal(_product.StockSetting.Default, CultureInfo.InvariantCulture);
            Interval = Convert.ToDecimal(_product.StockSetting.Interval, CultureInfo.InvariantCulture);

            switch (_product.StockSetting.StockType)
            {
                case StockType.Piece:
                    QuantityEntry.Text = Convert.ToInt32(_product.StockSetting.Default).ToString(CultureInfo.InvariantCulture);
                    break;
                case StockType.kg:
                    QuantityEntry.Text = _product.StockSetting.Default.ToString(CultureInfo.InvariantCulture);
                    break;
                case StockType.None:
                    QuantityEntry.Text = _product.StockSetting.Default.ToString(CultureInfo.InvariantCulture);
                    break;
                default:
                    QuantityEntry.Text = Convert.ToInt32(_product.StockSetting.Default).ToString(CultureInfo.InvariantCulture);
                    break;
            }

            // The entry is only ever made read-only here and is never set back to editable.
            if (!_product.StockSetting.AllowManuelEntry)
            {
                QuantityEntry.IsReadOnly = true;
            }
        }

        void MainScrollView_Scrolled(object sender, ScrolledEventArgs e)
        {
        }

        /// <summary>
        /// An out-of-stock variant with stock tracking turns the button into a stock-alert request
        /// for a logged-in user, or opens LoginPage with isFromCart false when there is no session
        /// token. Otherwise IsValidQuantityEntryValue runs first and writes _quantity, and the
        /// &amp;&amp; skips IsValidStockLimit when parsing fails.
        /// </summary>
        public void OnAddToCartTabbed(object sender, EventArgs e)
        {
            if (_selectedProductVariant.StockEnabled && _selectedProductVariant.StockQuantity <= 0)
            {
                if (!string.IsNullOrWhiteSpace(_userService.SessionToken))
                {
                    _shopService.StockAlert(_sessionService.Store.ID, _selectedProductVariant.ID, HandleStockAlertCompleted);
                }
                else
                {
                    var loginPage = Container.Resolve<LoginPage>(new ParameterOverride("isFromCart", false));
                    Navigation.PushAsync(loginPage);
                }
            }
            else
            {
                if (IsValidQuantityEntryValue() && IsValidStockLimit())
                {
                    AddToCart(false);
                }
            }
        }

        /// <summary>
        /// Runs on the main thread. On success it shows the server's message. Any failure,
        /// including a transport failure where Data may be null, goes to ShowErrorMessage.
        /// </summary>
        private void HandleStockAlertCompleted(RestResponse<BaseResponse> response)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                if (response.ResponseStatus == RestResponseStatus.Completed &&
                    response.Data != null &&
                    response.Data.ErrorCode == 0)
                {
                    _messageDialog.Show(Lang.Get(LangKey.INFORMATION), response.Data.Message, Lang.Get(LangKey.OK));
                }
                else
                {
                    _shopService.ShowErrorMessage(response.Data);
                }
            });
        }

        private void LoadProduct()
        {
            if (_product == null)
            {
                // The waiting dialog is closed in HandleGetProductCompleted on both success and
                // failure.
                _waitingDialog.Show(this, Lang.Get(LangKey.LOADING_PROCESS));
                _shopService.GetProduct(_sessionService.Store.ID, _productID, HandleGetProductCompleted);
            }
        }

        /// <summary>
        /// The first option cell without a selection stops the request with a warning that names
        /// that option, and no waiting dialog is shown on that path.
        /// </summary>
        private void AddToCart(bool buyNow)
        {
            foreach (var variant in _productOptionCellList)
            {
                if (variant.SelectedOptionValue == null)
                {
                    _messageDialog.Show(Lang.Get(LangKey.WARNING), string.Format(Lang.Get(LangKey.SELECT_OPTION_FORMAT), variant.OptionName), Lang.Get(LangKey.OK), () =>
                    {
                        // nothing to do
                    });
                    return;
                }
            }

            var customFieldValues = new List<CartCustomFieldValueDTO>();

            if (_product.CustomFields != null)
            {
                // Adds one entry per custom field, each with its ID and a null Value.
                for (int j = 0; j < _product.CustomFields.Count; j++)
                {
                    var field = _product.CustomFields[j];
                    string value = null;
                    customFieldValues.Add(new CartCustomFieldValueDTO()
                    {
                        ID = field.ID,
                        Value = value,
                    });
                }
            }

            // Stored before the request because the completion handler decides between the cart
            // tab and popping the page from this flag.
            _buyNow = buyNow;
            _waitingDialog.Show(this, Lang.Get(LangKey.PROCESSING));
            // Sends the _quantity from the last successful parse or default reset, not a fresh
            // read of the entry text.
            _shopService.AddToCart(_sessionService.Store.ID, StoreType.Ecommerce, _selectedProductVariant.ID, _quantity, customFieldValues, HandleAddToCartCompleted);
        }

        private void HandleGetProductCompleted(RestResponse<BaseResponse<ProductDTO>> response)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // Hidden before the status check so the dialog closes whatever the outcome.
                _waitingDialog.Hide();
                if (response.ResponseStatus == RestResponseStatus.Completed &&
                    response.Data != null &&
                    response.Data.ErrorCode == 0)
                {
                    _product = response.Data.Data;
                    // Both steps read _product, so the assignment above must come first.
                    // InitializeViewControls also fills the image list used for sizing.
                    InitializeViewControls();
                    InitializeStockTypeControls();
                }
                else
                {
                    _shopService.ShowErrorMessage(response.Data);
                }
            });
        }

        /// <summary>
        /// On success the cart badge shows the returned item count and the cart token is saved.
        /// Buy-now then selects the tab at index 2, and a normal add pops back. On failure the
        /// badge text is set to null before the error is shown. The task from
        /// InvokeOnMainThreadAsync is not awaited.
        /// </summary>
        private void HandleAddToCartCompleted(RestResponse<CartResponse> response)
        {
            Device.InvokeOnMainThreadAsync(() =>
            {
                _waitingDialog.Hide();
                if (response.ResponseStatus == RestResponseStatus.Completed &&
                    response.Data != null && response.Data.ErrorCode == 0)
                {
                    var cartService = Container.Resolve<CartService>();
                    cartService.UpdateCartText(response.Data.CartItemCount.ToString());
                    _userService.CartToken = response.Data.CartToken;
                    if (_buyNow)
                    {
                        MainTabbedPage.Instance.CurrentPage = MainTabbedPage.Instance.Children[2];
                    }
                    else
                    {
                        Navigation.PopAsync();
                    }
                }
                else
                {
                    var cartService = Container.Resolve<CartService>();
                    cartService.UpdateCartText(null);
                    _shopService.ShowErrorMessage(response.Data);
                }
            });
        }

        public void ProductDetailViewUpdateData(ProductDTO product)
        {
            _product = product;
            // Replaces the list built in the constructor, so later image checks see the product's
            // own images.
            _productImageList = _product.Images;



            // Reads Brand.Name directly. The brand is shown in upper case only when the name is
            // non-blank and the store setting ShowBrand is on.
            if (!string.IsNullOrWhiteSpace(_product.Brand.Name) && _sessionService.Store.Settings.ShowBrand)
            {
                BrandNameLabel.IsVisible = true;
                BrandNameLabel.Text = _product.Brand.Name.ToUpper();
            }
            else
            {
                BrandNameLabel.IsVisible = false;
            }

            ProductNameLabel.Text = _product.Name;

            // First() throws on an empty collection, so the product needs at least one variant.
            // That first variant supplies both the SKU and the share URL.
            var productSku = _product.Variants.First().Sku;
            if (!string.IsNullOrWhiteSpace(productSku))
            {
                ProductSkuLabel.IsVisible = true;
                ProductSkuLabel.Text = productSku;
            }
            else
            {
                ProductSkuLabel.IsVisible = false;
            }

            // The share button appears only when the first variant has an external URL, and that
            // URL is kept in _externalUrl.
            if (!string.IsNullOrWhiteSpace(_product.Variants.First().ExternalUrl))
            {
                FirstShareLayout.IsVisible = true;
                FirstShareButtonImage.ReplaceStringMap = new System.Collections.Generic.Dictionary<string, string> { { "000000", "FFFFFF" } };
                FirstShareButtonImage.Source = FFImageLoading.Svg.Forms.SvgImageSource.FromResource(ImageResourcePath.GetImageResourcePath("share_icon.svg"));
                _externalUrl = _product.Variants.First().ExternalUrl;
            }
            else
            {
                FirstShareLayout.IsVisible = false;
            }

            if (_product.ReviewSummary != null && _product.ReviewSummary.Count > 0)
            {
                // With reviews and a positive average, a rating control is inserted at the front
                // of RatingLayout and the label reads, for example, "  4.7 - 12 " followed by the
                // localized reviews word for an average of 4.67. A zero or null average hides the
                // review section just as zero reviews does.
                if (_product.ReviewSummary.AverageRating != null && _product.ReviewSummary.AverageRating > 0)
                {
                    RatingLayout.Children.Insert(0, new RatingControl((double)_product.ReviewSummary.AverageRating));
                    ReviewSummaryLabel.Text = @"  " + _product.ReviewSummary.AverageRating.Value.ToString("0.0") + @" - " + _product.ReviewSummary.Count + " " + Lang.Get(LangKey.REVIEWS);
                }
                else
                {
                    ProductReviewLayout.IsVisible = false;
                    ReviewSummaryLabel.IsVisible = false;
                }
            }
            else
            {
                ProductReviewLayout.IsVisible = false;
                ReviewSummaryLabel.IsVisible = false;
            }

            // Pressing return in the entry parses the text into _quantity and, only if that
            // succeeds, checks it against the stock limit.
            QuantityEntry.Completed += (object sender, EventArgs e) =>
            {
                if (IsValidQuantityEntryValue())
                {
                    IsValidStockLimit();
                }
            };
        }

        /// <summary>
        /// Blank text restores the stock defaults and counts as valid. Other text must first pass
        /// decimal.TryParse in the current culture. On failure a warning is shown, false is
        /// returned, and _quantity keeps its previous value.
        /// </summary>
        public bool IsValidQuantityEntryValue()
        {
            if (!string.IsNullOrWhiteSpace(QuantityEntry.Text))
            {
                decimal quantity;

                // The comma text is first checked with the current culture, then converted in the
                // invariant culture after turning commas into dots. For example, "1,5" becomes
                // 1.5. Text that would then hold more than one dot keeps the current-culture value.
                if (QuantityEntry.Text.Contains(","))
                {
                    if (decimal.TryParse(QuantityEntry.Text, out quantity))
                    {
                        var normalized = QuantityEntry.Text.Replace(",",".");
                        // For example, "1.234,5" becomes "1.234.5", which holds two dots, so the
                        // current-culture result from TryParse is kept.
                        _quantity = normalized.Count(c => c == '.') > 1 ? quantity : Convert.ToDecimal(normalized,CultureInfo.InvariantCulture);
                        return true;
                    }

                    _messageDialog.Show(Lang.Get(LangKey.WARNING), Lang.Get(LangKey.ERROR_INVALID_NUMBER), Lang.Get(LangKey.OK));
                    return false;
                }
                else
                {
                    if (decimal.TryParse(QuantityEntry.Text, out quantity))
                    {
                        // The stored value comes from a second, invariant-culture conversion of
                        // the raw text, not from the TryParse result, so "2.5" is stored as 2.5.
                        _quantity = Convert.ToDecimal(QuantityEntry.Text, CultureInfo.InvariantCulture);
                        return true;
                    }

                    _messageDialog.Show(Lang.Get(LangKey.WARNING), Lang.Get(LangKey.ERROR_INVALID_NUMBER), Lang.Get(LangKey.OK));
                    return false;
                }
            }
            else
            {
                // Refills both Quantity and the entry text from StockSetting.Default, so a later
                // AddToCart sends the default amount.
                InitializeStockTypeControls();
                return true;
            }
        }
    }
}
