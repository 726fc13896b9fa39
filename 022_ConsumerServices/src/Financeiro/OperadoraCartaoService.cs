using System;
using System.Collections.Generic;
using System.Linq;
using Consumer.CommonObjects.Logging;
using Consumer.CommonObjects.Responses;
using Consumer.Utils.Extensions.Logging;
using CALVONO.Consumer.Data.Context;
using CALVONO.Consumer.Data.Entities;

namespace Consumer.Services.Financeiro
{
    /// <summary>
    /// Legacy card-operator lookups over the shared context.
    /// </summary>
    public class OperadoraCartaoService : ServiceContext
    {
        public OperadoraCartaoService() { }

        public OperadoraCartaoService(ILogger logger, ConsumerContext context) : base(logger, context) { }

        /// <summary>
        /// Finds the operator by name (case-insensitive, not deleted); when none exists and
        /// cadastrar is true, it is created with fiscal code 0.
        /// </summary>
        public SingleResponse<short?> RetornarCodigoOperadoraCartao(string nome, bool cadastrar)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(nome))
                    return new SingleResponse<short?>((short?)null);

                var nomeBusca = nome.Trim().ToUpper();
                var entity = Db.OPERADORACARTAO.FirstOrDefault(r => r.NOME.ToUpper() == nomeBusca && r.DATADELETE == null);

                if (entity == null)
                {
                    if (!cadastrar)
                        return new SingleResponse<short?>(false, $"Operadora de cartão '{nome}' não encontrada.");

                    entity = new OPERADORACARTAO { NOME = nome.Trim(), CODIGOFISCAL = 0 };
                    Db.OPERADORACARTAO.Add(entity);
                    Db.SaveChanges();
                }

                return new SingleResponse<short?>(entity.CODIGO);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<short?>(ex);
            }
        }

        /// <summary>Operators offered for the payment method, as code and name.</summary>
        public ListResponse<KeyValuePair<int, string>> ListarSelecao(int codFormaPagto)
            => SrvFactory.CriarOperadoraCartaoService().ListarSelecao(codFormaPagto);
    }
}
