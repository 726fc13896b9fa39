/*
 * Response carrying only a creation timestamp.
 */
using Consumer.Providers.Application.Models;
using System;

namespace MeldaNia.Provider.Models.Merchants
{
    public class PublishMerchantImagesResponse : Response
    {
        public DateTime CreatedAt { get; set; }
    }
}
