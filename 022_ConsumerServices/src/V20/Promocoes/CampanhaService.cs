using System;
using System.Linq;
using CALVONO.Common.Data.EF.Patterns.V2.Repositories;
using CALVONO.Consumer.Data.Entities;
using Consumer.Common.Db;
using Consumer.CommonObjects;
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services.Promocoes;
using Consumer.ServiceAbstractions.Services.Promocoes.CampanhaModels;
using Consumer.Utils.Extensions.Logging;

namespace Consumer.Services.V20.Promocoes
{
    /// <summary>
    /// Loyalty campaigns (CAMPANHA): the balance each customer holds in them (CAMPANHACONTATO)
    /// and the credit and debit entries behind it (CAMPANHAEXTRATO).
    /// </summary>
    public class CampanhaService : ServiceUnit, ICampanhaService
    {
        /// <summary>
        /// Redeems an order item with the customer's balance in the campaign: the campaign's
        /// exchange score times the item quantity is debited, with an extract entry linked to the
        /// item. With ValidarSaldo, a balance below the cost refuses the redemption.
        /// </summary>
        public IExecutionResponse LancarResgateItem(int codCampanhaContato, LancarResgateItemParam param)
        {
            try
            {
                var opcoes = new EFSelectOptions<CAMPANHACONTATO>(true);
                opcoes.IncludeProperties.Add("CAMPANHA");
                var contato = Options.Unit.CampanhaContato.Find(codCampanhaContato, opcoes) ?? throw new DBKeyNotFoundException(codCampanhaContato);
                var item = Options.Unit.PedidoItem.Find(param.CodigoItemPedido) ?? throw new DBKeyNotFoundException(param.CodigoItemPedido);

                var custo = (contato.CAMPANHA?.PONTUACAOTROCA ?? 0) * (item.QUANTIDADE ?? 1);
                if (param.ValidarSaldo && contato.SALDOATUAL < custo)
                    throw new RuleValidationException($"Saldo insuficiente na campanha: {contato.SALDOATUAL:N2} disponível, {custo:N2} necessário.");

                var agora = Options.CmdUnit.DbCmd.ObterDataHora();
                Options.Unit.CampanhaExtrato.Add(new CAMPANHAEXTRATO
                {
                    CODIGOCAMPANHACONTATO = contato.CODIGO,
                    CODIGOITEMPEDIDO = item.CODIGO,
                    CODIGOPEDIDO = item.CODIGOPEDIDO,
                    SALDOANTERIOR = contato.SALDOATUAL,
                    VALORDEBITO = custo,
                    SALDOAFINAL = contato.SALDOATUAL - custo,
                    OBSERVACAO = $"Resgate do item {item.CODIGO} do pedido {item.CODIGOPEDIDO}",
                    DATAINSERT = agora
                });

                contato.SALDOATUAL -= custo;
                contato.DATAUPDATE = agora;
                Options.Unit.CampanhaContato.Modify(contato);

                return new ExecutionResponse();
            }
            catch (RuleValidationException ex)
            {
                return new ExecutionResponse(false, ex.Message);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ExecutionResponse(ex);
            }
        }

        /// <summary>
        /// The customer's balances in the active campaigns of the given type.
        /// </summary>
        public ListResponse<ResumoCampanhaContato> SelecionarResumosPorTipo(int codCliente, TiposCampanhaFidelidade tipo)
        {
            try
            {
                // The loyalty balance (Fidelidade) is the one of the cashback campaigns.
                var tipoTexto = tipo == TiposCampanhaFidelidade.Fidelidade ? TextosFidelidade.CampanhaCashback : tipo.ToString();
                var param = new EFSelectParam<CAMPANHACONTATO>
                {
                    Filter = r => r.CODIGOCONTATO == codCliente && r.DATADELETE == null
                                  && r.CAMPANHA.DATADELETE == null
                                  && r.CAMPANHA.TIPO == tipoTexto
                                  && r.CAMPANHA.STATUS == TextosFidelidade.CampanhaAtiva,
                    Order = q => q.OrderBy(r => r.CODIGO)
                };
                var lista = Options.Unit.CampanhaContato.Select(param)
                    .Select(r => new ResumoCampanhaContato { Saldo = r.SALDOATUAL })
                    .ToList();
                return new ListResponse<ResumoCampanhaContato>(lista);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ListResponse<ResumoCampanhaContato>(ex);
            }
        }

        /// <summary>
        /// True, with the reason as message, when the order generated campaign credit (cashback)
        /// still in force.
        /// </summary>
        public SingleResponse<bool> VerificarCashbackCampanha(int codPedido)
        {
            try
            {
                var existe = Options.Unit.CampanhaExtrato.Exists(new EFFilterParam<CAMPANHAEXTRATO>
                {
                    Filter = r => r.CODIGOPEDIDO == codPedido && r.DATADELETE == null && r.VALORCREDITO > 0
                });

                return existe
                    ? new SingleResponse<bool>(true, $"O pedido {codPedido} gerou crédito de campanha (cashback).", true)
                    : new SingleResponse<bool>(false);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<bool>(ex);
            }
        }

        /// <summary>
        /// Codes of the live campaigns with the active status, ascending.
        /// </summary>
        public ListResponse<int> SelecionarCampanhaAtiva()
        {
            try
            {
                return new ListResponse<int>(Options.Unit.Campanha.ListarCodigo(true).ToList());
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ListResponse<int>(ex);
            }
        }
    }
}
