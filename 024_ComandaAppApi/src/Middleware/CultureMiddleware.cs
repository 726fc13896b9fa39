/*
 * Sets the current culture and UI culture for the rest of the request from the first
 * Accept-Language header value. It falls back to "en" when the header is missing or is not an
 * exact culture name.
 */
using System.Globalization;

namespace ComandaApp.Api.Middleware
{
    public class CultureMiddleware
    {
        #region Fields
        private readonly RequestDelegate _next;
        #endregion

        #region Constructor
        public CultureMiddleware(RequestDelegate next)
        {
            _next = next;
        }
        #endregion

        #region Public Methods
        public async Task Invoke(HttpContext context)
        {
            #region Localiza todas as linguagens disponíveis no sistema operacional
            // The full list of known cultures is rebuilt on every request.
            List<CultureInfo> cultures = [.. CultureInfo.GetCultures(CultureTypes.AllCultures)];
            #endregion

            #region Recupera a cultura presente no header da requisição
            // The whole first header value is taken as one string, so a typical "pt-BR,pt;q=0.9"
            // matches no culture name and falls back to "en".
            string? requestedCulture = context.Request.Headers.AcceptLanguage.FirstOrDefault();
            #endregion

            #region Procura se a cultura informada é compatível com alguma do sistema
            CultureInfo culture = new("en");

            // String.Equals compares ordinally and is case-sensitive, so "pt-br" does not match
            // "pt-BR".
            if (!string.IsNullOrWhiteSpace(requestedCulture) && cultures.Exists(language => language.Name.Equals(requestedCulture)))
            {
                culture = new CultureInfo(requestedCulture);
            }

            // These culture settings flow with the async context into the awaited downstream
            // pipeline.
            CultureInfo.CurrentCulture = culture;
            CultureInfo.CurrentUICulture = culture;
            #endregion

            await _next(context);
        }
        #endregion
    }
}
