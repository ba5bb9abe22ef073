/*
 * Declares a waiting dialog shown over a parent view, optionally with text, and hidden.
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
