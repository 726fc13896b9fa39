/*
 * Describes one observation with the categories and product options that use it, plus a count of
 * linked products.
 */
using System;
using System.Collections.Generic;

namespace MeldaNia.Provider.Models.CatalogAdmin;

public class ObservationAdminModel
{
    public string Key { get; set; }
    public int? OptionExternalId { get; set; }
    public string AnswerForCustomer { get; set; }
    public string AnswerForMerchant { get; set; }
    /// <summary>
    /// Both lists start empty, so reading them needs no null check unless null is assigned.
    /// </summary>
    public List<ObservationCategoryAdminModel> Categories { get; set; } = new();
    public List<ObservationOptionAdminModel> Options { get; set; } = new();
    public int LinkedProductCount { get; set; }
    public DateTime? UpdatedAt { get; set; }
}
