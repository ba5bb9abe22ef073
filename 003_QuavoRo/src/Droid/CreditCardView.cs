/*
 * Card-entry widget that inflates its own layout with owner, number, expiry and CVC fields and
 * exposes their values as read-only properties. Owner, number and CVC are read live from their
 * text fields, while expiry month and year sit in fields that only the expiry dialog sets.
 * Focusing the expiry field opens a month and year picker dialog; confirming it stores both values
 * and writes them back into the field.
 */
using System;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace QuavoRo.Droid
{
    public class CreditCardView : Android.Widget.LinearLayout
    {
        private Activity _activity;
        private EditText _cardOwnerEditText;
        private EditText _cardNumberEditText;
        private EditText _expireDateEditText;
        private EditText _cvc2EditText;

        /// <summary>
        /// Null until the expiry dialog is confirmed; CheckoutScreen treats null as a missing
        /// expiry date.
        /// </summary>
        private int? _expireMonth;
        private int? _expireYear;

        public string CardOwner
        {
            get
            {
                return _cardOwnerEditText.Text;
            }
        }

        public string CardNumber
        {
            get
            {
                return _cardNumberEditText.Text;
            }
        }

        public int? ExpireMonth
        {
            get
            {
                return _expireMonth;
            }
        }

        public int? ExpireYear
        {
            get
            {
                return _expireYear;
            }
        }

        public string Cvc2
        {
            get
            {
                return _cvc2EditText.Text;
            }
        }

        /// <summary>
        /// Every constructor goes through Initialize, so the view is set up the same way whether it
        /// is created in code or inflated from XML.
        /// </summary>
        public CreditCardView (Context context) : base (context)
        {
            this.Initialize (context);
        }

        public CreditCardView (Context context, Android.Util.IAttributeSet attrs) : base (context, attrs)
        {
            this.Initialize (context);
        }

        public CreditCardView (Context context, Android.Util.IAttributeSet attrs, int defStyle) : base (context, attrs, defStyle)
        {
            this.Initialize (context);
        }

        private void Initialize (Context context)
        {
            // The context must be an Activity: the dialog needs it for its inflater and builder,
            // and any other context makes this cast throw.
            _activity = (Activity)context;

            var inflater = (LayoutInflater)context.GetSystemService (Context.LayoutInflaterService);
            // attachToRoot true adds the inflated layout as this view's children, so the
            // FindViewById calls below search inside it.
            var view = inflater.Inflate (Resource.Layout.credit_card_view, this, true);

            _cardOwnerEditText = this.FindViewById<EditText>(Resource.Id.CreditCardViewCardOwnerEditText);
            _cardOwnerEditText.Hint = QuavoRo.UI.Lang.Get(QuavoRo.UI.LangKey.CREDIT_CARD_OWNER);

            _cardNumberEditText = this.FindViewById<EditText>(Resource.Id.CreditCardViewCardNumberEditText);
            _cardNumberEditText.Hint = QuavoRo.UI.Lang.Get(QuavoRo.UI.LangKey.CREDIT_CARD_NUMBER);

            _expireDateEditText = this.FindViewById<EditText>(Resource.Id.CreditCardViewExpireDateEditText);
            _expireDateEditText.Hint = QuavoRo.UI.Lang.Get(QuavoRo.UI.LangKey.CREDIT_CARD_EXPIRE_DATE);
            // The dialog opens whenever the field gains focus; both dialog buttons move focus to
            // the CVC field, so focusing the expiry field again reopens it.
            _expireDateEditText.FocusChange += (object sender, FocusChangeEventArgs e) => {
                if (e.HasFocus)
                {
                    this.ShowCreditCardExpireDateDialog();
                }
            };

            _cvc2EditText = this.FindViewById<EditText>(Resource.Id.CreditCardViewCVC2EditText);
            _cvc2EditText.Hint = QuavoRo.UI.Lang.Get(QuavoRo.UI.LangKey.CREDIT_CARD_CVV);
        }

        /// <summary>
        /// Builds a new dialog on each call, with months 1 to 12 and years from the current year to
        /// ten years later, eleven choices in all.
        /// </summary>
        public void ShowCreditCardExpireDateDialog ()
        {            
            var view = _activity.LayoutInflater.Inflate(Resource.Layout.credit_card_date_picker_view, null);

            var monthNumberPicker = view.FindViewById<NumberPicker>(Resource.Id.CreditCardDatePickerViewMonthNumberPicker);
            monthNumberPicker.MinValue = 1;
            monthNumberPicker.MaxValue = 12;

            var yearNumberPicker = view.FindViewById<NumberPicker>(Resource.Id.CreditCardDatePickerViewYearNumberPicker);
            yearNumberPicker.MinValue = DateTime.Now.Year;
            yearNumberPicker.MaxValue = DateTime.Now.Year + 10;

            var alert = new AlertDialog.Builder(_activity);
            alert.SetView (view);
            alert.SetTitle (QuavoRo.UI.Lang.Get(QuavoRo.UI.LangKey.CREDIT_CARD_EXPIRE_DATE));
            alert.SetPositiveButton (QuavoRo.UI.Lang.Get(QuavoRo.UI.LangKey.OK), (senderAlert, args) => {

                // Values are stored only on OK; Cancel keeps any earlier choice.
                _expireMonth = monthNumberPicker.Value;
                _expireYear = yearNumberPicker.Value;

                // The month is zero-padded to two digits, so month 3 is shown as 03, followed by a
                // slash and the four-digit year.
                _expireDateEditText.Text = string.Format("{0:D2} / {1}", _expireMonth, _expireYear);
                _cvc2EditText.RequestFocus();
            });
            alert.SetNegativeButton (QuavoRo.UI.Lang.Get(QuavoRo.UI.LangKey.CANCEL), (senderAlert, args) => {
                _cvc2EditText.RequestFocus();
            });

            alert.Show ();   
        }
    }
}
