/*
 * Builds the delivery-info page in code. It has a delivery card with day, month and year pickers
 * in one grid row and a shipping-time picker, a gift-note editor card, and a payment button. Each
 * picker sits in a tappable row with a title label and a down arrow, and tapping the row raises
 * handlers such as OnDayPickerTabbed. The delivery card, the gift-note card and the payment layout
 * all start hidden, so other code must set IsVisible to show them. Shared helpers look up fonts
 * from resources and choose sizes for each platform.
 */
using System;

using FFImageLoading.Svg.Forms;
using QuavoRo.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using iOSSpecific = Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace QuavoRo
{
    public partial class AdditionalDeliveryInfoPage : ContentPage
    {
        /// <summary>
        /// These colors are shared by the titles, the picker borders and the gift-note placeholder.
        /// </summary>
        private static readonly Color LabelTextColor = Color.FromHex("#7F8A92");
        private static readonly Color PickerBorderColor = Color.FromHex("#D4DADD");
        private static readonly Color PlaceholderTextColor = Color.FromHex("#CCCCCC");

        /// <summary>
        /// The controls InitializeComponent builds.
        /// </summary>
        Label SelectShippingDateLabel;
        Label SelectedDayPickerTitle;
        Label SelectedMonthPickerTitle;
        Label SelectedYearPickerTitle;
        Label SelectedShippingTimePickerTitle;
        Label PaymentPageLabel;
        Picker DayPicker;
        Picker MonthPicker;
        Picker YearPicker;
        Picker ShippingTimePicker;
        Frame DeliveryTimeFrame;
        Frame GiftNoteFrame;
        Frame PaymentPageFrame;
        Editor GiftNoteEditor;
        StackLayout PaymentPageLayout;
        StackLayout ContentMainLayout;

        private string _additionalDeliveryDate;

        /// <summary>
        /// Stores the value in a plain backing field, with no validation or change notification.
        /// </summary>
        public string AdditionalDeliveryDate
        {
            set
            {
                _additionalDeliveryDate = value;
            }

            get
            {
                return _additionalDeliveryDate;
            }
        }

        /// <summary>
        /// Each control is built before it is added to its parent, and Content is assigned last.
        /// Only the day title gets a white background, and only the year title starts with text
        /// ("Year"). The delivery card, the gift-note card and the payment layout start with
        /// IsVisible false.
        /// </summary>
        private void InitializeComponent()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            iOSSpecific.Page.SetUseSafeArea(this, true);

            // Delivery date and time selection
            SelectShippingDateLabel = new Label
            {
                FontFamily = GetFontFamily("RubikRegular"),
                FontSize = 14,
                TextColor = LabelTextColor,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                Margin = new Thickness(0),
                Padding = new Thickness(0, 10, 0, 0)
            };

            SelectedDayPickerTitle = CreatePickerTitle();
            SelectedDayPickerTitle.BackgroundColor = Color.White;
            DayPicker = CreatePicker();
            var dayFrame = CreateDatePickerFrame(0, SelectedDayPickerTitle, DayPicker, OnDayPickerTabbed);

            SelectedMonthPickerTitle = CreatePickerTitle();
            MonthPicker = CreatePicker();
            var monthFrame = CreateDatePickerFrame(1, SelectedMonthPickerTitle, MonthPicker, OnMonthPickerTabbed);

            SelectedYearPickerTitle = CreatePickerTitle();
            SelectedYearPickerTitle.Text = "Year";
            YearPicker = CreatePicker();
            var yearFrame = CreateDatePickerFrame(2, SelectedYearPickerTitle, YearPicker, OnYearPickerTabbed);

            var dateGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ColumnSpacing = 15
            };
            dateGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            dateGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            dateGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            dateGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50) });
            dateGrid.Children.Add(dayFrame);
            dateGrid.Children.Add(monthFrame);
            dateGrid.Children.Add(yearFrame);

            var dateLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(0),
                Margin = new Thickness(0, 15, 0, 0),
                Spacing = 0
            };
            dateLayout.Children.Add(dateGrid);

            SelectedShippingTimePickerTitle = CreatePickerTitle();
            ShippingTimePicker = CreatePicker();

            var shippingTimeTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            shippingTimeTap.Tapped += OnShippingTimePickerTabbed;

            var shippingTimeLayout = new StackLayout
            {
                Spacing = 0,
                Padding = new Thickness(15, 0, 15, 0),
                Margin = new Thickness(0),
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 50
            };
            shippingTimeLayout.GestureRecognizers.Add(shippingTimeTap);
            shippingTimeLayout.Children.Add(SelectedShippingTimePickerTitle);
            shippingTimeLayout.Children.Add(ShippingTimePicker);
            shippingTimeLayout.Children.Add(CreateDownArrow());

            var shippingTimeFrame = new Frame
            {
                Margin = new Thickness(0, 20, 0, 5),
                Padding = new Thickness(0),
                HasShadow = false,
                BorderColor = PickerBorderColor,
                IsClippedToBounds = true,
                CornerRadius = (float)PlatformValue(40, 22),
                Content = shippingTimeLayout
            };

            var deliveryTimeLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Padding = new Thickness(0),
                Margin = new Thickness(0),
                Spacing = 0
            };
            deliveryTimeLayout.Children.Add(SelectShippingDateLabel);
            deliveryTimeLayout.Children.Add(dateLayout);
            deliveryTimeLayout.Children.Add(shippingTimeFrame);

            DeliveryTimeFrame = new Frame
            {
                IsVisible = false,
                Margin = new Thickness(10),
                Padding = new Thickness(15),
                HasShadow = true,
                IsClippedToBounds = true,
                CornerRadius = (float)PlatformValue(24, 8),
                BackgroundColor = Color.White,
                Content = deliveryTimeLayout
            };

            // Gift note
            GiftNoteEditor = new Editor
            {
                PlaceholderColor = PlaceholderTextColor,
                Margin = new Thickness(10),
                HeightRequest = 150,
                FontFamily = GetFontFamily("RubikRegular"),
                FontSize = 14,
                TextColor = LabelTextColor
            };

            var giftNoteEditorLayout = new StackLayout
            {
                Spacing = 0,
                Padding = new Thickness(0),
                Margin = new Thickness(0)
            };
            giftNoteEditorLayout.Children.Add(GiftNoteEditor);

            var giftNoteScrollView = new ScrollView
            {
                Orientation = ScrollOrientation.Vertical,
                VerticalScrollBarVisibility = ScrollBarVisibility.Always,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Content = giftNoteEditorLayout
            };

            var giftNoteLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 0,
                Margin = new Thickness(0),
                Padding = new Thickness(0)
            };
            giftNoteLayout.Children.Add(giftNoteScrollView);

            GiftNoteFrame = new Frame
            {
                IsVisible = false,
                Margin = new Thickness(10, 30, 10, 10),
                Padding = new Thickness(10),
                HasShadow = true,
                IsClippedToBounds = true,
                CornerRadius = (float)PlatformValue(24, 8),
                Content = giftNoteLayout
            };

            // Payment page button
            PaymentPageLabel = new Label
            {
                FontFamily = GetFontFamily("RubikMedium"),
                FontSize = 14,
                TextColor = Color.White,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                HeightRequest = PlatformValue(40, 26)
            };

            var paymentPageTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            paymentPageTap.Tapped += OnPaymentPageFrameTapped;

            PaymentPageFrame = new Frame
            {
                Margin = new Thickness(10, 30, 10, 10),
                Padding = new Thickness(10, 10, 10, 10),
                HasShadow = true,
                IsClippedToBounds = true,
                CornerRadius = (float)PlatformValue(60, 20),
                Content = PaymentPageLabel
            };
            PaymentPageFrame.GestureRecognizers.Add(paymentPageTap);

            PaymentPageLayout = new StackLayout
            {
                IsVisible = false,
                Spacing = 0,
                Padding = new Thickness(0, 0, 0, 0),
                Margin = new Thickness(0, 0, 0, 0),
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.End
            };
            PaymentPageLayout.Children.Add(PaymentPageFrame);

            ContentMainLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0,
                Padding = new Thickness(10),
                Margin = new Thickness(0)
            };
            ContentMainLayout.Children.Add(DeliveryTimeFrame);
            ContentMainLayout.Children.Add(GiftNoteFrame);
            ContentMainLayout.Children.Add(PaymentPageLayout);

            Content = ContentMainLayout;
        }

        /// <summary>
        /// The column (0 for day, 1 for month, 2 for year) places the frame in row 0 of the
        /// three-column date grid.
        /// </summary>
        private Frame CreateDatePickerFrame(int column, Label title, Picker picker, EventHandler tapped)
        {
            var tap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            tap.Tapped += tapped;

            var layout = new StackLayout
            {
                Spacing = 0,
                Padding = new Thickness(15, 0, 15, 0),
                Margin = new Thickness(0),
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            // The tap is attached to the whole row, so touching the title or the arrow still
            // raises the handler.
            layout.GestureRecognizers.Add(tap);
            layout.Children.Add(title);
            layout.Children.Add(picker);
            layout.Children.Add(CreateDownArrow());

            var frame = new Frame
            {
                Margin = new Thickness(2),
                Padding = new Thickness(2),
                HasShadow = false,
                BorderColor = PickerBorderColor,
                IsClippedToBounds = true,
                CornerRadius = (float)PlatformValue(40, 22),
                VerticalOptions = LayoutOptions.FillAndExpand,
                Content = layout
            };
            Grid.SetRow(frame, 0);
            Grid.SetColumn(frame, column);

            return frame;
        }

        private Label CreatePickerTitle()
        {
            return new Label
            {
                FontFamily = GetFontFamily("RubikRegular"),
                FontSize = 14,
                TextColor = LabelTextColor,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                Padding = new Thickness(0, 0, 0, 0)
            };
        }

        private Picker CreatePicker()
        {
            // A 1x0 size and white text on white keep the picker in the tree but leave it
            // effectively invisible, so the title label is what shows the choice.
            var picker = new Picker
            {
                FontFamily = GetFontFamily("RubikRegular"),
                FontSize = 14,
                HeightRequest = 1,
                WidthRequest = 0,
                BackgroundColor = Color.White,
                TextColor = Color.White
            };
            // On iOS, the selection is committed only when the user finishes picking, not while
            // the wheel scrolls.
            iOSSpecific.Picker.SetUpdateMode(picker, iOSSpecific.UpdateMode.WhenFinished);

            return picker;
        }

        private SvgCachedImage CreateDownArrow()
        {
            var arrowSource = new SvgImageResourceExtension { Source = "down_arrow.svg" };

            return new SvgCachedImage
            {
                Margin = new Thickness(0, 0, 0, 0),
                HeightRequest = 12,
                WidthRequest = 12,
                Aspect = Aspect.AspectFit,
                Source = (ImageSource)((IMarkupExtension)arrowSource).ProvideValue(null),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.End
            };
        }

        /// <summary>
        /// Looks in the page resources first, then in the application resources. Returns null if
        /// neither has the key, or if the value is neither OnPlatform&lt;string&gt; nor string.
        /// </summary>
        private string GetFontFamily(string key)
        {
            object value;
            if (!Resources.TryGetValue(key, out value)
                && (Application.Current == null || !Application.Current.Resources.TryGetValue(key, out value)))
            {
                return null;
            }

            if (value is OnPlatform<string> platformFont)
            {
                // The implicit conversion returns the entry for the current platform.
                return platformFont;
            }

            return value as string;
        }

        /// <summary>
        /// For example, PlatformValue(40, 22) gives 40 on Android and 22 on iOS. Any other platform
        /// gets 0, so radii and heights collapse there.
        /// </summary>
        private static double PlatformValue(double android, double ios)
        {
            switch (Device.RuntimePlatform)
            {
                case Device.Android:
                    return android;
                case Device.iOS:
                    return ios;
                default:
                    return 0;
            }
        }

    }
}
