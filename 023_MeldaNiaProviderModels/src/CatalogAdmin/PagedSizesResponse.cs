/*
 * Carries one page of sizes with page number, page size, overall Total and an UpdatedAt time;
 * Items starts empty.
 */
using System;
using System.Collections.Generic;
using Consumer.Providers.Application.Models;

namespace MeldaNia.Provider.Models.CatalogAdmin;

public class PagedSizesResponse : Response
{
    public List<SizeAdminModel> Items { get; set; } = new();
    public int Page { get; set; }
    public int PageSize { get; set; }
    public long Total { get; set; }
    public DateTime UpdatedAt { get; set; }
}
