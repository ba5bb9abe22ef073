/*
 * Publishes cart count changes as a local Android broadcast with the CartUpdatedNotification
 * action and the count under the CartUpdatedMessage extra, and records the same value as the
 * session's last cart count.
 */
using Android.App;
using Android.Content;
using QuavoRo.DTO;
using Android.Support.V4.Content;

namespace QuavoRo.Services
{
	public class DataNotificationService:INotificationService
	{
		public static  string CartUpdatedNotification="CartUpdatedNotification";
		public static  string CartUpdatedMessage="CartUpdatedMessage";
		SessionService _sessionService;

		public DataNotificationService (SessionService sessionService)
		{
			_sessionService = sessionService;
		}
		public void PublishCartUpdate(string cartItemCount)
		{
			var intent=new Intent(DataNotificationService.CartUpdatedNotification);
			intent.PutExtra (DataNotificationService.CartUpdatedMessage, cartItemCount);
			// This is stored before the broadcast is sent, so a receiver that reads
			// LastCartItemCount sees the new value.
			_sessionService.LastCartItemCount=cartItemCount;

			LocalBroadcastManager.GetInstance(Application.Context).SendBroadcast(intent);
		}
	}
}
