/*
 * Shows one custom field as a title label above a free-text box whose contents are the field's
 * value. The constructors inflate the layout and look up both views, and UpdateData then stores
 * the field and fills the title. Unlike the dropdown view, no separate value is cached:
 * CustomFieldValue reads and writes the text box directly.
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
    public class MultiLineTextCustomFieldView : LinearLayout
    {
        public View View { get; private set; }

        public ProductDetailScreen Screen { get; set; }

        private CustomFieldDTO _customField;
        public CustomFieldDTO CustomField { get { return _customField; } }

        private TextView _titleTextView;
        private EditText _mainEditText;

        /// <summary>
        /// Setting this replaces the whole text, so a stored value can be put back after UpdateData
        /// has configured the box.
        /// </summary>
        public string CustomFieldValue
        { 
            get { return _mainEditText.Text; }
            set { _mainEditText.Text = value; }
        }

        public MultiLineTextCustomFieldView(Context context) : base(context)
        {
            Initialize(context);
        }

        public MultiLineTextCustomFieldView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize(context);
        }

        public MultiLineTextCustomFieldView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize(context);
        }

        private void Initialize(Context context)
        {
            LayoutInflater inflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);
            // attachToRoot is true, so both views are found with FindViewById on this view itself.
            View = inflater.Inflate(Resource.Layout.multi_line_text_custom_field_view, this, true);

            _titleTextView = FindViewById<TextView>(Resource.Id.MultiLineTextCustomFieldViewTitleTextView);
            _mainEditText = FindViewById<EditText>(Resource.Id.MultiLineTextCustomFieldViewMainEditText);
        }

        public void UpdateData(CustomFieldDTO customField)
        {
            // UpdateData must run before CustomField is read, or the property returns null.
            _customField = customField;
            _titleTextView.Text = customField.Title;
            // Setting InputType replaces the layout's flags, so the multi-line flag is set with
            // plain text input here.
            _mainEditText.InputType = Android.Text.InputTypes.ClassText | Android.Text.InputTypes.TextFlagMultiLine;
        }
    }
}
