using System.Collections.Generic;
using Consumer.CommonObjects.Responses;

namespace Consumer.ServiceAbstractions.Services.Utils
{
    /// <summary>
    /// Utility service of the App (its settings, such as the CefSharp ones).
    /// </summary>
    public interface IApplicationService
    {
        /// <summary>The CefSharp settings stored as a JSON list of key/value pairs (empty when none).</summary>
        SingleResponse<Dictionary<string, string>> GetCefSharpSettings();
    }
}
