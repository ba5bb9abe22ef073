/*
 * Contract for announcing a new cart item count, passed as a string.
 */
namespace QuavoRo.Services
{
    public interface INotificationService
    {
        void PublishCartUpdate(string cartItemCount);
    }
}
