using QuavoRo.DTO;

namespace QuavoRo.Services
{
    /// <summary>
    /// The preview of a store not yet published (its logo and splash as Base64 images), while the
    /// app shows one. Without a preview the app shows its own bundled images.
    /// </summary>
    public class StorePreviewService
    {
        public StorePreviewDTO StorePreview { get; set; }

        public bool IsEnabled
        {
            get
            {
                return StorePreview != null;
            }
        }
    }
}
