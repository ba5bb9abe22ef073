using Android.App;
using QuavoRo.UI.Dialogs;

namespace QuavoRo.UI.Dialogs
{
    public class WaitingDialog : IWaitingDialog
    {
        private string _text;
        private ProgressDialog _progressDialog;

        public WaitingDialog() : this(string.Empty)
        {
        }

        public WaitingDialog(string text)
        {
            _text = text;
        }

        public void Show(object parentView)
        {
            // A second Show while one is showing keeps that one, so one Hide closes it.
            if (_progressDialog != null && _progressDialog.IsShowing)
            {
                return;
            }
            // parentView is an Android Context, usually the Activity; a Forms page shows the dialog
            // on the activity the Forms app runs in.
            _progressDialog = new ProgressDialog(parentView as Android.Content.Context ?? Xamarin.Forms.Forms.Context);
            _progressDialog.Indeterminate = true;
            // The user cannot dismiss it, so only Hide closes it.
            _progressDialog.SetCancelable(false);
            _progressDialog.SetMessage(_text);
            _progressDialog.Show();
        }

        public void Show(object parentView, string text)
        {
            // The text is kept for later Show(parentView) calls.
            _text = text;
            if (_progressDialog != null && _progressDialog.IsShowing)
            {
                _progressDialog.SetMessage(_text);
                return;
            }
            _progressDialog = new ProgressDialog(parentView as Android.Content.Context ?? Xamarin.Forms.Forms.Context);
            _progressDialog.Indeterminate = true;
            _progressDialog.SetCancelable(false);
            _progressDialog.SetMessage(_text);
            _progressDialog.Show();
        }

        public void Hide()
        {
            // Hide before Show, or called twice, does nothing.
            if (_progressDialog != null && _progressDialog.IsShowing)
            {
                _progressDialog.Dismiss();
            }
        }
    }
}
