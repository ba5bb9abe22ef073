// Stand-in for ZXing.Net.Mobile.Forms (not served): the camera scanner view and its overlay. There
// is no camera: the device host hands a scanned code to Scan, which raises OnScanResult as the
// camera would. The result types come from the served ZXing.Net.
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using ZXing;

namespace ZXing.Mobile
{
    public class MobileBarcodeScanningOptions
    {
        public List<BarcodeFormat> PossibleFormats { get; set; }
    }
}

namespace ZXing.Net.Mobile.Forms
{
    public class ZXingScannerView : View
    {
        public delegate void ScanResultDelegate(Result result);

        public event ScanResultDelegate OnScanResult;

        public ZXing.Mobile.MobileBarcodeScanningOptions Options { get; set; }

        public bool IsScanning { get; set; }

        public bool IsTorchOn { get; set; }

        /// <summary>
        /// The camera read a code: raised only while scanning, and only for a format the options
        /// allow.
        /// </summary>
        public bool Scan(string text, BarcodeFormat format)
        {
            if (!IsScanning || (Options?.PossibleFormats != null && !Options.PossibleFormats.Contains(format)))
            {
                return false;
            }
            OnScanResult?.Invoke(new Result(text, null, null, format));
            return true;
        }
    }

    public class ZXingDefaultOverlay : Grid
    {
        public delegate void FlashButtonClickedDelegate(Button sender, EventArgs e);

        public event FlashButtonClickedDelegate FlashButtonClicked;

        public string TopText { get; set; }

        public string BottomText { get; set; }

        public bool ShowFlashButton { get; set; }
    }
}
