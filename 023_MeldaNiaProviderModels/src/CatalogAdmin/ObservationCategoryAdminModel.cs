/*
 * Names one category that uses an observation and how many of its products do.
 */
using System;

namespace MeldaNia.Provider.Models.CatalogAdmin;

public class ObservationCategoryAdminModel
{
    public Guid Id { get; set; }
    public string Name { get; set; }
    public int ProductCount { get; set; }
}
