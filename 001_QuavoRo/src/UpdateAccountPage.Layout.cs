/*
 * Builds the account update page in code: a white rounded card holds name, gender, phone, birth
 * date and e-mail rows with separators, then a campaign opt-in checkbox, an update button frame
 * and a delete link. InitializeComponent keeps the controls in fields and wires taps to the page's
 * handlers. The static factories below build the repeated row pieces, so every row shares the same
 * fonts, sizes and colors.
 */
using System;
using FFImageLoading.Svg.Forms;
using QuavoRo.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using iOSSpecific = Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace QuavoRo
{
    public partial class UpdateAccountPage : ContentPage
    {
        /// <summary>
        /// Gray used for entry text, picker titles, selected values and the campaign label.
        /// </summary>
        private static readonly Color InputTextColor = Color.FromHex("#7F8A92");
        private static readonly Color SeparatorColor = Color.FromHex("#EEF3F6");

        /// <summary>
        /// The controls InitializeComponent builds.
        /// </summary>
        CustomEntry FirstNameEntry;
        CustomEntry LastNameEntry;
        CustomEntry PhoneEntry;
        CustomEntry EmailEntry;
        Label GenderTitleLabel;
        Label SelectedGenderPickerTitle;
        Label BirthDateTitle;
        Label SelectedBirthDatePickerTitle;
        Label InfoTitleLabel;
        Label UpdateLabel;
        Picker GenderPicker;
        DatePicker BirthDatePicker;
        FlexLayout BirthDateLayout;
        CheckBox InfoCheckBox;
        Frame UpdateFrame;

        /// <summary>
        /// Children are added top to bottom, so the order of the Add calls is the order on screen.
        /// Each picker row shows a selected-title label beside a picker shrunk to 1 by 0 and drawn
        /// white on white, so only the label is visible. Taps on the surrounding layout go to
        /// OnGenderPickerTabbed or OnBirthDatePickerTabbed. UpdateMode WhenFinished makes the iOS
        /// pickers commit only once the user finishes. UpdateFrame gets a corner radius only on
        /// Android and iOS; other platforms keep the Frame default.
        /// </summary>
        private void InitializeComponent()
        {
            string regularFont = GetFontFamily("RubikRegular");

            var pageLayout = new StackLayout
            {
                Spacing = 0,
                Margin = new Thickness(0, 0, 0, 0),
                Padding = new Thickness(0, 0, 0, 0),
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            var infoFrame = new Frame
            {
                Margin = new Thickness(20, 20, 20, 0),
                Padding = new Thickness(0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                CornerRadius = 8f,
                BackgroundColor = Color.White
            };

            var infoLayout = new StackLayout
            {
                Spacing = 0,
                Padding = new Thickness(0),
                Margin = new Thickness(0),
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            FirstNameEntry = CreateEntry(regularFont, Keyboard.Text);
            infoLayout.Children.Add(CreateEntryRow(FirstNameEntry, CreateEditIconLayout(ConvertImageSource("edit_icon.svg"))));
            infoLayout.Children.Add(CreateSeparator());

            LastNameEntry = CreateEntry(regularFont, Keyboard.Text);
            infoLayout.Children.Add(CreateEntryRow(LastNameEntry, CreateEditIconLayout(ConvertImageSource("edit_icon.svg"))));
            infoLayout.Children.Add(CreateSeparator());

            var genderLayout = CreatePickerRow();
            GenderTitleLabel = CreatePickerTitle("Cinsiyet", regularFont);
            genderLayout.Children.Add(GenderTitleLabel);
            var genderPickerLayout = CreatePickerLayout(OnGenderPickerTabbed);
            SelectedGenderPickerTitle = CreateSelectedTitle(regularFont);
            genderPickerLayout.Children.Add(SelectedGenderPickerTitle);
            GenderPicker = new Picker();
            GenderPicker.SetValue(iOSSpecific.Picker.UpdateModeProperty, iOSSpecific.UpdateMode.WhenFinished);
            GenderPicker.FontFamily = regularFont;
            GenderPicker.FontSize = 14;
            GenderPicker.HeightRequest = 1;
            GenderPicker.WidthRequest = 0;
            GenderPicker.BackgroundColor = Color.White;
            GenderPicker.TextColor = Color.White;
            genderPickerLayout.Children.Add(GenderPicker);
            genderPickerLayout.Children.Add(CreateEditIconLayout(ProvideSvgImageSource("edit_icon.svg")));
            genderLayout.Children.Add(genderPickerLayout);
            infoLayout.Children.Add(genderLayout);
            infoLayout.Children.Add(CreateSeparator());

            PhoneEntry = CreateEntry(regularFont, Keyboard.Telephone);
            infoLayout.Children.Add(CreateEntryRow(PhoneEntry, CreateEditIconLayout(ProvideSvgImageSource("edit_icon.svg"))));
            infoLayout.Children.Add(CreateSeparator());

            BirthDateLayout = CreatePickerRow();
            BirthDateTitle = CreatePickerTitle("Doğum Tarihi", regularFont);
            BirthDateLayout.Children.Add(BirthDateTitle);
            var birthDatePickerLayout = CreatePickerLayout(OnBirthDatePickerTabbed);
            SelectedBirthDatePickerTitle = CreateSelectedTitle(regularFont);
            birthDatePickerLayout.Children.Add(SelectedBirthDatePickerTitle);
            BirthDatePicker = new DatePicker();
            BirthDatePicker.SetValue(iOSSpecific.DatePicker.UpdateModeProperty, iOSSpecific.UpdateMode.WhenFinished);
            BirthDatePicker.FontFamily = regularFont;
            BirthDatePicker.MinimumDate = new DateTime(1908, 1, 1);
            BirthDatePicker.FontSize = 14;
            BirthDatePicker.HeightRequest = 1;
            BirthDatePicker.WidthRequest = 0;
            BirthDatePicker.BackgroundColor = Color.White;
            BirthDatePicker.TextColor = Color.White;
            birthDatePickerLayout.Children.Add(BirthDatePicker);
            birthDatePickerLayout.Children.Add(CreateEditIconLayout(ProvideSvgImageSource("edit_icon.svg")));
            BirthDateLayout.Children.Add(birthDatePickerLayout);
            infoLayout.Children.Add(BirthDateLayout);
            infoLayout.Children.Add(CreateSeparator());

            EmailEntry = CreateEntry(regularFont, Keyboard.Email);
            EmailEntry.IsReadOnly = true;
            infoLayout.Children.Add(CreateEntryRow(EmailEntry, null));
            infoLayout.Children.Add(CreateSeparator());

            infoFrame.Content = infoLayout;
            pageLayout.Children.Add(infoFrame);

            var campaignLayout = new StackLayout
            {
                Spacing = 0,
                Margin = new Thickness(20, 20, 20, 0),
                Padding = new Thickness(0, 5, 0, 5),
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start
            };

            InfoCheckBox = new CheckBox
            {
                Margin = new Thickness(0, 0, 0, 0),
                HeightRequest = 24,
                WidthRequest = 30,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.Start
            };
            campaignLayout.Children.Add(InfoCheckBox);

            InfoTitleLabel = new Label
            {
                FontFamily = regularFont,
                Text = "Kampanyalardan haberdar olmak istiyorum",
                TextColor = InputTextColor,
                FontSize = 11,
                Margin = new Thickness(10, 0, 0, 0),
                VerticalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                HeightRequest = 13
            };
            campaignLayout.Children.Add(InfoTitleLabel);
            pageLayout.Children.Add(campaignLayout);

            UpdateFrame = new Frame
            {
                Padding = new Thickness(0),
                Margin = new Thickness(20, 20, 20, 20),
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            if (Device.RuntimePlatform == Device.Android)
                UpdateFrame.CornerRadius = 60f;
            else if (Device.RuntimePlatform == Device.iOS)
                UpdateFrame.CornerRadius = 22f;
            UpdateFrame.HeightRequest = 45;
            var updateTapGestureRecognizer = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            updateTapGestureRecognizer.Tapped += OnUpdateLayoutTabbed;
            UpdateFrame.GestureRecognizers.Add(updateTapGestureRecognizer);

            UpdateLabel = new Label
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                TextColor = Color.White,
                FontSize = 14,
                FontFamily = GetFontFamily("RubikMedium"),
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            UpdateFrame.Content = UpdateLabel;
            pageLayout.Children.Add(UpdateFrame);

            var deleteLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Margin = new Thickness(0, 20, 0, 5)
            };
            var deleteTapGestureRecognizer = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            deleteTapGestureRecognizer.Tapped += OnDeleteTabbed;
            deleteLayout.GestureRecognizers.Add(deleteTapGestureRecognizer);
            deleteLayout.Children.Add(new Label { Text = "Hesabımı Sil" });
            pageLayout.Children.Add(deleteLayout);

            Content = pageLayout;
        }

        private static string GetFontFamily(string key)
        {
            // The font resources are OnPlatform<string>, converted to the running platform's value.
            // A missing key throws KeyNotFoundException, so the app resources must define every
            // font key used here.
            return (OnPlatform<string>)Application.Current.Resources[key];
        }

        private static ImageSource ConvertImageSource(string value)
        {
            // Turns a file name into an ImageSource through FFImageLoading's string converter; the
            // first two edit icons are built this way.
            return (ImageSource)new FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString(value);
        }

        private static ImageSource ProvideSvgImageSource(string value)
        {
            // Resolves an embedded SVG resource by running the markup extension directly, with no
            // service provider.
            return (ImageSource)((IMarkupExtension)new SvgImageResourceExtension { Source = value }).ProvideValue(null);
        }

        private static CustomEntry CreateEntry(string fontFamily, Keyboard keyboard)
        {
            return new CustomEntry
            {
                Margin = new Thickness(0, 0, 0, 0),
                FontFamily = fontFamily,
                FontSize = 14,
                TextColor = InputTextColor,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = 35,
                Keyboard = keyboard
            };
        }

        /// <summary>
        /// The entry fills and expands, which pushes the End-aligned icon to the right edge of the
        /// row. Passing null leaves the icon out, as the read-only e-mail row does.
        /// </summary>
        private static StackLayout CreateEntryRow(View entry, View editIconLayout)
        {
            var row = new StackLayout
            {
                Spacing = 0,
                Margin = new Thickness(0),
                Padding = new Thickness(15, 15, 15, 15),
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            row.Children.Add(entry);
            if (editIconLayout != null)
                row.Children.Add(editIconLayout);
            return row;
        }

        /// <summary>
        /// Wraps a 16 by 16 AspectFit SVG icon in a horizontal stack that is centered vertically
        /// and aligned to the end of its row.
        /// </summary>
        private static StackLayout CreateEditIconLayout(ImageSource source)
        {
            var icon = new SvgCachedImage
            {
                HeightRequest = 16,
                WidthRequest = 16,
                Aspect = Aspect.AspectFit,
                Source = source,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.End
            };
            var layout = new StackLayout
            {
                Margin = new Thickness(0),
                Spacing = 0,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.End,
                Orientation = StackOrientation.Horizontal
            };
            layout.Children.Add(icon);
            return layout;
        }

        /// <summary>
        /// A bar 1 unit high that spans the card width between rows.
        /// </summary>
        private static BoxView CreateSeparator()
        {
            return new BoxView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                HeightRequest = 1,
                BackgroundColor = SeparatorColor
            };
        }

        /// <summary>
        /// Picker rows are 55 high with 20 units of side padding. Stretch makes the title and the
        /// picker layout fill that height.
        /// </summary>
        private static FlexLayout CreatePickerRow()
        {
            return new FlexLayout
            {
                Direction = FlexDirection.Row,
                AlignItems = FlexAlignItems.Stretch,
                Margin = new Thickness(0, 0, 0, 0),
                Padding = new Thickness(20, 0, 20, 0),
                HeightRequest = 55
            };
        }

        private static Label CreatePickerTitle(string text, string fontFamily)
        {
            var label = new Label
            {
                Margin = new Thickness(0),
                Text = text,
                FontFamily = fontFamily,
                FontSize = 14,
                TextColor = InputTextColor,
                VerticalOptions = LayoutOptions.Start,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Start
            };
            // Grow 1 on both the title and the picker layout splits the row's leftover width
            // equally between them.
            FlexLayout.SetGrow(label, 1f);
            return label;
        }

        /// <summary>
        /// Adds a single-tap recognizer that calls the supplied handler, so a tap on this layout
        /// reaches the page's handler.
        /// </summary>
        private static StackLayout CreatePickerLayout(EventHandler tapped)
        {
            var layout = new StackLayout
            {
                Spacing = 0,
                Padding = new Thickness(0, 0, 0, 0),
                Margin = new Thickness(0, 0, 0, 0),
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            FlexLayout.SetGrow(layout, 1f);
            var tapGestureRecognizer = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            tapGestureRecognizer.Tapped += tapped;
            layout.GestureRecognizers.Add(tapGestureRecognizer);
            return layout;
        }

        private static Label CreateSelectedTitle(string fontFamily)
        {
            var label = new Label
            {
                FontFamily = fontFamily,
                FontSize = 14,
                TextColor = InputTextColor,
                VerticalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                Padding = new Thickness(0, 0, 10, 0)
            };
            FlexLayout.SetGrow(label, 1f);
            return label;
        }
    }
}
