/*
 * Reads the CefSharpSettings configuration parameter through the unit's Configuracao repository
 * and turns its JSON value, a list of key/value pairs, into a dictionary wrapped in a
 * SingleResponse. A missing or empty value and malformed JSON both give an empty dictionary. Any
 * other exception becomes an error response.
 */
using Consumer.CommonObjects;
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services.Utils;
using Consumer.Utils.Extensions.Logging;
using Newtonsoft.Json;
using CALVONO.Common;
using CALVONO.Consumer.Data.Entities;
using System;
using System.Collections.Generic;

namespace Consumer.Services.V20.Utils
{
	/// <summary>
	/// Contains utility methods for the App, such as reading the CefSharp settings.
	/// </summary>
	public class ApplicationService : ServiceUnit, IApplicationService
    {
        /// <inheritdoc cref="IServiceUnit.Inicializar"/>
        public override void Inicializar()
        {
            // Nothing beyond the base initialization is done here.
            base.Inicializar();
        }


		/// <summary>
		/// Obtém as configurações dos parâmetros do CefSharp.
		/// </summary>
		/// <returns></returns>
		public SingleResponse<Dictionary<string, string>> GetCefSharpSettings()
        {
            try
            {
                var response = new Dictionary<string, string>();
                CONFIGURACAO parametro = Options.Unit.Configuracao.SelecionarConfiguracao(ParametrosEnum.CefSharpSettings.Parametro);
                Logger?.WriteInfo(ParametrosEnum.CefSharpSettings.Parametro + ": " + parametro?.VALOR);
                // A missing row or an empty value is not an error: the caller gets a successful
                // response with an empty dictionary.
                if (parametro is null || string.IsNullOrEmpty(parametro.VALOR))
                {
                    return new SingleResponse<Dictionary<string, string>>(response);
                }

                try
                {
                    // Newtonsoft reads each element by its Key and Value properties. Example:
                    // [{"Key":"a","Value":"1"}] gives a dictionary holding a → 1. The whole list
                    // is parsed before anything is added, so a parse error leaves the dictionary
                    // empty.
                    var settings = JsonConvert.DeserializeObject<List<KeyValuePair<string, string>>>(parametro.VALOR);
                    foreach (KeyValuePair<string, string> setting in settings)
                    {
                        // A repeated key makes Add throw ArgumentException, and a JSON value of
                        // null leaves settings null so the foreach throws. Neither is caught by
                        // the JSON handlers below, so both reach the outer catch.
                        response.Add(setting.Key, setting.Value);
                    }
                }
                catch (JsonReaderException ex)
                {
                    // JSON errors are logged and swallowed, so the caller still gets a successful
                    // response with an empty dictionary.
                    Logger?.WriteException(ex);
                }
                catch (JsonSerializationException ex)
                {
                    Logger?.WriteException(ex);
                }

                return new SingleResponse<Dictionary<string, string>>(response);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                // Any other failure, including a duplicate key, is logged and returned as an error
                // response built from the exception instead of being rethrown.
                return new SingleResponse<Dictionary<string, string>>(ex);
            }
        }
	}
}
