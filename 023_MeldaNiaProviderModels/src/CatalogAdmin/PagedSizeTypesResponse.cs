/*
 * One page of size types, with its page number and page size. Total is a long count across all
 * pages, and Items starts empty rather than null.
 */
using System;
using System.Collections.Generic;
using Consumer.Providers.Application.Models;

namespace MeldaNia.Provider.Models.CatalogAdmin
{
    public class PagedSizeTypesResponse : Response
    {
        public List<SizeTypeAdminModel> Items { get; set; } = new List<SizeTypeAdminModel>();
        public int Page { get; set; }
        public int PageSize { get; set; }
        public long Total { get; set; }
        public DateTime UpdatedAt { get; set; }
    }
}
