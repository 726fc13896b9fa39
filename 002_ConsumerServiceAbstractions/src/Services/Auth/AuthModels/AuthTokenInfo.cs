/*
 * Holds identity and merchant fields that are all nullable or reference types, so any of them may
 * be absent. Roles is not initialized and stays null until a caller assigns a list.
 */
using System;
using System.Collections.Generic;

namespace Consumer.ServiceAbstractions.Services.Auth.AuthModels
{
    public class AuthTokenInfo
    {
        public Int32? SubscriptionCustomerId { get; set; }
        public String Name { get; set; }
        public String Email { get; set; }
        public String ConsumerVersion { get; set; }

        public Int32? ConnectDbId { get; set; }
        public String MerchantId { get; set; }
        public String MerchantCode { get; set; }
        public String MerchantName { get; set; }
        public String MerchantUrl { get; set; }
        public List<String> Roles { get; set; }

    }
}
