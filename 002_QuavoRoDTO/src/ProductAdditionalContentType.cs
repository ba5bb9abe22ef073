/*
 * Additional content kinds numbered 1 to 3, with none at 0.
 */
namespace QuavoRo.DTO
{
    public enum ProductAdditionalContentType : int
    {
        Url = 1,
        Content = 2,
        AsyncContent = 3
    }
}
