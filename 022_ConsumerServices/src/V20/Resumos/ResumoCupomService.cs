/*
 * Builds the printable bill summary of one order and checks a built summary before printing.
 * CriarResumoConta loads the order with its customer, attendant and credit-account contacts, reads
 * the receipt settings and the establishment row, then fills each section through a private
 * builder. Delivery, items, payments and campaign balances each make their own query through
 * Options.Unit. Any exception from a builder fails the whole summary: a ResponseException returns
 * its own response, and anything else is logged and wrapped. ValidarResumoConta is separate and
 * only checks the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CALVONO.Common;
using CALVONO.Common.Data.EF.Patterns.V2.Repositories;
using CALVONO.Consumer.Data.Entities;
using Consumer.Common.Db;
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services.Configuracoes.ConfiguracaoModels;
using Consumer.ServiceAbstractions.Services.Promocoes;
using Consumer.ServiceAbstractions.Services.Resumos;
using Consumer.ServiceAbstractions.Services.Resumos.CupomModels;
using Consumer.ServiceAbstractions.Services.Resumos.CupomModels.Commom;
using Consumer.Utils.Extensions.Logging;
using Consumer.Utils.Extensions.Responses;

namespace Consumer.Services.V20.Resumos
{
    /// <summary>
    /// Gathers what the bill receipt ("conta") of one order prints: establishment, receipt
    /// messages, order, delivery, items, payments and the customer's campaign balances.
    /// </summary>
    public class ResumoCupomService : ServiceUnit, IResumoCupomService
    {
        /// <summary>
        /// Fixed receipt texts. The not-fiscal line is always flagged for display, while the two
        /// "not valid" lines and the "no proof of payment" line are switched by the receipt
        /// settings.
        /// </summary>
        private const string MensagemNaoDocFiscal = "NÃO É DOCUMENTO FISCAL";
        private const string MensagemNaoValido1 = "NÃO É VÁLIDO COMO RECIBO";
        private const string MensagemNaoValido2 = "E COMO GARANTIA DE MERCADORIA";
        private const string MensagemNaoComprovaPgto = "NÃO COMPROVA PAGAMENTO";

        public SingleResponse<ResumoContaInfo> CriarResumoConta(int codPedido, ResumoContaParam param)
        {
            try
            {
                var opcoes = new EFSelectOptions<PEDIDOS>();
                opcoes.IncludeProperties.Add("CONTATOS");
                opcoes.IncludeProperties.Add("CONTATOSCOLABORADOR");
                opcoes.IncludeProperties.Add("CONTATOSFIADO");
                // The three includes are needed because CriarPedido reads CONTATOS and
                // CONTATOSCOLABORADOR, and CriarFinanceiro reads CONTATOSFIADO. A missing order
                // throws here and ends in one of the catch blocks below.
                var pedido = Options.Unit.Pedido.Find(codPedido, opcoes) ?? throw new DBKeyNotFoundException(codPedido);

                var respCupom = SrvFactory.CriarConfiguracaoService().RetornarConfigCupom();
                respCupom.ThrowWhenFalse();
                // A null settings model falls back to a default CupomConfig, so the builders never
                // receive a null cupom.
                var cupom = respCupom.Model ?? new CupomConfig();
                // The establishment row may be absent, which is why CriarEstabelecimento reads
                // every field with ?.
                var config = Options.Unit.Config.GetFirst();

                // Sections are built in initializer order; each of Delivery, Itens, Financeiro and
                // Campanha runs its own query.
                var resumo = new ResumoContaInfo
                {
                    CriadaEm = Options.CmdUnit.DbCmd.ObterDataHora(),
                    VersaoSistema = typeof(ServiceFactory).Assembly.GetName().Version,
                    ExibeObservacoes = !cupom.RemoverObservacoesCupom,
                    ExibeComplementos = !cupom.RemoverComplementosCupom,
                    MensagemCupom1 = cupom.MensagemCupom1,
                    MensagemCupom2 = cupom.MensagemCupom2,
                    ExibeMensagemNaoDocFiscal = true,
                    MensagemNaoDocFiscal = MensagemNaoDocFiscal,
                    ExibeNaoValidoComoRecibo = cupom.ExibeNaoValidoComoRecibo,
                    MensagemNaoValido1 = MensagemNaoValido1,
                    MensagemNaoValido2 = MensagemNaoValido2,
                    ExibeNaoComprovaPagamento = cupom.ExibeNaoComprovaPagamento,
                    MensagemNaoComprovaPgto = MensagemNaoComprovaPgto,
                    Estabelecimento = CriarEstabelecimento(config, cupom),
                    Pedido = CriarPedido(pedido, cupom),
                    Delivery = CriarDelivery(codPedido),
                    Itens = CriarItens(codPedido),
                    Financeiro = CriarFinanceiro(pedido),
                    Campanha = CriarCampanha(pedido.CODIGOCONTATOCLIENTE)
                };

                return new SingleResponse<ResumoContaInfo>(resumo);
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);
                // The business error is passed on unchanged, typed for this result.
                return ex.Response.ToSingleResponse<ResumoContaInfo>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<ResumoContaInfo>(ex);
            }
        }

        /// <summary>
        /// A summary can be printed when it has its order and at least one item.
        /// </summary>
        public IExecutionResponse ValidarResumoConta(ResumoContaInfo resumo)
        {
            var erros = new List<string>();
            // A null summary yields only this one error; the other checks need its content.
            if (resumo == null)
                erros.Add("Resumo da conta não informado.");
            else
            {
                if (resumo.Pedido == null)
                    erros.Add("O resumo da conta não possui o pedido.");
                if (resumo.Itens == null || !resumo.Itens.Any())
                    erros.Add("O pedido não possui itens para imprimir.");
            }

            // All errors are gathered first, so one response reports every problem together.
            return erros.Count == 0
                ? new ExecutionResponse()
                : erros.CriarResponse("Não foi possível imprimir a conta.");
        }

        private static EstabelecimentoContaInfo CriarEstabelecimento(CONFIG config, CupomConfig cupom)
        {
            return new EstabelecimentoContaInfo
            {
                Nome = config?.NOMEESTABELECIMENTO,
                ExibeEndereco = cupom.ExibirEnderecoCupom,
                Endereco = new EnderecoContaInfo
                {
                    Logradouro = config?.ENDERECO,
                    Numero = config?.NUMERO,
                    Complemento = config?.COMPLEMENTO,
                    Bairro = config?.BAIRRO,
                    Cidade = config?.CIDADE
                },
                Telefone = config?.TELEFONE,
                ExibeCnpj = cupom.ExibirCnpj,
                Cnpj = config?.CNPJ,
                Ie = config?.IE,
                EnderecoMeldaNia = cupom.DivulgarMeldania ? cupom.EnderecoMeldania : null
            };
        }

        private static PedidoContaInfo CriarPedido(PEDIDOS pedido, CupomConfig cupom)
        {
            // A null NUMERO is treated as 0.
            var numero = pedido.NUMERO ?? 0;
            // Zero or negative numbers are cast straight to the order type, and any positive
            // number means a table or tab. For example, NUMERO 12 gives MesasComandas and a
            // description of the configured table/tab word followed by "12". For SenhaOuNumero,
            // SENHA wins, then the positive number, then CODIGO: with SENHA null, NUMERO null and
            // CODIGO 345 the value is "345".
            return new PedidoContaInfo
            {
                TipoEnum = numero <= 0 ? (PedidosTipo)numero : PedidosTipo.MesasComandas,
                Origem = (PedidoOrigens)pedido.CODIGOPEDIDOORIGEM,
                CodigoCliente = pedido.CODIGOCONTATOCLIENTE,
                NomeCliente = pedido.CONTATOS?.NOME,
                TelefoneCliente = pedido.CONTATOS?.FONEPRINCIPAL,
                ExibeCpfCliente = cupom.ExibirCpfCliente,
                CpfCnpj = pedido.NUMERODOCUMENTODESTINATARIO,
                NomePedido = pedido.NOME,
                AbertoEm = pedido.DATAABERTURA,
                FinalizadoEm = pedido.DATAFECHAMENTO,
                TempoPermanencia = pedido.DuracaoText,
                QuantidadePessoas = pedido.QUANTIDADEPESSOAS,
                Senha = pedido.SENHA?.ToString(),
                SenhaOuNumero = pedido.SENHA?.ToString() ?? (numero > 0 ? numero.ToString() : pedido.CODIGO.ToString()),
                InfoMesaComanda = numero > 0
                    ? new MesaComandaContaInfo { Descricao = $"{cupom.MesaOuComandaDescricao} {numero}", DescricaoMesa = pedido.NUMEROMESA?.ToString() }
                    : null,
                NomeAtendente = pedido.CONTATOSCOLABORADOR?.NOME,
                ValorItens = pedido.VALORTOTALITENS ?? 0,
                TotalDescontoIcmsDeson = pedido.TOTALDESCONTOICMSDESON ?? 0,
                TotalDesconto = pedido.TOTALDESCONTO ?? 0,
                TotalServico = pedido.TOTALSERVICO ?? 0,
                ValorEntrega = pedido.VALORENTREGA,
                ValorIva = pedido.VALORIVA ?? 0,
                ValorTotal = pedido.VALORTOTAL ?? 0
            };
        }

        private DeliveryContaInfo CriarDelivery(int codPedido)
        {
            // Orders without a delivery row, such as table orders, get a null Delivery section.
            var delivery = Options.Unit.Delivery.Selecionar(codPedido);
            if (delivery == null)
                return null;

            // A null delivery type becomes 0 for both the enum and its description, so the two
            // always agree.
            return new DeliveryContaInfo
            {
                NomeCliente = delivery.NOME,
                FonePrincipal = delivery.FONEPRINCIPAL,
                FoneCelular = delivery.FONECELULAR,
                TipoEntregaEnum = (EntregaTipos)(delivery.CODIGOTIPOENTREGA ?? 0),
                TipoEntregaDescricao = ((EntregaTipos)(delivery.CODIGOTIPOENTREGA ?? 0)).GetDescription(),
                Endereco = new EnderecoContaInfo
                {
                    Logradouro = delivery.ENDERECO,
                    Numero = delivery.NUMERO,
                    Complemento = delivery.COMPLEMENTO,
                    Bairro = delivery.BAIRRO,
                    Cidade = delivery.CIDADE,
                    Referencia = delivery.REFERENCIA
                },
                Observacao = delivery.OBSERVACAO,
                EntregaPrevistaEm = delivery.ENTREGAPREVISTAEM
            };
        }

        /// <summary>
        /// Live items of the order, each top-level item with its sub-items; an item's quantity
        /// and values as stored.
        /// </summary>
        private List<ImpressaoPedidoItem> CriarItens(int codPedido)
        {
            var opcoes = new EFSelectOptions<ITENSPEDIDO>();
            opcoes.IncludeProperties.Add("PRODUTODETALHE.PRODUTOS");
            // All live items of the order are loaded once, in CODIGO order, and the item tree is
            // built in memory. The product include feeds the name fallback when NOMEPRODUTO is
            // null.
            var itens = Options.Unit.PedidoItem.Select(new EFSelectParam<ITENSPEDIDO>
            {
                Filter = r => r.CODIGOPEDIDO == codPedido && r.DATADELETE == null,
                Order = q => q.OrderBy(r => r.CODIGO),
                SelectOptions = opcoes
            }).ToList();

            // Recursive local function: the children of an item are the loaded items whose
            // CODIGOPAI is its CODIGO, keeping the CODIGO order at every level.
            ImpressaoPedidoItem Montar(ITENSPEDIDO item)
            {
                var quantidade = item.QUANTIDADE ?? 0;
                // When VALORTOTAL is null it is derived: unit value 7.50 and quantity 2 give
                // 15.00. A null unit value counts as 0.
                return new ImpressaoPedidoItem
                {
                    Quantidade = quantidade,
                    Descricao = item.NOMEPRODUTO ?? item.PRODUTODETALHE?.PRODUTOS?.NomeExtendido,
                    Observacao = item.DETALHES,
                    ValorUnitario = item.VALORUNITARIO ?? 0,
                    ValorTotal = item.VALORTOTAL ?? (item.VALORUNITARIO ?? 0) * quantidade,
                    CodigoPagamento = item.CODIGOPAGAMENTO,
                    Filhos = itens.Where(f => f.CODIGOPAI == item.CODIGO).Select(Montar).ToList()
                };
            }

            // Only root items start the tree; sub-items appear only under their parent.
            return itens.Where(r => r.CODIGOPAI == null).Select(Montar).ToList();
        }

        private FinanceiroContaInfo CriarFinanceiro(PEDIDOS pedido)
        {
            var opcoes = new EFSelectOptions<PAGAMENTOS>();
            opcoes.IncludeProperties.Add("FORMASPAGAMENTO");
            opcoes.IncludeProperties.Add("OPERADORACARTAO1");
            // Deleted payments are excluded. The includes supply the payment form description and
            // the card operator name.
            var pagamentos = Options.Unit.Pagamento.Select(new EFSelectParam<PAGAMENTOS>
            {
                Filter = r => r.CODIGOPEDIDO == pedido.CODIGO && r.DATADELETE == null,
                Order = q => q.OrderBy(r => r.CODIGO),
                SelectOptions = opcoes
            }).ToList();

            // impressos keeps the same order and indexes as pagamentos, which the indexed Where
            // calls below rely on to split pre-paid from other payments.
            var impressos = pagamentos.Select(r => new ImpressaoPagamento
            {
                FormasPagamento = (FormasPagamento)(r.CODIGOFORMAPAGAMENTO ?? 0),
                Descricao = r.FORMASPAGAMENTO?.DESCRICAO,
                OperadoraCartao = r.OPERADORACARTAO1?.NOME,
                Observacao = r.OBSERVACAO,
                Valor = r.VALOR ?? 0,
                ValorTroco = r.VALORTROCO
            }).ToList();

            var total = pedido.VALORTOTAL ?? 0;
            // The paid amount sums all live payments, pre-paid ones included.
            var pago = impressos.Sum(p => p.Valor);
            // Example: total 100 and payments of 60 give TotalDiferenca 40. TotalFiado is also 40
            // when the order has a credit-account contact, and 0 otherwise. With 3 people the
            // per-person value is 33.33; with 1 or fewer it is null.
            return new FinanceiroContaInfo
            {
                PrePagos = impressos.Where((p, i) => pagamentos[i].PREPAGO == "S").ToList(),
                Pagamentos = impressos.Where((p, i) => pagamentos[i].PREPAGO != "S").ToList(),
                NomeFiado = pedido.CONTATOSFIADO?.NOME,
                TotalFiado = pedido.CODIGOCONTATOFIADO != null ? total - pago : 0,
                TotalDiferenca = total - pago,
                ValorTroco = pedido.VALORTROCO,
                ValorPorPessoa = pedido.QUANTIDADEPESSOAS > 1 ? Math.Round(total / pedido.QUANTIDADEPESSOAS, 2) : (decimal?)null
            };
        }

        private CampanhaContaInfo CriarCampanha(int? codCliente)
        {
            // Orders without a customer have no campaign section.
            if (codCliente == null)
                return null;

            var opcoes = new EFSelectOptions<CAMPANHACONTATO>();
            opcoes.IncludeProperties.Add("CAMPANHA");
            // Only live customer links to live campaigns whose STATUS equals the active-campaign
            // text are read.
            var saldos = Options.Unit.CampanhaContato.Select(new EFSelectParam<CAMPANHACONTATO>
            {
                Filter = r => r.CODIGOCONTATO == codCliente && r.DATADELETE == null
                              && r.CAMPANHA.DATADELETE == null && r.CAMPANHA.STATUS == TextosFidelidade.CampanhaAtiva,
                SelectOptions = opcoes
            }).ToList();

            // No balances gives a null section, so a non-null Campanha always has TemAtiva true
            // and at least one balance.
            if (saldos.Count == 0)
                return null;

            return new CampanhaContaInfo
            {
                TemAtiva = true,
                Saldos = saldos.Select(r => new SaldoCampanhaContaInfo
                {
                    DescricaoSaldo = $"{r.CAMPANHA?.NOME}: {r.SALDOATUAL:N2} {(r.SALDOATUAL == 1 ? r.CAMPANHA?.MOEDASINGULAR : r.CAMPANHA?.MOEDAPLURAL)}".Trim()
                }).ToList()
            };
        }
    }
}
