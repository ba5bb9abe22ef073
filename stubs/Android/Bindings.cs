// Stand-ins for the Android binding libraries the native screens use (see Android.csproj):
// Picasso records the URL it loads into an image view; Calligraphy's wrapper hands the context on;
// AutofitTextView is a text view; SlidingMenu holds a menu view that is shown or hidden; the
// barcode scanner waits for the code the device host holds in front of the camera
// (AndroidHost.Phone.Scan), or for its cancel button.
using System.Threading.Tasks;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace Square.Picasso
{
    public class Picasso : Java.Lang.Object
    {
        public static Picasso With(Context context) => new Picasso();

        public RequestCreator Load(string path) => new RequestCreator(path);

        /// <summary>
        /// Loads finish at once here, so none is pending.
        /// </summary>
        public void CancelRequest(ImageView view)
        {
        }
    }

    public class RequestCreator : Java.Lang.Object
    {
        private readonly string _path;

        public RequestCreator(string path)
        {
            _path = path;
        }

        public void Into(ImageView target)
        {
            target.Source = _path;
        }
    }
}

namespace Calligraphy
{
    public static class CalligraphyContextWrapper
    {
        public static Context Wrap(Context context) => context;
    }
}

namespace ME.Grantland.Widget
{
    public class AutofitTextView : TextView
    {
        public AutofitTextView(Context context) : base(context)
        {
        }
    }
}

namespace SlidingMenuSharp
{
    /// <summary>
    /// A menu view that slides over the activity's content.
    /// </summary>
    public class SlidingMenu : FrameLayout
    {
        public SlidingMenu(Context context) : base(context)
        {
            Visibility = ViewStates.Gone;
        }

        public View Menu
        {
            get => ChildCount > 0 ? GetChildAt(0) : null;
            set
            {
                RemoveAllViews();
                AddView(value);
            }
        }

        public const int SlidingContent = 1;

        public void AttachToActivity(Android.App.Activity activity, int slideStyle)
        {
            activity.Decor = this;
        }

        public void ShowMenu()
        {
            Visibility = ViewStates.Visible;
        }

        public void ShowContent()
        {
            Visibility = ViewStates.Gone;
        }
    }
}

namespace ZXing.Mobile
{
    public class MobileBarcodeScanner : Java.Lang.Object
    {
        private TaskCompletionSource<ZXing.Result> _scan;

        /// <summary>The scanner showing its camera, if any.</summary>
        public static MobileBarcodeScanner Open { get; private set; }

        public string TopText { get; set; }

        public string CancelButtonText { get; set; }

        public string FlashButtonText { get; set; }

        public string CameraUnsupportedMessage { get; set; }

        public Task<ZXing.Result> Scan()
        {
            _scan = new TaskCompletionSource<ZXing.Result>();
            Open = this;
            return _scan.Task;
        }

        /// <summary>
        /// The camera reads a code, or the user cancels with a null code.
        /// </summary>
        public void Deliver(string code, BarcodeFormat format = BarcodeFormat.EAN_13)
        {
            Open = null;
            _scan.TrySetResult(code == null ? null : new ZXing.Result(code, null, null, format));
        }

        public override string ToString() => "scanner: " + TopText + " [" + CancelButtonText + "] [" + FlashButtonText + "]";
    }
}
