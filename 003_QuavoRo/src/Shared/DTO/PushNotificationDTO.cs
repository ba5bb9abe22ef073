/*
 * Carries a push notification's link type and the product or category it targets.
 */
namespace QuavoRo.Shared.DTO
{
	public class PushNotificationDTO
	{
		public QuavoRo.DTO.PushNotificationLinkType PushNotificationLinkType { get; set; }
		public string ProductID { get; set; }
		public string HasChild { get; set; }
		public string CategoryID { get; set; }
		public string CategoryName { get; set; }
	}
}
