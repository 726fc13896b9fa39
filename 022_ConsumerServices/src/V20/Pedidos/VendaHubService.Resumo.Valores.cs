/*
 * Loads order data for three read-only views of a sale: the full sale view with its summary, the
 * totals with the amounts paid and still to pay, and a print-ready summary. Each method opens one
 * unit with UnitUtils.Create and builds every service from Factory on that same options object.
 * Each method disconnects the unit in its finally block, so the connection is released on success
 * and on failure. Errors come back to the caller as failed responses rather than as exceptions.
 * Only CarregarVenda times itself, and it registers the elapsed time with Execution.
 */
using Consumer.CommonObjects.Logging;
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services;
using Consumer.ServiceAbstractions.Services.Financas;
using Consumer.ServiceAbstractions.Services.Financas.PagamentoModels;
using Consumer.ServiceAbstractions.Services.Pedidos;
using Consumer.ServiceAbstractions.Services.Pedidos.ClienteModels;
using Consumer.ServiceAbstractions.Services.Pedidos.ItemPedidoModels;
using Consumer.ServiceAbstractions.Services.Pedidos.PedidoModels;
using Consumer.ServiceAbstractions.Services.Pedidos.VendaModels;
using Consumer.Utils.Extensions.Logging;
using Consumer.Utils.Extensions.Responses;
using DeliveryIntegration.Domain.Entities;
using CALVONO.Common;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Consumer.Services.V20.Pedidos
{
    public partial class VendaHubService : HubService, IVendaHubService
    {

        public SingleResponse<CarregarVendaModel> CarregarVenda(int codPedido)
        {
            // Stays unset until the try block or one of the catch blocks assigns it, so every path
            // returns an assigned response.
            var response = default(SingleResponse<CarregarVendaModel>);

            // Starts from the default filter; only a canceled order changes it below.
            var selecaoEstruturaParam = new SelecaoEstruturaParam();
            var options = default(IUnitOptions);
            // Started before the unit is opened, so the recorded time covers connection, queries
            // and failure paths alike.
            var sw = Stopwatch.StartNew();

            try
            {
                // The pedido, item and payment services below all share these options, so they
                // work on one unit.
                options = UnitUtils.Create(Logger, DbSettings);

                var pedidoService = Factory.CriarPedidoService(options);
                var itemPedidoService = Factory.CriarItemPedidoService(options);
                var pagamentoService = Factory.CriarPagamentoService(options);

                var pedidoResponse = pedidoService.SelecionarVisaoEResumo(codPedido);
                // If this throws, the catch blocks below turn the exception into the returned
                // response and the later queries are skipped.
                pedidoResponse.ThrowWhenFalse();
                var pedido = pedidoResponse.Model;

                // Only orders of the Ifood origin look up integration data. A failed lookup is
                // only logged and does not fail the load; Integracao is set only when a model came
                // back.
                if (pedido.Visao.OrigemEnum == PedidoOrigens.Ifood)
                {
                    var deliveryHubDataService = GetServiceCreator().CriarDeliveryHubDataService();
                    var orderIntegrationResponse = deliveryHubDataService.BuscarOrderIntegrationPorPedido(codPedido);
                    if (!orderIntegrationResponse.Success)
                    {
                        Logger?.WriteResponse(orderIntegrationResponse);
                    }

                    if (orderIntegrationResponse.Model != null)
                    {
                        pedido.Visao.Integracao = Mappers.MapperIntegracao.MapPedidoIntegracao(orderIntegrationResponse.Model);
                    }
                }


                // A canceled order turns off ApenasAtivos, so its item listing is not limited to
                // active entries.
                if (pedido.Resumo.SituacaoEnum == PedidoSituacoes.Cancelado)
                {
                    selecaoEstruturaParam.ApenasAtivos = false;
                }

                var itensResponse = itemPedidoService.ListarItemVisaoEstrutura(codPedido, selecaoEstruturaParam);
                itensResponse.ThrowWhenFalse();
                // True when any principal item has no ValorTotal. Entries whose Principal or Item
                // is null are skipped rather than counted. For example, one principal item with
                // ValorTotal null gives true.
                var precisaCalcular = itensResponse.Model.Any(r => r.Principal != null && r.Principal.Item != null && !r.Principal.Item.ValorTotal.HasValue);

                var pagamentosResponse = pagamentoService.SelecionarListaResumo(codPedido);
                pagamentosResponse.ThrowWhenFalse();

                var resumo = new ResumoVendaModel()
                {
                    Totais = pedido.Valores,
                    Itens = itensResponse.Model.ToList(),
                    Pagamentos = pagamentosResponse.Model.ToList(),
                    PrecisaCalcular = precisaCalcular || !pedido.Resumo.Calculado,
                    Tag = pedido.Resumo.Tag
                };

                // Runs on the finished summary and is told whether the order is canceled, before
                // the summary goes into the response.
                ConferirDivergenciaTotaisInternal(resumo, pedido.Resumo.SituacaoEnum == PedidoSituacoes.Cancelado);

                response = new SingleResponse<CarregarVendaModel>(new CarregarVendaModel()
                {
                    Visao = pedido.Visao,
                    Resumo = resumo
                });
            }
            catch (ResponseException re)
            {
                Logger?.WriteException(re);
                // Turns the failed response carried by the exception into the typed response for
                // this method.
                response = re.Response.ToSingleResponse<CarregarVendaModel>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                // Any other exception is wrapped as a failed response, so the caller never sees it
                // thrown.
                response = new SingleResponse<CarregarVendaModel>(ex);
            }
            finally
            {
                // Null-conditional because UnitUtils.Create may throw before options is assigned.
                options?.Disconnect();
            }

            sw.Stop();
            // Registered after the finally block, so both successful and failed calls are timed.
            Execution.Register(this, sw.Elapsed);
            return response;
        }

        public SingleResponse<ResumoValoresModel> SelecionarResumoValores(int codPedido)
        {
            var response = default(SingleResponse<ResumoValoresModel>);
            var options = default(IUnitOptions);
            try
            {
                var resultado = new ResumoValoresModel();

                options = UnitUtils.Create(Logger, DbSettings);
                var pedidoService = Factory.CriarPedidoService(options);

                //Seleciona os totais
                var totaisResponse = pedidoService.SelecionarValores(codPedido);
                totaisResponse.ThrowWhenFalse();
                resultado.Totais = totaisResponse.Model;

                //Selecionar valores do resumos
                resultado.ValorTotalPago = CalcularTotalPagoInternal(options, codPedido);
                // Remaining amount is total minus paid. For example, a total of 100 with 30 paid
                // gives 70. An overpaid order, such as 120 paid, gives -20.
                resultado.ValorRestantePagar = resultado.Totais.ValorTotal - resultado.ValorTotalPago;

                response = new SingleResponse<ResumoValoresModel>(resultado);
            }
            catch (ResponseException re)
            {
                Logger?.WriteException(re);
                response = re.Response.ToSingleResponse<ResumoValoresModel>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                response = new SingleResponse<ResumoValoresModel>(ex);
            }
            finally
            {
                options?.Disconnect();
            }
            return response;
        }

        public SingleResponse<ResumoImpressao> SelecionarResumoImpressao(int codPedido)
        {
            var response = default(SingleResponse<ResumoImpressao>);

            // Unlike in CarregarVenda, this filter is never changed here, so a canceled order is
            // listed with the default filter.
            var selecaoEstruturaParam = new SelecaoEstruturaParam();
            var options = default(IUnitOptions);

            try
            {
                options = UnitUtils.Create(Logger, DbSettings);

                var pedidoService = Factory.CriarPedidoService(options);
                var clienteService = Factory.CriarClienteService(options);
                var itemPedidoService = Factory.CriarItemPedidoService(options);
                var pagamentoService = Factory.CriarPagamentoService(options);

                var pedidoResponse = pedidoService.Selecionar(codPedido);
                pedidoResponse.ThrowWhenFalse();
                var pedido = pedidoResponse.Model;

                var resumo = new ResumoImpressao();

                // Nullable amounts fall back to 0, while ValorEntrega and ValorIva are copied as
                // they are. TipoEntrega and FormaPagamento start null and are filled in further
                // down when data exists.
                resumo.Pedido = new ResumoPedido()
                {
                    TipoEntrega = null,
                    FormaPagamento = null,
                    Observacao = pedido.Observacao,
                    ValorItens = pedido.ValorTotalItens ?? 0,
                    ValorServico = pedido.ValorServico ?? 0,
                    ValorEntrega = pedido.ValorEntrega,
                    ValorIva = pedido.ValorIva,
                    ValorDesconto = pedido.ValorDesconto ?? 0,
                    ValorDescontoIcmsDeson = pedido.ValorDescontoIcmsDeson ?? 0,
                    ValorTotal = pedido.ValorTotal ?? 0
                };
                // Senha takes precedence as the printed code. For example, Senha 42 with Codigo
                // 1050 prints 42.
                if (pedido.Senha != null)
                {
                    resumo.Pedido.Codigo = pedido.Senha.Value;
                }
                else
                {
                    resumo.Pedido.Codigo = pedido.Codigo;
                }

                // Delivery data takes priority over the customer contact. When the order has
                // neither, Cliente and Endereco stay unset. The mobile phone is used unless it is
                // null or empty, in which case the main phone is used.
                if (pedido.DeliveryDto != null)
                {
                    var delivery = pedido.DeliveryDto;
                    resumo.Pedido.TipoEntrega = delivery.TipoEntregaEnum.GetDescription();
                    resumo.Cliente = new ResumoCliente()
                    {
                        Nome = delivery.Nome,
                        Telefone = !string.IsNullOrEmpty(delivery.FoneCelular) ? delivery.FoneCelular : delivery.FonePrincipal
                    };
                    resumo.Endereco = new ResumoEndereco()
                    {
                        Logradouro = delivery.Endereco,
                        Numero = delivery.Numero,
                        Complemento = delivery.Complemento,
                        Bairro = delivery.Bairro,
                        Cep = delivery.Cep,
                        Referencia = delivery.Referencia,
                        Cidade = delivery.Cidade,
                        UF = delivery.UF
                    };
                }
                else if (pedido.CodigoContatoCliente != null)
                {
                    // A failed customer lookup aborts the whole print summary, not just the
                    // customer block.
                    var clienteResponse = clienteService.Selecionar(pedido.CodigoContatoCliente.Value);
                    clienteResponse.ThrowWhenFalse();
                    var cliente = clienteResponse.Model;

                    resumo.Cliente = new ResumoCliente()
                    {
                        Nome = cliente.Nome,
                        Telefone = !string.IsNullOrEmpty(cliente.TelefoneCelular) ? cliente.TelefoneCelular : cliente.Telefone
                    };
                }

                // Turns one item group into a print entry. The group's complements are copied one
                // level deep with only name and quantity. NUL characters are stripped from the
                // observation before printing.
                Func<PedidoItemVisaoGrupo, ResumoItemPai> montarResumoPai = grupo =>
                {
                    var pai = new ResumoItemPai()
                    {
                        Nome = grupo.Item.NomeProduto,
                        Quantidade = grupo.Item.Quantidade,
                        Observacao = grupo.Item.Observacao?.Replace("\0", "")
                    };
                    ResumoItemPai filho;
                    foreach (var complemento in grupo.Complementos)
                    {
                        filho = new ResumoItemPai()
                        {
                            Nome = complemento.Content.NomeProduto,
                            Quantidade = complemento.Content.Quantidade
                        };
                        pai.Complementos.Add(filho);
                    }
                    return pai;
                };

                var itensResponse = itemPedidoService.ListarItemVisaoEstrutura(codPedido, selecaoEstruturaParam);
                itensResponse.ThrowWhenFalse();
                resumo.Itens = new List<ResumoItemPai>();

                foreach (var estrutura in itensResponse.Model)
                {
                    // Each child also passes through montarResumoPai, so it keeps its own
                    // complements. The item tree is therefore at most two levels deep. When Filhos
                    // is null, pai.Filhos is left unset instead of being set to an empty list.
                    var pai = montarResumoPai(estrutura.Principal);
                    if (estrutura.Filhos != null)
                    {
                        pai.Filhos = new List<ResumoItemPai>();
                        foreach (var filho in estrutura.Filhos)
                        {
                            var temp = montarResumoPai(filho.Content);
                            pai.Filhos.Add(temp);
                        }
                    }
                    resumo.Itens.Add(pai);
                }

                // Only the first payment returned is used, and only for its FormaPagamento. With
                // no payments the field stays null.
                var pagamentos = pagamentoService.ListarPedido(codPedido, true);
                pagamentos.ThrowWhenFalse();

                var pagamento1 = pagamentos.Model.FirstOrDefault();
                if (pagamento1 != null)
                {
                    resumo.Pedido.FormaPagamento = pagamento1.FormaPagamento;
                }

                response = new SingleResponse<ResumoImpressao>(resumo);
            }
            catch (ResponseException re)
            {
                Logger?.WriteException(re);
                response = re.Response.ToSingleResponse<ResumoImpressao>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                response = new SingleResponse<ResumoImpressao>(ex);
            }
            finally
            {
                options?.Disconnect();
            }

            return response;
        }
    }
}
