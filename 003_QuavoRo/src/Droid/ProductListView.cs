/*
 * Shows a titled horizontal row of products in a RecyclerView. Initialize inflates the layout and
 * colours the title with the store theme's primary colour. UpdateData sets the title and installs
 * a new adapter for the given products. Tapping a product opens ProductDetailScreen for it.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using QuavoRo.Api;
using QuavoRo.DTO;
using QuavoRo.Helpers;
using QuavoRo.Services;
using Android.Support.V7.Widget;
using System.Collections.Generic;

namespace QuavoRo.Droid
{
    /// <summary>
    /// Zeigt listen von Produkten an.
    /// </summary>
    public class ProductListView : LinearLayout
    {
        // Services
        private ISessionService _sessionService;

        //Views
        private TextView                                _titleTextView;
        private RecyclerView                            _mainRecyclerView;
        private RecyclerView.LayoutManager              _mainRecyclerLayoutManager;
        private ProductListWidgetAdapter                _productAdapter;

        /// <summary>
        /// The session service is resolved from the container on first access and then cached, so
        /// Initialize can read the store theme while the view is still being constructed.
        /// </summary>
        public ISessionService SessionService
        {
            get
            {
                if (_sessionService == null)
                    _sessionService = Container.Resolve<ISessionService>();
                return _sessionService;
            }
        }
        /// <summary>
        /// Die View.
        /// </summary>
        public View View
        {
            get;
            private set;
        }

        public ProductDetailScreen Screen       { get; set; }


        /// <summary>
        /// Erstellt eine neue Instanz von ProductListView.
        /// </summary>
        public ProductListView(Context context) : base(context)
        {
            Initialize(context);
        }

        /// <summary>
        /// Erstellt eine neue Instanz von ProductListView.
        /// </summary>
        public ProductListView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize(context);
        }

        /// <summary>
        /// Erstellt eine neue Instanz von ProductListView.
        /// </summary>
        public ProductListView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize(context);
        }

        /// <summary>
        /// Initialisiert die View.
        /// </summary>
        private void Initialize(Context context)
        {
            var layoutInflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);
            // Inflating with attachToRoot set to true adds the layout as a child and returns this
            // view itself, so View refers to this ProductListView.
            View = layoutInflater.Inflate(Resource.Layout.product_list_view, this, true);
            _titleTextView = View.FindViewById<TextView>(Resource.Id.ProductListViewTitleTextView);
            _titleTextView.SetTextColor(ColorHelper.ConvertToColor(SessionService.Store.Theme.PrimaryColor));
            _mainRecyclerView = View.FindViewById<RecyclerView>(Resource.Id.ProductListViewMainRecyclerView);
            _mainRecyclerView.AddItemDecoration(new DividerItemDecoration(View.Context, DividerItemDecoration.HORIZONTAL_LIST));
            // HasFixedSize tells the RecyclerView that adapter changes do not change its own size,
            // so it need not lay itself out again on each change.
            _mainRecyclerView.HasFixedSize = true;
        }

        /// <summary>
        /// Fügt die Daten in die Tabelle.
        /// </summary>
        public void UpdateData(string title, List<ProductListDTO> products)
        {
            _titleTextView.Text = title;
            // Each call builds a fresh horizontal layout manager and adapter, replacing whatever
            // list was shown before.
            _mainRecyclerLayoutManager = new LinearLayoutManager(View.Context, LinearLayoutManager.Horizontal, false);
            _mainRecyclerView.SetLayoutManager(_mainRecyclerLayoutManager);
            _productAdapter = new ProductListWidgetAdapter(products);
			_productAdapter.ViewItemSelected += ViewItemSelectedHandler;
			_mainRecyclerView.SetAdapter(_productAdapter);
        }

		/// <summary>
		/// The selected item is cast to ProductListDTO. Its ID and Name go into the "productID" and
		/// "productName" extras, and the activity is started from this view's context.
		/// </summary>
		private void ViewItemSelectedHandler(object sender, int position, object data)
		{
			var product = (ProductListDTO)data;
			var intent = new Intent(View.Context, typeof(ProductDetailScreen));
			intent.PutExtra("productID", product.ID);
			intent.PutExtra("productName", product.Name);
			View.Context.StartActivity(intent);
		}
    }
}
