/*
 * Shows one custom field as a spinner whose first entry is the field title, used as a hint,
 * followed by each option name. The constructors inflate the layout and hook the selection
 * handler. UpdateData must run before any selection is handled, because the handler reads the
 * stored field's options. The handler maps the chosen position back to an option value kept in
 * CustomFieldValue, or null while the hint row is chosen.
 */
using QuavoRo.UI.Dialogs;
using QuavoRo.UI;
using QuavoRo.Services;
using QuavoRo.Network;
using QuavoRo.DTO;
using System.Collections.Generic;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using Android.Runtime;
using QuavoRo.Droid;
using Android.Content;

namespace QuavoRo.Droid
{
    public class DropdownCustomFieldView : LinearLayout
    {
        public View View { get; private set; }

        public ProductDetailScreen Screen { get; set; }

        private CustomFieldDTO _customField;
        public CustomFieldDTO CustomField { get { return _customField; } }

        private string _customFieldValue;
        public string CustomFieldValue { 
            get { return _customFieldValue; }
            set { _customFieldValue = value; }
        }

        private Spinner _mainSpinner;

        public DropdownCustomFieldView(Context context) : base(context)
        {
            Initialize(context);
        }

        public DropdownCustomFieldView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize(context);
        }

        public DropdownCustomFieldView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize(context);
        }

        private void Initialize(Context context)
        {
            LayoutInflater inflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);
            // attachToRoot is true, so the inflated children become children of this view and
            // FindViewById on this finds the spinner.
            View = inflater.Inflate(Resource.Layout.dropdown_custom_field_view, this, true);

            _mainSpinner = FindViewById<Spinner>(Resource.Id.DropdownCustomFieldViewMainSpinner);
            _mainSpinner.ItemSelected += HandleMainSpinnerItemSelected;
        }

        public void UpdateData(CustomFieldDTO customField)
        {
            _customField = customField;

            // set the values
            var values = new List<string>();
            // The title sits at index 0, so option i appears at position i + 1.
            values.Add(customField.Title);

            foreach (var option in customField.Options)
            {
                values.Add(option.Name);
            }

            var adapter = new ArrayAdapter<string>(this.Context, Android.Resource.Layout.SimpleSpinnerItem, values);

            adapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
            _mainSpinner.Adapter = adapter;
            // Starts on the title row. With three options the list has four entries, at positions
            // 0 to 3.
            _mainSpinner.SetSelection(0, false);
        }

        protected void HandleMainSpinnerItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            // first index is for the hint, so set the option at position - 1
            if (e.Position == 0)
            {
                _customFieldValue = null;
            }
            else
            {
                // Example: position 2 picks Options[1].Value, the second option.
                _customFieldValue = _customField.Options[e.Position - 1].Value;
            }
        }
    }
}
