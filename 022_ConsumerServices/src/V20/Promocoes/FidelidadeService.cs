using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using CALVONO.Common;
using CALVONO.Common.Data.EF.Patterns.V2.Repositories;
using CALVONO.Common.Extensions;
using CALVONO.Consumer.Data.Entities;
using Consumer.Common.Db;
using Consumer.CommonObjects;
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services.Promocoes;
using Consumer.ServiceAbstractions.Services.Promocoes.FidelidadeModels;
using Consumer.Utils.Extensions.Logging;

namespace Consumer.Services.V20.Promocoes
{
    /// <summary>
    /// Loyalty balance movements tied to orders.
    /// </summary>
    public class FidelidadeService : ServiceUnit, IFidelidadeService
    {
        /// <summary>CAMPANHA.TIPO of cashback campaigns, and of points and stamp campaigns.</summary>
        private const string TipoCashback = TextosFidelidade.CampanhaCashback;
        private static readonly string[] TiposPontos = { "Pontos", "Carimbos" };

        /// <summary>
        /// Gives back what a cancelled order redeemed: each live debit entry of the order is
        /// marked deleted and its value credited back to the customer's balance. Credits the order
        /// earned are taken back too, but only with PermiteEstornoDebito when the balance would go
        /// below zero.
        /// </summary>
        public IExecutionResponse EstornarResgatePedidoCancelado(int codPedido, EstornoExtratoParam param)
        {
            var motivo = string.IsNullOrWhiteSpace(param?.Motivo) ? $"Pedido {codPedido} cancelado" : param.Motivo;
            return Executar(() => EstornarLancamentosInternal(ListarLancamentosInternal(r => r.CODIGOPEDIDO == codPedido && r.DATADELETE == null),
                codPedido, motivo, param?.PermiteEstornoDebito ?? false));
        }

        /// <summary>
        /// Gives back what a deleted order item redeemed or earned, as EstornarResgatePedidoCancelado
        /// does for an order. The reversal entries are not tied to the order, so cancelling the
        /// order later does not reverse them again.
        /// </summary>
        public IExecutionResponse EstornarResgateItemCancelado(int codPedidoItem, EstornoExtratoParam param)
        {
            var motivo = string.IsNullOrWhiteSpace(param?.Motivo) ? $"Item {codPedidoItem} cancelado" : param.Motivo;
            return Executar(() => EstornarLancamentosInternal(ListarLancamentosInternal(r => r.CODIGOITEMPEDIDO == codPedidoItem && r.DATADELETE == null),
                null, motivo, param?.PermiteEstornoDebito ?? false));
        }

        /// <summary>
        /// Credits the customer of an order being closed in the active campaigns that list the
        /// item's product. Points and stamps: PONTUACAOCOMPRA per unit of each top-level item.
        /// Cashback: PONTUACAOCOMPRA percent of the item value (plus complements when
        /// VERIFICACOMPLEMENTOS is "S"), valid for VALIDADE days, until the campaign's DATALIMITE.
        /// An item already in a statement entry never scores again. Orders without a customer,
        /// closed, deleted or from the online channels (MeldaNia App/Site, DeliveryHub) score
        /// nothing. The model tells whether anything was credited.
        /// </summary>
        public SingleResponse<bool> PontuarFidelidade(int codPedido) => Executar(() =>
        {
            var pedido = Options.Unit.Pedido.Find(codPedido);
            if (pedido?.CODIGOCONTATOCLIENTE == null || pedido.DATAFECHAMENTO != null || pedido.DATADELETE != null
                || pedido.CODIGOPEDIDOORIGEM == (int)PedidoOrigens.MeldaNiaAppSite || pedido.CODIGOPEDIDOORIGEM == (int)PedidoOrigens.DeliveryHub)
                return false;

            var campanhas = Options.Unit.Campanha.Select(new EFSelectParam<CAMPANHA>
            {
                Filter = r => r.DATADELETE == null && r.STATUS == TextosFidelidade.CampanhaAtiva && (TiposPontos.Contains(r.TIPO) || r.TIPO == TipoCashback),
                SelectOptions = new EFSelectOptions<CAMPANHA> { IncludeProperties = { "CAMPANHAITENSCOMPRA" } }
            }).ToList();
            if (campanhas.Count == 0)
                return false;

            var itens = Options.Unit.PedidoItem.Select(new EFSelectParam<ITENSPEDIDO>
            {
                Filter = r => r.CODIGOPEDIDO == codPedido && r.DATADELETE == null && r.CODIGOITEMPEDIDOTIPO != 8,
                Order = q => q.OrderBy(r => r.CODIGO)
            }).ToList();
            var lancados = Options.Unit.CampanhaExtrato.Select(new EFSelectParam<CAMPANHAEXTRATO> { Filter = r => r.CODIGOITEMPEDIDO != null && r.ITENSPEDIDO.CODIGOPEDIDO == codPedido },
                r => r.CODIGOITEMPEDIDO.Value).ToList();

            var agora = Options.CmdUnit.DbCmd.ObterDataHora();
            var pontuou = false;

            // Points and stamps first, then cashback: an item credited once is skipped after.
            foreach (var campanha in campanhas.OrderBy(c => c.TIPO == TipoCashback).ThenBy(c => c.CODIGO))
            {
                var cashback = campanha.TIPO == TipoCashback;
                if (cashback && campanha.DATALIMITE.HasValue && campanha.DATALIMITE.Value.Date < agora.Date)
                    continue;

                var produtos = campanha.CAMPANHAITENSCOMPRA.Select(p => p.CODIGOPRODUTODETALHE).ToList();
                var complementos = campanha.VERIFICACOMPLEMENTOS == "S";
                var ganhos = itens
                    .Where(i => !lancados.Contains(i.CODIGO) && i.CODIGOPRODUTODETALHE.HasValue && produtos.Contains(i.CODIGOPRODUTODETALHE.Value))
                    .Where(i => cashback ? i.QUANTIDADE > 0 || complementos : i.CODIGOPAI == null)
                    .Select(i => new
                    {
                        Item = i,
                        Valor = cashback ? Math.Round((complementos ? (i.VALORITEM + i.VALORCOMPLEMENTO) ?? 0 : i.VALORITEM ?? 0) * campanha.PONTUACAOCOMPRA / 100m, 2)
                                         : (i.QUANTIDADE ?? 0) * campanha.PONTUACAOCOMPRA
                    }).Where(g => g.Valor > 0).ToList();
                if (ganhos.Count == 0)
                    continue;

                var contato = ObterCampanhaContatoInternal(campanha.CODIGO, pedido.CODIGOCONTATOCLIENTE.Value, agora);
                var validade = cashback && campanha.VALIDADE > 0 ? agora.AddDays(campanha.VALIDADE).Date : (DateTime?)null;

                foreach (var ganho in ganhos)
                {
                    var observacao = cashback
                        ? $"Ganhou {campanha.PONTUACAOCOMPRA:0.##}% de Cashback ({ganho.Valor:N2}) pela compra de {ganho.Item.QUANTIDADE:0.###} {ganho.Item.NOMEPRODUTO}{(complementos ? " +Compl." : "")} [Pedido {codPedido}]"
                        : $"Ganhou {ganho.Valor:0.##} {(ganho.Valor > 1 ? campanha.MOEDAPLURAL : campanha.MOEDASINGULAR)} pela compra de {ganho.Item.QUANTIDADE:0.###} {ganho.Item.NOMEPRODUTO} [Pedido {codPedido}]";
                    LancarInternal(contato, ganho.Valor, codPedido, ganho.Item.CODIGO, observacao, agora, validade);
                    lancados.Add(ganho.Item.CODIGO);
                }
                pontuou = true;
            }

            return pontuou;
        });

        /// <summary>
        /// Spends the chosen cashback balances of the order's customer, in code order, up to what
        /// the items still cost after the discount. The model is the amount to discount. Cashback
        /// already used on the order is refused.
        /// </summary>
        public SingleResponse<decimal> UtilizarCashback(int codPedido, List<int> codigosCampanhaContato) => Executar(() =>
        {
            var pedido = Options.Unit.Pedido.Find(codPedido) ?? throw new DBKeyNotFoundException(codPedido);
            if (!pedido.CODIGOCONTATOCLIENTE.HasValue)
                throw new RuleValidationException("Pedido não possui cliente atribuído");
            if (Options.Unit.CampanhaExtrato.Exists(new EFFilterParam<CAMPANHAEXTRATO> { Filter = FiltroUsoCashback(codPedido) }))
                throw new RuleValidationException($"O cashback já foi utilizado no pedido {codPedido}.");

            var restante = (pedido.VALORTOTALITENS ?? 0) - (pedido.TOTALDESCONTO ?? 0);
            var agora = Options.CmdUnit.DbCmd.ObterDataHora();
            decimal total = 0;

            foreach (var contato in ListarSaldosInternal(pedido.CODIGOCONTATOCLIENTE.Value, TipoCashback, true)
                         .Where(r => codigosCampanhaContato?.Contains(r.CODIGO) == true && r.SALDOATUAL > 0))
            {
                var valor = Math.Min(contato.SALDOATUAL, restante - total);
                if (valor <= 0)
                    break;

                ValidarSaldoInternal(contato);
                LancarInternal(contato, -valor, codPedido, null, $"Utilizou {valor:N2} de Cashback [Pedido {codPedido}]", agora);
                total += valor;
            }

            return total;
        });

        /// <summary>Reverses the cashback spent on the order; the model is the amount given back.</summary>
        public SingleResponse<decimal> EstornarCashback(int codPedido, EstornoExtratoParam param)
        {
            var motivo = string.IsNullOrWhiteSpace(param?.Motivo) ? $"Cashback do pedido {codPedido}" : param.Motivo;
            return Executar(() => EstornarLancamentosInternal(ListarLancamentosInternal(FiltroUsoCashback(codPedido)), null, motivo, param?.PermiteEstornoDebito ?? false));
        }

        /// <summary>The customer's balances in the active cashback campaigns, summed.</summary>
        public SingleResponse<decimal> RetornarSaldoCashback(int codCliente) =>
            Executar(() => ListarSaldosInternal(codCliente, TipoCashback, false).Sum(r => r.SALDOATUAL));

        /// <summary>The cashback spent on the order: its live cashback debits, summed.</summary>
        public SingleResponse<decimal> RetornarUsoCashbackPedido(int codPedido) =>
            Executar(() => Options.Unit.CampanhaExtrato.Select(new EFSelectParam<CAMPANHAEXTRATO> { Filter = FiltroUsoCashback(codPedido) }, r => r.VALORDEBITO ?? 0).Sum());

        /// <summary>True when a balance in an active points or stamps campaign reaches its PONTUACAOTROCA.</summary>
        public SingleResponse<bool> VerificarPontosParaResgate(int codCliente) =>
            Executar(() => TiposPontos.SelectMany(t => ListarSaldosInternal(codCliente, t, false)).Any(r => r.SALDOATUAL >= r.CAMPANHA.PONTUACAOTROCA));

        /// <summary>The order's loyalty transaction: a model when it has live statement entries, none otherwise.</summary>
        public SingleResponse<RetornoTransacaoFidelidade> RetornarTransacao(int codPedido) =>
            Executar(() => Options.Unit.CampanhaExtrato.Exists(new EFFilterParam<CAMPANHAEXTRATO> { Filter = r => r.CODIGOPEDIDO == codPedido && r.DATADELETE == null })
                ? new RetornoTransacaoFidelidade() : null);

        /// <summary>
        /// Runs one operation into a response: a broken rule fails with its message, any other
        /// error is logged and fails with the exception.
        /// </summary>
        private SingleResponse<T> Executar<T>(Func<T> operacao)
        {
            try
            {
                return new SingleResponse<T>(operacao());
            }
            catch (RuleValidationException ex)
            {
                return new SingleResponse<T>(false, ex.Message);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<T>(ex);
            }
        }

        /// <summary>Live cashback debits of the order, i.e. the cashback spent on it.</summary>
        private static Expression<Func<CAMPANHAEXTRATO, bool>> FiltroUsoCashback(int codPedido)
        {
            return r => r.CODIGOPEDIDO == codPedido && r.DATADELETE == null && r.VALORDEBITO > 0
                        && r.CAMPANHACONTATO.CAMPANHA.TIPO == TipoCashback;
        }

        /// <summary>Tracked statement entries with their campaign balance, oldest first.</summary>
        private List<CAMPANHAEXTRATO> ListarLancamentosInternal(Expression<Func<CAMPANHAEXTRATO, bool>> filtro)
        {
            return Options.Unit.CampanhaExtrato.Select(new EFSelectParam<CAMPANHAEXTRATO>
            {
                Filter = filtro,
                Order = q => q.OrderBy(r => r.CODIGO),
                SelectOptions = new EFSelectOptions<CAMPANHAEXTRATO>(true) { IncludeProperties = { "CAMPANHACONTATO" } }
            }).ToList();
        }

        /// <summary>The customer's live balances in the active campaigns of one type, by code, with the campaign.</summary>
        private List<CAMPANHACONTATO> ListarSaldosInternal(int codCliente, string tipo, bool track)
        {
            return Options.Unit.CampanhaContato.Select(new EFSelectParam<CAMPANHACONTATO>
            {
                Filter = r => r.CODIGOCONTATO == codCliente && r.DATADELETE == null && r.CAMPANHA.DATADELETE == null
                              && r.CAMPANHA.STATUS == TextosFidelidade.CampanhaAtiva && r.CAMPANHA.TIPO == tipo,
                Order = q => q.OrderBy(r => r.CODIGO),
                SelectOptions = new EFSelectOptions<CAMPANHACONTATO>(track) { IncludeProperties = { "CAMPANHA" } }
            }).ToList();
        }

        /// <summary>
        /// Reverses each entry: it is marked deleted and an opposite entry with the reason, linked
        /// to codPedido when given, moves the balance back. Without permiteEstornoDebito a balance
        /// that would go below zero is refused. Returns the total credited back.
        /// </summary>
        private decimal EstornarLancamentosInternal(List<CAMPANHAEXTRATO> lancamentos, int? codPedido, string motivo, bool permiteEstornoDebito)
        {
            var agora = Options.CmdUnit.DbCmd.ObterDataHora();
            decimal total = 0;

            foreach (var lancamento in lancamentos)
            {
                var contato = lancamento.CAMPANHACONTATO ?? Options.Unit.CampanhaContato.Find(lancamento.CODIGOCAMPANHACONTATO, true);
                var ajuste = (lancamento.VALORDEBITO ?? 0) - (lancamento.VALORCREDITO ?? 0);

                if (contato.SALDOATUAL + ajuste < 0 && !permiteEstornoDebito)
                    throw new RuleValidationException($"O estorno deixaria o saldo da campanha negativo ({contato.SALDOATUAL + ajuste:N2}).");

                LancarInternal(contato, ajuste, codPedido, null, $"Estorno: {motivo}", agora);
                lancamento.DATADELETE = agora;
                Options.Unit.CampanhaExtrato.Modify(lancamento);
                total += ajuste;
            }

            return total;
        }

        /// <summary>Adds a statement entry of valor (credit when positive, debit when negative) and moves the balance.</summary>
        private void LancarInternal(CAMPANHACONTATO contato, decimal valor, int? codPedido, int? codItem, string observacao, DateTime agora, DateTime? validade = null)
        {
            Options.Unit.CampanhaExtrato.Add(new CAMPANHAEXTRATO
            {
                CODIGOCAMPANHACONTATO = contato.CODIGO,
                CODIGOPEDIDO = codPedido,
                CODIGOITEMPEDIDO = codItem,
                SALDOANTERIOR = contato.SALDOATUAL,
                VALORCREDITO = valor > 0 ? valor : (decimal?)null,
                VALORDEBITO = valor < 0 ? -valor : (decimal?)null,
                SALDOAFINAL = contato.SALDOATUAL + valor,
                OBSERVACAO = observacao.LadoEsquerdo(255),
                DATAVALIDADE = validade,
                DATAINSERT = agora
            });

            contato.SALDOATUAL += valor;
            contato.DATAUPDATE = agora;
            Options.Unit.CampanhaContato.Modify(contato);
        }

        /// <summary>The customer's tracked balance in the campaign, created at zero when missing.</summary>
        private CAMPANHACONTATO ObterCampanhaContatoInternal(int codCampanha, int codCliente, DateTime agora)
        {
            var contato = Options.Unit.CampanhaContato.FindFirst(new EFFilterParam<CAMPANHACONTATO>
            {
                Filter = r => r.CODIGOCAMPANHA == codCampanha && r.CODIGOCONTATO == codCliente && r.DATADELETE == null,
                SelectOptions = new EFSelectOptions<CAMPANHACONTATO>(true)
            });
            if (contato == null)
            {
                contato = new CAMPANHACONTATO { CODIGOCAMPANHA = codCampanha, CODIGOCONTATO = codCliente, DATAINSERT = agora };
                Options.Unit.CampanhaContato.Add(contato);
            }

            ValidarSaldoInternal(contato);
            return contato;
        }

        /// <summary>A balance that differs from its last live statement entry stops the operation.</summary>
        private void ValidarSaldoInternal(CAMPANHACONTATO contato)
        {
            var ultimo = Options.Unit.CampanhaExtrato.Select(new EFSelectParam<CAMPANHAEXTRATO>
            {
                Filter = r => r.CODIGOCAMPANHACONTATO == contato.CODIGO && r.DATADELETE == null,
                Order = q => q.OrderByDescending(r => r.CODIGO),
                Take = 1
            }).FirstOrDefault();

            if (ultimo != null && ultimo.SALDOAFINAL != contato.SALDOATUAL)
                throw new RuleValidationException("Saldo inconsistente. Contate o suporte.");
        }
    }
}
