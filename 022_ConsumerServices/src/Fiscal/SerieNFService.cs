using System;
using System.Data.Entity;
using System.Linq;
using Consumer.CommonObjects;
using Consumer.CommonObjects.Logging;
using Consumer.CommonObjects.Responses;
using Consumer.Utils.Extensions.Logging;
using CALVONO.Consumer.Data.Context;
using CALVONO.Consumer.Data.Entities;

namespace Consumer.Services.Fiscal
{
    /// <summary>
    /// Numbering series of the stations (NFSERIE): one row per station and model (55/65) holds the
    /// series in use and the last number drawn from it.
    /// </summary>
    public class SerieNFService : ServiceContext
    {
        public SerieNFService() { }

        public SerieNFService(ILogger logger, ConsumerContext context) : base(logger, context) { }

        /// <summary>The station must have a series for the model, and it must be the one given.</summary>
        public IExecutionResponse ValidarSerieEstacao(NFSERIE serie)
        {
            var atual = Db.NFSERIE.AsNoTracking()
                .FirstOrDefault(r => r.CODIGOESTACAO == serie.CODIGOESTACAO && r.MODELODOCUMENTOFISCAL == serie.MODELODOCUMENTOFISCAL);

            if (atual == null)
                return new ExecutionResponse(false, $"Não há série cadastrada para a estação {serie.CODIGOESTACAO} no modelo {serie.MODELODOCUMENTOFISCAL}.");

            if (atual.SERIE != serie.SERIE)
                return new ExecutionResponse(false, $"A série {serie.SERIE} não é a série {atual.SERIE} da estação {serie.CODIGOESTACAO} no modelo {serie.MODELODOCUMENTOFISCAL}.");

            return new ExecutionResponse();
        }

        /// <summary>Draws the next number of the station's series for the model and saves it.</summary>
        public SingleResponse<NFSERIE> RetornarNumeroNFPorEstacao(short modelo, short codigoEstacao)
        {
            try
            {
                var serie = Db.NFSERIE.FirstOrDefault(r => r.CODIGOESTACAO == codigoEstacao && r.MODELODOCUMENTOFISCAL == modelo);
                if (serie == null)
                    return new SingleResponse<NFSERIE>(false, $"Não há série cadastrada para a estação {codigoEstacao} no modelo {modelo}.");

                serie.NUMERO++;
                Db.SaveChanges();
                return new SingleResponse<NFSERIE>(serie);
            }
            catch (Exception ex)
            {
                Logger?.WriteError(ex);
                return new SingleResponse<NFSERIE>(ex);
            }
        }
    }
}
