/*
 * Binds one horizontal product row: a title and a sideways-scrolling product list. The constructor
 * finds both views, colours the title with the store theme's primary colour and adds horizontal
 * dividers. UpdateData fills the row from a widget DTO. Tapping the title opens ProductListScreen
 * for the widget's category, and tapping a product opens ProductDetailScreen for that product.
 */
using System;

using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using Android.Support.V7.Widget;


using Newtonsoft.Json;

using QuavoRo.DTO;
using QuavoRo.Services;
using QuavoRo.Network;
using QuavoRo.UI;
using QuavoRo.UI.Dialogs;

namespace QuavoRo.Droid
{
    public class ProductListHorizontalWidgetCell : Java.Lang.Object
    {
        private ISessionService _sessionService;

        private TextView _titleTextView;
        private RecyclerView _mainRecyclerView;

        private RecyclerView.LayoutManager _mainRecyclerLayoutManager;
        private ProductListWidgetAdapter _productAdapter;
        /// <summary>
        /// Resolved from the container on first access and cached, so the constructor's theme
        /// lookup triggers the resolve.
        /// </summary>
        public ISessionService SessionService
        {
            get
            {
                if (_sessionService == null)
                {
                    _sessionService = Container.Resolve<ISessionService>();
                }
                return _sessionService;
            }
        }
        public View View { get; set; }

        public ProductListHorizontalWidgetCell(View view)
        {
            this.View = view;

            _titleTextView = this.View.FindViewById<TextView>(Resource.Id.ProductListHorizontalWidgetCellTitleTextView);
            _titleTextView.SetTextColor(ColorHelper.ConvertToColor(SessionService.Store.Theme.PrimaryColor));
            _mainRecyclerView = this.View.FindViewById<RecyclerView>(Resource.Id.ProductListHorizontalWidgetCellMainRecyclerView);
            _mainRecyclerView.AddItemDecoration(new DividerItemDecoration(View.Context, DividerItemDecoration.HORIZONTAL_LIST));

            // Tells RecyclerView that adapter changes don't alter its own size, letting it skip a
            // full relayout.
            _mainRecyclerView.HasFixedSize = true;
        }

        public void UpdateData(ProductListWidgetDTO widget)
        {
            _titleTextView.Text = widget.Title;
            // The category ID and title are captured from this widget and passed as extras to the
            // list screen.
            _titleTextView.Click += (object sender, EventArgs e) =>
            {
                Intent intent = new Intent(View.Context, typeof(ProductListScreen));
                intent.PutExtra("categoryID", widget.CategoryID);
                intent.PutExtra("categoryName", widget.Title);
                View.Context.StartActivity(intent);
            };

            // Each call builds a new layout manager and adapter, replacing those set by an earlier
            // call.
            _mainRecyclerLayoutManager = new LinearLayoutManager(View.Context, LinearLayoutManager.Horizontal, false);
            _mainRecyclerView.SetLayoutManager(_mainRecyclerLayoutManager);
            _productAdapter = new ProductListWidgetAdapter(widget.ProductList); ;
            _productAdapter.ViewItemSelected += ViewItemSelectedHandler;
            _mainRecyclerView.SetAdapter(_productAdapter);


        }

        /// <summary>
        /// Expects data to be a ProductListDTO; any other type throws InvalidCastException on the
        /// cast.
        /// </summary>
        private void ViewItemSelectedHandler(object sender, int position, object data)
        {
            ProductListDTO product = (ProductListDTO)data;

            Intent intent = new Intent(View.Context, typeof(ProductDetailScreen));
            intent.PutExtra("productID", product.ID);
            intent.PutExtra("productName", product.Name);
            View.Context.StartActivity(intent);
        }
    }
}
