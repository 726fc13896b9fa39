/*
 * Defines HTTP verbs and content types; each ContentType's Description holds its media type, so
 * ContentType.Json.ToDescription() gives "application/json".
 */
using System.ComponentModel;
using Consumer.PaymentHub.Provider.Extensions;

namespace Consumer.PaymentHub.Provider.Models.Requests
{
    public enum RequestMethod { GET, POST, PUT, PATCH, DELETE }

    public enum ContentType
    {
        [Description("*/*")]
        None,
        [Description("application/json")]
        Json,
        [Description("application/x-www-form-urlencoded")]
        FormUrlEncoded
    }
}
