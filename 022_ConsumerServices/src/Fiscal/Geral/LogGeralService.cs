using System;
using Consumer.CommonObjects.Logging;
using Consumer.CommonObjects.Responses;
using Consumer.Utils.Extensions.Logging;
using CALVONO.Common.Extensions;
using CALVONO.Consumer.Data.Context;
using CALVONO.Consumer.Data.Entities;

namespace Consumer.Services.Geral
{
    /// <summary>
    /// Legacy general log over the shared context (the fiscal services write their history here);
    /// the V20 LogGeralService writes the same LOGGERAL rows through a unit.
    /// </summary>
    public class LogGeralService : ServiceContext
    {
        public LogGeralService() { }

        public LogGeralService(ILogger logger, ConsumerContext context) : base(logger, context) { }

        public IExecutionResponse Salvar(string origem, long? codigoOrigem, string descricao, int? codigoUsuario = null)
        {
            try
            {
                Db.LOGGERAL.Add(new LOGGERAL
                {
                    DATAHORAOPERACAO = DateTime.Now,
                    ORIGEM = origem.LadoEsquerdo(255),
                    CODIGOORIGEM = codigoOrigem ?? 0L,
                    DESCRICAO = descricao.LadoEsquerdo(300),
                    CODIGOUSUARIOLOGIN = codigoUsuario
                });
                Db.SaveChanges();
                return new ExecutionResponse();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ExecutionResponse(ex);
            }
        }
    }
}
