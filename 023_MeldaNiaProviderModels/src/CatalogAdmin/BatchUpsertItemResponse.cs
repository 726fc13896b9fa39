/*
 * Holds a list of BatchUpsertResultItem<ItemAdminModel>. System.Text.Json handles it through the
 * ArrayBodyJsonConverter named in its attribute.
 */
using System.Text.Json.Serialization;
using Consumer.Providers.Application.Models;

namespace MeldaNia.Provider.Models.CatalogAdmin
{
    [JsonConverter(typeof(ArrayBodyJsonConverter<BatchUpsertItemResponse, BatchUpsertResultItem<ItemAdminModel>>))]
    public class BatchUpsertItemResponse : ArrayItemsResponse<BatchUpsertResultItem<ItemAdminModel>>
    {
    }
}
