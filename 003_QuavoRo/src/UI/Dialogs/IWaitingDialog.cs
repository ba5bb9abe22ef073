/*
 * Contract for a progress dialog shown over a parent, with optional text, and hidden again with
 * Hide.
 */
namespace QuavoRo.UI.Dialogs
{
    public interface IWaitingDialog
    {
        void Show(object parentView);

        void Show(object parentView, string text);

        void Hide();
    }
}
