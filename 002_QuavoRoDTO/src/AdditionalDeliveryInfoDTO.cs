/*
 * Plain data holder for delivery options: two on/off switches and four string lists, which stay
 * null until whoever fills the object assigns them.
 */
using System.Collections.Generic;

namespace QuavoRo.DTO
{
    public class AdditionalDeliveryInfoDTO
    {
        public bool UseAdditionalDeliveryInfo { get; set; }

        public bool UseOrderGiftNote { get; set; }

        public List<string> ShippingTimes { get; set; }

        public List<string> ShippingDays { get; set; }

        public List<string> ShipppingMonts { get; set; }

        public List<string> ShippingYears { get; set; }
    }
}
