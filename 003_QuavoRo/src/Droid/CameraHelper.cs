/*
 * Wraps the ZXing mobile scanner. Scan stores the calling activity and opens a scanner with
 * localized hint and button texts. A non-empty result is reported through the ScanCompleted event
 * on that activity's UI thread. Cancelled or failed scans and empty results raise nothing.
 */
using System;
using ZXing.Mobile;
using System.Threading.Tasks;
using QuavoRo.UI.Dialogs;
using QuavoRo.UI;
using Android.App;

namespace QuavoRo.Droid
{
    /// <summary>
    /// Hilft beim Scannen von Barcodes.
    /// </summary>
    public class CameraHelper
    {
        // Events
        public event ScanCompletedHandler                   ScanCompleted;

        // Services
        private IMessageDialog                              _messageDialog;
        
        //Variablen
        private Activity                                    _activity;

        public CameraHelper(IMessageDialog messageDialog)
        {
            _messageDialog = messageDialog;
        }

        public void Scan(Activity activity)
        {
            // Stored before scanning because the continuation needs the activity to get back onto
            // the UI thread.
            _activity = activity;

            StartScan();
        }

        private void StartScan()
        {
            var barCodeScanner                          = new MobileBarcodeScanner();
            barCodeScanner.TopText                  = Lang.Get(LangKey.CAMERA_HINT);
            barCodeScanner.CancelButtonText         = Lang.Get(LangKey.CANCEL);
            barCodeScanner.FlashButtonText          = Lang.Get(LangKey.FLASH);
            barCodeScanner.CameraUnsupportedMessage = Lang.Get(LangKey.CAMERA_UNSUPPORTED);
            // The continuation may run off the UI thread, so the event is raised through
            // RunOnUiThread and handlers can touch views directly.
            barCodeScanner.Scan().ContinueWith((t) =>
            {
                if (t.Status == TaskStatus.RanToCompletion)
                {
                    var result = t.Result;
                    if (result != null && !String.IsNullOrEmpty(result.Text))
                    {
                        _activity.RunOnUiThread(() =>
                        {
                            OnScanCompleted(result.Text);
                        });
                    }
                }
            });
        }
          
        /// <summary>
        /// Raises ScanCompleted with this helper as sender; nothing happens when no handler is
        /// attached.
        /// </summary>
        public void OnScanCompleted(string text)
        {
            if (ScanCompleted != null)
                ScanCompleted(this, text);
        }

    }    
}
