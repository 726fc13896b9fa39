/*
 * Holds a list of BatchUpsertResultItem<SizeTypeAdminModel>. System.Text.Json reads and writes it
 * through the ArrayBodyJsonConverter named in its attribute.
 */
using System.Text.Json.Serialization;
using Consumer.Providers.Application.Models;

namespace MeldaNia.Provider.Models.CatalogAdmin
{
    [JsonConverter(typeof(ArrayBodyJsonConverter<BatchUpsertSizeTypeResponse, BatchUpsertResultItem<SizeTypeAdminModel>>))]
    public class BatchUpsertSizeTypeResponse : ArrayItemsResponse<BatchUpsertResultItem<SizeTypeAdminModel>>
    {
    }
}
