/*
 * Carries one page of categories with its page number, page size, overall Total and an UpdatedAt
 * time.
 */
using System;
using System.Collections.Generic;
using Consumer.Providers.Application.Models;

namespace MeldaNia.Provider.Models.CatalogAdmin;

public class PagedCategoriesResponse : Response
{
    public List<CategoryAdminModel> Items { get; set; } = new();
    public int Page { get; set; }
    public int PageSize { get; set; }
    /// <summary>
    /// Total is long and counts all matches, so Total 120 with PageSize 50 spans three pages.
    /// </summary>
    public long Total { get; set; }
    public DateTime UpdatedAt { get; set; }
}
