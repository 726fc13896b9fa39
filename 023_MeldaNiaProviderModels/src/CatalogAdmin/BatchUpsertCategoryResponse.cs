/*
 * Holds a list of BatchUpsertResultItem<CategoryAdminModel>. System.Text.Json reads and writes it
 * through the ArrayBodyJsonConverter named in its attribute.
 */
using System.Text.Json.Serialization;
using Consumer.Providers.Application.Models;

namespace MeldaNia.Provider.Models.CatalogAdmin
{
    [JsonConverter(typeof(ArrayBodyJsonConverter<BatchUpsertCategoryResponse, BatchUpsertResultItem<CategoryAdminModel>>))]
    public class BatchUpsertCategoryResponse : ArrayItemsResponse<BatchUpsertResultItem<CategoryAdminModel>>
    {
    }
}
