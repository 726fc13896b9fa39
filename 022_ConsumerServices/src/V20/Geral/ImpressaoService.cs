using System;
using System.Linq;
using CALVONO.Common.Extensions;
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services.Geral;
using Consumer.ServiceAbstractions.Services.Geral.CozinhaModels;
using Consumer.Utils.Extensions.Logging;

namespace Consumer.Services.V20.Geral
{
    /// <summary>
    /// Printers configured for the kitchens and for the stations.
    /// </summary>
    public class ImpressaoService : ServiceUnit, IImpressaoService
    {
        /// <summary>
        /// Kitchens that have a printer set, ordered by description.
        /// </summary>
        public ListResponse<CozinhaInfo> ListarComImpressao()
        {
            try
            {
                var cozinhas = SrvCreator.Db.COZINHAS
                    .Where(r => r.IMPRESSORA != null && r.IMPRESSORA != "")
                    .OrderBy(r => r.DESCRICAO)
                    .ToList()
                    .Select(r => r.MapObject<CozinhaInfo>())
                    .ToList();

                return new ListResponse<CozinhaInfo>(cozinhas);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ListResponse<CozinhaInfo>(ex);
            }
        }

        /// <summary>
        /// The printer of the station's local configuration, which delivery receipts go to; null
        /// when the station has no local configuration.
        /// </summary>
        public SingleResponse<string> RetornarImpressoraDelivery(string maquinaID)
        {
            try
            {
                var config = Options.Unit.ConfigLocal.Find(maquinaID);
                return new SingleResponse<string>(config?.IMPRESSORA);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<string>(ex);
            }
        }
    }
}
