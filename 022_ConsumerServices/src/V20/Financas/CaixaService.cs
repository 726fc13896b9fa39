/*
 * Holds the core lookups and writes of CaixaService. It finds a user's open session and copies its
 * code into the static clsParametros.CodigoCaixaAberto, loads an operation with its bill, and
 * records new cash operations. Recording an operation on an already closed session also moves that
 * session's final balance. An expense operation with a category also gets a fully paid,
 * single-installment bill created with it. Public methods catch exceptions and return responses,
 * while SelecionarValidacaoInternal and SelecionarAsync let DBKeyNotFoundException reach their
 * caller.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Consumer.Abstractions.Data.V2.Repositories.Crud;
using Consumer.Common.Db;
using Consumer.CommonObjects.Logging;
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services.Financas;
using Consumer.ServiceAbstractions.Services.Financas.CaixaModels;
using Consumer.Utils.Extensions;
using Consumer.Utils.Extensions.Logging;
using Consumer.Utils.Extensions.Responses;
using CALVONO.Common.Data.EF.Patterns.V2.Repositories;
using CALVONO.Common.Extensions;
using CALVONO.Consumer.Data.Entities;

namespace Consumer.Services.V20.Financas
{
    /// <summary>
    /// Implementação do serviço de movimentação de caixa.
    /// </summary>
    public partial class CaixaService : ServiceUnit, ICaixaService
    {
        /// <summary>Busca o caixa para validação interna.</summary>
        private CAIXA SelecionarValidacaoInternal(int codCaixa)
        {
            // This helper throws instead of returning a response, so the calling method's handlers
            // decide how a missing session is reported.
            var entity = Options.Unit.Caixa.Find(codCaixa);
            if (entity == null)
            {
                throw new DBKeyNotFoundException(codCaixa.ToString());
            }
            return entity;
        }

        public async Task<CAIXA> SelecionarAsync(int codCaixa)
        {
            // Runs synchronously: the entity is found first and then wrapped in an already
            // completed task, and a missing key throws to the caller uncaught.
            var entity = Options.Unit.Caixa.Find(codCaixa);
            if (entity == null)
            {
                throw new DBKeyNotFoundException(codCaixa.ToString());
            }
            return await Task.FromResult(entity);
        }

        public SingleResponse<int?> PesquisarCaixaAberto(int codUsuario)
        {
            int? CodCaixaAberto = null;
            try
            {
                var select = new EFSelectParam<CAIXA>
                {
                    Filter = r => r.CODIGOUSUARIO == codUsuario && r.DATAFECHAMENTO == null
                };
                var entities = Options.Unit.Caixa.Select(select);
                // With no match the result stays null. Otherwise the code of the first match is
                // taken, with no ordering applied.
                if (entities.Count() > 0)
                {
                    CodCaixaAberto = entities.FirstOrDefault().CODIGO;
                }
                // The result is written into a static shared setting, so each successful call
                // overwrites it, setting it to null when the user has no open session. When an
                // exception occurs it is left as it was.
                CALVONO.Common.clsParametros.CodigoCaixaAberto = CodCaixaAberto;
                return new SingleResponse<int?>(CodCaixaAberto);
            }
            catch (ResponseException e)
            {
                Logger?.WriteResponse(e.Response);
                return e.Response.ToSingleResponse<int?>();
            }
            catch (System.Exception e)
            {
                Logger?.WriteException(e);
                return new SingleResponse<int?>(e);
            }
        }

        public SingleResponse<CaixaOperacaoDto> PesquisaOperacaoCaixa(int codOperacao)
        {
            try
            {
                var options = new EFSelectOptions<CAIXAOPERACAO>();
                options.IncludeProperties.Add("CONTASPAGAR");
                var entity = Options.Unit.CaixaOperacao.Find(codOperacao, options);
                // Unlike Selecionar, a missing operation gives a successful response with null
                // data rather than a key-not-found failure.
                return new SingleResponse<CaixaOperacaoDto>(entity == null ? null : MapperCaixaOperacao.Map(entity));
            }
            catch (ResponseException e)
            {
                Logger?.WriteResponse(e.Response);
                return e.Response.ToSingleResponse<CaixaOperacaoDto>();
            }
            catch (System.Exception e)
            {
                Logger?.WriteException(e);
                return new SingleResponse<CaixaOperacaoDto>(e);
            }
        }

        public SingleResponse<int> CriarOperacao(int codCaixa, CriacaoOperacaoParam param)
        {
            try
            {
                var caixa = Options.Unit.Caixa.Find(codCaixa);
                if (caixa == null)
                {
                    throw new DBKeyNotFoundException(codCaixa.ToString());
                }

                // A caller-supplied moment wins over server time. The same moment dates the
                // operation and every date on the bill created below.
                var momento = param.Momento ?? Options.Unit.Db.ObterDataHoraServidor();
                var entity = new CAIXAOPERACAO
                {
                    CODIGOCAIXA = codCaixa,
                    TIPO = param.Tipo,
                    CODIGOFORMAPAGAMENTO = param.CodigoFormaPagamento,
                    OBSERVACAO = param.Observacao,
                    DATAOPERACAO = momento
                };

                decimal valorAjuste;
                // Types in EntradaAcrescimo store VALORENTRADA and add the value. Every other type
                // stores VALORSAIDA and subtracts the absolute value, so a Valor of 50 or -50 both
                // adjust by -50.
                if (param.Tipo.In(TiposMovimentacaoCaixa.EntradaAcrescimo))
                {
                    entity.VALORENTRADA = param.Valor;
                    valorAjuste = param.Valor;
                }
                else
                {
                    entity.VALORSAIDA = param.Valor;
                    valorAjuste = -System.Math.Abs(param.Valor);
                }

                // Only a closed session has its final balance moved, with a missing balance
                // counted as 0. For example, a SALDOFINAL of 200 with an exit of 30 becomes 170,
                // and a note is appended to the operation's observation.
                if (caixa.DATAFECHAMENTO != null)
                {
                    caixa.SALDOFINAL = (caixa.SALDOFINAL ?? 0) + valorAjuste;
                    entity.OBSERVACAO = entity.OBSERVACAO + " O valor final do caixa foi atualizado.";
                    Options.Unit.Caixa.Modify(caixa);
                }

                // A bill is created only for SaidaDespesa with a category. The supplier may be
                // null, and the bill is marked paid for the full exit amount at the same moment.
                if (param.Tipo == TiposMovimentacaoCaixa.SaidaDespesa)
                {
                    if (param.CodigoCategoria.HasValue)
                    {
                        entity.CONTASPAGAR = new CONTASPAGAR
                        {
                            CODIGOCATEGORIACONTAS = param.CodigoCategoria.Value,
                            CODIGOFORNECEDOR = param.CodigoFornecedor,
                            DATACADASTRO = momento,
                            DATAPAGAMENTO = momento,
                            DATAVENCIMENTO = momento,
                            PARCELA = 1,
                            TOTALPARCELAS = 1,
                            COMPETENCIA = "cx",
                            DESCRICAO = ($"Saída de Caixa {codCaixa} " + param.Observacao).Trim(),
                            OBSERVACAO = "Conta criada automaticamente.",
                            VALOR = entity.VALORSAIDA ?? 0,
                            VALORPAGO = entity.VALORSAIDA ?? 0
                        };
                    }
                }

                Options.Unit.CaixaOperacao.Add(entity);
                return new SingleResponse<int>(entity.CODIGO);
            }
            catch (ResponseException e)
            {
                Logger?.WriteResponse(e.Response);
                return e.Response.ToSingleResponse<int>();
            }
            catch (System.Exception e)
            {
                Logger?.WriteException(e);
                return new SingleResponse<int>(e);
            }
        }

        public IExecutionResponse ValidarExclusaoUsuario(int codCaixa, int codUsuario)
        {
            // The list is never filled in this method, so the result is success whenever the
            // session exists. A missing session ends in a failed response through the handlers
            // below.
            var errors = new List<string>();
            try
            {
                SelecionarValidacaoInternal(codCaixa);
                return errors.Count == 0
                    ? new ExecutionResponse()
                    : new ExecutionResponse(false, "Existem validações") { ErrorMessages = errors };
            }
            catch (ResponseException e)
            {
                Logger?.WriteResponse(e.Response);
                return e.Response;
            }
            catch (System.Exception e)
            {
                Logger?.WriteException(e);
                return new ExecutionResponse(e);
            }
        }
    }
}
