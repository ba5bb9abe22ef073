using System;
using System.Collections.Generic;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using QuavoRo.DTO;
using QuavoRo.UI;
using QuavoRo.UI.Dialogs;

namespace QuavoRo.Droid
{
    /// <summary>
    /// One choice in an option spinner, together with whether any variant holding that value can
    /// still be bought.
    /// </summary>
    public class ProductOptionViewItemDTO
    {
        public string ValueName { get; set; }

        public bool InStock { get; set; }
    }

    /// <summary>
    /// Class ProductOptionView.
    /// </summary>
    /// <seealso cref="Android.Widget.LinearLayout" />
    public class ProductOptionView : LinearLayout
    {
        /// <summary>
        /// The screen
        /// </summary>
        public ProductDetailScreen Screen { get; set; }
        
        /// <summary>
        /// The option name
        /// </summary>
        private string _optionName;
        /// <summary>
        /// Gets the name of the option.
        /// </summary>
        /// <value>The name of the option.</value>
        public string OptionName
        {
            get { return this._optionName; }
        }

        /// <summary>
        /// The selected option value
        /// </summary>
        private string _selectedOptionValue;
        /// <summary>
        /// Gets or sets the selected option value.
        /// </summary>
        /// <value>The selected option value.</value>
        public string SelectedOptionValue
        {
            get { return _selectedOptionValue; }
            set { _selectedOptionValue = value; }
        }

        /// <summary>
        /// The option spinner
        /// </summary>
        private Spinner _optionSpinner;

        /// <summary>
        /// The items
        /// </summary>
        private List<ProductOptionViewItemDTO> _items;

        /// <summary>
        /// Initializes a new instance of the <see cref="ProductOptionView" /> class.
        /// </summary>
        /// <param name="context">The context.</param>
        public ProductOptionView(Context context) : base(context)
        {
            Initialize(context);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ProductOptionView" /> class.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="attrs">The attrs.</param>
        public ProductOptionView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize(context);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ProductOptionView" /> class.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="attrs">The attrs.</param>
        /// <param name="defStyle">The definition style.</param>
        public ProductOptionView(Context context, IAttributeSet attrs, int defStyle): base (context, attrs, defStyle)
        {
            Initialize(context);
        }
        
        /// <summary>
        /// Initialize view.
        /// </summary>
        /// <param name="context">Context.</param>
        private void Initialize(Context context)
        {
            var inflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);
            inflater.Inflate(Resource.Layout.product_option_view, this, true);

            this._optionSpinner = FindViewById<Spinner>(Resource.Id.ProductOptionViewOptionSpinner);
            this._optionSpinner.ItemSelected += this.HandleOptionSpinnerItemSelected;
        }

        /// <summary>
        /// Updates the product option data.
        /// </summary>
        /// <param name="optionName">Option name.</param>
        /// <param name="items">Items.</param>
        public void UpdateData(String optionName, List<ProductOptionViewItemDTO> items)
        {
            this._optionName = optionName;
            this._items = items;

            List<string> names = new List<string>();
            // Position 0 is always the option name, used as a placeholder. Spinner position n maps
            // to _items[n - 1].
            names.Add(this._optionName);
            if (items != null && items.Count > 0)
            {
                foreach (var item in items)
                {
                    if (item.InStock)
                    {
                        names.Add(item.ValueName);
                    }
                    else
                    {
                        // Out-of-stock values stay in the list so the user can see them, but they
                        // are labelled and refused when picked.
                        names.Add(string.Format(Lang.Get(LangKey.PRODUCT_OUT_OF_STOCK_FORMAT), item.ValueName));
                    }
                }
            }
            var spinnerArrayAdapter = new ArrayAdapter<String>(this.Context, Android.Resource.Layout.SimpleSpinnerItem, names);
            spinnerArrayAdapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
            this._optionSpinner.Adapter = spinnerArrayAdapter;
            // Passing animate false resets to the placeholder. Android may still raise
            // ItemSelected for position 0, which only clears the selection.
            this._optionSpinner.SetSelection(0, false);
        }

        /// <summary>
        /// Handles the option spinner item selected event.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        protected void HandleOptionSpinnerItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            if (e.Position == 0)
            {
                // Choosing the placeholder clears the value without telling the screen. The later
                // options and the variant keep their previous state until another value is chosen.
                this.SelectedOptionValue = null;
            }
            else
            {
                var item = this._items[e.Position - 1];
                if (item.InStock)
                {
                    this.SelectedOptionValue = item.ValueName;
                    this.Screen.UpdateProductOptionViews(this._optionName, true);
                }
                else
                {
                    // The spinner goes back to the placeholder and SelectedOptionValue is left
                    // unchanged. The option therefore still counts as unselected when AddToCart
                    // checks it.
                    this._optionSpinner.SetSelection(0, false);

                    var messageDialog = Container.Resolve<IMessageDialog>();
                    messageDialog.Show((Android.App.Activity)this.Context, Lang.Get(LangKey.WARNING), Lang.Get(LangKey.PRODUCT_OUT_OF_STOCK), Lang.Get(LangKey.OK));
                }
            }
        }
    }
}
