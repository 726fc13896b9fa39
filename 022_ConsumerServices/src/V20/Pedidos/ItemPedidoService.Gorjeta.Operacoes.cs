/*
 * Recalculates the tip items of an order. AdicionarGorjeta reads the tip configuration once and
 * calls RemoverItensGorjetaInternal with it. If that call succeeds and tips are active, it loads
 * the order and splits the tip into a normal amount and an excess amount with
 * CalcularGorjetaInternal. It then adds up to two single-quantity items, one per configured
 * product, and finishes with ValidarUnicidadeGorjetaInternal. Errors are turned into an
 * IExecutionResponse rather than thrown. RemoverGorjeta runs only the removal step, with the same
 * configuration source.
 */
using System;
using Consumer.Abstractions.Data.V2;
using Consumer.CommonObjects.Logging;
using Consumer.CommonObjects.Responses;
using Consumer.Common.Db;
using Consumer.Common.Misc;
using Consumer.Common.Misc.Sequences;
using Consumer.ServiceAbstractions.Repositories;
using Consumer.ServiceAbstractions.Services.Configuracoes.ConfiguracaoModels;
using Consumer.ServiceAbstractions.Services.Pedidos;
using Consumer.ServiceAbstractions.Services.Pedidos.ItemPedidoModels;
using Consumer.ServiceAbstractions.Services.Pedidos.VendaModels;
using Consumer.Utils.Extensions.Responses;
using CALVONO.Common;
using CALVONO.Consumer.Data.Entities;
using static Consumer.Utils.Extensions.Logging.LoggerExtensions;

#nullable enable

namespace Consumer.Services.V20.Pedidos
{
    public partial class ItemPedidoService
    {
        public IExecutionResponse AdicionarGorjeta(int codPedido)
        {
            IExecutionResponse retorno;

            try
            {
                PRODUTODETALHE? produtoDetalhe;

                // The same config instance goes to both the removal call and the item creation
                // below, so both steps see the same product codes and limit.
                GorjetaConfig config = ConfiguracaoFlyweight.GetGorjetaConfig();

                // This runs before the Ativo check, so it happens even when tips are inactive. A
                // failed response is returned as it is, and nothing is added.
                retorno = RemoverItensGorjetaInternal(codPedido, config);

                if (!retorno.Success) return retorno;

                if (config.Ativo)
                {
                    // A missing order throws here and ends up in one of the catch blocks below,
                    // never as a null dereference.
                    PEDIDOS pedido = Options.Unit.Pedido.Find(codPedido)
                        ?? throw new DBKeyNotFoundException(codPedido);

                    int? codigoColaborador = pedido.CODIGOCOLABORADOR;
                    // ValorNormal and ValorExcedente are nullable. A null amount makes the "> 0"
                    // tests below false, so the matching item is skipped.
                    CalculoGorjetaModel calculoGorjeta = CalcularGorjetaInternal(config, pedido.TOTALSERVICO, pedido.VALORTOTALITENS);

                    Logger?.WriteInfo($"Pedido {codPedido}: gorjeta calculada - total serviço {pedido.TOTALSERVICO}, itens {pedido.VALORTOTALITENS}, limite {config.LimitePercentualGorjeta}%, normal {calculoGorjeta.ValorNormal}, excedente {calculoGorjeta.ValorExcedente}.");

                    // One parameter object serves both items. The excess block overwrites only
                    // CodigoProdutoDetalhe and ValorUnitario, keeping the collaborator, quantity 1
                    // and origin.
                    CriarItemParam criarItem = new()
                    {
                        CodigoColaborador = codigoColaborador,
                        Quantidade = 1M,
                        Origem = PedidoOrigens.Balcao
                    };

                    // An item is created only when its product is configured and its amount is
                    // positive. Zero, negative or null amounts add nothing.
                    if (config.CodigoProdutoGorjeta is not null && calculoGorjeta.ValorNormal > 0)
                    {
                        produtoDetalhe = Options.Unit.ProdutoDetalhe.SelecionarPorProdutoVenda(config.CodigoProdutoGorjeta.Value)
                            ?? throw new DBKeyNotFoundException(config.CodigoProdutoGorjeta.Value);
                        criarItem.CodigoProdutoDetalhe = produtoDetalhe.CODIGO;
                        criarItem.ValorUnitario = calculoGorjeta.ValorNormal.Value;
                        // ThrowWhenFalse turns a failed creation into an exception, so the method
                        // leaves through the catch blocks and skips the remaining steps.
                        ConfigurarItemGorjetaInternal(codPedido, criarItem)
                            .ThrowWhenFalse();
                    }
                    if (config.CodigoProdutoGorjetaExcedente is not null && calculoGorjeta.ValorExcedente > 0)
                    {
                        produtoDetalhe = Options.Unit.ProdutoDetalhe.SelecionarPorProdutoVenda(config.CodigoProdutoGorjetaExcedente.Value)
                            ?? throw new DBKeyNotFoundException(config.CodigoProdutoGorjetaExcedente.Value);
                        criarItem.CodigoProdutoDetalhe = produtoDetalhe.CODIGO;
                        criarItem.ValorUnitario = calculoGorjeta.ValorExcedente.Value;
                        ConfigurarItemGorjetaInternal(codPedido, criarItem)
                            .ThrowWhenFalse();
                    }

                    // Runs after both possible items are added, so it checks the final state of
                    // the order.
                    ValidarUnicidadeGorjetaInternal(codPedido);
                }

                // The success message is also returned when tips are inactive and only the removal
                // ran.
                retorno = new ExecutionResponse(true, Consumer.Resources.Services.PedidoServiceRes.RevisaoItensGorjetaRealizadaComSucesso);
            }
            catch (ResponseException ex)
            {
                // A ResponseException already carries a response, which is logged and returned
                // unchanged instead of being wrapped.
                Logger?.WriteResponse(ex.Response);
                retorno = ex.Response;
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                retorno = new ExecutionResponse(ex);
            }

            return retorno;
        }

        /// <summary>
        /// Has no try/catch, unlike AdicionarGorjeta. A failure from reading the configuration or
        /// from the removal call reaches the caller as an exception.
        /// </summary>
        public IExecutionResponse RemoverGorjeta(int codPedido)
        {
            GorjetaConfig config = ConfiguracaoFlyweight.GetGorjetaConfig();
            return RemoverItensGorjetaInternal(codPedido, config);
        }
    }
}
