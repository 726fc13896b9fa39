/*
 * Manages cash-register sessions ("caixa") through the repositories on Options.Unit and the
 * commands on Options.CmdUnit. It opens one session per user and edits or closes a session,
 * stamping times with the database server clock. It also lists a session's movements, soft-deletes
 * an operation together with a bill no other operation uses, and sums order discounts. A session
 * counts as open while DATAFECHAMENTO is null, and Abrir and SelecionarAberto both rely on that
 * test. Each method catches its exceptions, logs them and returns a response object, so callers
 * see failures as responses rather than as exceptions.
 */
using System;
using System.Linq;
using Consumer.Abstractions.Data.V2.Repositories.Crud;
using Consumer.Common.Db;
using Consumer.CommonObjects;
using Consumer.CommonObjects.Logging;
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services.Financas.CaixaModels;
using Consumer.Utils.Extensions;
using Consumer.Utils.Extensions.Logging;
using Consumer.Utils.Extensions.Responses;
using CALVONO.Common.Data.EF.Patterns.V2.Repositories;
using CALVONO.Consumer.Data.Entities;

namespace Consumer.Services.V20.Financas
{
    public partial class CaixaService
    {
        public ListResponse<FornecedorItem> ListarFornecedores()
        {
            try
            {
                // Suppliers with DATADELETE set are soft-deleted and left out. The filter,
                // ordering by name and projection to code and name are all built before ToList
                // runs them.
                var query = SrvCreator.Db.FORNECEDORES.Where(f => f.DATADELETE == null)
                    .OrderBy(f => f.NOME)
                    .Select(f => new FornecedorItem { Codigo = f.CODIGO, Nome = f.NOME });
                var items = query.ToList();
                return new ListResponse<FornecedorItem>(items);
            }
            catch (ResponseException e)
            {
                // A ResponseException already carries a response, which is logged and converted to
                // this method's list type. The ?. means nothing is logged when Logger is null.
                Logger?.WriteResponse(e.Response);
                return e.Response.ToListResponse<FornecedorItem>();
            }
            catch (System.Exception e)
            {
                Logger?.WriteException(e);
                return new ListResponse<FornecedorItem>(e);
            }
        }

        public SingleResponse<CaixaDto> Selecionar(int codCaixa)
        {
            try
            {
                // The include path USUARIOS.CONTATOS loads the session's user and that user's
                // contact together with the CAIXA entity, so they are present when the entity is
                // mapped.
                var options = new EFSelectOptions<CAIXA>();
                options.IncludeProperties.Add("USUARIOS.CONTATOS");
                var entity = Options.Unit.Caixa.Find(codCaixa, options);
                // A missing key becomes a DBKeyNotFoundException, which the handlers below turn
                // into a failed response instead of letting it escape.
                if (entity == null)
                    throw new DBKeyNotFoundException(codCaixa.ToString());
                return new SingleResponse<CaixaDto>(MapperCaixa.Map(entity));
            }
            catch (ResponseException e)
            {
                Logger?.WriteResponse(e.Response);
                return e.Response.ToSingleResponse<CaixaDto>();
            }
            catch (System.Exception e)
            {
                Logger?.WriteException(e);
                return new SingleResponse<CaixaDto>(e);
            }
        }

        public SingleResponse<CaixaDto> SelecionarAberto(int codUsuario)
        {
            try
            {
                var select = new EFSelectParam<CAIXA>
                {
                    Filter = c => c.CODIGOUSUARIO == codUsuario && c.DATAFECHAMENTO == null
                };
                // No order is set, so if a user somehow has two open sessions, FirstOrDefault
                // takes whichever the repository returns first. With none, the response succeeds
                // and carries null data, not an error.
                var entities = Options.Unit.Caixa.Select(select);
                var entity = entities.FirstOrDefault();
                return new SingleResponse<CaixaDto>(entity != null ? MapperCaixa.Map(entity) : null);
            }
            catch (ResponseException e)
            {
                Logger?.WriteResponse(e.Response);
                return e.Response.ToSingleResponse<CaixaDto>();
            }
            catch (System.Exception e)
            {
                Logger?.WriteException(e);
                return new SingleResponse<CaixaDto>(e);
            }
        }

        public IExecutionResponse Abrir(AberturaCaixaParam param)
        {
            try
            {
                // Opening is skipped when the user already has an open session, and the method
                // still returns success. For example, a second call for user 7 while their session
                // is open adds no row, and the caller cannot tell that apart from a real opening.
                var selectAberto = new EFSelectParam<CAIXA>();
                selectAberto.Filter = c => c.CODIGOUSUARIO == param.CodigoUsuario && c.DATAFECHAMENTO == null;
                var existsAberto = Options.Unit.Caixa.Exists(selectAberto);
                if (!existsAberto)
                {
                    var entity = new CAIXA
                    {
                        CODIGOUSUARIO = param.CodigoUsuario,
                        DATAABERTURA = Options.Unit.Db.ObterDataHoraServidor(),
                        SALDOINICIAL = param.SaldoInicial,
                        OBSERVACAO = param.Observacao
                    };
                    Options.Unit.Caixa.Add(entity);
                }
                return new ExecutionResponse();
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

        public IExecutionResponse Fechar(int codCaixa, decimal saldoFinal, decimal? saldoFinalInformado = null)
        {
            try
            {
                // Nothing checks whether the session is already closed, so a second call
                // overwrites the closing time and both balances. Leaving saldoFinalInformado at
                // its default stores null.
                var entity = Options.Unit.Caixa.Find(codCaixa);
                if (entity == null)
                    throw new DBKeyNotFoundException(codCaixa.ToString());
                entity.DATAFECHAMENTO = Options.Unit.Db.ObterDataHoraServidor();
                entity.SALDOFINAL = saldoFinal;
                entity.SALDOFINALINFORMADO = saldoFinalInformado;
                Options.Unit.Caixa.Modify(entity);
                return new ExecutionResponse();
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

        public IExecutionResponse Alterar(int codCaixa, decimal saldoInicial, string observacao)
        {
            try
            {
                // Both fields are replaced as given, so a null observacao clears the stored note.
                // Closed sessions can be edited too.
                var entity = Options.Unit.Caixa.Find(codCaixa);
                if (entity == null)
                    throw new DBKeyNotFoundException(codCaixa.ToString());
                entity.SALDOINICIAL = saldoInicial;
                entity.OBSERVACAO = observacao;
                Options.Unit.Caixa.Modify(entity);
                return new ExecutionResponse();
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

        public ListResponse<MovimentacaoCaixaItem> ListarMovimentacao(int codCaixa)
        {
            try
            {
                var pagamentos = Options.CmdUnit.CaixaCmd.ListarMovimentacaoPagamentos(codCaixa);
                var operacoes = Options.CmdUnit.CaixaCmd.ListarMovimentacaoOperacoes(codCaixa);
                // Payment movements come first, followed by cash operations. No sort is applied
                // here, so any order inside each group is whatever the command returns.
                var items = pagamentos.Concat(operacoes).ToList();
                return new ListResponse<MovimentacaoCaixaItem>(items);
            }
            catch (ResponseException e)
            {
                Logger?.WriteResponse(e.Response);
                return e.Response.ToListResponse<MovimentacaoCaixaItem>();
            }
            catch (System.Exception e)
            {
                Logger?.WriteException(e);
                return new ListResponse<MovimentacaoCaixaItem>(e);
            }
        }

        public IExecutionResponse ExcluirOperacao(int codOperacao)
        {
            try
            {
                var entity = Options.Unit.CaixaOperacao.Find(codOperacao);
                if (entity == null)
                    throw new DBKeyNotFoundException(codOperacao.ToString());
                // The linked bill code is captured before the link is cleared, and values of 0 or
                // less count as no bill. For example, with CODIGOCONTASPAGAR 15, the code 15 is
                // remembered, the operation is marked deleted and unlinked, and live operations
                // still pointing to 15 are then counted.
                var codigoContasPagar = entity.CODIGOCONTASPAGAR > 0 ? entity.CODIGOCONTASPAGAR : (int?)null;
                // The operation is soft-deleted by stamping DATADELETE with server time, not
                // removed.
                entity.DATADELETE = Options.Unit.Db.ObterDataHoraServidor();
                entity.CODIGOCONTASPAGAR = null;
                Options.Unit.CaixaOperacao.Modify(entity);
                if (codigoContasPagar.HasValue)
                {
                    var select = new EFFilterParam<CAIXAOPERACAO>();
                    // The filter counts only operations that are not deleted, so the operation
                    // just deleted is excluded either way.
                    select.Filter = c => c.CODIGOCONTASPAGAR == codigoContasPagar.Value && c.DATADELETE == null;
                    var count = Options.Unit.CaixaOperacao.Count(select);
                    // The bill is kept while another live operation still points to it.
                    if (count == 0)
                        Options.Unit.ContaPagar.Remove(codigoContasPagar.Value);
                }
                return new ExecutionResponse();
            }
            catch (ResponseException e)
            {
                Logger?.WriteResponse(e.Response);
                return e.Response;
            }
            catch (RuleValidationException e)
            {
                Logger?.WriteException(e);
                return new ExecutionResponse(false, e.Message);
            }
            catch (System.Exception e)
            {
                Logger?.WriteException(e);
                return new ExecutionResponse(e);
            }
        }

        public SingleResponse<decimal> SomarDescontosPorCaixa(int codCaixa)
        {
            try
            {
                var selectPagamentos = new EFSelectParam<PAGAMENTOS>();
                selectPagamentos.Filter = w => w.CODIGOCAIXA == codCaixa && !w.DATADELETE.HasValue;
                var pagamentos = Options.Unit.Pagamento.Select(selectPagamentos).ToList();
                // Order codes are de-duplicated, so an order paid in several payments has its
                // discount counted once. For example, payments on orders 10, 10 and 12 give codes
                // {10, 12}, and discounts of 5 and 3 total 8.
                var codPedidos = pagamentos.Where(w => w.CODIGOPEDIDO.HasValue).Select(s => s.CODIGOPEDIDO)
                    .Distinct().ToList();
                decimal totalDescontos = 0;
                // With no live payments tied to an order, the orders query is skipped and the
                // total stays 0.
                if (codPedidos.Count > 0)
                {
                    var selectPedidos = new EFSelectParam<PEDIDOS>();
                    selectPedidos.Filter = w =>
                        codPedidos.Contains(w.CODIGO) && !w.DATADELETE.HasValue && w.TOTALDESCONTO.HasValue;
                    totalDescontos = Options.Unit.Pedido.Select(selectPedidos).Sum(s => s.TOTALDESCONTO.Value);
                }
                return new SingleResponse<decimal>(totalDescontos);
            }
            catch (ResponseException e)
            {
                Logger?.WriteResponse(e.Response);
                return e.Response.ToSingleResponse<decimal>();
            }
            catch (System.Exception e)
            {
                Logger?.WriteException(e);
                return new SingleResponse<decimal>(e);
            }
        }

        public SingleResponse<int> ContarPedidosAbertos()
        {
            try
            {
                var select = new EFSelectParam<PEDIDOS>();
                // An order counts as open when it is neither closed nor deleted and its TAG
                // contains neither marker string.
                select.Filter = p => p.DATAFECHAMENTO == null && p.DATADELETE == null
                                                              && !p.TAG.Contains("M-NV") && !p.TAG.Contains("M-C");
                var count = Options.Unit.Pedido.Count(select);
                return new SingleResponse<int>(count);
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

        public ListResponse<UsuarioSimpleItem> ListarUsuarios()
        {
            try
            {
                var select = new EFSelectParam<USUARIOS>();
                select.SelectOptions.IncludeProperties.Add("CONTATOS");
                // Users are ordered by their contact's name. A user without a loaded contact gets
                // an empty name rather than null.
                select.Order = r => r.OrderBy(u => u.CONTATOS.NOME);
                var items = Options.Unit.Usuario.Select(select).Select(u => new UsuarioSimpleItem
                {
                    Codigo = u.CODIGO,
                    Nome = u.CONTATOS?.NOME ?? ""
                }).ToList();
                return new ListResponse<UsuarioSimpleItem>(items);
            }
            catch (ResponseException e)
            {
                Logger?.WriteResponse(e.Response);
                return e.Response.ToListResponse<UsuarioSimpleItem>();
            }
            catch (System.Exception e)
            {
                Logger?.WriteException(e);
                return new ListResponse<UsuarioSimpleItem>(e);
            }
        }

        public ListResponse<CaixaHistoricoItem> ListarHistorico(CaixaHistoricoFiltroParam filtro)
        {
            try
            {
                // The filter is passed unchanged to the command, which does all the filtering.
                var items = Options.CmdUnit.CaixaCmd.ListarHistorico(filtro).ToList();
                return new ListResponse<CaixaHistoricoItem>(items);
            }
            catch (ResponseException e)
            {
                Logger?.WriteResponse(e.Response);
                return e.Response.ToListResponse<CaixaHistoricoItem>();
            }
            catch (System.Exception e)
            {
                Logger?.WriteException(e);
                return new ListResponse<CaixaHistoricoItem>(e);
            }
        }
    }
}
