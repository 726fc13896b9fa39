/*
 * Recalculates and edits the money fields of an order: items total, IVA tax, discount, service
 * fee, delivery fee and the final total. Each private helper loads the order, changes one group of
 * fields and saves it through Options.Unit.Pedido. AtualizarValores runs these helpers in a fixed
 * order and then derives VALORTOTAL from what they stored. Public methods catch exceptions and
 * return an IExecutionResponse instead. The recalculation entry points first ask
 * VerificarRecalculoIgnoradoInternal whether to skip, and report success either way.
 */
using CALVONO.Common.Extensions;
using Consumer.CommonObjects;
using Consumer.CommonObjects.Responses;
using Consumer.Resources.Services;
using Consumer.ServiceAbstractions.Services.Configuracoes.ConfiguracaoModels;
using Consumer.ServiceAbstractions.Services.Pedidos;
using Consumer.ServiceAbstractions.Services.Pedidos.PedidoModels;
using Consumer.Services.Extensoes;
using Consumer.Utils.Extensions;
using Consumer.Utils.Extensions.Logging;
using Consumer.Utils.Extensions.Responses;
using CALVONO.Common;
using CALVONO.Consumer.Data.Entities;
using System;
using System.Data;
using System.Linq;
using static System.String;

namespace Consumer.Services.V20.Pedidos
{
    public partial class PedidoService
    {
        /// <summary>
        /// Stores the IVA value computed from the stored items total and the configured percentage.
        /// When IVA is inactive it sets the value to null, so a tax computed earlier does not
        /// remain after the setting is switched off.
        /// </summary>
        private void CalcularIvaInternal(int codPedido)
        {
            var configIVA = ConfiguracaoFlyweight.GetIvaConfig(false);

            var valorIVA = (decimal?)null;

            var pedido = SelecionarValidacaoInternal(codPedido, true);

            if (configIVA.Ativo)
                valorIVA = CalcularInternal(pedido.VALORTOTALITENS ?? 0, configIVA.Percentual);

            // Writes only when the value actually changed, so no update is issued when the tax is
            // already current; null compared with null counts as equal.
            if (pedido.VALORIVA != valorIVA)
            {
                pedido.VALORIVA = valorIVA;
                Options.Unit.Pedido.Modify(pedido);
            }
        }
        /// <summary>
        /// Recomputes VALORTOTALITENS and TOTALDESCONTOICMSDESON from the order's items and saves
        /// them. It throws rather than returning, so callers such as AtualizarValores stop before
        /// later steps use old totals.
        /// </summary>
        private void SomarItensInternal(int codPedido)
        {
            // Courtesy and child items are both listed; each main item's total already covers its
            // children, so only main items are summed.
            var filtro = new Consumer.ServiceAbstractions.Repositories.Models.FiltroItem(false, false, true);

            var itens = Options.Unit.PedidoItem.ListarPorPedido(codPedido, filtro);
            // Loaded with Find rather than SelecionarValidacaoInternal, so a missing order is
            // reported here as DBKeyNotFoundException.
            var pedido = Options.Unit.Pedido.Find(codPedido);
            if (pedido == null)
                throw new Consumer.Common.Db.DBKeyNotFoundException(codPedido);

            pedido.VALORTOTALITENS = itens.Where(r => r.CODIGOPAI == null).Sum(r => r.ValorTotalIncluindoFilhos).Truncar(2);
            // This sum is not limited to main items: every listed item with ICMSDESONDESCNF == 1
            // adds its VALORICMSDESON.
            pedido.TOTALDESCONTOICMSDESON = itens
                .Where(p => p.ICMSDESONDESCNF == 1)
                .Sum(r => r.VALORICMSDESON)
                .Truncar(2);

            ExecutionResponseExtensions.ThrowWhenFalse(pedido.GetValidationResponse());

            // A Modify result of 0 counts as a failed save and becomes a rule error with the
            // standard save-error message.
            if (Options.Unit.Pedido.Modify(pedido) == 0)
                throw new Consumer.CommonObjects.RuleValidationException(Consumer.Resources.Services.PadraoRes.ErroAoSalvar);

            Logger?.WriteInfo($"Pedido: {pedido.CODIGO} - tag: {pedido.TAG} - valor itens: {pedido.VALORTOTALITENS}.");
        }

        /// <summary>
        /// Public entry for the items sum. When the recalculation is marked as skipped nothing
        /// changes and success is still returned. Unexpected exceptions come back as a
        /// SingleResponse&lt;PedidoDto&gt; carrying the exception.
        /// </summary>
        public IExecutionResponse AtualizarSomaItens(int codPedido)
        {
            try
            {
                if (!VerificarRecalculoIgnoradoInternal(codPedido, nameof(AtualizarSomaItens)))
                    SomarItensInternal(codPedido);

                return new ExecutionResponse();
            }
            catch (Consumer.CommonObjects.Responses.ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);
                return ex.Response.ToExecutionResponse();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<PedidoDto>(ex);
            }
        }

        /// <summary>
        /// Stores the discount percentage and value exactly as supplied, without deriving one from
        /// the other. It first checks that the order's values may still be changed, and validates
        /// the entity before saving.
        /// </summary>
        public IExecutionResponse AplicarDesconto(int codPedido, PercentualValor percValor)
        {
            try
            {
                var pedido = SelecionarValidacaoInternal(codPedido);

                ValidarAlteracaoValoresInternal(pedido);

                pedido.PERCENTUALDESCONTO = percValor.Percentual;
                pedido.TOTALDESCONTO = percValor.Valor;

                pedido.GetValidationResponse().ThrowWhenFalse();

                Options.Unit.Pedido.Modify(pedido);

                return new ExecutionResponse();
            }
            catch (Consumer.CommonObjects.Responses.ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);
                return ex.Response;
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ExecutionResponse(ex);
            }
        }

        /// <summary>
        /// Adds to or subtracts from the current discount value, treating a missing discount as 0.
        /// Example: a TOTALDESCONTO of 10 plus 5 with Soma gives 15; subtracting 15 instead gives
        /// -5, which is stored as null.
        /// </summary>
        public IExecutionResponse ModificarDesconto(int codPedido, ModificacaoDescontoParam param)
        {
            try
            {
                var pedido = SelecionarValidacaoInternal(codPedido, true);
                ValidarAlteracaoValoresInternal(pedido);

                var valor = (decimal?)null;

                valor = pedido.TOTALDESCONTO ?? 0;
                valor = param.Opcao == OpcoesDesconto.Soma
                    ? valor + param.Valor
                    : valor - param.Valor;

                // A zero or negative result clears the discount instead of storing an amount that
                // is not positive.
                if (valor <= 0)
                    valor = null;

                pedido.TOTALDESCONTO = valor;

                // Only orders that already carry a percentage get it recomputed from the new value
                // against the items total. Orders with a value-only discount keep
                // PERCENTUALDESCONTO null.
                if (pedido.PERCENTUALDESCONTO != null)
                    pedido.PERCENTUALDESCONTO = CalcularInternal(pedido.VALORTOTALITENS ?? 0, null, valor);

                pedido.GetValidationResponse().ThrowWhenFalse();

                Options.Unit.Pedido.Modify(pedido);

                return new ExecutionResponse();
            }
            catch (Consumer.CommonObjects.Responses.ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);
                return ex.Response;
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ExecutionResponse(ex);
            }
        }

        /// <summary>
        /// Same pattern as AplicarDesconto, applied to the service fee: both the percentage and the
        /// value are stored as given.
        /// </summary>
        public IExecutionResponse AplicarTaxaServico(int codPedido, PercentualValor percValor)
        {
            try
            {

                var pedido = SelecionarValidacaoInternal(codPedido, true);

                ValidarAlteracaoValoresInternal(pedido);

                pedido.PERCENTUALTAXASERVICO = percValor.Percentual;
                pedido.TOTALSERVICO = percValor.Valor;

                pedido.GetValidationResponse().ThrowWhenFalse();

                Options.Unit.Pedido.Modify(pedido);

                return new ExecutionResponse();
            }
            catch (Consumer.CommonObjects.Responses.ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);
                return ex.Response;
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ExecutionResponse(ex);
            }
        }

        /// <summary>
        /// Runs CalcularTaxaDescontoInternal unless the recalculation is marked as skipped; errors
        /// are mapped to responses the same way as in AtualizarSomaItens.
        /// </summary>
        public IExecutionResponse CalcularTaxaDesconto(int codPedido)
        {
            try
            {
                if (!VerificarRecalculoIgnoradoInternal(codPedido, nameof(CalcularTaxaDesconto)))
                {
                    CalcularTaxaDescontoInternal(codPedido);
                }
                return new ExecutionResponse();
            }
            catch (Consumer.CommonObjects.Responses.ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);
                return ex.Response.ToExecutionResponse();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<PedidoDto>(ex);
            }
        }

        /// <summary>
        /// Full recalculation in a fixed order. The items sum is saved first because
        /// CalcularIvaInternal reads VALORTOTALITENS from the stored order; the fee and discount
        /// step follows, then IVA. The order is then reloaded so CalcularValorTotal works on the
        /// fields those steps wrote. GravarLogValores runs only after the final save.
        /// </summary>
        public IExecutionResponse AtualizarValores(int codPedido)
        {
            try
            {
                // A skipped recalculation returns success without touching any field.
                if (VerificarRecalculoIgnoradoInternal(codPedido, nameof(AtualizarValores)))
                    return new ExecutionResponse();

                SomarItensInternal(codPedido);
                CalcularTaxaDescontoInternal(codPedido);

                CalcularIvaInternal(codPedido);

                var pedido = SelecionarValidacaoInternal(codPedido, true);
                pedido.VALORTOTAL = pedido.CalcularValorTotal();

                pedido.GetValidationResponse().ThrowWhenFalse();
                Options.Unit.Pedido.Modify(pedido);

                GravarLogValores(pedido);

                return new ExecutionResponse();
            }
            catch (Consumer.CommonObjects.Responses.ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);
                return ex.Response.ToExecutionResponse();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<PedidoDto>(ex);
            }
        }

        public IExecutionResponse AplicarTaxaEntrega(int codPedido, double? valorTaxaEntrega)
        {
            try
            {
                var pedido = SelecionarValidacaoInternal(codPedido, true);

                ValidarAlteracaoValoresInternal(pedido);

                // The double amount is converted to decimal before it is stored. The rest follows
                // the other setters: check that values may change, validate, save.
                pedido.VALORENTREGA = valorTaxaEntrega.ToDecimal();

                pedido.GetValidationResponse().ThrowWhenFalse();

                Options.Unit.Pedido.Modify(pedido);

                return new ExecutionResponse();
            }
            catch (Consumer.CommonObjects.Responses.ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);
                return ex.Response;
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ExecutionResponse(ex);
            }
        }
    }
}
