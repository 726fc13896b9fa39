/*
 * Holds a list of BatchUpsertResultItem<ItemOptionGroupAdminModel>. System.Text.Json reads and
 * writes it through the ArrayBodyJsonConverter named in its attribute.
 */
using System.Text.Json.Serialization;
using Consumer.Providers.Application.Models;

namespace MeldaNia.Provider.Models.CatalogAdmin
{
    [JsonConverter(typeof(ArrayBodyJsonConverter<BatchUpsertItemOptionGroupResponse, BatchUpsertResultItem<ItemOptionGroupAdminModel>>))]
    public class BatchUpsertItemOptionGroupResponse : ArrayItemsResponse<BatchUpsertResultItem<ItemOptionGroupAdminModel>>
    {
    }
}
