using System;
using System.Linq;
using Consumer.CommonObjects.Logging;
using Consumer.CommonObjects.Responses;
using Consumer.Utils.Extensions.Logging;
using CALVONO.Consumer.Data.Context;

namespace Consumer.Services.Financeiro
{
    /// <summary>
    /// Card acquirer (credenciadora) lookups over the shared context.
    /// </summary>
    public class CredenciadoraCartaoService : ServiceContext
    {
        public CredenciadoraCartaoService() { }

        public CredenciadoraCartaoService(ILogger logger, ConsumerContext context) : base(logger, context) { }

        /// <summary>
        /// Finds the acquirer by its document (CNPJ, digits only); Success is false when none is registered.
        /// </summary>
        public SingleResponse<short?> RetornaCredenciadora(string documento)
        {
            try
            {
                var cnpj = new string((documento ?? "").Where(char.IsDigit).ToArray());
                var entity = Db.CREDENCIADORACARTAO.FirstOrDefault(r => r.CNPJ == cnpj);

                if (entity == null)
                    return new SingleResponse<short?>(false, $"Credenciadora de cartão '{documento}' não encontrada.");

                return new SingleResponse<short?>(entity.CODIGO);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<short?>(ex);
            }
        }
    }
}
