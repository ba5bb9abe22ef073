/*
 * Shows one product option as a picker whose first entry is the option name, followed by one entry
 * per value, with out-of-stock values marked through a localized format. UpdateData fills the
 * picker. Picking a value stores it in SelectedOptionValue, shows it uppercased in the label and
 * tells the owning page through Screen, which must be set before then.
 */
using System;
using System.Collections.Generic;
using QuavoRo.UI;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuavoRo {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProductOptionViewCell : Frame {
        public ProductDetailPage Screen { get; set; }

        private string _optionName;
        public string OptionName {
            get {
                return _optionName;
            }
        }

        /// <summary>
        /// Null while the placeholder or nothing is selected; otherwise the chosen value's name
        /// without the stock marker.
        /// </summary>
        private string _selectedOptionValue;
        public string SelectedOptionValue {
            get {
                return _selectedOptionValue;
            }
            set {
                _selectedOptionValue = value;
            }
        }
        private List<ProductOptionCellItemDTO> _items = null;

        public ProductOptionViewCell() {
            InitializeComponent();
            OptionPicker.SelectedIndexChanged += OptionPicker_SelectedIndexChanged;
        }

        private void OptionPicker_SelectedIndexChanged(object sender, EventArgs e) {
            Picker comboBox = sender as Picker;
            int si = comboBox.SelectedIndex;
            if (si == 0 || si == -1) {
                SelectedOptionValue = null;
                SelectedOptionLabel.Text = _items != null && _items.Count > 0 ? _items[0].ValueName.ToUpper() : null;
            }else {
                // The picker index is one ahead of _items because index 0 is the option name; for
                // example, index 2 picks _items[1].
                var productItem = _items[si - 1];
                SelectedOptionValue = productItem.ValueName;
                SelectedOptionLabel.Text = productItem.ValueName.ToUpper();
                Screen.UpdateProductOptionViews(_optionName, true);
            }
        }

        public void OnOptionLayoutTabbed(object sender, EventArgs e) {
            OptionPicker.Focus();
        }

        public void UpdateData(string optionName, List<ProductOptionCellItemDTO> items) {
            _optionName = optionName;
            _items = items;
            var comboItems = new List<string>();
            comboItems.Add(_optionName);
            if(items != null && items.Count > 0) {
                foreach (var item in items) {
                    if (item.InStock) {
                        comboItems.Add(item.ValueName);
                    }else {
                        // Out-of-stock values keep their position, so picker indexes still line up
                        // with _items.
                        comboItems.Add(string.Format(Lang.Get(LangKey.PRODUCT_OUT_OF_STOCK_FORMAT), item.ValueName));
                    }
                }
            }
            
            OptionPicker.ItemsSource = comboItems;
            // Index 0 is the option name, so the cell starts with no value chosen.
            OptionPicker.SelectedIndex = 0;
            SelectedOptionLabel.Text = comboItems[0].ToUpper();
        }

        public class ProductOptionCellItemDTO{
            public string ValueName { get; set; }
            public bool InStock { get; set; }
        }
    }
}
