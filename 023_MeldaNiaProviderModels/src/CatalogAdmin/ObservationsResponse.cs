/*
 * Wraps a list of observations; the JsonConverter attribute routes its JSON through
 * ArrayBodyJsonConverter with ObservationAdminModel elements.
 */
using System.Text.Json.Serialization;
using Consumer.Providers.Application.Models;

namespace MeldaNia.Provider.Models.CatalogAdmin;

[JsonConverter(typeof(ArrayBodyJsonConverter<ObservationsResponse, ObservationAdminModel>))]
public class ObservationsResponse : ArrayItemsResponse<ObservationAdminModel>
{
}
