/*
 * Shared helpers for the order service: loading an order by code, validating value changes,
 * deciding whether recalculation is skipped, checking whether a table or comanda number is free,
 * and logging the value breakdown. Each database lookup catches DbUpdateException, logs it, passes
 * it to HandleFbException, waits 1.5 seconds and retries once. Both loaders throw when the order
 * is missing, but with different exception types.
 */
using CALVONO.Common.Extensions;
using Consumer.Common.Filters;
using Consumer.Utils.Extensions.Logging;
namespace Consumer.Services.V20.Pedidos
{
    using Consumer.Abstractions.Data.Filters;
    using Consumer.CommonObjects;
    using Consumer.Common.Db;
    using Consumer.Services.Infra.Filters.Pedidos;
    using CALVONO.Common.Data.Command.Patterns.V2.Repositories;
    using CALVONO.Common.Data.EF.Patterns.V2.Repositories;
    using CALVONO.Common;
    using CALVONO.Consumer.Data.Entities;
    using System;
    using System.Collections.Generic;
    using System.Data.Entity.Infrastructure;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Text;
    using System.Threading.Tasks;
    using Consumer.Resources.Services;

    public partial class PedidoService
    {
        /// <summary>
        /// The retry is not guarded, so a second DbUpdateException propagates. A missing order
        /// raises RuleValidationException with the not-found message.
        /// </summary>
        private PEDIDOS SelecionarValidacaoInternal(int codPedido)
        {
            PEDIDOS pedido;
            try
            {
                pedido = Options.Unit.Pedido.Find(codPedido);
            }
            catch (DbUpdateException exDb)
            {
                Logger?.WriteException(exDb);
                this.HandleFbException(SrvFactory.OrigemOperacao, exDb);
                // This wait blocks the calling thread for the full delay.
                Task.Delay(1500).Wait();
                pedido = Options.Unit.Pedido.Find(codPedido);
            }

            if (pedido == null)
            {
                throw new RuleValidationException(string.Format(PadraoRes.NaoLocalizado, codPedido));
            }

            return pedido;
        }

        private PEDIDOS SelecionarValidacaoInternal(int codPedido, bool manterVinculo)
        {
            PEDIDOS pedido;
            // Calls in this class that modify and save the order pass true, while the read-only
            // recalculation check passes false.
            var selectOptions = new EFSelectOptions<PEDIDOS>(manterVinculo);
            try
            {
                pedido = Options.Unit.Pedido.Find(codPedido, selectOptions);
            }
            catch (DbUpdateException exDb)
            {
                Logger?.WriteException(exDb);
                this.HandleFbException(SrvFactory.OrigemOperacao, exDb);
                Task.Delay(1500).Wait();
                pedido = Options.Unit.Pedido.Find(codPedido, selectOptions);
            }

            if (pedido == null)
            {
                // This overload throws DBKeyNotFoundException instead of the
                // RuleValidationException used above, so callers that catch by type must handle
                // both.
                throw new DBKeyNotFoundException(codPedido.ToString());
            }

            return pedido;
        }

        private void ValidarAlteracaoValoresInternal(PEDIDOS pedido)
        {
            var datafechamento = pedido.DATAFECHAMENTO;
            // A null NOTAEMITIDA counts as no invoice issued.
            var notaEmitida = pedido.NOTAEMITIDA?.ToInt32() == 1;
            var validateMessage = RegraValoresPedido.ValidarAlteracao(pedido.CODIGO, datafechamento, notaEmitida);
            if (validateMessage != null)
            {
                throw new RuleValidationException(validateMessage);
            }
        }

        /// <summary>
        /// operacao defaults to the caller's name and is used only in the log message.
        /// </summary>
        private bool VerificarRecalculoIgnoradoInternal(int codPedido, [CallerMemberName] string operacao = "")
        {

            var pedido = SelecionarValidacaoInternal(codPedido, false);
            var ignorarRecalculo = RegraValoresPedido.IgnorarRecalculo(pedido.DATAFECHAMENTO);
            if (ignorarRecalculo)
            {
                Logger?.WriteInfo(
                    $"Pedido {codPedido}: finalizado em {pedido.DATAFECHAMENTO}, recálculo ignorado ({operacao}).");
            }
            return ignorarRecalculo;
        }

        /// <summary>
        /// A number is free when no order that is neither closed nor deleted uses it. For example,
        /// if the only order numbered 12 is closed, 12 is free.
        /// </summary>
        private bool VerificarNumeroDiponivelInternal(int mesaComanda)
        {
            var isOk = false;

            var filtros = new List<IFilterItem>();
            filtros.AddFilter(PedidoColunas.Numero, FilterOperators.EqualTo, mesaComanda);
            filtros.AddFilter(PedidoColunas.FechadoEm, FilterOperators.IsNull);
            filtros.AddFilter(PedidoColunas.ExcluidoEm, FilterOperators.IsNull);

            var cmdSelect = new CmdSelectParam { Filters = filtros };
            try
            {
                if (Options.CmdUnit.VendaCmd.SelecionarPedidoCodigoPrimeiro(cmdSelect).Count() == 0)
                {
                    isOk = true;
                }
            }
            catch (DbUpdateException exDb)
            {
                Logger?.WriteException(exDb);
                this.HandleFbException(SrvFactory.OrigemOperacao, exDb);
                Task.Delay(1500).Wait();
                if (Options.CmdUnit.VendaCmd.SelecionarPedidoCodigoPrimeiro(cmdSelect).Count() == 0)
                {
                    isOk = true;
                }
            }

            return isOk;
        }

        /// <summary>
        /// Returns the first matching open order code, or null when the number is not in use.
        /// </summary>
        private async Task<int?> RetornaNumeroPedidoEmAbertolInternal(int mesaComanda)
        {
            int? resultado = null;

            var filtros = new List<IFilterItem>();
            filtros.AddFilter(PedidoColunas.Numero, FilterOperators.EqualTo, mesaComanda);
            filtros.AddFilter(PedidoColunas.FechadoEm, FilterOperators.IsNull);
            filtros.AddFilter(PedidoColunas.ExcluidoEm, FilterOperators.IsNull);

            var selparam = new CmdSelectParam { Filters = filtros };

            try
            {
                var resultados = Options.CmdUnit.VendaCmd.SelecionarPedidoCodigoPrimeiro(selparam);
                if (resultados.Count() > 0)
                {
                    resultado = resultados.FirstOrDefault();
                }
            }
            catch (DbUpdateException exDb)
            {
                Logger?.WriteException(exDb);
                this.HandleFbException(SrvFactory.OrigemOperacao, exDb);

                // Unlike the synchronous helpers above, this retry awaits the delay instead of
                // blocking.
                await Task.Delay(1500);

                var resultados = Options.CmdUnit.VendaCmd.SelecionarPedidoCodigoPrimeiro(selparam);
                if (resultados.Count() > 0)
                {
                    resultado = resultados.FirstOrDefault();
                }
            }

            return resultado;
        }

        /// <summary>
        /// The caller-info attributes make the log line point at the calling method, such as
        /// CalcularTaxaDescontoInternal, rather than at this helper.
        /// </summary>
        private void GravarLogValores(
            PEDIDOS pedido,
            [CallerMemberName] string memberName = "",
            [CallerFilePath] string fileName = "",
            [CallerLineNumber] int lineNumber = 0)
        {
            // Lays out the total as (items + service + delivery + IVA) minus (discount +
            // desonerated ICMS discount). It uses the stored fields without recomputing them, and
            // a null field prints as empty.
            var msgBuilder = new StringBuilder($"Pedido {pedido.CODIGO} (Tag '{pedido.TAG}') -> ");
            msgBuilder.Append($@"Valor Total ({pedido.VALORTOTAL}) = ");
            msgBuilder.Append(@"( ");
            msgBuilder.Append($@"Valor dos Itens ({pedido.VALORTOTALITENS}) + ");
            msgBuilder.Append($@"Valor do Serviço ({pedido.TOTALSERVICO}) + ");
            msgBuilder.Append($@"Valor da Entrega ({pedido.VALORENTREGA}) + ");
            msgBuilder.Append($@"Valor do IVA ({pedido.VALORIVA}) ");
            msgBuilder.Append(") - ");
            msgBuilder.Append(@"( ");
            msgBuilder.Append($@"Valor do Desconto ({pedido.TOTALDESCONTO}) + ");
            msgBuilder.Append($@"Valor do Desconto ICMS Desonerado ({pedido.TOTALDESCONTOICMSDESON}) ");
            msgBuilder.Append(@")");
            var msg = msgBuilder.ToString();

            Logger?.WriteInfo(msg, memberName: memberName, fileName: fileName, lineNumber: lineNumber);
        }
    }
}
