using System;
using System.Linq;
using Consumer.CommonObjects.Logging;
using Consumer.CommonObjects.Responses;
using Consumer.Utils.Extensions.Logging;
using CALVONO.Consumer.Data.Context;
using CALVONO.Consumer.Data.Entities;

namespace Consumer.Services.Geral
{
    /// <summary>
    /// Legacy station lookup over the shared context. Names are compared in lower case, as the
    /// V20 EstacaoService stores them.
    /// </summary>
    public class EstacaoService : ServiceContext
    {
        public EstacaoService() { }

        public EstacaoService(ILogger logger, ConsumerContext context) : base(logger, context) { }

        /// <summary>Returns null when no station has this name.</summary>
        public ESTACAO Selecionar(string nomeEstacao)
        {
            var nome = nomeEstacao.ToLower();
            return Db.ESTACAO.FirstOrDefault(r => r.NOME.ToLower() == nome);
        }

        public SingleResponse<ESTACAO> SelecionarOuCadastrar(string nomeEstacao)
        {
            try
            {
                var entity = Selecionar(nomeEstacao);
                if (entity == null)
                {
                    entity = new ESTACAO { NOME = nomeEstacao.ToLower(), DATAINSERT = DateTime.Now };
                    Db.ESTACAO.Add(entity);
                    Db.SaveChanges();
                }
                return new SingleResponse<ESTACAO>(entity);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<ESTACAO>(ex);
            }
        }
    }
}
