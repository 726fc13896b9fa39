/*
 * Reports a merchant's sync state: two sequence numbers, the LiveSyncEnabled flag, and nullable
 * times of the last download and upload.
 */
using System;
using Consumer.Providers.Application.Models;

namespace MeldaNia.Provider.Models.CatalogSync
{
    public class SyncStateResponse : Response
    {
        public Guid MerchantId { get; set; }

        public long LastAckedSequence { get; set; }

        public long CurrentSequence { get; set; }

        public bool LiveSyncEnabled { get; set; }

        public DateTime? LastDownloadAt { get; set; }

        public DateTime? LastUploadAt { get; set; }
    }
}
