/*
 * Private helpers of VendaHubService. ValidarValoresInternal reads the order row directly through
 * options.Unit and checks it against recomputed sums. It compares the item total with the sum of
 * the principal items and the order total with CalcularValorTotal. It also checks payments plus
 * the fiado amount against the total and adds the payment service's own validation messages.
 * Divergences are collected as messages and returned in a single response instead of being thrown.
 * GerarExcecaoInternal always throws.
 */
using Consumer.ServiceAbstractions.Services;
using Consumer.ServiceAbstractions.Services.Financas;
using Consumer.ServiceAbstractions.Services.Financas.PagamentoModels;
using Consumer.ServiceAbstractions.Services.Pedidos;
using Consumer.Services.Extensoes;
using Consumer.Common.Idiomas.Extensions;
using Consumer.Utils.Extensions.Responses;
using Consumer.CommonObjects.Responses;
using Consumer.Resources.Services;
using Consumer.Utils.Extensions.Logging;
using System;
using System.Collections.Generic;
using Consumer.ServiceAbstractions.Services.Pedidos.VendaModels;
using DeliveryIntegration.Domain.Entities;
using MetaCloud.Api.Models;
using Consumer.Services.V20.Financas;
using Consumer.Common.Db;
using CALVONO.Common;
using CALVONO.Consumer.Data.Entities;

namespace Consumer.Services.V20.Pedidos
{
    public partial class VendaHubService
    {
        /// <summary>
        /// Always throws a plain Exception with a fixed message and never returns.
        /// </summary>
        private void GerarExcecaoInternal()
        {
            throw new Exception("GerarExcecao=true");
        }

        /// <summary>
        /// A missing order throws DBKeyNotFoundException, and a failed sum query throws through
        /// ThrowWhenFalse. Value divergences never throw; they only add messages. A null valorFiado
        /// means the amount is read from the account postings of the order.
        /// </summary>
        private IExecutionResponse ValidarValoresInternal(IUnitOptions options, int codPedido, decimal? valorFiado)
        {
            var erros = new List<string>();
            var itemPedidoService = Factory.CriarItemPedidoService(options);
            var pagamentoService = Factory.CriarPagamentoService(options);
            var contaCorrenteService = Factory.CriarContaCorrenteService(options);
            var expression = new CALVONO.Common.Data.EF.Patterns.V2.Repositories.EFSelectOptions<CALVONO.Consumer.Data.Entities.PEDIDOS>(false);
            var pedido = options.Unit.Pedido.Find(codPedido, expression);
            if (pedido is null)
            {
                throw new DBKeyNotFoundException(codPedido);
            }
            var somaItens = itemPedidoService.SomarItensPrincipais(codPedido);
            somaItens.ThrowWhenFalse();

            // The detailed figures go only to the log, while the user gets a message asking to
            // recalculate the order.
            if (pedido.VALORTOTALITENS != somaItens.Model)
            {
                var mensagem = $"Divergência no total - Pedido {codPedido}: ValorTotalItens={pedido.VALORTOTALITENS} - Soma dos Itens={somaItens.Model}";
                Logger?.WriteInfo(mensagem);

                mensagem = "Não foi possível validar o total do pedido. Por favor, selecione a opção para recalcular o pedido.";
                erros.Add(mensagem);
            }

            // A null VALORTOTAL counts as 0 in this check and in the payment check below.
            var totalPedido = pedido.VALORTOTAL.GetValueOrDefault();
            var somaTotal = pedido.CalcularValorTotal();
            if (totalPedido != somaTotal)
            {
                Logger?.WriteInfo($"Divergência no total - Pedido {codPedido}: ValorTotal={pedido.VALORTOTAL} - Soma dos valores={somaTotal}");
                var mensagem = string.Format(PedidoServiceRes.TotalPedidoDivergeSomaValores, codPedido, totalPedido.ToStringLocal(), somaTotal.ToStringLocal());
                erros.Add(mensagem);
            }

            var pagamentos = pagamentoService.SomarPagamentoPedido(codPedido);
            pagamentos.ThrowWhenFalse();

            // The lookup runs only when the caller passed null. A supplied value, including 0, is
            // used as given.
            if (valorFiado == null)
            {
                var valor2 = contaCorrenteService.SomarLancamentoPedido(codPedido);
                valor2.ThrowWhenFalse();
                valorFiado = valor2.Model;
            }



            // Payments plus fiado must equal the total exactly. For example, 80 paid plus 20 fiado
            // against a total of 100 passes, while against a total of 90 it adds a message.
            var totalPago = pagamentos.Model + valorFiado.Value;
            if (totalPedido != totalPago)
            {
                var mensagem = string.Format(PedidoServiceRes.ValorPagoDivergeValorPagar, totalPago.ToStringLocal(), totalPedido.ToStringLocal());
                erros.Add(mensagem);
            }

            // A null result is skipped; otherwise each of its error messages is added to the list.
            var pagamentoResponse = pagamentoService.ValidarPagamentos(codPedido);
            if (pagamentoResponse is not null)
            {
                if (pagamentoResponse.ErrorMessages.Count > 0)
                {
                    foreach (var erro in pagamentoResponse.ErrorMessages)
                    {
                        erros.Add(erro);
                    }
                }
            }

            // All collected messages are passed to CriarResponse together with a heading that
            // names the order.
            return erros.CriarResponse($"O pedido {codPedido} possui validações.");
        }


    }
}
