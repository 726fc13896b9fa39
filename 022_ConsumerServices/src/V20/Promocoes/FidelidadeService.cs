using System;
using System.Linq;
using CALVONO.Common.Data.EF.Patterns.V2.Repositories;
using CALVONO.Common.Extensions;
using CALVONO.Consumer.Data.Entities;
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
        /// <summary>
        /// Gives back what a cancelled order redeemed: each live debit entry of the order is
        /// marked deleted and its value credited back to the customer's balance. Credits the order
        /// earned are taken back too, but only with PermiteEstornoDebito when the balance would go
        /// below zero.
        /// </summary>
        public IExecutionResponse EstornarResgatePedidoCancelado(int codPedido, EstornoExtratoParam param)
        {
            try
            {
                var opcoes = new EFSelectOptions<CAMPANHAEXTRATO>(true);
                opcoes.IncludeProperties.Add("CAMPANHACONTATO");
                var lancamentos = Options.Unit.CampanhaExtrato.Select(new EFSelectParam<CAMPANHAEXTRATO>
                {
                    Filter = r => r.CODIGOPEDIDO == codPedido && r.DATADELETE == null,
                    Order = q => q.OrderBy(r => r.CODIGO),
                    SelectOptions = opcoes
                }).ToList();

                if (lancamentos.Count == 0)
                    return new ExecutionResponse();

                var agora = Options.CmdUnit.DbCmd.ObterDataHora();
                var motivo = string.IsNullOrWhiteSpace(param?.Motivo) ? $"Pedido {codPedido} cancelado" : param.Motivo;

                foreach (var lancamento in lancamentos)
                {
                    var contato = lancamento.CAMPANHACONTATO ?? Options.Unit.CampanhaContato.Find(lancamento.CODIGOCAMPANHACONTATO, true);
                    var ajuste = (lancamento.VALORDEBITO ?? 0) - (lancamento.VALORCREDITO ?? 0);

                    if (contato.SALDOATUAL + ajuste < 0 && !(param?.PermiteEstornoDebito ?? false))
                        throw new RuleValidationException($"O estorno deixaria o saldo da campanha negativo ({contato.SALDOATUAL + ajuste:N2}).");

                    Options.Unit.CampanhaExtrato.Add(new CAMPANHAEXTRATO
                    {
                        CODIGOCAMPANHACONTATO = contato.CODIGO,
                        CODIGOPEDIDO = codPedido,
                        SALDOANTERIOR = contato.SALDOATUAL,
                        VALORCREDITO = ajuste > 0 ? ajuste : (decimal?)null,
                        VALORDEBITO = ajuste < 0 ? -ajuste : (decimal?)null,
                        SALDOAFINAL = contato.SALDOATUAL + ajuste,
                        OBSERVACAO = $"Estorno: {motivo}".LadoEsquerdo(255),
                        DATAINSERT = agora
                    });

                    lancamento.DATADELETE = agora;
                    Options.Unit.CampanhaExtrato.Modify(lancamento);

                    contato.SALDOATUAL += ajuste;
                    contato.DATAUPDATE = agora;
                    Options.Unit.CampanhaContato.Modify(contato);
                }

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
    }
}
