/*
 * Shows Android alert dialogs, either with one button or as a confirm pair, each built fresh with
 * AlertDialog.Builder and shown at once. The overloads without a parent forward to the matching
 * parent overload and pass the Forms context, so all display logic sits in the three methods that
 * take a parent. A callback runs when its button is tapped, and the dialog then closes.
 */
using System;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace QuavoRo.UI.Dialogs
{
    /// <summary>
    /// Each dialog is non-cancelable, so back or outside taps never close it, only its buttons.
    /// parent must be an Android Context, or the cast throws. The forms without a parent, and a
    /// null parent, show on the activity the Forms app runs in.
    /// </summary>
    public class MessageDialog : IMessageDialog
    {
        public void Show(string title, string message, string buttonTitle) => Show(Xamarin.Forms.Forms.Context, title, message, buttonTitle);

        public void Show(string title, string message, string buttonTitle, Action dismiss) => Show(Xamarin.Forms.Forms.Context, title, message, buttonTitle, dismiss);

        public void Confirm(string title, string message, string positiveButtonTitle, string negativeButtonTitle, Action dismissPositive, Action dismissNegative = null) => Confirm(Xamarin.Forms.Forms.Context, title, message, positiveButtonTitle, negativeButtonTitle, dismissPositive, dismissNegative);

        public void Show(object parent, string title, string message, string buttonTitle)
        {
            var builderSuccess = new AlertDialog.Builder((Context)(parent ?? Xamarin.Forms.Forms.Context));
            builderSuccess.SetTitle(title);
            builderSuccess.SetMessage(message);
            builderSuccess.SetCancelable(false);
            // The empty handler still gives a button that simply closes the dialog.
            builderSuccess.SetPositiveButton(buttonTitle, delegate { return; });
            // Show returns before any button is tapped, so callers must react through the
            // callbacks, not after this call.
            builderSuccess.Create().Show();
        }

        public void Show(object parent, string title, string message, string buttonTitle, Action dismiss)
        {
            var builderSuccess = new AlertDialog.Builder((Context)(parent ?? Xamarin.Forms.Forms.Context));
            builderSuccess.SetTitle(title);
            builderSuccess.SetMessage(message);
            builderSuccess.SetCancelable(false);
            // dismiss is invoked without a null check, so passing null throws when the button is
            // tapped.
            builderSuccess.SetPositiveButton(buttonTitle, delegate { dismiss.Invoke(); return; });
            builderSuccess.Create().Show();
        }

        public void Confirm(object parent, string title, string message, string positiveButtonTitle, string negativeButtonTitle, Action dismissPositive, Action dismissNegative = null)
        {
            var builderSuccess = new AlertDialog.Builder((Context)(parent ?? Xamarin.Forms.Forms.Context));
            builderSuccess.SetTitle(title);
            builderSuccess.SetMessage(message);
            builderSuccess.SetCancelable(false);
            // Both callbacks are null-checked, so either may be null, as dismissNegative is by
            // default. Its button then only closes the dialog.
            builderSuccess.SetPositiveButton(positiveButtonTitle, delegate { dismissPositive?.Invoke(); return; });
            builderSuccess.SetNegativeButton(negativeButtonTitle, delegate { dismissNegative?.Invoke(); return; });
            builderSuccess.Create().Show();
        }
    }
}
