/*
 * Response for a list of questions, read and written through the ArrayBodyJsonConverter named in
 * its attribute.
 */
using System.Text.Json.Serialization;
using Consumer.Providers.Application.Models;

namespace MeldaNia.Provider.Models.CatalogAdmin
{
    [JsonConverter(typeof(ArrayBodyJsonConverter<QuestionsResponse, QuestionAdminModel>))]
    public class QuestionsResponse : ArrayItemsResponse<QuestionAdminModel>
    {
    }
}
