/*
 * Payment method kinds numbered 1 to 3, with none at 0.
 */
namespace QuavoRo.DTO
{
    public enum PaymentMethodType : int
    {
        Manual = 1,
        Standard = 2,
        Redirection = 3,
    }
}
