/*
 * Plain data holder for a merchant's display details, address parts, ordering options and minimum
 * order.
 */
using System;

namespace Consumer.ServiceAbstractions.Services.ChatBots.ChatBotModels
{
    public class Merchant
    {
        public String Name { get; set; }
        public String Url { get; set; }
        /// <summary>
        /// These flags are non-nullable bools, so each reads as false until it is set.
        /// </summary>
        public Boolean ShowAddress { get; set; }
        public Boolean EatInPlaceEnabled { get; set; }
        public Boolean PickupEnabled { get; set; }
        public Boolean DeliveryEnabled { get; set; }
        public String Street { get; set; }
        public String Number { get; set; }
        public String City { get; set; }
        public String State { get; set; }
        public String Phone { get; set; }
        /// <summary>
        /// This is a non-nullable decimal, so an unset minimum reads as zero rather than as absent.
        /// </summary>
        public Decimal MinimumOrderAmount { get; set; }
    }
}
