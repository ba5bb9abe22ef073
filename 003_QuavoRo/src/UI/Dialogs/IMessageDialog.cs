/*
 * Contract for message dialogs. Show takes one button and an optional dismiss callback, and
 * Confirm takes two buttons whose negative callback may be omitted.
 */
using System;
using QuavoRo.UI;

namespace QuavoRo.UI.Dialogs
{
    public partial interface IMessageDialog
    {
        void Show(object parent, string title, string message, string buttonTitle);

        void Show(object parent, string title, string message, string buttonTitle, Action dismiss);

        void Confirm(object parent, string title, string message, string positiveButtonTitle, string negativeButtonTitle, 
           Action dismissPositive, Action dismissNegative = null);
    }
}
