/*
 * Lists the reviews of one product. The product ID comes from the saved bundle or the start intent
 * and is stored again in OnSaveInstanceState. ViewDidLoad binds the list view and starts the
 * request through ShopService. The completion handler then shows the reviews through a
 * ProductReviewListAdapter or shows the service's error message.
 */
using System;
using System.Collections.Generic;
using System.Runtime;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.Widget;
using Android.Text;
using Android.Views;
using Android.Widget;
using QuavoRo.DTO;
using QuavoRo.Helpers;
using QuavoRo.Network;
using QuavoRo.Services;
using QuavoRo.UI;
using QuavoRo.UI.Dialogs;
using Environment = System.Environment;

namespace QuavoRo.Droid
{
   [Activity]
   public class ProductReviewScreen : BaseScreen
   {
      #region IViewController
      protected override void OnCreate(Bundle bundle)
      {
         base.OnCreate(bundle);

         _shopService = Container.Resolve<ShopService>();
         _waitingDialog = Container.Resolve<IWaitingDialog>();

         // This layout is replaced by the SetContentView call below before any views are looked
         // up.
         SetContentView(Resource.Layout.page_screen);
         
         if (bundle != null)
         {
            _productID = bundle.GetString("productID");
         }
         else
         {
            _productID = this.Intent.GetStringExtra("productID");
         }
         
         // The review list layout must be in place before ViewDidLoad, since
         // InitializeViewControls finds the list view in it.
         SetContentView(Resource.Layout.product_review_list_screen);
         ViewDidLoad();
      }

      /// <summary>
      /// Storing the ID lets OnCreate read it back from the bundle when the activity is recreated.
      /// </summary>
      protected override void OnSaveInstanceState(Bundle outState)
      {
         outState.PutString("productID", _productID);
         base.OnSaveInstanceState(outState);
      }

      protected override void OnPause()
      {
         base.OnPause();
      }

      protected override void OnResume()
      {
         base.OnResume();
      }
      #endregion
      
      #region ViewController Lifecycle
      public void ViewDidLoad()
      {
         Title = Lang.Get(LangKey.PRODUCT_REVIEWS);

         InitializeViewControls();
         LoadAsyncContent();
      }
      #endregion

      #region Event Handler
      
      private string _productID;
      private List<ProductReviewDTO> _productReviews;
      private IWaitingDialog _waitingDialog;
      private ShopService _shopService;
      private ProductReviewListAdapter _productReviewListAdapter;
      private ListView _productReviewListView;

      #endregion

      #region Functions

      private void InitializeViewControls()
      {
         _productReviewListView = FindViewById<ListView>(Resource.Id.ProductReviewListScreenMainListView);
      }
      
      /// <summary>
      /// The waiting dialog stays up until HandleGetProductReviewCompleted hides it, whatever the
      /// outcome.
      /// </summary>
      private void LoadAsyncContent()
      {
         _waitingDialog.Show(this, Lang.Get(LangKey.LOADING_PROCESS));
         _shopService.GetProductReviews(SessionService.Store.ID, _productID, HandleGetProductReviewCompleted);
      }
      
      #endregion

      #region Event handler

      /// <summary>
      /// Moves to the UI thread before touching the dialog and the list. Success needs a completed
      /// request, a response body and ErrorCode 0; a new adapter then replaces any earlier one.
      /// </summary>
      private void HandleGetProductReviewCompleted (RestResponse<BaseResponse<List<ProductReviewDTO>>> response)
      {
         RunOnUiThread (() => {
            _waitingDialog.Hide ();
            if (response.ResponseStatus == RestResponseStatus.Completed && response.Data != null && response.Data.ErrorCode == 0) {
               _productReviews = (List<ProductReviewDTO>) response.Data.Data;
                  
               _productReviewListAdapter = new ProductReviewListAdapter(this, _productReviews);
               _productReviewListView.Adapter = _productReviewListAdapter;
            } else {
               _shopService.ShowErrorMessage (this, response.Data);
            }
         });
      }
      #endregion
   }
}
