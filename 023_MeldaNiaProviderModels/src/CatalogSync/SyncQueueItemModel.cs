/*
 * Describes one row of the sync queue as listed in PagedSyncQueueResponse. EntityType, Operation,
 * Origin and Status each sit beside a matching Description string, and EntityName sits beside
 * EntityId.
 */
using System;
using System.Collections.Generic;

namespace MeldaNia.Provider.Models.CatalogSync
{
    public class SyncQueueItemModel
    {
        public long Sequence { get; set; }

        public DateTime ChangedAt { get; set; }

        public string EntityType { get; set; }

        public string EntityTypeDescription { get; set; }

        public Guid EntityId { get; set; }

        public string EntityName { get; set; }

        public CatalogChangeOperation Operation { get; set; }

        public bool IsCreation { get; set; }

        public string ActionDescription { get; set; }

        public CatalogChangeOrigin Origin { get; set; }

        public string OriginDescription { get; set; }

        public CatalogChangeStatus Status { get; set; }

        public string StatusDescription { get; set; }

        public string StatusMessage { get; set; }

        /// <summary>
        /// Starts as an empty list, so it is not null unless it is set to null.
        /// </summary>
        public List<string> ChangedFields { get; set; } = new List<string>();
    }
}
