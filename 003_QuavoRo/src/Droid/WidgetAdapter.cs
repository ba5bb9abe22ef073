/*
 * Adapts the store's widget list to the home page's list view. GetView builds each row by the
 * widget's type, inflating the matching cell and filling it from that widget's part. A tap reaches
 * RowButtonClick, which passes the row's widget to the screen through TableRowSelected.
 */
using System.Collections.Generic;
using Android.App;
using Android.Views;
using QuavoRo.DTO;

namespace QuavoRo.Droid
{
    /// <summary>
    /// Rows of the home page, one per store widget: sliders, category lists and product lists.
    /// Widget types with no native cell show as empty rows.
    /// </summary>
    public class WidgetAdapter : BaseAdapter
    {
        private Activity _activity;
        private List<WidgetDTO> _widgets;

        public WidgetAdapter(Activity activity, List<WidgetDTO> widgets) : base(activity)
        {
            _activity = activity;
            // A store without widgets shows an empty home page.
            _widgets = widgets ?? new List<WidgetDTO>();
        }

        public override Java.Lang.Object GetItem(int position)
        {
            // No Java object is offered per row; the widgets are read from _widgets directly.
            return null;
        }

        public override long GetItemId(int position)
        {
            // The position doubles as the row ID.
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // Each call inflates a new cell; convertView is not read.
            var widget = _widgets[position];
            switch (widget.WidgetType)
            {
                case WidgetType.Slider:
                    var sliderCell = new SliderWidgetCell(_activity.LayoutInflater.Inflate(Resource.Layout.slider_widget_cell, parent, false));
                    sliderCell.UpdateData(widget.SliderWidget);
                    return sliderCell.View;
                case WidgetType.CategoryList:
                    var categoryCell = new CategoryListWidgetCell(_activity.LayoutInflater.Inflate(Resource.Layout.category_list_widget_cell, parent, false));
                    categoryCell.UpdateData(widget.CategoryListWidget);
                    return categoryCell.View;
                case WidgetType.ProductList:
                    var productCell = new ProductListHorizontalWidgetCell(_activity.LayoutInflater.Inflate(Resource.Layout.product_list_horizontal_widget_cell, parent, false));
                    productCell.UpdateData(widget.ProductListWidget);
                    return productCell.View;
                default:
                    return new View(_activity);
            }
        }

        public override int Count
        {
            get
            {
                // A null list was replaced with an empty one in the constructor, so the count is
                // zero then.
                return _widgets.Count;
            }
        }

        public override void RowButtonClick(int position)
        {
            base.RowButtonClick(position);
            // The row's WidgetDTO is sent as the data argument.
            OnTableRowSelected(position, _widgets[position]);
        }
    }
}
