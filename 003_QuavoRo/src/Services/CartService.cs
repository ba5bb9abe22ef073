/*
 * Reports the cart's item count through the notification service. CheckCart skips the network call
 * when the user has no cart token and publishes "0". Otherwise it asks the shop service for the
 * count for the session's current store, and publishes the count from the completion callback. A
 * response that is incomplete, has no data or carries a nonzero error code also publishes "0".
 */
using QuavoRo.Services;
using QuavoRo.Network;
using QuavoRo.DTO;

namespace QuavoRo.Services
{
	public class CartService
	{
		SessionService _sessionService;
		ShopService _shopService;
		IUserService _userService;
		INotificationService _notificationService;

		public CartService (SessionService sessionService,ShopService shopService,IUserService userService, INotificationService notificationService)
		{
			_sessionService = sessionService;
			_shopService = shopService;
			_userService = userService;
			_notificationService = notificationService;
		}
		public void UpdateCartText(string cartItemCount)
		{
			// A null count becomes "0", so listeners never get a missing value; both CheckCart and
			// the failure branch pass null and rely on this.
			_notificationService.PublishCartUpdate (cartItemCount ?? "0");
		}
		public void CheckCart()
		{
			if (string.IsNullOrEmpty (_userService.CartToken)) {
				UpdateCartText (null);
			} else {
				_shopService.GetCartItemCount (_sessionService.Store.ID, HandleGetCartItemCountCompleted);
			}
		}

		private void HandleGetCartItemCountCompleted(RestResponse<CartResponse> response)
		{
			if (response.ResponseStatus == RestResponseStatus.Completed && response.Data != null && response.Data.ErrorCode == 0) {
				UpdateCartText (response.Data.CartItemCount.ToString ());
			} else {
				UpdateCartText (null);
			}
		}
	}
}
