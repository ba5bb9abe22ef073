/*
 * Builds the cart page's whole view tree in code instead of XAML. A column FlexLayout holds two
 * sections: an empty-cart panel, and a cart panel with the item list, coupon entry, totals and
 * order button. Both start hidden, so one must be made visible after construction. Controls that
 * need later changes are kept in fields, and the start-shopping and coupon taps go to
 * OnStartShoppingFrameTapped and OnApplyCouponCodeTapped.
 */
using FFImageLoading.Svg.Forms;
using Plugin.DeviceInfo;
using QuavoRo.Behaviors;
using QuavoRo.Helpers;
using QuavoRo.UI;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;
using Xamarin.Forms.Xaml;
using GradientStop = Xamarin.Forms.PancakeView.GradientStop;
using GradientStopCollection = Xamarin.Forms.PancakeView.GradientStopCollection;

namespace QuavoRo
{
    public partial class CartPage : LazyLoadedContentPage
    {
        StackLayout EmptyCartLayout;
        SvgCachedImage EmptyCartImage;
        Label EmptyCartLabel;
        Frame StartShoppingFrame;
        Label StartShoppingLabel;
        FlexLayout MainCartLayout;
        ListView CartMainListView;
        GradientStop HeaderPancakeViewStartGradient;
        GradientStop HeaderPancakeViewEndGradient;
        StackLayout CouponCodeInfoLayout;
        Label CouponCodeInfoLabel;
        SvgCachedImage CouponCodeImage;
        CustomEntry CouponCodeEntry;
        Label CouponCodeAddLabel;
        Label SubTotalTitleLabel;
        Label SubTotalLabel;
        Label DiscountTitleLabel;
        Label DiscountLabel;
        Label TaxTitleLabel;
        Label TaxLabel;
        Label TotalTitleLabel;
        Label TotalLabel;
        Frame ComplateOrderFrame;
        Button ApproveOrderButton;

        public CartPage()
        {
            InitializeComponent();
        }

        static string FontResource(string key)
        {
            // The cast yields a per-platform font value, which converts implicitly to the string
            // for the current platform.
            return (OnPlatform<string>)Application.Current.Resources[key];
        }

        static ImageSource SvgResource(string source)
        {
            // Runs the markup extension by hand, with no service provider, to get an SVG image
            // source outside XAML.
            return (ImageSource)new SvgImageResourceExtension { Source = source }.ProvideValue(null);
        }

        static bool IsAndroid
        {
            get { return Device.RuntimePlatform == Device.Android; }
        }

        void InitializeComponent()
        {
            Color grayText = Color.FromHex("#7F8A92");

            Resources = new ResourceDictionary();
            Resources.Add("LocalizationConverter", new LocalizationConverter());

            FlexLayout rootLayout = new FlexLayout
            {
                Padding = new Thickness(0),
                Margin = new Thickness(0),
                Direction = FlexDirection.Column,
                AlignItems = FlexAlignItems.Stretch
            };

            // Empty cart
            EmptyCartLayout = new StackLayout
            {
                Padding = new Thickness(0),
                Margin = new Thickness(0),
                IsVisible = false,
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            FlexLayout.SetGrow(EmptyCartLayout, 1f);

            StackLayout emptyCartImageLayout = new StackLayout
            {
                Spacing = 0,
                Padding = new Thickness(0),
                Margin = new Thickness(0),
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            AbsoluteLayout emptyCartImageContainer = new AbsoluteLayout
            {
                Padding = new Thickness(0),
                Margin = new Thickness(0),
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            EmptyCartImage = new SvgCachedImage
            {
                HeightRequest = 100,
                WidthRequest = 100,
                Source = SvgResource("empty_cart_icon.svg"),
                Aspect = Aspect.AspectFit,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            AbsoluteLayout.SetLayoutBounds(EmptyCartImage, new Rectangle(0.5, 0.5, 100, 100));
            AbsoluteLayout.SetLayoutFlags(EmptyCartImage, AbsoluteLayoutFlags.PositionProportional);
            emptyCartImageContainer.Children.Add(EmptyCartImage);
            emptyCartImageLayout.Children.Add(emptyCartImageContainer);
            EmptyCartLayout.Children.Add(emptyCartImageLayout);

            StackLayout emptyCartBottomLayout = new StackLayout
            {
                Spacing = 0,
                Padding = new Thickness(0),
                Margin = new Thickness(0),
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.End,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 125
            };

            Frame emptyCartBottomFrame = new Frame
            {
                BackgroundColor = Color.White,
                HeightRequest = 120,
                Padding = new Thickness(0),
                Margin = new Thickness(0, 5, 0, 0),
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HasShadow = true
            };

            StackLayout emptyCartBottomContent = new StackLayout
            {
                Spacing = 0,
                Padding = new Thickness(0),
                Margin = new Thickness(0),
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            EmptyCartLabel = new Label
            {
                FontFamily = FontResource("RubikRegular"),
                Margin = new Thickness(20, 20, 20, 0),
                FontSize = 14,
                VerticalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = grayText
            };
            emptyCartBottomContent.Children.Add(EmptyCartLabel);

            StartShoppingFrame = new Frame
            {
                Padding = new Thickness(0),
                Margin = new Thickness(20),
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 45,
                CornerRadius = IsAndroid ? 60f : 24f,
                HasShadow = true
            };
            TapGestureRecognizer startShoppingTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            startShoppingTap.Tapped += OnStartShoppingFrameTapped;
            StartShoppingFrame.GestureRecognizers.Add(startShoppingTap);

            StartShoppingLabel = new Label
            {
                FontFamily = FontResource("RubikMedium"),
                Margin = new Thickness(0),
                FontSize = 14,
                VerticalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.White
            };
            StartShoppingFrame.Content = StartShoppingLabel;
            emptyCartBottomContent.Children.Add(StartShoppingFrame);
            emptyCartBottomFrame.Content = emptyCartBottomContent;
            emptyCartBottomLayout.Children.Add(emptyCartBottomFrame);
            EmptyCartLayout.Children.Add(emptyCartBottomLayout);
            rootLayout.Children.Add(EmptyCartLayout);

            // Cart with items
            MainCartLayout = new FlexLayout
            {
                IsVisible = false,
                Direction = FlexDirection.Column,
                AlignItems = FlexAlignItems.Stretch,
                Padding = new Thickness(0),
                Margin = new Thickness(0)
            };
            FlexLayout.SetGrow(MainCartLayout, 1f);

            FlexLayout cartListLayout = new FlexLayout
            {
                Direction = FlexDirection.Column,
                AlignItems = FlexAlignItems.Stretch,
                Padding = new Thickness(0),
                Margin = new Thickness(0)
            };
            FlexLayout.SetGrow(cartListLayout, 1f);

            ScrollView cartScrollView = new ScrollView
            {
                Orientation = ScrollOrientation.Vertical,
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(20),
                Margin = new Thickness(0)
            };
            FlexLayout.SetGrow(cartScrollView, 1f);

            Frame cartListFrame = new Frame
            {
                VerticalOptions = LayoutOptions.Start,
                Padding = new Thickness(0),
                Margin = new Thickness(0),
                HasShadow = true,
                CornerRadius = 8f,
                IsClippedToBounds = true
            };

            CartMainListView = new ListView
            {
                Margin = new Thickness(0),
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowHeight = 120,
                HasUnevenRows = false,
                SeparatorVisibility = SeparatorVisibility.None,
                VerticalScrollBarVisibility = ScrollBarVisibility.Never,
                ItemTemplate = new DataTemplate(LoadDataTemplate)
            };
            cartListFrame.Content = CartMainListView;
            cartScrollView.Content = cartListFrame;
            cartListLayout.Children.Add(cartScrollView);
            MainCartLayout.Children.Add(cartListLayout);

            StackLayout summaryLayout = new StackLayout
            {
                Spacing = 0,
                Padding = new Thickness(0),
                Margin = new Thickness(0),
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.White
            };

            HeaderPancakeViewStartGradient = new GradientStop { Color = Color.FromHex("#F2F2F2"), Offset = 0f };
            HeaderPancakeViewEndGradient = new GradientStop { Color = Color.White, Offset = 1f };
            GradientStopCollection headerGradientStops = new GradientStopCollection();
            headerGradientStops.Add(HeaderPancakeViewStartGradient);
            headerGradientStops.Add(HeaderPancakeViewEndGradient);

            PancakeView headerPancakeView = new PancakeView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                HeightRequest = 20,
                BackgroundGradientStartPoint = new Point(0, 0),
                BackgroundGradientEndPoint = new Point(0, 1),
                BackgroundGradientStops = headerGradientStops
            };
            summaryLayout.Children.Add(headerPancakeView);

            CouponCodeInfoLayout = new StackLayout
            {
                IsVisible = false,
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0),
                Padding = new Thickness(20, 0, 20, 20)
            };

            StackLayout couponCodeInfoRow = new StackLayout
            {
                Spacing = 0,
                Padding = new Thickness(0),
                Margin = new Thickness(0),
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start
            };

            CouponCodeInfoLabel = new Label
            {
                Margin = new Thickness(0),
                Text = "Uygulanan indirim kodudur",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = 11,
                FontFamily = FontResource("RubikRegular"),
                TextColor = Color.FromHex("#D84A38")
            };
            couponCodeInfoRow.Children.Add(CouponCodeInfoLabel);
            CouponCodeInfoLayout.Children.Add(couponCodeInfoRow);
            summaryLayout.Children.Add(CouponCodeInfoLayout);

            Frame couponCodeFrame = new Frame
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HasShadow = false,
                Padding = new Thickness(0),
                Margin = new Thickness(20, 0, 20, 20),
                CornerRadius = IsAndroid ? 60f : 20f,
                BorderColor = Color.FromHex("#EEF3F6"),
                IsClippedToBounds = true
            };

            StackLayout couponCodeLayout = new StackLayout
            {
                Spacing = 0,
                Padding = new Thickness(0),
                Margin = new Thickness(0),
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            CouponCodeImage = new SvgCachedImage
            {
                Source = SvgResource("coupon_code_icon.svg"),
                Aspect = Aspect.AspectFit,
                Margin = new Thickness(20, 0, 0, 0),
                HeightRequest = 20,
                WidthRequest = 20,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center
            };
            couponCodeLayout.Children.Add(CouponCodeImage);

            CouponCodeEntry = new CustomEntry
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                FontFamily = FontResource("RubikRegular"),
                Placeholder = "Kupon Kodu",
                FontSize = 11,
                Margin = new Thickness(10, 0, 0, 0),
                TextColor = grayText,
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
                HeightRequest = 40
            };
            couponCodeLayout.Children.Add(CouponCodeEntry);

            CouponCodeAddLabel = new Label
            {
                FontFamily = FontResource("RubikMedium"),
                HorizontalOptions = LayoutOptions.End,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = 14,
                MaxLines = 1,
                Text = "Add",
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                TextColor = Color.White,
                WidthRequest = 80
            };
            TapGestureRecognizer applyCouponCodeTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            applyCouponCodeTap.Tapped += OnApplyCouponCodeTapped;
            CouponCodeAddLabel.GestureRecognizers.Add(applyCouponCodeTap);
            couponCodeLayout.Children.Add(CouponCodeAddLabel);
            couponCodeFrame.Content = couponCodeLayout;
            summaryLayout.Children.Add(couponCodeFrame);

            StackLayout totalsLayout = new StackLayout
            {
                Spacing = 10,
                Margin = new Thickness(0),
                Padding = new Thickness(20, 0, 20, 20),
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            StackLayout subTotalRow = new StackLayout
            {
                Spacing = 0,
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            SubTotalTitleLabel = new Label
            {
                FontFamily = FontResource("RubikRegular"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = 14,
                Text = "Ara Toplam",
                TextColor = grayText,
                Margin = new Thickness(0)
            };
            subTotalRow.Children.Add(SubTotalTitleLabel);

            SubTotalLabel = new Label
            {
                FontFamily = FontResource("RubikRegular"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.End,
                VerticalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                WidthRequest = 100,
                Text = "₺125,65",
                TextColor = grayText,
                FontSize = 14,
                Margin = new Thickness(0)
            };
            subTotalRow.Children.Add(SubTotalLabel);
            totalsLayout.Children.Add(subTotalRow);

            StackLayout discountRow = new StackLayout
            {
                Spacing = 0,
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0)
            };

            DiscountTitleLabel = new Label
            {
                FontFamily = FontResource("RubikRegular"),
                FontSize = 14,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                Text = "İndirim",
                TextColor = grayText,
                Margin = new Thickness(0)
            };
            discountRow.Children.Add(DiscountTitleLabel);

            DiscountLabel = new Label
            {
                Text = "₺0",
                FontFamily = FontResource("RubikRegular"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.End,
                VerticalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = grayText,
                FontSize = 14,
                WidthRequest = 100,
                Margin = new Thickness(0)
            };
            discountRow.Children.Add(DiscountLabel);
            totalsLayout.Children.Add(discountRow);

            StackLayout taxRow = new StackLayout
            {
                Spacing = 0,
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            TaxTitleLabel = new Label
            {
                FontFamily = FontResource("RubikRegular"),
                Text = "KDV",
                TextColor = grayText,
                FontSize = 14,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(0)
            };
            taxRow.Children.Add(TaxTitleLabel);

            TaxLabel = new Label
            {
                FontFamily = FontResource("RubikRegular"),
                Text = "18",
                TextColor = grayText,
                FontSize = 14,
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.End,
                WidthRequest = 100,
                VerticalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(0)
            };
            taxRow.Children.Add(TaxLabel);
            totalsLayout.Children.Add(taxRow);

            StackLayout totalRow = new StackLayout
            {
                Spacing = 0,
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0)
            };

            TotalTitleLabel = new Label
            {
                FontFamily = FontResource("RubikRegular"),
                Text = "Toplam Tutar",
                TextColor = grayText,
                FontSize = 14,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(0)
            };
            totalRow.Children.Add(TotalTitleLabel);

            TotalLabel = new Label
            {
                FontFamily = FontResource("RubikMedium"),
                TextColor = grayText,
                FontSize = 14,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.End,
                VerticalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                WidthRequest = 100,
                Margin = new Thickness(0)
            };
            totalRow.Children.Add(TotalLabel);
            totalsLayout.Children.Add(totalRow);

            StackLayout completeOrderLayout = new StackLayout
            {
                Spacing = 0,
                Padding = new Thickness(0, 10, 0, 0),
                Margin = new Thickness(0),
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.End,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            ComplateOrderFrame = new Frame
            {
                Padding = new Thickness(0),
                Margin = new Thickness(0),
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HasShadow = true,
                CornerRadius = IsAndroid ? 60f : 20f,
                BorderColor = Color.FromHex("#707070")
            };

            ApproveOrderButton = new Button
            {
                CornerRadius = 0,
                TextColor = Color.White,
                FontFamily = FontResource("RubikMedium"),
                HeightRequest = IsAndroid ? 40 : 26,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = IsAndroid ? new Thickness(0) : new Thickness(10, 8, 10, 8)
            };
            ComplateOrderFrame.Content = ApproveOrderButton;
            completeOrderLayout.Children.Add(ComplateOrderFrame);
            totalsLayout.Children.Add(completeOrderLayout);
            summaryLayout.Children.Add(totalsLayout);
            MainCartLayout.Children.Add(summaryLayout);
            rootLayout.Children.Add(MainCartLayout);

            Content = rootLayout;
        }

        /// <summary>
        /// One cart row, as CartPage.xaml's list template had it.
        /// </summary>
        static object LoadDataTemplate()
        {
            // Each row the list creates gets a new CartItemViewCell inside a ViewCell, shown at
            // the list's fixed 120 row height.
            return new ViewCell { View = new CartItemViewCell() };
        }
    }
}
