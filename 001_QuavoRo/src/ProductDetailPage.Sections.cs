/*
 * Handles the product detail page's quantity, optional sections, option selection and favourites.
 * Each option cell is created in LoadOptions. Each selection goes through
 * UpdateProductOptionViews, which clears the later cells, keeps the variants that match the
 * choices so far and fills the next cell's values and stock flags. A choice in the last option
 * resolves the variant through UpdateSelectedProductVariant and swaps the image gallery.
 * UpdateSelectedProductVariantDetails then shows the variant's price, SKU, share link, tax note,
 * discount, favourite icon and cart label. The methods share _product, _productOptionCellList,
 * _selectedProductVariant, _productImageList and _externalUrl, and LoadOptions must run before any
 * variant lookup.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Plugin.Share;
using Plugin.Share.Abstractions;
using QuavoRo.DTO;
using QuavoRo.Helpers;
using QuavoRo.Network;
using QuavoRo.Services;
using QuavoRo.UI;
using QuavoRo.UI.Dialogs;
using Unity.Resolution;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuavoRo
{
    public partial class ProductDetailPage : ContentPage
    {
        /// <summary>
        /// Runs three checks in order and stops at the first failure, showing one dialog and
        /// returning false: a fractional piece count, then above Max, then below Min. Example:
        /// Piece with Quantity 2.5 gives 2.5 % 1 = 0.5, so the integer error is shown. kg with Min
        /// 0.5 and Quantity 0.25 gives the minimum-amount message with "0.5" and the kg unit.
        /// </summary>
        public bool IsValidStockLimit()
        {
            // A non-zero remainder modulo 1 means the quantity has a fractional part. Only Piece
            // stock is held to whole numbers; kg and gram quantities may be fractional.
            if (Quantity % Convert.ToDecimal(1, CultureInfo.InvariantCulture) != 0 && _product.StockSetting.StockType == StockType.Piece)
            {
                _messageDialog.Show(Lang.Get(LangKey.WARNING), Lang.Get(LangKey.ERROR_INTEGER_NUMBER), Lang.Get(LangKey.OK), () => { });
                return false;
            }
            if (Quantity > _product.StockSetting.Max)
            {
                if (_product.StockSetting.StockType == StockType.Piece)
                {
                    // For pieces the limit is converted to an integer before formatting, so the
                    // message shows a whole number.
                    _messageDialog.Show(Lang.Get(LangKey.WARNING), string.Format(Lang.Get(LangKey.PRODUCT_MAX_QUANTITY_LIMIT), Convert.ToInt32(_product.StockSetting.Max)), Lang.Get(LangKey.OK));
                }
                else if (_product.StockSetting.StockType == StockType.kg)
                {
                    _messageDialog.Show(Lang.Get(LangKey.WARNING), string.Format(Lang.Get(LangKey.PRODUCT_MAX_AMOUNT_LIMIT), Convert.ToDecimal(_product.StockSetting.Max, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture), Lang.Get(LangKey.KG)), Lang.Get(LangKey.OK));
                }
                else //Gram
                {
                    // Any stock type that is neither Piece nor kg reaches this branch and is
                    // labelled in grams.
                    _messageDialog.Show(Lang.Get(LangKey.WARNING), string.Format(Lang.Get(LangKey.PRODUCT_MAX_AMOUNT_LIMIT), Convert.ToDecimal(_product.StockSetting.Max, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture), Lang.Get(LangKey.GRAM)), Lang.Get(LangKey.OK));
                }
                return false;
            }
            if (Quantity < _product.StockSetting.Min)
            {
                if (_product.StockSetting.StockType == StockType.Piece)
                {
                    _messageDialog.Show(Lang.Get(LangKey.WARNING), string.Format(Lang.Get(LangKey.PRODUCT_MIN_QUANTITY_LIMIT), Convert.ToInt32(_product.StockSetting.Min)), Lang.Get(LangKey.OK));
                }
                else if (_product.StockSetting.StockType == StockType.kg)
                {
                    _messageDialog.Show(Lang.Get(LangKey.WARNING), string.Format(Lang.Get(LangKey.PRODUCT_MIN_AMOUNT_LIMIT), Convert.ToDecimal(_product.StockSetting.Min, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture), Lang.Get(LangKey.KG)), Lang.Get(LangKey.OK));
                }
                else // Gram
                {
                    _messageDialog.Show(Lang.Get(LangKey.WARNING), string.Format(Lang.Get(LangKey.PRODUCT_MIN_AMOUNT_LIMIT), Convert.ToDecimal(_product.StockSetting.Min, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture), Lang.Get(LangKey.GRAM)), Lang.Get(LangKey.OK));
                }
                return false;
            }
            return true;
        }

        public void OnFirstBackButtonTapped(Object sender, EventArgs e)
        {
            Navigation.PopAsync();
        }

        public void OnMinusImageTapped(Object sender, EventArgs e)
        {
            // The step is taken only if the result stays at or above Min, otherwise the tap does
            // nothing. Example: Min 1, Interval 1, Quantity 1 gives 0 < 1, so nothing changes.
            if (Quantity - _product.StockSetting.Interval >= _product.StockSetting.Min)
            {
                Quantity -= _product.StockSetting.Interval;
                // The entry text is written here to mirror the new Quantity. Pieces are shown
                // without decimals, and weights use invariant formatting so the separator is
                // always a dot.
                if (_product.StockSetting.StockType == StockType.Piece)
                {
                    QuantityEntry.Text = Convert.ToInt32(Quantity).ToString(CultureInfo.InvariantCulture);
                }
                else
                {
                    QuantityEntry.Text = Quantity.ToString(CultureInfo.InvariantCulture);
                }
            }
        }

        public void OnPlusImageTapped(Object sender, EventArgs e)
        {
            // Mirrors the minus handler against Max. Example: Max 5, Interval 2, Quantity 4 gives
            // 6 > 5, so the value stays at 4 rather than being clamped to 5.
            if (Quantity + _product.StockSetting.Interval <= _product.StockSetting.Max)
            {
                Quantity += _product.StockSetting.Interval;
                if (_product.StockSetting.StockType == StockType.Piece)
                {
                    QuantityEntry.Text = Convert.ToInt32(Quantity).ToString(CultureInfo.InvariantCulture);
                }
                else
                {
                    QuantityEntry.Text = Quantity.ToString(CultureInfo.InvariantCulture);
                }
            }
        }

        public void LoadProductDescription()
        {
            // The section appears only when the description has non-whitespace text. The label
            // holds a localized heading, not the description; the full text opens through
            // OnTapProductDescription.
            if (!string.IsNullOrWhiteSpace(_product.Description))
            {
                ProductDescriptionLayout.IsVisible = true;
                ProductDescriptionLabel.Text = Lang.Get(LangKey.PRODUCT_INFORMATION);
                ProductDescriptionLabel.TextColor = Color.FromHex(_sessionService.Store.Theme.PrimaryColor);
            }
            else
            {
                ProductDescriptionLayout.IsVisible = false;

            }
        }

        public void OnTapProductDescription(Object sender, EventArgs e)
        {
            // Unity's ParameterOverride matches by constructor parameter name, so
            // "productDescription" must match the page's constructor.
            ProductDescriptionPage page = Container.Resolve<ProductDescriptionPage>(new ParameterOverride("productDescription", _product.Description));
            Navigation.PushAsync(page);
        }

        public void LoadAdditionalContents()
        {
            // Only null hides the section. An empty list leaves the layout visible with no
            // children, and cells are appended to whatever the layout already holds.
            if (_product.AdditionalContents != null)
            {
                ProductAdditionalContentLayout.IsVisible = true;
                foreach (var item in _product.AdditionalContents)
                {
                    ProductAdditionalContentLayout.Children.Add(new AdditionalContentViewCell(item, _product.ID));
                }
            }
            else
            {
                ProductAdditionalContentLayout.IsVisible = false;
            }
        }

        public void LoadProductReviews()
        {
            // Reviews appear only when a summary exists and has at least one entry.
            if (_product.ReviewSummary != null && _product.ReviewSummary.Count > 0)
            {
                ProductReviewsLayout.IsVisible = true;
                ProductReviewsLabel.Text = Lang.Get(LangKey.PRODUCT_REVIEWS);
                ProductReviewsLabel.TextColor = Color.FromHex(_sessionService.Store.Theme.PrimaryColor);
            }
            else
            {
                ProductReviewsLayout.IsVisible = false;
            }
        }

        public void OnTapProductReviews(Object sender, EventArgs e)
        {
            ProductReviewsPage page = Container.Resolve<ProductReviewsPage>(new ParameterOverride("reviewSummary", _product.ReviewSummary));
            Navigation.PushAsync(page);
        }

        public void LoadOptions()
        {
            // Cells are added in the same order as _product.Options, so cell i always belongs to
            // option i. UpdateProductOptionViews and UpdateSelectedProductVariant both depend on
            // this.
            _productOptionCellList = new List<ProductOptionViewCell>();
            // With zero options the loop below does nothing, and the variant lookup falls back to
            // the first or favourited variant.
            if (_product.Options.Count > 0)
            {
                OptitonTitle.IsVisible = true;
            }
            for (var i = 0; i < _product.Options.Count; i++)
            {
                var item = _product.Options[i];

                var productOption = new ProductOptionViewCell();
                productOption.Screen = this;
                _productOptionCellList.Add(productOption);

                ProductOptionLayout.Children.Add(productOption);

                // Only the first cell gets values at load, computed with no selection, so it lists
                // every value of option 0 found across all variants. The later cells get their
                // name and no values until earlier options are chosen.
                if (i == 0)
                {
                    UpdateProductOptionViews(item.Name, false);
                }
                else
                {
                    productOption.UpdateData(item.Name, null);
                }
            }

            UpdateSelectedProductVariant();
        }

        public void UpdateProductOptionViews(string optionName, bool isSelected)
        {
            // If no option has this name, index stays 0 and the first option is treated as the
            // changed one.
            var index = 0;
            for (var i = 0; i < _product.Options.Count; i++)
            {
                if (_product.Options[i].Name == optionName)
                {
                    index = i;
                    break;
                }
            }

            // Choosing a value in the last option leaves no next cell to fill. The chain ends here
            // by resolving the variant and rebuilding the gallery.
            if (isSelected && index + 1 == _product.Options.Count)
            {
                UpdateSelectedProductVariant();

                if (_selectedProductVariant.Images.Count > 0)
                {
                    // The variant's own images are preferred, copied into new ProductImageDTO
                    // items; the product's images are used when the variant has none.
                    _productImageList = _selectedProductVariant.Images.Select(x =>
                    {
                        return new ProductImageDTO
                        {
                            LargeUrl = x.LargeUrl,
                            SmallUrl = x.SmallUrl,
                            Url = x.Url
                        };
                    }).ToList();
                }
                else
                {
                    _productImageList = _product.Images.Select(x =>
                    {
                        return new ProductImageDTO
                        {
                            LargeUrl = x.LargeUrl,
                            SmallUrl = x.SmallUrl,
                            Url = x.Url
                        };
                    }).ToList();
                }

                if (_productImageList.Count > 0)
                {
                    ProductImagesListView.ItemsSource = _productImageList;
                    ProductImagesListView.WidthRequest = ProductDetailMainLayout.Width;
                    // The height follows the store's aspect ratio. Example: width 400 and ratio
                    // 0.75 give a height of 300.
                    ProductImagesListView.HeightRequest = ProductDetailMainLayout.Width * (double)_sessionService.Store.Settings.ImageAspectRatio;
                }
                else
                {
                    // With no images, a single placeholder from an embedded resource is shown at
                    // half the width (400 gives 200). _productImageList stays empty, so tapping
                    // the gallery opens nothing.
                    var defaultImgList = new List<DefaultImage>
                    {
                        new DefaultImage
                        {
                            LargeUrl = ImageSource.FromResource(ImageResourcePath.GetImageResourcePath("default_image_icon.png"))
                        }
                    };
                    ProductImagesListView.ItemsSource = defaultImgList;
                    ProductImagesListView.WidthRequest = ProductDetailMainLayout.Width;
                    ProductImagesListView.HeightRequest = ProductDetailMainLayout.Width / 2.0;
                }

                return;
            }

            // The cells after the changed one lose their selection because their available values
            // depended on the earlier choices.
            for (var i = index + 1; i < _productOptionCellList.Count; i++)
            {
                _productOptionCellList[i].SelectedOptionValue = null;
            }

            var selectedOptions = new Dictionary<string, string>();

            // On the initial load (isSelected false) no pairs are collected, so every variant
            // passes the filter, and the cell filled is index itself rather than index + 1.
            if (isSelected)
            {
                for (var i = 0; i < index + 1; i++)
                {
                    var item = _productOptionCellList[i];
                    if (item.SelectedOptionValue != null) //is selected
                    {
                        // Two cells sharing an OptionName would make Dictionary.Add throw here.
                        selectedOptions.Add(item.OptionName, item.SelectedOptionValue);
                    }
                }
            }

            var optionValues = new List<ProductOptionViewCell.ProductOptionCellItemDTO>();
            // A variant is kept only if it contains every selected name/value pair. Example: with
            // Color=Red selected, variants (Red,S), (Red,M) and (Blue,L) leave the first two, so a
            // Size cell gets S and M.
            foreach (var variant in _product.Variants)
            {
                bool isValid = true;
                if (selectedOptions.Count > 0)
                {
                    foreach (var selectedOption in selectedOptions)
                    {
                        if (variant.Options.Where(pvo => pvo.OptionName == selectedOption.Key && pvo.OptionValue == selectedOption.Value).Count() == 0)
                        {
                            isValid = false;
                            break;
                        }
                    }
                }

                if (isValid)
                {
                    foreach (var productVariantOption in variant.Options)
                    {
                        if (productVariantOption.OptionName == (_product.Options[isSelected ? index + 1 : index].Name))
                        {
                            // Values are de-duplicated by name, so a value shared by several
                            // variants appears once.
                            if (optionValues.Where(x => x.ValueName == productVariantOption.OptionValue).Count() == 0)
                            {
                                // InStock is true if a variant with every selected pair and this
                                // value under this option has stock, or does not track stock.
                                optionValues.Add(new ProductOptionViewCell.ProductOptionCellItemDTO
                                {
                                    ValueName = productVariantOption.OptionValue,
                                    InStock = _product.Variants.Any(x => selectedOptions.All(so => x.Options.Any(o => o.OptionName == so.Key && o.OptionValue == so.Value)) && x.Options.Any(o => o.OptionName == productVariantOption.OptionName && o.OptionValue == productVariantOption.OptionValue) &&
                                    ((x.StockEnabled && x.StockQuantity > 0) || (!x.StockEnabled)))
                                });
                            }
                        }
                    }
                }
            }
            // The target cell is index + 1 after a selection and index on the initial call,
            // matching the option used to collect values above.
            _productOptionCellList[isSelected ? index + 1 : index].UpdateData(_product.Options[isSelected ? index + 1 : index].Name, optionValues);
        }

        /// <summary>
        /// Iterates over _product.Options.Count but indexes _productOptionCellList, so LoadOptions
        /// must have built one cell per option first.
        /// </summary>
        public void UpdateSelectedProductVariant()
        {
            var selectedOptions = new Dictionary<string, string>();
            for (var i = 0; i < _product.Options.Count; i++)
            {
                var item = _productOptionCellList[i];
                if (item.SelectedOptionValue != null) //is selected
                {
                    selectedOptions.Add(item.OptionName, item.SelectedOptionValue);
                }
            }

            // The default is the first variant, and First throws if Variants is empty. A variant
            // whose ID equals the favourited product's ExternalProductID replaces that default.
            _selectedProductVariant = _product.Variants.First();
            if (_favouritedProduct != null)
            {
                var var = _product.Variants.Where(x => x.ID == _favouritedProduct.ExternalProductID).FirstOrDefault();
                if (var != null)
                {
                    _selectedProductVariant = var;
                }
            }

            //We have to find that variant if we didn't select all options.
            if (_product.Options.Count != 0)
            {
                // A variant matches only when every option it carries is selected with the same
                // value. When several match, the last one wins; when none match, the default
                // stays. Example: with only Color=Red chosen, a variant with Color and Size does
                // not match, because Size is not selected.
                foreach (var variant in _product.Variants)
                {
                    // ToDictionary throws if a variant lists the same option name twice.
                    Dictionary<string, string> dic = variant.Options.Select(pvo => new { pvo.OptionName, pvo.OptionValue }).ToDictionary(x => x.OptionName, x => x.OptionValue);

                    bool isEqual = true;

                    foreach (KeyValuePair<string, string> pair in dic)
                    {
                        string selectedValue;
                        if (!selectedOptions.TryGetValue(pair.Key, out selectedValue))  //first compare the option's name  option "Back Color" value "black" compare with "Back Color"
                        {
                            isEqual = false;
                            break;
                        }

                        if (pair.Value != selectedValue)  // then compare the option's values ("black" == "black" ?)
                        {
                            isEqual = false;
                            break;
                        }
                    }

                    if (isEqual)
                    {
                        _selectedProductVariant = variant;
                    }
                }
            }

            UpdateSelectedProductVariantDetails(_selectedProductVariant);
        }

        /// <summary>
        /// Price, SKU, share link and old price come from the parameter. The favourite icon and
        /// cart label read the _selectedProductVariant field, which is what the only caller here
        /// passes.
        /// </summary>
        public void UpdateSelectedProductVariantDetails(ProductVariantDTO selectedProductVariant)
        {
            ProductPriceLabel.Text = CurrencyHelper.GetFormatted(selectedProductVariant.Price);
            ProductPriceLabel.TextColor = Color.FromHex(_sessionService.Store.Theme.PriceColor);

            if (string.IsNullOrEmpty(selectedProductVariant.Sku))
            {
                ProductSkuLabel.IsVisible = false;
            }
            else
            {
                ProductSkuLabel.IsVisible = true;
                ProductSkuLabel.Text = Lang.Get(LangKey.SKU) + selectedProductVariant.Sku;
            }

            // When the variant has no URL, only the share layout is hidden. _externalUrl keeps
            // whatever was stored before.
            if (!string.IsNullOrWhiteSpace(selectedProductVariant.ExternalUrl))
            {
                FirstShareLayout.IsVisible = true;
                _externalUrl = selectedProductVariant.ExternalUrl;
            }
            else
            {
                FirstShareLayout.IsVisible = false;
            }

            // The "+VAT" note appears only when the store's prices exclude tax.
            if (_sessionService.Store.TaxIncluded)
            {
                TaxTitleLabel.IsVisible = false;
            }
            else
            {
                TaxTitleLabel.IsVisible = true;
                TaxTitleLabel.Text = Lang.Get(LangKey.PLUS_VAT);
            }

            if (selectedProductVariant.OldPrice != null)
            {
                OldPriceProductPriceLabel.Text = CurrencyHelper.GetFormatted((decimal)selectedProductVariant.OldPrice);
                OldPriceProductPriceLabel.TextColor = Color.FromHex(_sessionService.Store.Theme.OldPriceColor);
                OldPriceProductPriceLabel.TextDecorations = TextDecorations.Strikethrough;

                // The OldPrice > 0 check keeps the division below from dividing by zero. The
                // percentage is (Old - Price) / Old * 100, rounded away from zero. Example: Old 80
                // and Price 60 give "%25"; Old 30 and Price 20 give 33.33, shown as "%33".
                if (_sessionService.Store.Settings.ShowDiscountPercentage && selectedProductVariant.OldPrice > 0)
                {
                    DiscountFrame.IsVisible = true;
                    DiscountLabel.IsVisible = true;
                    DiscountFrame.BackgroundColor = Color.FromHex(_sessionService.Store.Theme.PrimaryColor);
                    DiscountLabel.Text = string.Format("%{0}",
                    Math.Round(decimal.Divide((selectedProductVariant.OldPrice - selectedProductVariant.Price).Value, (selectedProductVariant.OldPrice).Value) * 100, 0, MidpointRounding.AwayFromZero));
                }
                else
                {
                    DiscountFrame.IsVisible = false;
                }
            }
            else
            {
                DiscountFrame.IsVisible = false;
            }

            if (!string.IsNullOrWhiteSpace(_selectedProductVariant.FavouritedProductExternalID))
            {
                FavouritedImageSelected.IsVisible = true;
                FavouritedImage.IsVisible = false;
            }
            else
            {
                FavouritedImageSelected.IsVisible = false;
                FavouritedImage.IsVisible = true;
            }

            // The stock-alert text appears only when stock is tracked and the quantity is exactly
            // 0. Untracked variants always show add-to-cart.
            if (_selectedProductVariant.StockEnabled && _selectedProductVariant.StockQuantity == 0)
            {
                AddToCartLabel.Text = Lang.Get(LangKey.STOCK_ALERT_BUTTON);
            }
            else
            {
                AddToCartLabel.Text = Lang.Get(LangKey.ADD_TO_CART_ACTION);
            }
        }

        private void OnImageNameTapped(object sender, EventArgs args)
        {
            // Resolving the page or navigating can throw; any exception is swallowed and the tap
            // does nothing.
            try
            {
                if (_productImageList.Count > 0)
                {
                    ProductImagePage page = Container.Resolve<ProductImagePage>(new ParameterOverride("productImageList", _productImageList));
                    Navigation.PushModalAsync(page);
                }
            }
            catch (Exception)
            {
            }

        }

        public void OnFirstShareImageTapped(object sender, EventArgs e)
        {
            // Sharing happens only when a URL was stored from a variant.
            if (!string.IsNullOrWhiteSpace(_externalUrl))
            {
                CrossShare.Current.Share(new ShareMessage() { Url = _externalUrl });
            }
        }

        public void OnProductRewievLayoutTapped(Object sender, EventArgs e)
        {
            ProductReviewsPage page = Container.Resolve<ProductReviewsPage>(new ParameterOverride("reviewSummary", _product.ReviewSummary));
            Navigation.PushAsync(page);
        }

        public void OnFavouritedTapped(Object sender, EventArgs e)
        {
            // A non-whitespace session token counts as logged in. The waiting dialog shown here is
            // hidden by the completion handlers. A variant with no favourite ID is added;
            // otherwise its stored ID is deleted. A guest is sent to the login page instead.
            if (!string.IsNullOrWhiteSpace(_userService.SessionToken))
            {
                _waitingDialog.Show(this, Lang.Get(LangKey.PROCESSING));

                if (string.IsNullOrWhiteSpace(_selectedProductVariant.FavouritedProductExternalID))
                {
                    _shopService.AddFavouritedProduct(_sessionService.Store.ID, _selectedProductVariant.ID, HandleAddFavouritedProductComplated);
                }
                else
                {
                    _shopService.DeleteFavouritedProduct(_sessionService.Store.ID, _selectedProductVariant.FavouritedProductExternalID, HandleDeleteFavouritedProductCompleted);
                }
            }
            else //not logged 
            {
                LoginPage page = Container.Resolve<LoginPage>(new ParameterOverride("isFromCart", false));
                Navigation.PushAsync(page);
            }
        }

        void HandleDeleteFavouritedProductCompleted(RestResponse<BaseResponse> response)
        {
            // The callback may arrive off the UI thread, so the view changes are posted to the
            // main thread. Success needs Completed status, non-null data and ErrorCode 0. Clearing
            // the ID makes the next tap add the variant again.
            Device.BeginInvokeOnMainThread(() =>
            {
                _waitingDialog.Hide();
                if (response.ResponseStatus == RestResponseStatus.Completed && response.Data != null && response.Data.ErrorCode == 0)
                {
                    _selectedProductVariant.FavouritedProductExternalID = null;
                    FavouritedImageSelected.IsVisible = false;
                    FavouritedImage.IsVisible = true;
                }
                else
                {
                    _shopService.ShowErrorMessage(response.Data);
                    return;
                }
            });
        }

        void HandleAddFavouritedProductComplated(RestResponse<BaseResponse<FavouritedProductDTO>> response)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                _waitingDialog.Hide();
                if (response.ResponseStatus == RestResponseStatus.Completed && response.Data != null && response.Data.ErrorCode == 0)
                {
                    // The returned ExternalID is stored on the variant so that the next tap
                    // deletes this same favourite entry.
                    _selectedProductVariant.FavouritedProductExternalID = response.Data.Data.ExternalID;
                    FavouritedImageSelected.IsVisible = true;
                    FavouritedImage.IsVisible = false;
                }
                else
                {
                    _shopService.ShowErrorMessage(response.Data);
                    return;
                }
            });
        }
    }
}
