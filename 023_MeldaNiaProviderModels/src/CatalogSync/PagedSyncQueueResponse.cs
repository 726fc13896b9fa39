/*
 * Holds a page of SyncQueueItemModel rows with Page, PageSize, Total and UpdatedAt. Items starts
 * empty rather than null.
 */
using System;
using System.Collections.Generic;
using Consumer.Providers.Application.Models;

namespace MeldaNia.Provider.Models.CatalogSync
{
    public class PagedSyncQueueResponse : Response
    {
        public int Page { get; set; }

        public int PageSize { get; set; }

        public long Total { get; set; }

        public DateTime UpdatedAt { get; set; }

        public List<SyncQueueItemModel> Items { get; set; } = new List<SyncQueueItemModel>();
    }
}
