/*
 * Checkout outcome holding the order ID and optional redirect payment details.
 */
namespace QuavoRo.DTO
{
    public class CheckoutResultDTO
    {
        public RedirectPaymentDTO RedirectPayment { get; set; }

        public string OrderID { get; set; }
    }
}
