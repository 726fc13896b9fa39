/*
 * Reads order summaries for a client and wraps each result in a response object instead of letting
 * exceptions escape. A private helper derives the start of the calculation window from the
 * database clock and the CRM setting DiasCalculo. The consolidated-order query and the
 * preferred-products query both filter from that start, while the general-info query takes only
 * the client code. On failure each public method logs through Logger when one is set; a
 * ResponseException passes its own response on and any other exception is wrapped.
 */
using System;
using System.Linq;
using System.Transactions;
using Consumer.CommonObjects.Responses;
using Consumer.Auth.Provider;
using Consumer.ServiceAbstractions.Services.Pedidos;
using Consumer.ServiceAbstractions.RepositoriesCmd.ConsolidadoCmd;
using Consumer.ServiceAbstractions.Services.Configuracoes.ConfiguracaoModels;
using Consumer.ServiceAbstractions.Services.Configuracoes;
using Consumer.Utils.Extensions.Responses;
using Consumer.Utils.Extensions.Logging;

namespace Consumer.Services.V20.Pedidos
{
    public class ConsolidadoService : ServiceUnit, IConsolidadoService
    {
        public override void Inicializar()
        {
            base.Inicializar();
        }

        /// <summary>
        /// Midnight of the database's current day minus DiasCalculo days, so the window does not
        /// depend on the web server's clock; with DiasCalculo 30 and a database time of 14:35, the
        /// result is 00:00 thirty days before today.
        /// </summary>
        private DateTime RetornarInicioInternal()
        {
            CrmConfig cfgCrm = ConfiguracaoFlyweight.GetCrmConfig(false);

            DateTime dataAtual = Options.CmdUnit.DbCmd.ObterDataHora();
            DateTime data = dataAtual.Date;
            return data.AddDays(-1 * cfgCrm.DiasCalculo.Value);
        }

        public SingleResponse<InfoPedidoGeral> RetornarInfoGeralPedido(int codCliente)
        {
            try
            {
                // FirstOrDefault yields the default value when the query returns no rows, so an
                // unknown client produces a successful response with no content, not an error.
                return new SingleResponse<InfoPedidoGeral>(Options.CmdUnit.ConsolidadoCmd.SelecionarInfoGeralPedido(codCliente).FirstOrDefault());
            }
            catch (ResponseException ex)
            {
                Logger?.WriteException(exception:ex);
                return ex.Response.ToSingleResponse<InfoPedidoGeral>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<InfoPedidoGeral>(ex);
            }
        }

        public SingleResponse<DateTime?> RetornarInicio()
        {
            try
            {
                // This method has no separate ResponseException branch, so every failure,
                // including a missing CRM config, is wrapped as a plain exception response.
                return new SingleResponse<DateTime?>(RetornarInicioInternal());
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<DateTime?>(ex);
            }
        }

        public SingleResponse<InfoPedidoConsolidado> RetornarConsolidadoPedido(int codCliente)
        {
            try
            {
                // Computed inside the try so that a failure reading the config or the database
                // clock is reported through the same response path.
                DateTime inicio = RetornarInicioInternal();
                return new SingleResponse<InfoPedidoConsolidado>(Options.CmdUnit.ConsolidadoCmd.SelecionarConsolidadoPedido(codCliente, inicio)
                                                            .FirstOrDefault());
            }
            catch (ResponseException ex)
            {
                Logger?.WriteException(exception:ex);
                return ex.Response.ToSingleResponse<InfoPedidoConsolidado>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<InfoPedidoConsolidado>(ex);
            }
        }

        public ListResponse<int?> RetornarCodigoProdutosPreferidos(int codCliente, int primeiros)
        {
            try
            {
                DateTime inicio = RetornarInicioInternal();

                // primeiros is passed through unchanged, and the same window start used by
                // RetornarConsolidadoPedido applies here.
                return new ListResponse<int?>(Options.CmdUnit.PedidoCmd.SelecionarProdutosMaisComprados(codCliente, inicio, primeiros));
            }
            catch (ResponseException ex)
            {
                Logger?.WriteException(exception:ex);
                return ex.Response.ToListResponse<int?>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ListResponse<int?>(ex);
            }
        }
    }
}
