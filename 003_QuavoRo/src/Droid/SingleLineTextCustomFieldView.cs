/*
 * Shows one custom field as a single edit text whose hint is the field title and whose text is the
 * field's value. The constructors inflate the layout and find the edit text. UpdateData stores the
 * field, sets the hint and picks the keyboard from the field type. CustomFieldValue reads and
 * writes the edit text directly, with no cached copy.
 */
using QuavoRo.UI.Dialogs;
using QuavoRo.UI;
using QuavoRo.Services;
using QuavoRo.Network;
using QuavoRo.DTO;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using Android.Runtime;
using QuavoRo.Droid;
using Android.Content;

namespace QuavoRo.Droid
{
    public class SingleLineTextCustomFieldView : LinearLayout
    {
        public View View { get; private set; }

        public ProductDetailScreen Screen { get; set; }
        private CustomFieldDTO _customField;
        public CustomFieldDTO CustomField { get { return _customField; } }
        private EditText _mainEditText;

        public string CustomFieldValue
        { 
            get { return _mainEditText.Text; }
            set { _mainEditText.Text = value; }
        }

        public SingleLineTextCustomFieldView(Context context) : base(context)
        {
            Initialize(context);
        }

        public SingleLineTextCustomFieldView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize(context);
        }

        public SingleLineTextCustomFieldView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize(context);
        }

        private void Initialize(Context context)
        {
            LayoutInflater inflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);
            View = inflater.Inflate(Resource.Layout.single_line_text_custom_field_view, this, true);

            _mainEditText = FindViewById<EditText>(Resource.Id.SingleLineTextCustomFieldViewMainEditText);
        }

        public void UpdateData(CustomFieldDTO customField)
        {
            _customField = customField;
            // The title serves only as a hint, so it disappears once text is entered, unlike the
            // multi-line view's separate label.
            _mainEditText.Hint = customField.Title;

            // Only SingleLineText and Numeric change InputType. Any other type keeps what the
            // layout sets.
            if (_customField.CustomFieldType == CustomFieldType.SingleLineText)
            {
                _mainEditText.InputType = Android.Text.InputTypes.ClassText;   
            }
            else if (_customField.CustomFieldType == CustomFieldType.Numeric)
            {
                // The number class limits the keyboard to digits, but CustomFieldValue still
                // returns the value as a string.
                _mainEditText.InputType = Android.Text.InputTypes.ClassNumber;   
            }
        }
    }
}
