using System.ComponentModel;

namespace Consumer.Providers.Application.Models
{
    /// <summary>
    /// Enum para tipos de conteúdo HTTP.
    /// </summary>
    public enum ContentType
    {
        [Description("*/*")]
        None,

        /// <summary>
        /// The Description text is the media type string; renaming a member keeps it, but editing
        /// this text changes what is sent.
        /// </summary>
        [Description("application/json")]
        Json,

        [Description("application/x-www-form-urlencoded")]
        FormUrlEncoded,

        [Description("multipart/form-data")]
        MultipartFormData,

        /// <summary>
        /// Campos enviados na query string (GET); a resposta é JSON.
        /// </summary>
        [Description("application/json")]
        QueryString,

        [Description("text/plain")]
        Text
    }
}
