/*
 * Holds a list of ComplementLinkAdminModel, handled by the ArrayBodyJsonConverter named in its
 * attribute.
 */
using System.Text.Json.Serialization;
using Consumer.Providers.Application.Models;

namespace MeldaNia.Provider.Models.CatalogAdmin
{
    [JsonConverter(typeof(ArrayBodyJsonConverter<ComplementLinksResponse, ComplementLinkAdminModel>))]
    public class ComplementLinksResponse : ArrayItemsResponse<ComplementLinkAdminModel>
    {
    }
}
