/*
 * Bundles what checkout shows: the payment method list, the cart, one shipping method, and a list
 * of custom fields to fill in.
 */
using System.Collections.Generic;

namespace QuavoRo.DTO
{
    public class CheckoutInfoDTO
    {
        public List<PaymentMethodDTO> PaymentMethods { get; set; }

        public CartDTO Cart { get; set; }

        public ShippingMethodDTO ShippingMethod { get; set; }

        public List<CustomFieldDTO> CustomFields { get; set; }



    }
}
