/*
 * Builds two read-only lists for the credit-account screens. The first lists customers who have an
 * account, each with the share of the limit used, a one-letter situation code and an HTML label.
 * The second lists one customer's statement, each entry with a signed amount and an HTML heading.
 * Both methods fetch rows through Options.Unit repositories and map them to DTOs in a loop.
 * Instead of throwing, both turn failures into error responses.
 */
using Consumer.CommonObjects;
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services.Financas;
using Consumer.Utils.Extensions.Logging;
using Consumer.Utils.Extensions.Responses;
using Consumer.ServiceAbstractions.Services.Financas.ContaCorrenteModels;
using System;
using System.Linq;
using System.Collections.Generic;

namespace Consumer.Services.V20.Financas
{
    public partial class ContaCorrenteService : ServiceUnit, IContaCorrenteService
    {
        #region INTERFACE
        public ListResponse<ClienteFiadoItem> ListarClientesComContaCorrente()
        {
            try
            {
                var lstEntities = Options.Unit.Contato.ListarComContaCorrente();

                var lstItens = new List<ClienteFiadoItem>();
                foreach (var entity in lstEntities)
                {
                    var saldoAtualContaCorrente = entity.SALDOATUALCONTACORRENTE;
                    var limiteCreditoContaCorrente = entity.LIMITECREDITOCONTACORRENTE;

                    // Share of the credit limit in use. It stays 0 when the limit is zero or
                    // below, so no division by zero happens. Example: balance 250 with limit 1000
                    // gives 25. There is no upper clamp, so balance 1500 gives 150.
                    var porcentagem = 0;
                    if (limiteCreditoContaCorrente > 0)
                    {
                        var calc = (saldoAtualContaCorrente * 100) / limiteCreditoContaCorrente;
                        // A negative balance gives a negative ratio, which is clamped to 0.
                        // Balance -50 with limit 1000 gives -5, which is shown as 0.
                        if (calc < 0)
                            calc = 0;

                        // Math.Round with no mode rounds midpoints to even, so 12.5 becomes 12 and
                        // 13.5 becomes 14.
                        porcentagem = Convert.ToInt32(System.Math.Round(calc, 0));
                    }

                    // NomeInfo is display markup. Name and phone are HTML-encoded before the
                    // literal </br> break is added, while Nome and FonePrincipal keep the raw
                    // text.
                    var nomeInfo = System.Net.WebUtility.HtmlEncode(entity.NOME ?? "");
                    if (!string.IsNullOrEmpty(entity.FONEPRINCIPAL))
                    {
                        nomeInfo += $"</br>{System.Net.WebUtility.HtmlEncode(entity.FONEPRINCIPAL)}";
                    }

                    // A null name, phone or archive flag becomes an empty string or OpcoesSN.Nao.
                    // Situacao is "D" only for a balance above zero, so zero and negative balances
                    // both get "H".
                    lstItens.Add(new ClienteFiadoItem
                    {
                        Codigo = entity.CODIGO,
                        Nome = entity.NOME ?? "",
                        FonePrincipal = entity.FONEPRINCIPAL ?? "",
                        LimiteCreditoContaCorrente = limiteCreditoContaCorrente,
                        SaldoAtualContaCorrente = saldoAtualContaCorrente,
                        ArquivarFiado = entity.ARQUIVARFIADO ?? OpcoesSN.Nao,

                        Situacao = saldoAtualContaCorrente > 0 ? "D" : "H",
                        Porcentagem = porcentagem,
                        NomeInfo = nomeInfo,
                    });
                }

                return new ListResponse<ClienteFiadoItem>(lstItens);
            }
            catch (ResponseException ex)
            {
                // A ResponseException already carries a response, which is logged and converted to
                // the list type. Any other exception is wrapped in a new error response.
                this.Logger?.WriteException(ex);
                return ex.Response.ToListResponse<ClienteFiadoItem>();
            }
            catch (Exception ex)
            {
                this.Logger?.WriteException(ex);
                return new ListResponse<ClienteFiadoItem>(ex);
            }
        }

        public ListResponse<ContaCorrenteExtratoItem> ListarExtrato(ExtratoParam param)
        {
            try
            {
                var lstContas = Options.Unit.ContaCorrente.ListarExtrato(
                    param.CodigoCliente, param.DataInicio, param.DataFim, param.Limit);

                var lstDtos = new List<ContaCorrenteExtratoItem>();

                foreach (var conta in lstContas)
                {
                    // The first row of CONTACORRENTE1 supplies CodigoEstorno and DataHoraEstorno.
                    // When that collection is empty, both stay null.
                    var estorno = conta.CONTACORRENTE1.FirstOrDefault();

                    // Valor takes the debit when there is one and otherwise the credit. An entry
                    // with both reports only its debit, and an entry with neither leaves Valor
                    // null.
                    System.Decimal? valor = null;
                    if (conta.DEBITO != null)
                        valor = conta.DEBITO.Value;
                    else if (conta.CREDITO != null)
                        valor = conta.CREDITO.Value;

                    var info = "";

                    // The label follows a fixed precedence: order code, then reversed-entry link,
                    // then debit, then credit. For example, an order reversal also carries the
                    // order code, so it is labelled as Fiado with that code.
                    if (conta.CODIGOPEDIDO != null)
                        info = $"<b>Fiado (#{conta.CODIGOPEDIDO})</b>";
                    else if (conta.CODIGOCONTAESTORNADA != null)
                        info = "<b>Estorno</b>";
                    else if (conta.DEBITO != null)
                        info = "<b>Pagamento</b>";
                    else if (conta.CREDITO != null)
                        info = "<b>Fiado</b>";

                    // The observation is HTML-encoded and appended after a </br> even when the
                    // label is empty or the observation is null.
                    info += $"</br>{System.Net.WebUtility.HtmlEncode(conta.OBSERVACAO ?? "")}";

                    lstDtos.Add(new ContaCorrenteExtratoItem
                    {
                        Codigo = conta.CODIGO,
                        CodigoCliente = conta.CODIGOCLIENTE,
                        CodigoPedido = conta.CODIGOPEDIDO,
                        Observacao = conta.OBSERVACAO ?? "",
                        DataHora = conta.DATAHORA,
                        SaldoInicial = conta.SALDOINICIAL ?? 0,
                        Credito = conta.CREDITO,
                        Debito = conta.DEBITO,
                        SaldoFinal = conta.SALDOFINAL ?? 0,
                        CodigoPagamento = conta.CODIGOPAGAMENTO,
                        CodigoContaEstornada = conta.CODIGOCONTAESTORNADA,
                        Numero = conta.PEDIDOS?.NUMERO,
                        Login = conta.USUARIOS?.LOGIN ?? "Nao informado",
                        CodigoEstorno = estorno?.CODIGO,
                        DataHoraEstorno = estorno?.DATAHORA,

                        Info = info,
                        Valor = valor
                    });
                }

                return new ListResponse<ContaCorrenteExtratoItem>(lstDtos);
            }
            catch (ResponseException ex)
            {
                this.Logger?.WriteException(ex);
                return ex.Response.ToListResponse<ContaCorrenteExtratoItem>();
            }
            catch (Exception ex)
            {
                this.Logger?.WriteException(ex);
                return new ListResponse<ContaCorrenteExtratoItem>(ex);
            }
        }
        #endregion INTERFACE
    }
}
