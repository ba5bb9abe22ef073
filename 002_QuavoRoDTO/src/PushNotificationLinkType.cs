/*
 * Push notification targets numbered 1 to 3, with no 0 member.
 */
namespace QuavoRo.DTO
{
    public enum PushNotificationLinkType
    {
        OnlyMessage = 1,
        Product = 2,
        Category = 3
    }
}
