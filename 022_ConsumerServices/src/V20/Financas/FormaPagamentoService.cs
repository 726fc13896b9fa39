/*
 * Manages payment forms and their links to card operators: lookups, listings, the data a payment
 * must supply, creation, editing and soft deletion. Two data paths are used side by side:
 * repository calls through Options.Unit (Find, Select, Add, Modify) and direct context access
 * through SrvCreator.Db, which must be committed with SaveChanges. Deletion is soft: rows get a
 * DATADELETE timestamp, and most listings filter on it being null. Every public method catches
 * exceptions, logs them through the optional Logger and returns them inside the response object
 * rather than throwing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Linq.Expressions;
using Consumer.CommonObjects;
using Consumer.CommonObjects.Logging;
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services.Financas;
using Consumer.ServiceAbstractions.Services.Configuracoes.ConfiguracaoModels;
using Consumer.Common.Db;
using Consumer.Utils.Extensions.Logging;
using System.Data.Entity;
using CALVONO.Common;
using CALVONO.Common.Extensions;
using CALVONO.Consumer.Data.Entities;
using System.Data;
using CALVONO.Consumer.Data;
using Consumer.ServiceAbstractions.Services.Financas.FormaPagamentoModels;
using Consumer.ServiceAbstractions.Services.Financas.PagamentoModels;
using CALVONO.Common.Data.EF.Patterns.V2.Repositories;

namespace Consumer.Services.V20.Financas
{
    public class FormaPagamentoService : ServiceUnit, IFormaPagamentoService
    {
        /// <summary>
        /// Fetches one payment form by key and maps it to a DTO. A missing key is raised as
        /// DBKeyNotFoundException so it can be caught separately from other failures.
        /// </summary>
        public SingleResponse<FormaPagamentoDto> Selecionar(int codFormaPagto)
        {
            try
            {
                var dados = Options.Unit.FormaPagamento.Find(codFormaPagto);
                if (dados == null)
                    throw new DBKeyNotFoundException(codFormaPagto.ToString());
                return new SingleResponse<FormaPagamentoDto>(MapperFormaPagamento.Map(dados));
            }
            catch (DBKeyNotFoundException e)
            {
                // A missing key logs only the message, while other failures below log the full
                // exception; both return the exception inside the response.
                Logger?.WriteError(e.Message);
                return new SingleResponse<FormaPagamentoDto>(e);
            }
            catch (Exception er)
            {
                Logger?.WriteException(er);
                return new SingleResponse<FormaPagamentoDto>(er);
            }
        }

       
        /// <summary>
        /// Método responsável por retornar se a forma de pagamento requer informação de operadora do cartão
        /// </summary>
        /// <param name="codFormaPagto"></param>
        /// <returns></returns>
        public SingleResponse<bool> RequerOperadoraCartao(int codFormaPagto)
        {
            // Returns false without touching the database when fiscal configuration is inactive.
            // When it is active, the form must exist, and true is returned only when its
            // CODIGOFISCAL is 3 or 4.
            SingleResponse<bool> resp;
            try
            {
                bool requer = false;
                if (ConfiguracaoFlyweight.GetFiscalConfig(false).Ativo)
                {
                    var forma = Options.Unit.FormaPagamento.Find(codFormaPagto);
                    if (forma == null)
                        throw new DBKeyNotFoundException(codFormaPagto.ToString());
                    if (forma.CODIGOFISCAL.In(3, 4))
                        requer = true;
                }
                resp = new SingleResponse<bool>(requer);
            }
            catch (Exception er)
            {
                Logger?.WriteException(er);
                resp = new SingleResponse<bool>(er);
            }

            return resp;
        }

        /// <summary>
        /// Método responsável por retornar os dados obrigatórios para a pagamento de ocorrências que exigem NFC-e ativa.
        /// </summary>
        /// <param name="codFormaPagto"></param>
        /// <returns></returns>
        public SingleResponse<DadosPgtoObrigacao> RequerDadosPagamento(int codFormaPagto)
        {
            // These three configuration reads happen before the try block, so a failure here
            // propagates to the caller instead of becoming an error response.
            var estConfig = ConfiguracaoFlyweight.GetEstabelecimentoConfig(false);
            var fiscalConfig = ConfiguracaoFlyweight.GetFiscalConfig(false);
            bool exigirInfoPagtoCartaoPix = ConfiguracaoFlyweight.GetPagamentoConfig(false).ExigirInfoPagtoCartaoPix;

            SingleResponse<DadosPgtoObrigacao> resp;
            try
            {
                // All flags start false, so either early return below yields an object that
                // requires nothing.
                var dadosRequerido = new DadosPgtoObrigacao();
                if (!exigirInfoPagtoCartaoPix)
                    return new SingleResponse<DadosPgtoObrigacao>(dadosRequerido);
                if (!fiscalConfig.Ativo)
                    return new SingleResponse<DadosPgtoObrigacao>(dadosRequerido);
                // The loaded record only confirms that the form exists; the checks below test the
                // form code passed in, not the record's CODIGOFISCAL.
                var forma = Options.Unit.FormaPagamento.Find(codFormaPagto);
                if (forma == null)
                    throw new DBKeyNotFoundException(codFormaPagto.ToString());

                int codigoPagamento = codFormaPagto;
                // The two code sets do not overlap, so a form gets at most one flag group. For
                // example, code 10 requires POS and authorization number, code 21 requires
                // operator code and authorization number, and code 5 requires nothing.
                if (codigoPagamento.In(3, 4, 11, 10))
                {
                    dadosRequerido.RequerPos = true;
                    dadosRequerido.RequerNumeroAutorizacao = true;
                }
                if (codigoPagamento.In(18, 21))
                {
                    dadosRequerido.RequerCodigoOperadoraCartao = true;
                    dadosRequerido.RequerNumeroAutorizacao = true;
                }

                resp = new SingleResponse<DadosPgtoObrigacao>(dadosRequerido);
            }
            catch (Exception er)
            {
                Logger?.WriteException(er);
                resp = new SingleResponse<DadosPgtoObrigacao>(er);
            }

            return resp;
        }

        /// <summary>
        /// Returns only the codes of forms that are active, marked online and not soft-deleted; the
        /// list is empty when none match.
        /// </summary>
        public ListResponse<int> RetornaCodigosPagamentosOnline()
        {
            try
            {
                Expression<Func<FORMASPAGAMENTO, bool>> filter = r => r.ATIVO == 1
                                                                      && r.ONLINE == 1
                                                                      && r.DATADELETE == null;

                var param = new EFSelectParam<FORMASPAGAMENTO>
                {
                    Filter = filter
                };
                var cods = Options.Unit.FormaPagamento.Select(param).Select(x => x.CODIGO).ToList();
                return new ListResponse<int>(cods);
            }
            catch (Exception er)
            {
                Logger?.WriteException(er);
                return new ListResponse<int>(er);
            }
        }

        /// <summary>
        /// Lists non-deleted forms ordered by description, without checking ATIVO. The optional
        /// excluidos array removes those codes from the result; null or empty skips that filter.
        /// </summary>
        public ListResponse<FormaPagamentoDto> Listar(int[] excluidos = null)
        {
            try
            {
                Expression<Func<FORMASPAGAMENTO, bool>> filter = r => r.DATADELETE == null;

                var param = new EFSelectParam<FORMASPAGAMENTO>
                {
                    Filter = filter,
                    Order = r => r.OrderBy(x => x.DESCRICAO)
                };

                var db = Options.Unit.FormaPagamento.Select(param);

                if (excluidos != null && excluidos.Length > 0)
                {
                    db = db.Where(r => !excluidos.Contains(r.CODIGO));
                }

                return new ListResponse<FormaPagamentoDto>(db.Select(r => MapperFormaPagamento.Map(r)).ToList());
            }
            catch (Exception er)
            {
                Logger?.WriteException(er);
                return new ListResponse<FormaPagamentoDto>(er);
            }
        }

        /// <summary>
        /// Unlike Listar, applies no filter, so soft-deleted and inactive forms are included,
        /// ordered by description.
        /// </summary>
        public ListResponse<FormaPagamentoDto> ListarTodas()
        {
            try
            {
                var param = new EFSelectParam<FORMASPAGAMENTO>
                {
                    Order = r => r.OrderBy(x => x.DESCRICAO)
                };
                return new ListResponse<FormaPagamentoDto>(Options.Unit.FormaPagamento.Select(param).Select(r => MapperFormaPagamento.Map(r)).ToList());
            }
            catch (Exception er)
            {
                Logger?.WriteException(er);
                return new ListResponse<FormaPagamentoDto>(er);
            }
        }

        /// <summary>
        /// Reads the context directly and projects through the OPERADORACARTAO navigation of each
        /// non-deleted link, so each linked operator appears once per link row, sorted by name.
        /// </summary>
        public ListResponse<OperadoraCartaoModel> ListarOperadorasPorForma(int codFormaPagamento)
        {
            try
            {
                return new ListResponse<OperadoraCartaoModel>(SrvCreator.Db.FORMAPAGAMENTOPRAZO
                    .Where(f => f.CODIGOFORMAPAGAMENTO == codFormaPagamento && !f.DATADELETE.HasValue)
                    .Select(f => new OperadoraCartaoModel
                    {
                        Codigo = f.OPERADORACARTAO.CODIGO,
                        Nome = f.OPERADORACARTAO.NOME
                    })
                    .OrderBy(o => o.Nome)
                    .ToList());
            }
            catch (Exception er)
            {
                Logger?.WriteException(er);
                return new ListResponse<OperadoraCartaoModel>(er);
            }
        }

        /// <summary>
        /// Returns just the operator codes of the form's non-deleted links, in whatever order the
        /// repository yields them.
        /// </summary>
        public ListResponse<short> ListarOperadoras(int codFormaPagamento)
        {
            try
            {
                var param = new EFSelectParam<FORMAPAGAMENTOPRAZO>
                {
                    Filter = r => r.CODIGOFORMAPAGAMENTO == codFormaPagamento && !r.DATADELETE.HasValue
                };

                return new ListResponse<short>(Options.Unit.FormaPagamentoPrazo.Select(param).Select(r => r.CODIGOOPERADORACARTAO).ToList());
            }
            catch (Exception er)
            {
                Logger?.WriteException(er);
                return new ListResponse<short>(er);
            }
        }
        /// <summary>
        /// Materializes non-deleted operators ordered by code before projecting, so the mapping to
        /// OperadoraCartaoModel runs in memory.
        /// </summary>
        public ListResponse<OperadoraCartaoModel> ListarTodasOperadoras()
        {
            try
            {
                return new ListResponse<OperadoraCartaoModel>(SrvCreator.Db.OPERADORACARTAO
                    .Where(r => !r.DATADELETE.HasValue)
                    .OrderBy(r => r.CODIGO)
                    .ToList()
                    .Select(r => new OperadoraCartaoModel
                    {
                        Codigo = r.CODIGO,
                        Nome = r.NOME
                    })
                    .ToList());
            }
            catch (Exception er)
            {
                Logger?.WriteException(er);
                return new ListResponse<OperadoraCartaoModel>(er);
            }
        }

        /// <summary>
        /// Returns the non-deleted links of a form with operator, term in days and fee percentage;
        /// the Vincular flag is left at its default.
        /// </summary>
        public ListResponse<FormaPagamentoPrazoItem> ListarVinculos(int codFormaPagamento)
        {
            try
            {
                var param = new EFSelectParam<FORMAPAGAMENTOPRAZO>
                {
                    Filter = r => r.CODIGOFORMAPAGAMENTO == codFormaPagamento && !r.DATADELETE.HasValue
                };
              
                return new ListResponse<FormaPagamentoPrazoItem>(Options.Unit.FormaPagamentoPrazo.Select(param).Select(r => new FormaPagamentoPrazoItem()
                {
                    CodigoOperadoraCartao = r.CODIGOOPERADORACARTAO,
                    PrazoDias = r.PRAZODIAS,
                    Taxa = r.PERCENTUALTAXA
                }).ToList());
            }
            catch (Exception er)
            {
                Logger?.WriteException(er);
                return new ListResponse<FormaPagamentoPrazoItem>(er);
            }
        }

        /// <summary>
        /// Merges the submitted links into the stored ones for one form and commits everything with
        /// a single SaveChanges. Operators absent from vinculos are left unchanged.
        /// </summary>
        public IExecutionResponse SalvarVinculos(int codFormaPagamento, IEnumerable<FormaPagamentoPrazoItem> vinculos)
        {
            try
            {
                // Loads every link of the form, soft-deleted ones included, so re-linking an
                // operator revives its old row instead of adding a second one.
                var itensSalvar = SrvCreator.Db.FORMAPAGAMENTOPRAZO.Where(s => s.CODIGOFORMAPAGAMENTO == codFormaPagamento).ToList();

              
                foreach (var vinculo in vinculos)
                {
                    var encontrado = false;

                    foreach (var item in itensSalvar)
                    {
                        if (item.CODIGOOPERADORACARTAO == vinculo.CodigoOperadoraCartao)
                        {
                            encontrado = true;
                            item.PRAZODIAS = vinculo.PrazoDias;
                            item.PERCENTUALTAXA = vinculo.Taxa;
                            // Vincular true clears the delete timestamp; false sets it to now,
                            // soft-deleting the link while keeping its term and fee updated.
                            item.DATADELETE = vinculo.Vincular ? (DateTime?)null : DateTime.Now;
                            break;
                        }

                    }
                    // New rows are not added to itensSalvar, so two entries for the same new
                    // operator with Vincular true each add a row. An unknown operator with
                    // Vincular false is ignored.
                    if (!encontrado && vinculo.Vincular)
                    {
                        SrvCreator.Db.FORMAPAGAMENTOPRAZO.Add(new FORMAPAGAMENTOPRAZO()
                        {
                            CODIGOFORMAPAGAMENTO = codFormaPagamento,
                            CODIGOOPERADORACARTAO = (short)vinculo.CodigoOperadoraCartao,
                            PRAZODIAS = vinculo.PrazoDias,
                            PERCENTUALTAXA = vinculo.Taxa,
                            DATAINSERT = DateTime.Now
                        });
                    }
                }


                // Nothing above reaches the database until this call, so a failure here leaves no
                // partial change committed by this method.
                SrvCreator.Db.SaveChanges();

                return new ExecutionResponse();
            }
            catch (Exception er)
            {
                Logger?.WriteException(er);
                return new ExecutionResponse(er);
            }
        }

        /// <summary>
        /// Links the operator to form 18 with zero term and zero fee. An existing row, deleted or
        /// not, is reset and revived; otherwise a new one is added.
        /// </summary>
        public IExecutionResponse VincularChavePix(short codigoOperadora)
        {
            try
            {

                // Only the first matching row is touched if several exist for this form and
                // operator.
                var vinc = SrvCreator.Db.FORMAPAGAMENTOPRAZO.FirstOrDefault(s => s.CODIGOFORMAPAGAMENTO == 18 && s.CODIGOOPERADORACARTAO == codigoOperadora);
                if (vinc == null)
                {
                    SrvCreator.Db.FORMAPAGAMENTOPRAZO.Add(new FORMAPAGAMENTOPRAZO()
                    {
                        CODIGOFORMAPAGAMENTO = 18,
                        CODIGOOPERADORACARTAO = codigoOperadora,
                        PRAZODIAS = 0,
                        PERCENTUALTAXA = 0,
                        DATAINSERT = DateTime.Now
                    });
                }
                else
                {
                    vinc.PRAZODIAS = 0;
                    vinc.PERCENTUALTAXA = 0;
                    vinc.DATADELETE = null;
                }

                SrvCreator.Db.SaveChanges();

                return new ExecutionResponse();
            }
            catch (Exception er)
            {
                Logger?.WriteException(er);
                return new ExecutionResponse(er);
            }
        }

        /// <summary>
        /// Same procedure as VincularChavePix, applied to form 21 instead of form 18.
        /// </summary>
        public IExecutionResponse VincularChavePixOnline(short codigoOperadora)
        {
            try
            {

                var vinc = SrvCreator.Db.FORMAPAGAMENTOPRAZO.FirstOrDefault(s => s.CODIGOFORMAPAGAMENTO == 21 && s.CODIGOOPERADORACARTAO == codigoOperadora);
                if (vinc == null)
                {
                    SrvCreator.Db.FORMAPAGAMENTOPRAZO.Add(new FORMAPAGAMENTOPRAZO()
                    {
                        CODIGOFORMAPAGAMENTO = 21,
                        CODIGOOPERADORACARTAO = codigoOperadora,
                        PRAZODIAS = 0,
                        PERCENTUALTAXA = 0,
                        DATAINSERT = DateTime.Now
                    });
                }
                else
                {
                    vinc.PRAZODIAS = 0;
                    vinc.PERCENTUALTAXA = 0;
                    vinc.DATADELETE = null;
                }

                SrvCreator.Db.SaveChanges();

                return new ExecutionResponse();
            }
            catch (Exception er)
            {
                Logger?.WriteException(er);
                return new ExecutionResponse(er);
            }
        }

        /// <summary>
        /// Builds key/description pairs from every value of the MeioPagamentoFiscal enum, minus the
        /// codes in ignorar.
        /// </summary>
        public ListResponse<KeyValuePair<int, string>> ListarMeioPagamentoFiscal(short[] ignorar)
        {
            try
            {
                // Keys are the enum's integer values; two enum names sharing a value would make
                // ToDictionary throw, which ends in the error response.
                Dictionary<int, string> meio = Enum.GetValues(typeof(MeioPagamentoFiscal)).Cast<MeioPagamentoFiscal>()
                    .ToDictionary(k => (int)k, v => EnumHelper.GetDescription(v));

                // A null ignorar returns the full list, and codes that are not in the enum are
                // skipped silently by Remove.
                if (ignorar != null)
                {
                    foreach (int chave in ignorar)
                        meio.Remove(chave);
                }

                return new ListResponse<KeyValuePair<int, string>>(meio.Select(kv => new KeyValuePair<int, string>(kv.Key, kv.Value)).ToList());
            }
            catch (Exception er)
            {
                Logger?.WriteException(er);
                return new ListResponse<KeyValuePair<int, string>>(er);
            }
        }

        /// <summary>
        /// Creates an active form through the repository and returns its code. The code is read
        /// from the entity right after Add, so it is whatever key the repository has assigned by
        /// then.
        /// </summary>
        public SingleResponse<int> Inserir(string descricao, int codigoFiscal, short? codigoCredenciadora)
        {
            try
            {
                var forma = new FORMASPAGAMENTO
                {
                    DESCRICAO = descricao,
                    CODIGOFISCAL = codigoFiscal,
                    CODIGOCREDENCIADORACARTAO = codigoCredenciadora,
                    ATIVO = 1
                };
                Options.Unit.FormaPagamento.Add(forma);

                return new SingleResponse<int>(forma.CODIGO);
            }
            catch (Exception er)
            {
                Logger?.WriteException(er);
                return new SingleResponse<int>(er);
            }
        }

        /// <summary>
        /// Overwrites description, fiscal code and card accreditor of an existing form, leaving
        /// ATIVO and DATADELETE untouched; a missing key becomes an error response.
        /// </summary>
        public IExecutionResponse Alterar(int codigo, string descricao, int codigoFiscal, short? codigoCredenciadora)
        {
            try
            {
                var forma = Options.Unit.FormaPagamento.Find(codigo);
                if (forma == null)
                    throw new DBKeyNotFoundException(codigo.ToString());

                forma.DESCRICAO = descricao;
                forma.CODIGOFISCAL = codigoFiscal;
                forma.CODIGOCREDENCIADORACARTAO = codigoCredenciadora;
                Options.Unit.FormaPagamento.Modify(forma);

                return new ExecutionResponse();
            }
            catch (Exception er)
            {
                Logger?.WriteException(er);
                return new ExecutionResponse(er);
            }
        }

        /// <summary>
        /// Soft-deletes a form and all its links through the context, committing both in one
        /// SaveChanges so they are stored together.
        /// </summary>
        public IExecutionResponse Excluir(int codigo)
        {
            try
            {
                var forma = SrvCreator.Db.FORMASPAGAMENTO.Find(codigo);
                if (forma == null)
                    throw new DBKeyNotFoundException(codigo.ToString());
                // Both ATIVO and DATADELETE change, so the form drops out of Listar and
                // RetornaCodigosPagamentosOnline, but ListarTodas still returns it.
                forma.ATIVO = 0;
                forma.DATADELETE = DateTime.Now;

                // Links that were already soft-deleted are included too, so their delete timestamp
                // is moved to now.
                var vincs = SrvCreator.Db.FORMAPAGAMENTOPRAZO.Where(r => r.CODIGOFORMAPAGAMENTO == codigo).ToList();
                foreach (var vinc in vincs)
                {
                    vinc.DATADELETE = DateTime.Now;
                }

                SrvCreator.Db.SaveChanges();

                return new ExecutionResponse();
            }
            catch (Exception er)
            {
                Logger?.WriteException(er);
                return new ExecutionResponse(er);
            }
        }
    }
}
