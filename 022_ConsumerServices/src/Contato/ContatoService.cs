using System;
using System.Linq;
using CALVONO.Common;
using CALVONO.Consumer.Data.Context;
using Consumer.CommonObjects.Logging;
using Consumer.CommonObjects.Responses;
using Consumer.Resources.Services;
using Consumer.Utils.Extensions.Logging;

namespace Consumer.Services.Contato
{
    /// <summary>
    /// Legacy (pre-V20) contact service: customers, their addresses and couriers, on the creator's context.
    /// ServiceCreator builds it on its context; the members its callers use come with them.
    /// </summary>
    public class ContatoService : ServiceContext
    {
        public ContatoService() { }

        public ContatoService(ILogger logger, ConsumerContext context) : base(logger, context) { }

        /// <summary>
        /// Succeeds when the contact is an active collaborator with the courier function; otherwise
        /// fails with the not-found message followed by complemento.
        /// </summary>
        public ExecutionResponse ValidarEntregador(int codigoEntregador, string complemento)
        {
            try
            {
                var ativo = Db.CONTATOS.Any(r => r.CODIGO == codigoEntregador && r.TIPO == "AA" && r.DATADELETE == null
                    && r.CONTATOFUNCAO.Any(f => f.CODIGOFUNCAO == (int)FuncoesColaborador.Entregador));

                if (!ativo)
                    return new ExecutionResponse(false, string.Format(PadraoRes.NaoLocalizado, codigoEntregador) + complemento);

                return new ExecutionResponse();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ExecutionResponse(ex);
            }
        }

        /// <summary>
        /// Reads an address that is not deleted; an unknown code fails with the not-found message.
        /// </summary>
        public SingleResponse<Endereco> SelecionarEndereco(int codigoEndereco)
        {
            try
            {
                var endereco = Db.ENDERECO.Where(r => r.CODIGO == codigoEndereco && r.DATADELETE == null)
                    .Select(r => new Endereco { Codigo = r.CODIGO, Cep = r.CEP, Numero = r.NUMERO, CodigoTaxaEntrega = r.CODIGOTAXAENTREGA })
                    .FirstOrDefault();

                if (endereco == null)
                    return new SingleResponse<Endereco>(false, string.Format(PadraoRes.NaoLocalizado, codigoEndereco));

                return new SingleResponse<Endereco>(endereco);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<Endereco>(ex);
            }
        }
    }
}
