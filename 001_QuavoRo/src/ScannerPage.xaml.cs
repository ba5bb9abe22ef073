/*
 * Shows a full-screen barcode camera view with an overlay and turns the first scanned code into a
 * product search. OnAppearing builds the scanner and overlay into ScannerGrid only when the grid
 * is empty, then starts scanning. The first scan result stops the camera, empties the grid on the
 * main thread and pushes a products page that searches for the scanned text. The scanHandled flag,
 * reset on each rebuild, keeps repeated scan callbacks from navigating more than once.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using ZXing;
using ZXing.Mobile;
using QuavoRo.Services;
using QuavoRo.UI;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Unity.Resolution;
using ZXing.Net.Mobile.Forms;
using Unity.Injection;

namespace QuavoRo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScannerPage : ContentPage
    {
        private ZXingScannerView zXingScannerView;
        private ZXingDefaultOverlay zXingDefaultOverlay;
        /// <summary>
        /// Holds 0 until a scan is handled, then 1; it goes back to 0 only when the controls are
        /// rebuilt.
        /// </summary>
        private int scanHandled;

        /// <summary>
        /// Constructor.
        /// </summary>
		public ScannerPage()
		{
			InitializeComponent();
		}

        public void InitializeViewControls()
        {
            // The grid is empty on first appearance and after a scan has cleared it; otherwise the
            // existing scanner and its scanHandled value are kept as they are.
            if (ScannerGrid.Children.Count == 0)
            {
                ScannerGrid.Children.Clear();
                zXingScannerView = null;
                zXingDefaultOverlay = null;
                scanHandled = 0;

                zXingScannerView = new ZXingScannerView();
                zXingScannerView.HorizontalOptions = LayoutOptions.FillAndExpand;
                zXingScannerView.VerticalOptions = LayoutOptions.FillAndExpand;
                zXingScannerView.OnScanResult += (result) => ZxingScannerView_OnScanResult(result);

                // Limits decoding to these eight formats.
                MobileBarcodeScanningOptions scanningOptions = new MobileBarcodeScanningOptions
                {
                    PossibleFormats = new List<BarcodeFormat>()
                        {
                            BarcodeFormat.QR_CODE,
                            BarcodeFormat.AZTEC,
                            BarcodeFormat.CODABAR,
                            BarcodeFormat.CODE_39,
                            BarcodeFormat.CODE_93,
                            BarcodeFormat.CODE_128,
                            BarcodeFormat.EAN_8,
                            BarcodeFormat.EAN_13,
                        },
                };
                zXingScannerView.Options = scanningOptions;

                zXingDefaultOverlay = new ZXingDefaultOverlay();
                zXingDefaultOverlay.TopText = Lang.Get(LangKey.PHONE_HOLD_UP);
                zXingDefaultOverlay.BottomText = Lang.Get(LangKey.AUTO_SCAN);
                zXingDefaultOverlay.ShowFlashButton = true;
                zXingDefaultOverlay.FlashButtonClicked += (sender, e) => ZXingOverlay_FlashButtonClicked(sender, e);

                ScannerGrid.Children.Add(zXingScannerView);
                ScannerGrid.Children.Add(zXingDefaultOverlay);
            }
        }

        private void ZXingOverlay_FlashButtonClicked(Button sender, EventArgs e)
        {
            // Each tap of the flash button flips the torch from its current state.
            zXingScannerView.IsTorchOn = !zXingScannerView.IsTorchOn;
        }

        private void ZxingScannerView_OnScanResult(Result result)
        {
            // Only the first result is handled; scanning stops before the main-thread work is
            // queued, and any later results are ignored while the page is being torn down.
            if (Interlocked.Exchange(ref scanHandled, 1) == 1)
                return;
            zXingScannerView.IsScanning = false;
            Device.BeginInvokeOnMainThread(() =>
            {
                // Emptying the grid makes the next OnAppearing build a new scanner with
                // scanHandled back at 0.
                ScannerGrid.Children.Clear();
                zXingScannerView = null;
                zXingDefaultOverlay = null;

                // The overrides are matched by constructor parameter name: the scanned text
                // becomes searchText, both category values are null, and showAll and isTabbedRoot
                // are false.
                ProductsPage productsPage = Container.Resolve<ProductsPage>(new ParameterOverride("categoryID", new InjectionParameter<String>(null)),
                                                                  new ParameterOverride("categoryName", new InjectionParameter<String>(null)),
                                                                  new ParameterOverride("searchText", result.Text),
                                                                  new ParameterOverride("showAll", false),
                                                                  new ParameterOverride("isTabbedRoot", false));
                Navigation.PushAsync(productsPage);
            });
        }

		protected override void OnAppearing()
		{
			base.OnAppearing();

            InitializeViewControls();
            // Runs after InitializeViewControls so that the field refers to the scanner now in the
            // grid; scanning restarts each time the page appears.
            zXingScannerView.IsScanning = true;
        }
    }
}
