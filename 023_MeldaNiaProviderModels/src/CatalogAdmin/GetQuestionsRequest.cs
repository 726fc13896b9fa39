/*
 * Builds an unpaged GET of a merchant's questions, with Search and AnswerType as free strings,
 * using the QueryString content type.
 */
using Consumer.Providers.Application.Models;
using System;

namespace MeldaNia.Provider.Models.CatalogAdmin;

public class GetQuestionsRequest : Request
{
    public Guid MerchantId { get; set; }
    public string Search { get; set; }
    public string AnswerType { get; set; }

    public GetQuestionsRequest(string accessToken, Guid merchantId)
    {
        ContentType = ContentType.QueryString;
        Method      = RequestMethod.GET;
        AddBearerAuthentication(accessToken);
        MerchantId = merchantId;
    }
}
