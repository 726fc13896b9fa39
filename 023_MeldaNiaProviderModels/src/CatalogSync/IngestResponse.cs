/*
 * Answers an ingest call with a single BatchId.
 */
using System;
using Consumer.Providers.Application.Models;

namespace MeldaNia.Provider.Models.CatalogSync
{
    public class IngestResponse : Response
    {
        public Guid BatchId { get; set; }
    }
}
