/*
 * Shows one store product on an Android screen and turns the shopper's choices into an add-to-cart
 * request. OnCreate restores the product from the saved bundle or reads its ID from the intent.
 * ViewDidLoad then fetches the product through the shop service when none was restored, and
 * InitializeViewControls builds a stack of child views for details, options, custom fields and
 * related lists. Each ProductOptionView reports a chosen in-stock value back through
 * UpdateProductOptionViews, which narrows the next option's values to the variants that still fit,
 * and UpdateSelectedProductVariant resolves the variant sent to the cart. AddToCart validates
 * options and custom fields before calling the service, and its completion handler opens the cart
 * after a buy-now and closes this screen on success.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using QuavoRo.DTO;
using QuavoRo.Helpers;
using QuavoRo.Network;
using QuavoRo.Services;
using QuavoRo.UI;
using QuavoRo.UI.Dialogs;

namespace QuavoRo.Droid
{
    /// <summary>
    /// Class ProductDetailScreen.
    /// </summary>
    /// <seealso cref="QuavoRo.Droid.BaseScreen" />
    [Activity]
    public class ProductDetailScreen : BaseScreen
    {
        /// <summary>
        /// The waiting dialog
        /// </summary>
        private IWaitingDialog _waitingDialog;
        
        /// <summary>
        /// The message dialog
        /// </summary>
        private IMessageDialog _messageDialog;

        /// <summary>
        /// The json helper
        /// </summary>
        private IJsonHelper _jsonHelper;

        /// <summary>
        /// The quantity
        /// </summary>
        private int _quantity;
        /// <summary>
        /// Gets or sets the quantity.
        /// </summary>
        /// <value>The quantity.</value>
        public int Quantity
        {
            // Read and written as a plain field. OnCreate may restore it from the bundle,
            // InitializeViewControls resets it to 1, and AddToCart sends it as the quantity for
            // the selected variant.
            get { return _quantity; }
            set { _quantity = value; }
        }

        /// <summary>
        /// The shop service
        /// </summary>
        private ShopService _shopService;
        /// <summary>
        /// The user service
        /// </summary>
        private IUserService _userService;

        /// <summary>
        /// The add to cart button
        /// </summary>
        private Button _addToCartButton;
        /// <summary>
        /// The buy now button
        /// </summary>
        private Button _buyNowButton;
        /// <summary>
        /// The main linear layout
        /// </summary>
        private LinearLayout _mainLinearLayout;
        /// <summary>
        /// The footer linear layout
        /// </summary>
        private LinearLayout _footerLinearLayout;

        /// <summary>
        /// The product detail view
        /// </summary>
        private ProductDetailView _productDetailView;
        /// <summary>
        /// The product option view list
        /// </summary>
        private List<ProductOptionView> _productOptionViewList;
        /// <summary>
        /// The product custom field view list
        /// </summary>
        private List<View> _productCustomFieldViewList;

        /// <summary>
        /// The product identifier
        /// </summary>
        private string _productID;
        /// <summary>
        /// The product name
        /// </summary>
        private string _productName;
        /// <summary>
        /// The product
        /// </summary>
        private ProductDTO _product;

        /// <summary>
        /// The buy now
        /// </summary>
        private bool _buyNow;
        /// <summary>
        /// The selected product variant
        /// </summary>
        private ProductVariantDTO _selectedProductVariant;
        
        /// <summary>
        /// Performans extra initialization on activity creation.
        /// </summary>
        /// <param name="bundle">Bundle</param>
        protected override void OnCreate(Bundle bundle)
        {
            ShowCartIcon = true;

            base.OnCreate(bundle);

            // Services are resolved before the bundle is read, because restoring the product needs
            // _jsonHelper to deserialize the saved JSON.
            this._waitingDialog = Container.Resolve<IWaitingDialog>();
            this._messageDialog = Container.Resolve<IMessageDialog>();
            this._shopService = Container.Resolve<ShopService>();
            this._userService = Container.Resolve<IUserService>();
            this._jsonHelper = Container.Resolve<IJsonHelper>();
            // A non-null bundle means the activity is being recreated, and the saved product JSON
            // lets LoadProduct rebuild the screen without fetching again. A missing quantity key
            // falls back to 1.
            if (bundle != null)
            {
                this._productID = bundle.GetString("productID");
                this._productName = bundle.GetString("productName");
                this._product = this._jsonHelper.DeserializeObject<ProductDTO>(bundle.GetString("productDetail"));
                this._quantity = bundle.GetInt("quantity", 1);
            }
            else
            {
                // On first launch only the ID and name come from the intent extras. _product stays
                // null, so LoadProduct fetches it.
                this._productID = this.Intent.GetStringExtra("productID");
                this._productName = this.Intent.GetStringExtra("productName");
            }

            // The layout must be set before ViewDidLoad, since InitializeScreen looks up its views
            // with FindViewById.
            SetContentView(Resource.Layout.product_detail_screen);
            
            this.ViewDidLoad();
        }

        /// <summary>
        /// Executed when the activity state need to be saved.
        /// </summary>
        /// <param name="outState">Out state.</param>
        protected override void OnSaveInstanceState(Bundle outState)
        {
            // Saves what OnCreate reads back. The product is written as JSON only once it has
            // loaded, so recreation during the fetch leads to a fresh fetch.
            outState.PutString("productID", this._productID);
            outState.PutString("productName", this._productName);
            if (this._product != null)
            {
                outState.PutString("productDetail", this._jsonHelper.SerializeObject(this._product));
            }
            outState.PutInt("quantity", this._quantity);
            base.OnSaveInstanceState(outState);
        }

        /// <summary>
        /// Raises the activity result event.
        /// </summary>
        /// <param name="requestCode">Request code.</param>
        /// <param name="resultCode">Result code.</param>
        /// <param name="data">Data.</param>
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            // Routes a picked file to the file custom-field view whose requestCode matches.
            // Results that are not Ok or carry no data are ignored, and only FileCustomFieldView
            // entries are checked.
            foreach (var fileCustomFieldView in this._productCustomFieldViewList.Where(x => x is FileCustomFieldView).Select(x => (FileCustomFieldView)x).ToList())
            {
                if (requestCode == fileCustomFieldView.requestCode && resultCode == Result.Ok && data != null)
                {
                    var uri = data.Data;
                    fileCustomFieldView.SetCustomFieldValue(uri);
                }
            }
        }

        /// <summary>
        /// Initialize activity.
        /// </summary>
        public void ViewDidLoad()
        {
            // Order matters: InitializeScreen finds the main layout, buttons and footer that
            // LoadProduct and InitializeViewControls later fill and show.
            this.InitializeScreen();
            this.LoadProduct();
        }

        /// <summary>
        /// Initializes the screen.
        /// </summary>
        private void InitializeScreen()
        {
            this.Title = Lang.Get(LangKey.PRODUCT_DETAIL);

            this._mainLinearLayout = FindViewById<LinearLayout>(Resource.Id.ProductDetailScreenMainLinearLayout);
            // The main content and footer stay hidden until InitializeViewControls has built the
            // product views, so the cart buttons cannot be pressed before a product exists.
            this._mainLinearLayout.Visibility = ViewStates.Gone;

            this._addToCartButton = FindViewById<Button>(Resource.Id.ProductDetailScreenAddToCartButton);
            this._addToCartButton.Text = Lang.Get(LangKey.ADD_TO_CART_ACTION).ToUpper();

            this._buyNowButton = FindViewById<Button>(Resource.Id.ProductDetailScreenBuyNowButton);
            // The buy-now button takes the store theme's primary colour; the add-to-cart button
            // keeps its layout styling.
            this._buyNowButton.SetBackgroundColor(ColorHelper.ConvertToColor(this.SessionService.Store.Theme.PrimaryColor));
            this._buyNowButton.Text = Lang.Get(LangKey.BUY_NOW_ACTION).ToUpper();

            this._footerLinearLayout = FindViewById<LinearLayout>(Resource.Id.ProductDetailScreenFooterLinearLayout);
            this._footerLinearLayout.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// Load product on screen.
        /// </summary>
        private void LoadProduct()
        {
            // A product restored from the saved bundle is shown at once. Otherwise a waiting
            // dialog covers the network fetch, and HandleGetProductCompleted builds the views.
            if (this._product == null)
            {
                this._waitingDialog.Show(this, Lang.Get(LangKey.LOADING_PROCESS));
                this._shopService.GetProduct(this.SessionService.Store.ID, this._productID, this.HandleGetProductCompleted);
            }
            else
            {
                this.InitializeViewControls(true);
            }
        }

        /// <summary>
        /// Nav to product description screen.
        /// </summary>
        public void ShowProductDescription()
        {
            var intent = new Intent(this, typeof(ProductDescriptionScreen));
            // Only the description text is passed, not the product object.
            intent.PutExtra("description", this._product.Description);
            this.StartActivity(intent);
        }

        /// <summary>
        /// Nav to product additional content screen.
        /// </summary>
        /// <param name="additionalContent">Additional content.</param>
        public void ShowProductAdditionalContent(ProductAdditionalContentDTO additionalContent)
        {
            var intent = new Intent(this, typeof(ProductAdditionalContentScreen));
            intent.PutExtra("productID", this._product.ID);
            // The additional content travels as JSON text alongside the product ID.
            intent.PutExtra("additionalContent", this._jsonHelper.SerializeObject(additionalContent));
            this.StartActivity(intent);
        }

        /// <summary>
        /// Nav to product review screen.
        /// </summary>
        public void ShowProductReviews()
        {
            var intent = new Intent(this, typeof(ProductReviewScreen));
            intent.PutExtra("productID", this._product.ID);
            this.StartActivity(intent);
        }

        /// <summary>
        /// Add to cart.
        /// </summary>
        /// <param name="buyNow">Buy now.</param>
        private void AddToCart(bool buyNow)
        {
            // First check: every option spinner needs a chosen value. The first one missing shows
            // a warning and stops the add, and closing the dialog scrolls to that spinner if it is
            // off screen.
            foreach (var productOptionView in this._productOptionViewList)
            {
                if (productOptionView.SelectedOptionValue == null)
                {
                    this._messageDialog.Show(this, Lang.Get(LangKey.WARNING), string.Format(Lang.Get(LangKey.SELECT_OPTION_FORMAT), productOptionView.OptionName), Lang.Get(LangKey.OK), () =>
                    {
                        // GetLocalVisibleRect returns false when the view is not visible within
                        // its parent. The scroll then moves by the gap between the view's bottom
                        // and the layout's hit-rect bottom; for example, a view bottom of 1500 and
                        // a hit-rect bottom of 900 scroll to y 600.
                        Rect scrollBounds = new Rect();
                        this._mainLinearLayout.GetHitRect(scrollBounds);
                        if (!productOptionView.GetLocalVisibleRect(scrollBounds))
                        {
                            this._mainLinearLayout.ScrollTo(0, productOptionView.Bottom - scrollBounds.Bottom);
                        }
                    });
                    return;
                }
            }

            var cartCustomFieldValueList = new List<CartCustomFieldValueDTO>();
            if (this._product.CustomFields != null)
            {
                // Custom fields and _productCustomFieldViewList are walked by the same index,
                // which relies on InitializeViewControls adding one view per field in the same
                // order.
                for (int i = 0; i < this._product.CustomFields.Count; i++)
                {
                    var customField = this._product.CustomFields[i];
                    var productCustomFieldView = this._productCustomFieldViewList[i];
                    string value = null;
                    // Each view is cast back to its own type to read its value; a field type not
                    // listed here leaves value null.
                    switch (customField.CustomFieldType)
                    {
                        case CustomFieldType.SingleLineText:
                        case CustomFieldType.Numeric:
                            value = ((SingleLineTextCustomFieldView)productCustomFieldView).CustomFieldValue;
                            break;

                        case CustomFieldType.MultiLineText:
                            value = ((MultiLineTextCustomFieldView)productCustomFieldView).CustomFieldValue;
                            break;

                        case CustomFieldType.Dropdown:
                            value = ((DropdownCustomFieldView)productCustomFieldView).CustomFieldValue;
                            break;

                        case CustomFieldType.File:
                            value = ((FileCustomFieldView)productCustomFieldView).CustomFieldValue;
                            break;
                    }
                    // A required field that is empty stops the add. An optional empty field
                    // skips the RegEx check below.
                    if (customField.IsRequired && string.IsNullOrEmpty(value))
                    {
                        this._messageDialog.Show(this, Lang.Get(LangKey.WARNING), string.Format(Lang.Get(LangKey.CUSTOM_FIELD_REQUIRED_FORMAT), customField.Title), Lang.Get(LangKey.OK), () =>
                        {
                            Rect scrollBounds = new Rect();
                            this._mainLinearLayout.GetHitRect(scrollBounds);
                            if (!productCustomFieldView.GetLocalVisibleRect(scrollBounds))
                            {
                                this._mainLinearLayout.ScrollTo(0, productCustomFieldView.Bottom - scrollBounds.Bottom);
                            }
                        });
                        return;
                    }
                    // The pattern check runs only when both the value and the pattern are
                    // non-empty. Regex.IsMatch succeeds on a match anywhere in the text unless the
                    // pattern is anchored, so pattern \d+ accepts the value ab1.
                    if (!string.IsNullOrEmpty(value) && !string.IsNullOrEmpty(customField.RegEx) && !Regex.IsMatch(value, customField.RegEx))
                    {
                        this._messageDialog.Show(this, Lang.Get(LangKey.WARNING), string.Format(Lang.Get(LangKey.CUSTOM_FIELD_NOT_VALID_FORMAT), customField.Title), Lang.Get(LangKey.OK), () =>
                        {
                            Rect scrollBounds = new Rect();
                            this._mainLinearLayout.GetHitRect(scrollBounds);
                            if (!productCustomFieldView.GetLocalVisibleRect(scrollBounds))
                            {
                                this._mainLinearLayout.ScrollTo(0, productCustomFieldView.Bottom - scrollBounds.Bottom);
                            }
                        });
                        return;
                    }

                    // An optional field left empty is still sent, with a null or empty value.
                    cartCustomFieldValueList.Add(new CartCustomFieldValueDTO { ID = customField.ID, Value = value });
                }
            }

            // Remembered for HandleAddToCartCompleted, which opens the cart only when this is
            // true.
            this._buyNow = buyNow;
            this._waitingDialog.Show(this, Lang.Get(LangKey.PROCESSING));
            // Sends the resolved variant's ID, not the product ID. The option check above has
            // already made sure that every option spinner holds a value.
            this._shopService.AddToCart(this.SessionService.Store.ID, StoreType.NetSuite, this._selectedProductVariant.ID, this._quantity, cartCustomFieldValueList, this.HandleAddToCartCompleted);
        }

        /// <summary>
        ///  Initialize view controls.
        /// </summary>
        /// <param name="fromBundle">From bundle.</param>
        private void InitializeViewControls(bool fromBundle)
        {
            // Child views below are appended in display order: details, description, additional
            // contents, reviews, options, custom fields, then the product lists.
            this._mainLinearLayout = FindViewById<LinearLayout>(Resource.Id.ProductDetailScreenMainLinearLayout);

            // Quantity starts at 1 each time the controls are built, including after a restore.
            this._quantity = 1;

            this._productDetailView = new ProductDetailView(this);
            this._productDetailView.Screen = this;
            this._productDetailView.UpdateData(this._product);
            this._mainLinearLayout.AddView(this._productDetailView);

            // The description row is added only when there is description text.
            if (!string.IsNullOrEmpty(this._product.Description))
            {
                var productDescriptionView = new ProductDescriptionView(this);
                productDescriptionView.Screen = this;
                this._mainLinearLayout.AddView(productDescriptionView);
            }

            if (this._product.AdditionalContents != null)
            {
                foreach (var additionalContent in this._product.AdditionalContents)
                {
                    var productAdditionalContentView = new ProductAdditionalContentView(this);
                    productAdditionalContentView.Screen = this;
                    productAdditionalContentView.UpdateData(additionalContent);
                    this._mainLinearLayout.AddView(productAdditionalContentView);
                }
            }

            // The review row appears only when the review summary has at least one entry.
            if (this._product.ReviewSummary != null && this._product.ReviewSummary.Count > 0)
            {
                var productReviewView = new ProductReviewView(this);
                productReviewView.Screen = this;
                this._mainLinearLayout.AddView(productReviewView);
            }

            // Each option view joins the list before the first one is filled, because
            // UpdateProductOptionViews indexes _productOptionViewList. The first spinner gets
            // every value found in the variants, and later spinners show only their option name
            // until the option before them is chosen.
            this._productOptionViewList = new List<ProductOptionView>();
            for (int i = 0; i < this._product.Options.Count; i++)
            {
                var option = this._product.Options[i];

                var productOptionView = new ProductOptionView(this);
                productOptionView.Screen = this;
                this._productOptionViewList.Add(productOptionView);
                this._mainLinearLayout.AddView(productOptionView);
                if (i == 0)
                {
                    this.UpdateProductOptionViews(option.Name, false);
                }
                else
                {
                    productOptionView.UpdateData(option.Name, null);
                }
            }
            // With nothing chosen yet, this resolves to the first variant unless some variant
            // lists no options, which matches trivially. The detail view therefore shows a variant
            // at once.
            this.UpdateSelectedProductVariant();

            // Builds one view per custom field in field order, and File views also record their
            // field index. AddToCart relies on this order when it pairs fields with views.
            this._productCustomFieldViewList = new List<View>();
            if (this._product.CustomFields != null)
            {
                for (int i = 0; i < this._product.CustomFields.Count; i++)
                {
                    var customField = this._product.CustomFields[i];

                    switch (customField.CustomFieldType)
                    {
                        case CustomFieldType.SingleLineText:
                        case CustomFieldType.Numeric:
                            var singleLineTextCustomFieldView = new SingleLineTextCustomFieldView(this);
                            singleLineTextCustomFieldView.Screen = this;
                            singleLineTextCustomFieldView.UpdateData(customField);
                            this._productCustomFieldViewList.Add(singleLineTextCustomFieldView);
                            this._mainLinearLayout.AddView(singleLineTextCustomFieldView);
                            break;

                        case CustomFieldType.MultiLineText:
                            var multiLineTextCustomFieldView = new MultiLineTextCustomFieldView(this);
                            multiLineTextCustomFieldView.Screen = this;
                            multiLineTextCustomFieldView.UpdateData(customField);
                            this._productCustomFieldViewList.Add(multiLineTextCustomFieldView);
                            this._mainLinearLayout.AddView(multiLineTextCustomFieldView);
                            break;

                        case CustomFieldType.Dropdown:
                            var dropdownCustomFieldView = new DropdownCustomFieldView(this);
                            dropdownCustomFieldView.Screen = this;
                            dropdownCustomFieldView.UpdateData(customField);
                            this._productCustomFieldViewList.Add(dropdownCustomFieldView);
                            this._mainLinearLayout.AddView(dropdownCustomFieldView);
                            break;

                        case CustomFieldType.File:
                            var fileCustomFieldView = new FileCustomFieldView(this);
                            fileCustomFieldView.Screen = this;
                            fileCustomFieldView.UpdateData(customField);
                            fileCustomFieldView.index = i;
                            this._productCustomFieldViewList.Add(fileCustomFieldView);
                            this._mainLinearLayout.AddView(fileCustomFieldView);
                            break;
                    }
                }
            }

            // The related, up-sell and cross-sell lists each appear only when non-empty, under
            // their own heading.
            if (this._product.RelatedProducts != null && this._product.RelatedProducts.Count > 0)
            {
                var productListView = new ProductListView(this);
                productListView.Screen = this;
                productListView.UpdateData(Lang.Get(LangKey.RELATED_PRODUCTS), this._product.RelatedProducts);
                this._mainLinearLayout.AddView(productListView);
            }

            if (this._product.UpSellProducts != null && this._product.UpSellProducts.Count > 0)
            {
                var productListView = new ProductListView(this);
                productListView.Screen = this;
                productListView.UpdateData(Lang.Get(LangKey.UPSELL_PRODUCTS), this._product.UpSellProducts);
                this._mainLinearLayout.AddView(productListView);
            }

            if (this._product.CrossSellProducts != null && this._product.CrossSellProducts.Count > 0)
            {
                var productListView = new ProductListView(this);
                productListView.Screen = this;
                productListView.UpdateData(Lang.Get(LangKey.CROSSSELL_PRODUCTS), this._product.CrossSellProducts);
                this._mainLinearLayout.AddView(productListView);
            }

            // Both buttons share AddToCart; the flag decides whether a successful add opens the
            // cart.
            this._addToCartButton.Click += (sender, e) =>
            {
                this.AddToCart(false);
            };

            this._buyNowButton.Click += (sender, e) =>
            {
                this.AddToCart(true);
            };

            this._mainLinearLayout.Visibility = ViewStates.Visible;

            // The footer buttons are hidden when every variant tracks stock and has none left. For
            // example, two tracked variants with quantities 0 and 0 hide it, while either one
            // untracked or holding 3 shows it. An empty variant list also hides it, because All is
            // true over no items.
            if (this._product.Variants.All(x => x.StockEnabled && x.StockQuantity == 0))
            {
                this._footerLinearLayout.Visibility = ViewStates.Gone;
            }
            else
            {
                this._footerLinearLayout.Visibility = ViewStates.Visible;
            }
        }

        /// <summary>
        /// Updates the product option views.
        /// </summary>
        /// <param name="optionName">Option name.</param>
        /// <param name="isSelected">If set to <c>true</c> is selected.</param>
        public void UpdateProductOptionViews(string optionName, bool isSelected)
        {
            // Finds the position of the option that changed; an unknown name falls back to 0.
            var index = 0;
            for (int i = 0; i < this._product.Options.Count; i++)
            {
                if (this._product.Options[i].Name == optionName)
                {
                    index = i;
                    break;
                }
            }
            // A choice on the last option has no later spinner to refill, so only the variant is
            // resolved.
            if (isSelected && index + 1 == this._product.Options.Count)
            {
                this.UpdateSelectedProductVariant();
                return;
            }

            // Each later spinner's choice is cleared, because the values it offered depended on
            // the earlier choices.
            for (int i = index + 1; i < this._productOptionViewList.Count; i++)
            {
                this._productOptionViewList[i].SelectedOptionValue = null;
            }

            // Collects choices up to and including the changed option. When isSelected is false
            // the map stays empty and every variant counts, which is how the first spinner gets
            // filled.
            var selectedOptions = new Dictionary<string, string>();
            if (isSelected)
            {
                for (int i = 0; i < index + 1; i++)
                {
                    var productOptionView = this._productOptionViewList[i];
                    if (productOptionView.SelectedOptionValue != null)
                    {
                        selectedOptions.Add(productOptionView.OptionName, productOptionView.SelectedOptionValue);
                    }
                }
            }

            // Gathers the distinct values of the target option (the next one after a selection,
            // otherwise this one) from variants that carry every chosen pair. Example: with
            // options Size and Color and variants S/Red tracked with stock 0, S/Blue with stock 5
            // and M/Red untracked, picking Size S gives Color items Red marked out of stock and
            // Blue in stock.
            var items = new List<ProductOptionViewItemDTO>();
            foreach (var productVariant in this._product.Variants)
            {
                bool toBeAdded = true;
                if (selectedOptions.Count > 0)
                {
                    foreach (var selectedOption in selectedOptions)
                    {
                        if (productVariant.Options.Where(pvo => pvo.OptionName == selectedOption.Key && pvo.OptionValue == selectedOption.Value).Count() == 0)
                        {
                            toBeAdded = false;
                            break;
                        }
                    }
                }

                if (toBeAdded)
                {
                    foreach (var productVariantOption in productVariant.Options)
                    {
                        // Values are deduplicated by name. InStock is true when some variant that
                        // matches all chosen pairs and this value is either untracked or has stock
                        // above zero.
                        if (productVariantOption.OptionName == this._product.Options[isSelected ? index + 1 : index].Name && items.Count(x => x.ValueName == productVariantOption.OptionValue) == 0)
                        {
                            items.Add(new ProductOptionViewItemDTO
                            {
                                ValueName = productVariantOption.OptionValue,
                                InStock = this._product.Variants.Any(x => selectedOptions.All(so => x.Options.Any(o => o.OptionName == so.Key && o.OptionValue == so.Value)) && x.Options.Any(o => o.OptionName == productVariantOption.OptionName && o.OptionValue == productVariantOption.OptionValue) && (!x.StockEnabled || (x.StockEnabled && x.StockQuantity > 0)))
                            });
                        }
                    }
                }
            }

            // Refills the target spinner, and ProductOptionView.UpdateData resets it to its header
            // entry.
            this._productOptionViewList[(isSelected ? index + 1 : index)].UpdateData(this._product.Options[isSelected ? index + 1 : index].Name, items);
        }

        /// <summary>
        /// Updates the selected product variant.
        /// </summary>
        public void UpdateSelectedProductVariant()
        {
            // Builds the map of chosen option values; views left on their header entry add
            // nothing.
            var selectedOptions = new Dictionary<string, string>();
            for (var i = 0; i < this._product.Options.Count; i++)
            {
                var productOptionView = this._productOptionViewList[i];
                if (productOptionView.SelectedOptionValue != null)
                {
                    selectedOptions.Add(productOptionView.OptionName, productOptionView.SelectedOptionValue);
                }
            }

            // The first variant is the default and stays selected when no variant matches, as
            // happens while some options are still unchosen.
            this._selectedProductVariant = this._product.Variants[0];
            if (this._product.Options.Count <= 0)
            {
                this._productDetailView.UpdateSelectedProductVariant(this._selectedProductVariant);
                return;
            }

            // A variant matches when each of its own option pairs equals a chosen value; chosen
            // options it does not list are not checked. When several variants match, the last one
            // in the list wins.
            foreach (var productVariant in this._product.Variants)
            {
                var productVariantOptions = productVariant.Options.Select(pvo => new { Key = pvo.OptionName, Value = pvo.OptionValue }).ToDictionary(x => x.Key, x => x.Value);
                bool isMatch = true;
                foreach (var individualOption in productVariantOptions)
                {
                    string value;
                    if (!selectedOptions.TryGetValue(individualOption.Key, out value))
                    {
                        isMatch = false;
                        break;
                    }

                    if (individualOption.Value != value)
                    {
                        isMatch = false;
                        break;
                    }
                }

                if (isMatch)
                {
                    this._selectedProductVariant = productVariant;
                }
            }

            // The detail view is updated every time, even when the result is the default variant.
            this._productDetailView.UpdateSelectedProductVariant(this._selectedProductVariant);
        }

        /// <summary>
        /// Handles the Get Product Completed event.
        /// </summary>
        /// <param name="response">Response.</param>
        private void HandleGetProductCompleted(RestResponse<BaseResponse<ProductDTO>> response)
        {
            // Dialog and view changes go through RunOnUiThread because the service invokes this
            // callback on a thread of its own choosing.
            this.RunOnUiThread(() =>
            {
                this._waitingDialog.Hide();
                // Success needs a completed transport status, a body and error code 0. Anything
                // else goes to the shop service's error message together with whatever body
                // arrived.
                if (response.ResponseStatus == RestResponseStatus.Completed && response.Data != null && response.Data.ErrorCode == 0)
                {
                    this._product = response.Data.Data;
                    // The fetched product is kept in _product so that OnSaveInstanceState can
                    // store it.
                    this.InitializeViewControls(false);
                }
                else
                {
                    this._shopService.ShowErrorMessage(this, response.Data);
                }
            });
        }

        /// <summary>
        /// Handles the Add To Cart Completed event.
        /// </summary>
        /// <param name="response">Response.</param>
        private void HandleAddToCartCompleted(RestResponse<CartResponse> response)
        {
            this.RunOnUiThread(() =>
            {
                this._waitingDialog.Hide();
                if (response.ResponseStatus == RestResponseStatus.Completed && response.Data != null && response.Data.ErrorCode == 0)
                {
                    var cartService = Container.Resolve<CartService>();
                    // The cart count from the response updates the cart label text, and the
                    // returned cart token is stored on the user service.
                    cartService.UpdateCartText(response.Data.CartItemCount.ToString());

                    this._userService.CartToken = response.Data.CartToken;

                    // Buy-now opens the cart first; after any successful add, this screen closes
                    // either way.
                    if (this._buyNow)
                    {
                        var intent = new Intent(this, typeof(CartScreen));
                        this.StartActivity(intent);
                    }

                    this.Finish();
                }
                else
                {
                    this._shopService.ShowErrorMessage(this, response.Data);
                }
            });
        }
    }
}
