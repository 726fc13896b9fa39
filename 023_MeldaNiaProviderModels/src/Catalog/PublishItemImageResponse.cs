/*
 * Reply to an image publish, adding the image's creation time.
 */
using Consumer.Providers.Application.Models;
using System;

namespace MeldaNia.Provider.Models.Catalog
{
    public class PublishItemImageResponse : Response
    {
        public DateTime CreatedAt { get; set; }
    }
}
