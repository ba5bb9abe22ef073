/*
 * Payment method entry. PaymentMethodType is a plain int, not the enum, so enum values 1–3 need a
 * cast when compared.
 */
namespace QuavoRo.DTO
{
    public class PaymentMethodDTO
    {
        public string ID { get; set; }

        public string Code { get; set; }

        public string Title { get; set; }

        public int PaymentMethodType { get; set; }

        public bool ShowPaymentInfo { get; set; }

        public string PaymentInfo { get; set; }
    }
}
