/*
 * Looks up promotions for order items and checks promotion schedules through the repositories on
 * Options.Unit. Each lookup builds an EF filter on PROMOCAOPRODUTODETALHE from three parts: the
 * product condition, an optional sales-channel condition from ExpressaoFiltroCanalPromocaoOuNula,
 * and the time condition from CriarExpressaoBase, which reads the database server clock when it is
 * called. VerificarQtdPromocao works on ITENSPEDIDO instead, to count how many more times a
 * promotion can apply to one order. The two conflict checks hand overlap detection to the agenda
 * and product-detail repositories. Every public method catches exceptions, logs them and returns a
 * response object instead of throwing.
 */
using CALVONO.Common.Data.EF.Patterns.V2.Repositories;
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services.Promocoes;
using Consumer.ServiceAbstractions.Services.Promocoes.PromocaoModels;
using Consumer.Utils.Extensions.Logging;
using Consumer.Utils.Extensions.Responses;
using CALVONO.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using Consumer.CommonObjects;
using Consumer.ServiceAbstractions;
using Consumer.Common.Db;
using CALVONO.Common.Extensions;
using System.Linq.Expressions;
using CALVONO.Consumer.Data.Entities;

namespace Consumer.Services.V20.Promocoes
{
    /// <summary>
    /// Holds no fields of its own, so each call builds its filters anew and no state carries over
    /// between calls.
    /// </summary>
    public class PromocaoService : ServiceUnit, IPromocaoService
    {

        /// <summary>
        /// Builds the time-and-status part of every promotion lookup: the row and its promotion
        /// must not be deleted, the promotion STATUS must equal "Ativa", and at least one undeleted
        /// agenda entry must cover the current weekday and time.
        /// </summary>
        private Expression<Func<PROMOCAOPRODUTODETALHE, bool>> CriarExpressaoBase()
        {
            // The server clock is read once, here, and its weekday and time are captured as
            // constants in the returned expression. Because of this, the filter reflects the
            // moment it was built, not the moment the query runs.
            DateTime dhatual = Options.Unit.Db.ObterDataHoraServidor();
            int diaSemana = (int)dhatual.DayOfWeek;
            TimeSpan hora = dhatual.TimeOfDay;


            // Both bounds are inclusive. For example, at 14:00 on a Monday (DayOfWeek 1), an
            // agenda row with DIASEMANA 1 and a 14:00–18:00 window matches.
            return r => r.DATADELETE == null
                && r.PROMOCAO.STATUS == "Ativa"
                && r.PROMOCAO.DATADELETE == null
                && r.PROMOCAO.PROMOCAOAGENDA.Any(pa =>
                    pa.DIASEMANA == diaSemana
                    && pa.HORAINICIO <= hora
                    && pa.HORAFIM >= hora
                    && pa.DATADELETE == null);
        }

        /// <summary>
        /// Maps the order origin to the promotion flag for that channel. Both MeldaNia origins
        /// share one flag.
        /// </summary>
        private static Expression<Func<PROMOCAOPRODUTODETALHE, bool>> ExpressaoFiltroCanalPromocaoOuNula(PedidoOrigens origemItem)
        {
            switch (origemItem)
            {
                case PedidoOrigens.Desktop:
                    return r => r.PROMOCAO.DESKTOP == true;
                case PedidoOrigens.Totem:
                    return r => r.PROMOCAO.TOTEM == true;
                case PedidoOrigens.ComandaMobile:
                    return r => r.PROMOCAO.COMANDAMOBILE == true;
                case PedidoOrigens.CardapioDigital:
                    return r => r.PROMOCAO.CARDAPIODIGITAL == true;
                case PedidoOrigens.MeldaNiaAppSite:
                case PedidoOrigens.MeldaNiaGratis:
                    return r => r.PROMOCAO.MELDANIA == true;
                // A null result tells callers to add no channel condition, so promotions from
                // every channel stay eligible.
                default:
                    return null;
            }
        }

        /// <summary>
        /// Returns the newest eligible promotion row for one product detail, mapped to
        /// PromocaoAtiva. When nothing matches, the response carries null.
        /// </summary>
        public SingleResponse<PromocaoAtiva> VerificarPromocaoAtiva(int codProdutoDetalhe, PedidoOrigens origemItem)
        {
            try
            {
                var expressaoFiltroCanal = ExpressaoFiltroCanalPromocaoOuNula(origemItem);

                var expressao = CriarExpressaoBase();

                var filtroPromocao = new EFSelectParam<PROMOCAOPRODUTODETALHE>()
                {
                    Filter = r => r.CODIGOPRODUTODETALHE == codProdutoDetalhe
                };

                // The channel condition is added only when the origin has one.
                if (expressaoFiltroCanal != null)
                {
                    filtroPromocao.Filter = filtroPromocao.Filter.And(expressaoFiltroCanal);
                }
                filtroPromocao.Filter = filtroPromocao.Filter.And(expressao);

                // Sorting by the promotion's insert date, newest first, makes FirstOrDefault pick
                // the most recently created promotion when several apply.
                filtroPromocao.Order = r =>
                    r.OrderByDescending(s => s.PROMOCAO.DATAINSERT);

                var resultado = Options.Unit.PromocaoProdutoDetalhe.Select(filtroPromocao).FirstOrDefault();
                PromocaoAtiva promocaoAtiva = null;
                if (resultado != null)
                    promocaoAtiva = Mapper.Map(resultado);
                return new SingleResponse<Consumer.ServiceAbstractions.Services.Promocoes.PromocaoModels.PromocaoAtiva>(promocaoAtiva);
            }
            catch (ResponseException ex)
            {
                // A ResponseException already carries a response, so it is logged and passed on as
                // the typed response. Other exceptions are logged and turned into a default
                // response.
                Logger?.WriteResponse(ex.Response, nameof(VerificarPromocaoAtiva));
                return ex.Response.ToSingleResponse<Consumer.ServiceAbstractions.Services.Promocoes.PromocaoModels.PromocaoAtiva>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex, nameof(VerificarPromocaoAtiva));
                return new SingleResponse<Consumer.ServiceAbstractions.Services.Promocoes.PromocaoModels.PromocaoAtiva>();
            }
        }

        /// <summary>
        /// Lists one current promotion per product detail for the given channel.
        /// </summary>
        public ListResponse<ProdutoPromocaoVigente> ListarProdutosComPromocaoVigente(PedidoOrigens origemItem)
        {
            try
            {
                var expressao = CriarExpressaoBase();

                // Starts from an always-true filter so the channel and time conditions can be
                // chained with And, in the same way as the single-product lookup.
                var filtroPromocao = new EFSelectParam<PROMOCAOPRODUTODETALHE>()
                {
                    Filter = r => true
                };

                var expressaoFiltroCanal = ExpressaoFiltroCanalPromocaoOuNula(origemItem);

                if (expressaoFiltroCanal != null)
                    filtroPromocao.Filter = filtroPromocao.Filter.And(expressaoFiltroCanal);

                filtroPromocao.Filter = filtroPromocao.Filter.And(expressao);

                // Groups by product detail and keeps only the promotion with the newest DATAINSERT
                // in each group. For example, if product 10 is in promotions inserted yesterday
                // and today, only today's promotion is mapped.
                var resultado = Options.Unit.PromocaoProdutoDetalhe
                    .Select(filtroPromocao)
                    .GroupBy(r => r.CODIGOPRODUTODETALHE)
                    .Select(g => g.OrderByDescending(x => x.PROMOCAO.DATAINSERT).First())
                    .Select(r => Mapper.MapProdutoPromocaoVigente(r))
                    .ToList();

                return new ListResponse<ProdutoPromocaoVigente>(resultado);
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response, nameof(ListarProdutosComPromocaoVigente));
                return ex.Response.ToListResponse<ProdutoPromocaoVigente>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex, nameof(ListarProdutosComPromocaoVigente));
                return new ListResponse<ProdutoPromocaoVigente>();
            }
        }

        /// <summary>
        /// Finds a promotion that covers every listed product detail at once, with the same
        /// VALORQTDPROMOCIONAL on each.
        /// </summary>
        public SingleResponse<PromocaoAtiva> VerificarPromocaoAtivaProdutoFracionado(IEnumerable<int> listaCodProdutoDetalhe, PedidoOrigens origemItem)
        {
            try
            {
                var expressao = CriarExpressaoBase();

                var filtro = new EFSelectParam<PROMOCAOPRODUTODETALHE>
                {
                    Filter = r => listaCodProdutoDetalhe.Contains(r.CODIGOPRODUTODETALHE)
                };

                var expressaoFiltroCanal = ExpressaoFiltroCanalPromocaoOuNula(origemItem);

                if (expressaoFiltroCanal != null)
                    filtro.Filter = filtro.Filter.And(expressaoFiltroCanal);

                filtro.Filter = filtro.Filter.And(expressao);

                var resultado = Options.Unit.PromocaoProdutoDetalhe.Select(filtro);

                // Used below as the number of matching rows a promotion needs.
                int qtdcodigos = listaCodProdutoDetalhe.Count();

                // Groups the eligible rows by promotion and quantity value, then keeps only groups
                // with one row per listed code. For example, with codes {10, 11}, promotion 5
                // linked to both with value 3 gives Qtd 2 and is kept. Promotion 7 linked only to
                // 10 gives Qtd 1 and is dropped. Among the kept groups, the highest promotion code
                // wins.
                var melhorPromocao = resultado
                    .GroupBy(r => new { r.CODIGOPROMOCAO, r.VALORQTDPROMOCIONAL })
                    .Select(r => new
                    {
                        Codigo = r.Key.CODIGOPROMOCAO,
                        ValorQtdPromocional = r.Key.VALORQTDPROMOCIONAL,
                        Qtd = r.Count()
                    })
                    .Where(r => r.Qtd == qtdcodigos)
                    .OrderByDescending(r => r.Codigo)
                    .FirstOrDefault();

                PromocaoAtiva promocaoAtiva = null;

                // The promotion itself is loaded by code and mapped.
                if (melhorPromocao != null)
                {
                    var options = new EFSelectOptions<PROMOCAO>(false);
                    promocaoAtiva = Mapper.Map(Options.Unit.Promocao.Find(melhorPromocao.Codigo, options));
                    // The quantity value comes from the winning group, because it is stored per
                    // product-detail link and not on the promotion.
                    promocaoAtiva.ValorQtdPromocional = melhorPromocao.ValorQtdPromocional;
                }
                return new SingleResponse<PromocaoAtiva>(promocaoAtiva);
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response, nameof(VerificarPromocaoAtivaProdutoFracionado));
                return ex.Response.ToSingleResponse<PromocaoAtiva>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex, nameof(VerificarPromocaoAtivaProdutoFracionado));
                return new SingleResponse<PromocaoAtiva>();
            }
        }

        /// <summary>
        /// Computes how many new applications of the promotion the order earns for one product
        /// detail, net of those already applied.
        /// </summary>
        public SingleResponse<int> VerificarQtdPromocao(int codPedido, VerificarPromocaoAplicadaParam param)
        {
            try
            {
                var dhatual = Options.Unit.Db.ObterDataHoraServidor();
                var diaSemana = (int)dhatual.DayOfWeek;
                // Reads the promotion's agenda for today's weekday. If there is none, it throws,
                // and the catch blocks below turn that into a response.
                var promocao = Options.Unit.PromocaoAgenda.SelecionarPorDia(param.Promocao.Codigo, diaSemana);
                if (promocao == null)
                    throw new DBKeyNotFoundException(diaSemana);
                #region novo metodo de parâmetro
                // Turns today's agenda window into absolute timestamps on the server's current
                // date, so item creation times can be compared with it.
                var iniciovalidadepromo = dhatual.Date.Add(promocao.HORAINICIO);
                var terminovalidadepromo = dhatual.Date.Add(promocao.HORAFIM);
                // Counts this product's undeleted items in the order that were created inside
                // today's window, bounds included.
                var filtros = new EFSelectParam<ITENSPEDIDO>
                {
                    Filter = r => r.CODIGOPEDIDO == codPedido
                    && r.CODIGOPRODUTODETALHE == param.CodigoProdutoDetalhe
                    && r.DATAHORACADASTRO >= iniciovalidadepromo
                    && r.DATAHORACADASTRO <= terminovalidadepromo
                    && r.DATADELETE == null
                };
                // Optionally leaves out items that carry a wizard option.
                if(param.IgnorarItensOpcaoResposta)
                {
                    filtros.Filter = filtros.Filter.And(r => r.ITEMPEDIDOWIZARDOPCAO == null);
                }
                
                // Counts this product's undeleted items in the order that are already linked to
                // this promotion, whatever their creation time.
                var filtrosAplicado = new EFSelectParam<ITENSPEDIDO>
                {
                    Filter = r => r.CODIGOPEDIDO == codPedido
                    && r.CODIGOPRODUTODETALHE == param.CodigoProdutoDetalhe
                    && r.DATADELETE == null
                    && r.PROMOCAO.Any(s => s.CODIGO == param.Promocao.Codigo)
                };

                var resultados = Options.Unit.PedidoItem.Select(filtros);

                var resultadosAplicado = Options.Unit.PedidoItem.Select(filtrosAplicado);
                decimal totalpromocao = 0;
                decimal totalAplicado = 0;
                // Quantidade sums item quantities, treating null as 0. Item counts rows. Any other
                // TipoVerificacao leaves both totals at 0.
                if (param.TipoVerificacao == TiposVerificacao.Quantidade)
                {

                    totalpromocao = resultados.Sum(r => r.QUANTIDADE.GetValueOrDefault());

                    totalAplicado = resultadosAplicado.Sum(r => r.QUANTIDADE.GetValueOrDefault());
                }
                else if (param.TipoVerificacao == TiposVerificacao.Item)
                {
                    totalpromocao = resultados.Count();
                    totalAplicado = resultadosAplicado.Count();
                }

                #endregion novo metodo de parâmetro
                // Adds the incoming quantity to the window total, divides as integers by the
                // promotion's quantity value, then subtracts what is already applied. For example,
                // window total 3, incoming 2 and value 2 give 5 / 2 = 2, and with 1 already
                // applied the result is 1.
                int qtdPromocoes = Helper.ToInt32(totalpromocao + param.Quantidade) / Helper.ToInt32(param.Promocao.ValorQtdPromocional) - Helper.ToInt32(totalAplicado);

                return new SingleResponse<int>(qtdPromocoes);
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response, nameof(VerificarQtdPromocao));
                return ex.Response.ToSingleResponse<int>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex, nameof(VerificarQtdPromocao));
                return new SingleResponse<int>();
            }
        }

        /// <summary>
        /// Reports whether any agenda entry of the promotion overlaps other promotions that share
        /// its products.
        /// </summary>
        public SingleResponse<bool> VerificarConflito(int codPromocao)
        {
            try
            {
                IEnumerable<int> codigos;
                Boolean existeConflito = false;
                var agendas = Options.Unit.PromocaoAgenda.Listar(codPromocao);

                // A promotion with no agenda entries cannot conflict, so this returns false early.
                if (!agendas.Any())
                    return new SingleResponse<bool>(existeConflito);

                foreach (var agenda in agendas)
                {
                    // For each agenda entry, asks the repository which promotion codes clash with
                    // that weekday and time window. The product check runs only when some codes
                    // are returned.
                    codigos = Options.Unit.PromocaoAgenda.SelecionarConflitos(codPromocao, agenda.DIASEMANA, agenda.HORAINICIO, agenda.HORAFIM);

                    if (codigos.Any())
                    {
                        existeConflito = Options.Unit.PromocaoProdutoDetalhe.VerificarConflitos(codPromocao, codigos);
                        // Stops at the first conflict found. If no entry conflicts, the last
                        // check's false stands.
                        if (existeConflito) break;
                    }
                }

                return new SingleResponse<bool>(existeConflito);
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response, nameof(VerificarConflito));
                return ex.Response.ToSingleResponse<bool>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex, nameof(VerificarConflito));
                return new SingleResponse<bool>();
            }

        }

        /// <summary>
        /// Does the same check as VerificarConflito for a single proposed weekday and window, which
        /// arrive in the options.
        /// </summary>
        public SingleResponse<bool> VerificarConflitoPorAgenda(int codPromocao, ValidacaoAgendaOpcoes opcoes)

        {
            try
            {
                var codigos = Options.Unit.PromocaoAgenda.SelecionarConflitos(codPromocao, opcoes.DiaSemana, opcoes.HoraInicial, opcoes.HoraFinal);

                // No clashing promotion codes means no conflict, so the product check is skipped.
                if (!codigos.Any())
                    return new SingleResponse<bool>(false);

                var existeConflito = Options.Unit.PromocaoProdutoDetalhe.VerificarConflitos(codPromocao, codigos);

                return new SingleResponse<bool>(existeConflito);
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response, nameof(VerificarConflitoPorAgenda));
                return ex.Response.ToSingleResponse<bool>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex, nameof(VerificarConflitoPorAgenda));
                return new SingleResponse<bool>();
            }
        }
    }
}
