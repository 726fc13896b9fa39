/*
 * Reads and writes accounts-receivable entries, which are stored as PAGAMENTOS entities. Listing
 * runs a custom query built over SrvCreator.Db and maps each row through MapItem. Single reads,
 * inserts and updates go through Options.Unit.Pagamento, and deletion is handed to the payment
 * service that SrvFactory creates. No public method lets an exception escape: each logs it through
 * Logger when one is set and returns it inside the response object. Missing keys are logged with
 * WriteError (message only), and other failures with WriteException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Consumer.CommonObjects.Logging;
using Consumer.CommonObjects.Responses;
using Consumer.Services.V20;
using Consumer.ServiceAbstractions.Services.Financas;
using Consumer.ServiceAbstractions.Services.Financas.ContasReceberModels;
using Consumer.ServiceAbstractions.Services.Financas.PagamentoModels;
using Consumer.Utils.Extensions.Logging;
using CALVONO.Consumer.Data.CustomQueries.Financeiro;
using CALVONO.Consumer.Data.CustomQueries.Financeiro.Models;

namespace Consumer.Services.V20.Financas
{
    /// <summary>
    /// <para>Serviço de Contas a Receber</para>
    /// <para>View and update operations for accounts receivable</para>
    /// </summary>
    public class ContasReceberService : ServiceUnit, IContasReceberService
    {
        public ListResponse<ContasReceberItem> Listar(DateTime? dataInicial, DateTime? dataFinal, FiltroDataEnum filtro)
        {
            try
            {
                // The service-level enum is cast by number to the query's enum, so both must keep
                // the same underlying values. A value with no counterpart passes through unchanged
                // as a bare number.
                var opcaoFiltro = (OpcoesFiltroData)filtro;
                var queries = new Queries(SrvCreator.Db);
                var lista = queries.GetContasReceber(dataInicial, dataFinal, opcaoFiltro, false);
                // Select is deferred, so ToList forces the mapping to run here, inside the try
                // block, and any mapping error is caught below.
                return new ListResponse<ContasReceberItem>(lista.Select(r => MapItem(r)).ToList());
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ListResponse<ContasReceberItem>(ex);
            }
        }

        public SingleResponse<ContasReceberDetalheItem> Selecionar(int codigo)
        {
            try
            {
                // When Find returns null, DBKeyNotFoundException is thrown so the dedicated catch
                // handles it with a short error log rather than a full exception dump.
                var entity = Options.Unit.Pagamento.Find(codigo);
                if (entity == null) throw new Common.Db.DBKeyNotFoundException(codigo.ToString());
                // Nullable columns collapse to defaults: a missing VALOR becomes 0, a missing
                // CODIGOFORMAPAGAMENTO becomes 0, and a missing DATAPAGAMENTO becomes
                // DateTime.MinValue. BloqueadoEdicao is true for every category except
                // OutrasReceitas.
                return new SingleResponse<ContasReceberDetalheItem>(new ContasReceberDetalheItem
                {
                    Codigo = entity.CODIGO,
                    CodigoCategoriaContas = entity.CODIGOCATEGORIACONTAS,
                    CodigoFormaPagamento = entity.CODIGOFORMAPAGAMENTO.GetValueOrDefault(),
                    CodigoOperadoraCartao = entity.OPERADORACARTAO,
                    Valor = entity.VALOR.GetValueOrDefault(),
                    DataPagamento = entity.DATAPAGAMENTO.GetValueOrDefault(),
                    BloqueadoEdicao = entity.CODIGOCATEGORIACONTAS != CategoriaContas.OutrasReceitas,
                    DataCredito = entity.DATACREDITO,
                    Observacao = entity.OBSERVACAO,
                    PercentualTaxa = entity.PERCENTUALTAXA,
                });
            }
            catch (Common.Db.DBKeyNotFoundException ex)
            {
                Logger?.WriteError(ex.Message);
                return new SingleResponse<ContasReceberDetalheItem>(ex);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<ContasReceberDetalheItem>(ex);
            }
        }

        public SingleResponse<int> Inserir(ContasReceberSalvarParam param)
        {
            try
            {
                // The new entity gets no CODIGO here; the key is whatever the Add call below
                // leaves on the entity.
                var entity = new CALVONO.Consumer.Data.Entities.PAGAMENTOS
                {
                    CODIGOCATEGORIACONTAS = param.CodigoCategoriaContas,
                    CODIGOFORMAPAGAMENTO = param.CodigoFormaPagamento,
                    OPERADORACARTAO = param.CodigoOperadoraCartao,
                    VALOR = param.Valor,
                    DATAPAGAMENTO = param.DataPagamento,
                    DATACREDITO = param.DataCredito,
                    OBSERVACAO = param.Observacao,
                    PERCENTUALTAXA = param.PercentualTaxa,
                };

                Options.Unit.Pagamento.Add(entity);
                // The code is read after Add, so it reflects the key that the Add call assigned.
                return new SingleResponse<int>(entity.CODIGO);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<int>(ex);
            }
        }

        public IExecutionResponse Alterar(int codigo, ContasReceberSalvarParam param)
        {
            try
            {
                var entity = Options.Unit.Pagamento.Find(codigo);
                if (entity == null) throw new Common.Db.DBKeyNotFoundException(codigo.ToString());
                // All eight fields are overwritten from param, nulls included, so callers must
                // send the full record rather than only the changed fields.
                entity.CODIGOCATEGORIACONTAS = param.CodigoCategoriaContas;
                entity.CODIGOFORMAPAGAMENTO = param.CodigoFormaPagamento;
                entity.OPERADORACARTAO = param.CodigoOperadoraCartao;
                entity.VALOR = param.Valor;
                entity.DATAPAGAMENTO = param.DataPagamento;
                entity.DATACREDITO = param.DataCredito;
                entity.OBSERVACAO = param.Observacao;
                entity.PERCENTUALTAXA = param.PercentualTaxa;
                // Modify is the step that pushes the changed entity back through the unit; setting
                // the properties alone does not call it.
                Options.Unit.Pagamento.Modify(entity);
                return new ExecutionResponse(true);
            }
            catch (Common.Db.DBKeyNotFoundException ex)
            {
                Logger?.WriteError(ex.Message);
                return new ExecutionResponse(ex);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ExecutionResponse(ex);
            }
        }

        public IExecutionResponse Excluir(int codigo, int codigoUsuario)
        {
            try
            {
                // The caller's user code is passed to the payment service's exclusion parameter.
                // The second argument is null.
                var response = SrvFactory.CriarPagamentoService(Options).Excluir(codigo, new ExclusaoPagamentoParam(codigoUsuario, null));
                // A failed response from the payment service is logged and then returned
                // unchanged, so the caller sees that service's error message.
                if (!response.Success) Logger?.WriteError(response.ErrorMessage);
                return response;
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ExecutionResponse(ex);
            }
        }

        /// <summary>
        /// A flat one-to-one copy with no computation. Derived figures such as ValorLiquido,
        /// TotalPagar and PercentualPago arrive already computed in the query row.
        /// </summary>
        private static ContasReceberItem MapItem(ContasReceber r) => new ContasReceberItem
        {
            Codigo = r.Codigo,
            CodigoFormaPagamento = r.CodigoFormaPagamento,
            CodigoCategoriaContas = r.CodigoCategoriaContas,
            CodigoCaixa = r.CodigoCaixa,
            CodigoOperadoraCartao = r.CodigoOperadoraCartao,
            CodigoPedido = r.CodigoPedido,
            CodigoContaCorrente = r.CodigoContaCorrente,
            Observacao = r.Observacao,
            DescricaoFormaPagamento = r.DescricaoFormaPagamento,
            DescricaoCategoriaContas = r.DescricaoCategoriaContas,
            DescricaoOperadoraCartao = r.DescricaoOperadoraCartao,
            OrigemPedido = r.OrigemPedido,
            Valor = r.Valor,
            PercentualTaxa = r.PercentualTaxa,
            ValorLiquido = r.ValorLiquido,
            DataPagamento = r.DataPagamento,
            DataCredito = r.DataCredito,
            DataDeletePedido = r.DataDeletePedido,
            Status = r.Status,
            NFDataHoraEmissao = r.NFDataHoraEmissao,
            NFSerie = r.NFSerie,
            NFNumero = r.NFNumero,
            DataAbertura = r.DataAbertura,
            TotalPagar = r.TotalPagar,
            PercentualPago = r.PercentualPago,
            DescricaoPos = r.DescricaoPos
        };
    }
}
