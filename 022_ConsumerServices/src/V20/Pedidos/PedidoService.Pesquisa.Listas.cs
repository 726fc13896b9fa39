/*
 * Serves read-only order queries for PedidoService: lists, value totals, counts, permission flags
 * and the table and tab layout. Orders come from the Options.Unit.Pedido repository or from
 * SelecionarValidacaoInternal, and settings come from ConfiguracaoFlyweight. Most methods share
 * one error pattern: a ResponseException has its carried response logged and converted to the
 * method's response type, and any other exception is logged and wrapped in a response. Logger may
 * be null, so logging is skipped when it is absent.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Consumer.ServiceAbstractions.Services.Pedidos;
using CALVONO.Common.Data.EF.Patterns.V2.Repositories;
using CALVONO.Common;
using CALVONO.Consumer.Data.Entities;
using Consumer.Services.V20.Pedidos.Mappers;
using Consumer.Utils.Extensions.Responses;
using Consumer.Utils.Extensions.Logging;
using Consumer.CommonObjects.Responses;
using CALVONO.Common.Extensions;
using Consumer.Abstractions.Data.V2.Repositories;
using Consumer.ServiceAbstractions.Services.Pedidos.PedidoModels;
using Consumer.ServiceAbstractions.Services.Configuracoes;
using Consumer.Logs.Observability;
using Consumer.ServiceAbstractions.Services.All;
using Consumer.Services.Extensoes;
using Consumer.Db.Firebird.EF;

namespace Consumer.Services.V20.Pedidos
{
    public partial class PedidoService
    {
        /// <summary>
        /// Returns the contact's orders newest first, by descending CODIGO. The related contacts,
        /// delivery and menu rows are included so that MapPedidoHistoricoCliente can read them
        /// without further loads.
        /// </summary>
        public ListResponse<PedidoHistoricoClienteModel> ListarHistoricoCliente(int codCliente)
        {
            try
            {
                // Rows with DATADELETE set are soft-deleted and are left out of the history.
                // TrackEntity is switched off because the rows are only mapped to models, never
                // saved.
                var pedidos = Options.Unit.Pedido.Select<PedidoHistoricoClienteModel>(new EFSelectParam<PEDIDOS>
                {
                    Filter = r => r.CODIGOCONTATOCLIENTE == codCliente && r.DATADELETE == null,
                    Order = r => r.OrderByDescending(s => s.CODIGO),
                    SelectOptions = new EFSelectOptions<PEDIDOS>
                    {
                        Includes =
                        {
                            r => r.CONTATOSCOLABORADOR,
                            r => r.CONTATOS,
                            r => r.CONTATOSFIADO,
                            r => r.DELIVERY,
                            r => r.PEDIDOCARDAPIO,
                        },
                        TrackEntity = false
                    }
                }, MapperPedido.MapPedidoHistoricoCliente);

                return new ListResponse<PedidoHistoricoClienteModel>(pedidos);
            }
            catch (ResponseException err)
            {
                // The exception already holds a finished response, so it is logged and reshaped to
                // a list response rather than wrapped as a generic error.
                Logger?.WriteResponse(err.Response);
                return err.Response.ToListResponse<PedidoHistoricoClienteModel>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                // Any other failure becomes a response built from the exception, so callers get a
                // response instead of an exception.
                return new ListResponse<PedidoHistoricoClienteModel>(ex);
            }
        }
        public ListResponse<int> ListarAguardandoImpressao()
        {
            try
            {
                // The repository method decides which orders count as awaiting printing, and only
                // their integer codes are returned.
                var pedidos = Options.Unit.Pedido.ListarCodigoAguardandoImpressao();

                return new ListResponse<int>(pedidos);
            }
            catch (ResponseException err)
            {
                Logger?.WriteResponse(err.Response);
                return err.Response.ToListResponse<int>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ListResponse<int>(ex);
            }
        }
        public SingleResponse<ValolesVendaModel> SelecionarValores(int codPedido)
        {
            try
            {
                // SelecionarValidacaoInternal loads the order. Any ResponseException it raises is
                // turned into the response by the first catch.
                var pedido = SelecionarValidacaoInternal(codPedido);

                var valores = new ValolesVendaModel
                {
                    QuantidadePessoas = pedido.QUANTIDADEPESSOAS,
                    ValorItens = pedido.VALORTOTALITENS ?? 0
                };

                // The optional charges and discounts are copied only when strictly positive, so
                // zero or null values leave the model property null.
                if (pedido.TOTALSERVICO > 0)
                    valores.ValorServico = pedido.TOTALSERVICO;

                if (pedido.VALORENTREGA > 0)
                    valores.ValorEntrega = pedido.VALORENTREGA;

                if (pedido.VALORIVA > 0)
                    valores.ValorIva = pedido.VALORIVA;

                if (pedido.TOTALDESCONTO > 0)
                    valores.ValorDesconto = pedido.TOTALDESCONTO;

                if (pedido.TOTALDESCONTOICMSDESON > 0)
                    valores.ValorDescontoIcmsDeson = pedido.TOTALDESCONTOICMSDESON;

                // A stored VALORTOTAL always wins. Otherwise the total is items plus service,
                // delivery and IVA, minus both discounts, with unset parts counted as zero.
                // Example: items 100, service 10, delivery 5, no IVA, discount 8 and ICMS
                // desoneration discount 2 give 100+10+5+0-(8+2)=105.
                if (pedido.VALORTOTAL.HasValue)
                    valores.ValorTotal = pedido.VALORTOTAL.Value;
                else
                    valores.ValorTotal = valores.ValorItens + (valores.ValorServico ?? 0) + (valores.ValorEntrega ?? 0) + (valores.ValorIva ?? 0) - ((valores.ValorDesconto ?? 0) + (valores.ValorDescontoIcmsDeson ?? 0));

                return new SingleResponse<ValolesVendaModel>(valores);
            }
            catch (ResponseException err)
            {
                Logger?.WriteResponse(err.Response);
                return err.Response.ToSingleResponse<ValolesVendaModel>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<ValolesVendaModel>(ex);
            }
        }
        public SingleResponse<int> ContarPedidoMes(int ano, int mes)
        {
            try
            {
                // An invalid year or month makes the DateTime constructor throw
                // ArgumentOutOfRangeException. The general catch turns that into an error
                // response.
                var inicio = new DateTime(ano, mes, 1).RetornarPrimeiroMinutoDoDia();
                var termino = inicio.RetornarUltimoDiaDoMes().RetornarUltimoMinutoDoDia();
                // Both range ends are inclusive, and orders are matched only by DATAABERTURA.
                // Unlike the history query, this filter has no DATADELETE condition.
                var pedidos = Options.Unit.Pedido.Count(new EFFilterParam<PEDIDOS>
                {
                    Filter = r => r.DATAABERTURA >= inicio && r.DATAABERTURA <= termino
                });

                return new SingleResponse<int>(pedidos);
            }
            catch (ResponseException err)
            {
                Logger?.WriteResponse(err.Response);
                return err.Response.ToSingleResponse<int>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<int>(ex);
            }
        }

        public SingleResponse<OperacaoPermitidaPedido> VerificarOperacaoPermitida(int codPedido)
        {
            try
            {
                // The flags keep the defaults of OperacaoPermitidaPedido unless a branch below
                // changes them.
                var operacoes = new OperacaoPermitidaPedido();

                // verificando se foi fechado
                var pedido = MapperPedido.MapPedidoVisao(SelecionarValidacaoInternal(codPedido));
                // A deleted or closed order can be neither deleted nor recalculated.
                if (pedido.ExcluidoEm.HasValue || pedido.FechadoEm.HasValue)
                {
                    operacoes.PermiteExcluir = false;
                    operacoes.PermiteRecalcular = false;
                }

                // Sales orders lose summarized bill printing, item transfer and ficha printing.
                // Table, tab and card orders lose only the first two, and other types keep the
                // defaults.
                if (pedido.TipoEnum == PedidosTipo.Venda)
                {
                    operacoes.ImprimirContaResumida = false;
                    operacoes.TransferirItens = false;
                    operacoes.ImprimirFicha = false;

                    // The "== true" comparison treats null as not permitted. The delivery app flag
                    // is therefore set only when both flags are still true, which means the order
                    // was neither closed nor deleted above.
                    if (operacoes.PermiteExcluir == true && operacoes.PermiteRecalcular == true)
                    {
                        var appConfig = ConfiguracaoFlyweight.GetAppEntregadorConfig();

                        operacoes.PermiteEnviarAppEntregador = appConfig.Ativo;
                    }
                }
                else if (pedido.TipoEnum == PedidosTipo.MesaOuComanda || pedido.TipoEnum == PedidosTipo.Cartao)
                {
                    operacoes.ImprimirContaResumida = false;
                    operacoes.TransferirItens = false;
                }

                // EmFechamento is copied from the mapped order whatever its type or state.
                operacoes.EmFechamento = pedido.EmFechamento;

                return new SingleResponse<OperacaoPermitidaPedido>(operacoes);
            }
            catch (ResponseException err)
            {
                Logger?.WriteResponse(err.Response);
                return err.Response.ToSingleResponse<OperacaoPermitidaPedido>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<OperacaoPermitidaPedido>(ex);
            }
        }

        public SingleResponse<bool> VerificarAtivo(int codPedido)
        {
            try
            {
                // The order counts as active unless a check below fails. Both checks always run,
                // and either failure alone gives false.
                bool pedido = true;

                var validacao = SelecionarValidacaoInternal(codPedido);

                if (!validacao.VerificarFechado().Success)
                    pedido = false;

                if (!validacao.VerificarExcluido().Success)
                    pedido = false;
                    
                return new SingleResponse<bool>(pedido);
            }
            catch (ResponseException err)
            {
                Logger?.WriteResponse(err.Response);
                return err.Response.ToSingleResponse<bool>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<bool>(ex);
            }
        }

        /// <summary>
        /// Splits the configured numbers into open and available tables or tabs. When a number is
        /// given, the result is narrowed to it.
        /// </summary>
        public SingleResponse<Mesas> ListarMesas(int? numeroMesaOuComanda = null)
        {
            try
            {
                var mesas = new Mesas()
                {
                    MesasAbertas = new List<MesasAbertas>(),
                    MesasDisponiveis = new List<MesasDisponiveis>()
                };

                var config = ConfiguracaoFlyweight.GetPedidoConfig();

                var mesasOuComandas = Options.Unit.Pedido.ListarMesasOuComandasAbertos();

                // The order of the result follows config.NumerosDisponiveis. Numbers outside that
                // list never appear, even when an open order uses them.
                foreach (var numero in config.NumerosDisponiveis)
                {
                    // A number matches an open order through the order's own NUMERO or any of its
                    // PEDIDOMESAS rows, and the first match wins. Example: numbers 1 to 3 and one
                    // open order with NUMERO 2 linked to table 3 give 1 as available, plus 2 and 3
                    // as open with the same CodigoPedido.
                    var mesaComanda = mesasOuComandas.FirstOrDefault(p => p.NUMERO == numero || p.PEDIDOMESAS.Any(pm => pm.NUMERO == numero));
                    
                    if (mesaComanda == null)
                    {
                        var mesasDisponiveis = new MesasDisponiveis
                        {
                            Numero = numero
                        };

                        mesas.MesasDisponiveis.Add(mesasDisponiveis);
                    }
                    else
                    {
                        var mesaAberta = new MesasAbertas
                        {
                            CodigoPedido = mesaComanda.CODIGO,
                            Numero = numero,
                            ContaSolicitada = mesaComanda.CONTASOLICITADA == "S",
                            DataAbertura = mesaComanda.DATAABERTURA,
                            Nome = !string.IsNullOrWhiteSpace(mesaComanda.NOME) ? mesaComanda.NOME : mesaComanda.CONTATOS?.NOME,
                            ValorTotal = mesaComanda.ValorFinal,
                            ProcessandoNovosItens = mesaComanda.TAG == "M-P2" || mesaComanda.TAG == "M-NV"
                        };

                        // NumeroMesa is filled only when the password option is set to the table
                        // number.
                        if (config.OpcaoSenha == OpcoesSenha.NumeroMesa)
                            mesaAberta.NumeroMesa = mesaComanda.NUMEROMESA;

                        mesas.MesasAbertas.Add(mesaAberta);
                    }
                }

                // The filter is applied after both lists are built, so an unconfigured number
                // yields two empty lists.
                if (numeroMesaOuComanda != null)
                {
                    mesas.MesasAbertas = mesas.MesasAbertas.Where(n => n.Numero == numeroMesaOuComanda).ToList();
                    mesas.MesasDisponiveis = mesas.MesasDisponiveis.Where(n => n.Numero == numeroMesaOuComanda).ToList();
                }

                return new SingleResponse<Mesas>(mesas);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<Mesas>(ex);
            }
        }
    }
}
