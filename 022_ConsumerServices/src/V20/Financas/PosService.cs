using System;
using System.Collections.Generic;
using System.Linq;
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services.Financas;
using Consumer.Utils.Extensions.Logging;

namespace Consumer.Services.V20.Financas
{
    /// <summary>
    /// Card machines (POS) linked to the establishment.
    /// </summary>
    public class PosService : ServiceUnit, IPosService
    {
        /// <summary>
        /// Linked machines as code and name (serial number in brackets when there is one).
        /// </summary>
        public ListResponse<KeyValuePair<int, string>> ListarSelecao()
        {
            try
            {
                var lista = Options.Unit.Pos.ListarVinculados()
                    .OrderBy(r => r.NOME)
                    .Select(r => new KeyValuePair<int, string>(r.CODIGO,
                        string.IsNullOrWhiteSpace(r.NUMEROSERIE) ? r.NOME : $"{r.NOME} ({r.NUMEROSERIE})"))
                    .ToList();
                return new ListResponse<KeyValuePair<int, string>>(lista);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ListResponse<KeyValuePair<int, string>>(ex);
            }
        }
    }
}
