/*
 * Manages categories stored as ETIQUETAS rows: create or update, soft delete, lookup, search,
 * reordering and a check for active products. Every read and write goes through the
 * Options.Unit.Etiqueta repository. After a write, when RegrasSincronizacaoCatalogo allows the
 * row's TIPO to be published, a sync-queue service from SrvFactory records an insertion, a change
 * or a deletion under the Categoria table, keyed by the row's CODIGOGUID. Updates snapshot the row
 * before changing it, so the change record holds both the before and after states. A queue failure
 * is only logged and never fails the operation, and exceptions come back as failed responses.
 */
using Consumer.CommonObjects;
using Consumer.CommonObjects.Logging;
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services.Geral;
using Consumer.ServiceAbstractions.Services.Geral.FilaSincronizacaoModels;
using Consumer.ServiceAbstractions.Services.Configuracoes.ConfiguracaoModels;
using Consumer.ServiceAbstractions.Services.Produtos;
using Consumer.ServiceAbstractions.Services.Produtos.EtiquetaModels;
using Consumer.Services.V20.Produtos.Mappers;
using CALVONO.Common;
using CALVONO.Common.Extensions;
using CALVONO.Consumer.Data.Entities;
using Consumer.Utils.Extensions;
using Consumer.Utils.Extensions.Logging;
using Consumer.Utils.Extensions.Responses;
using Consumer.Common.Db;
using Resources = Consumer.Resources.Services.EtiquetaServiceRes;
using System;
using System.Linq;

namespace Consumer.Services.V20.Produtos
{
    public partial class EtiquetaService : ServiceUnit, IEtiquetaService
    {
        /// <summary>
        /// Returns true when a row with a different CODIGO has the same description. Only the
        /// argument is trimmed; both sides are lower-cased. The check runs across all TIPO values
        /// and does not skip soft-deleted rows, although Excluir prefixes their descriptions, so
        /// those names no longer match live ones.
        /// </summary>
        private bool VerificarExistencia(int codigo, string descricao)
        {
            var descricaoMin = descricao?.Trim().ToLower();

            var filterParam = new CALVONO.Common.Data.EF.Patterns.V2.Repositories.EFFilterParam<ETIQUETAS>
            {
                Filter = e => e.CODIGO != codigo
                            && e.DESCRICAO.ToLower() == descricaoMin
            };

            return Options.Unit.Etiqueta.Exists(filterParam);
        }
        /// <summary>
        /// Validates the DTO, rejects duplicate names, then loads the existing row or builds a new
        /// one, maps the DTO onto it, validates the entity, saves it and queues the sync record. It
        /// returns the row's code.
        /// </summary>
        public SingleResponse<int?> Salvar(EtiquetaDto dto)
        {
            try
            {
                var validResponse = dto.GetValidationResponse();
                validResponse.ThrowWhenFalse();

                if (VerificarExistencia(dto.Codigo, dto.Descricao))
                {
                    Logger?.WriteAlert($"Nome já existe: {dto.Descricao}");
                    // A duplicate name gives a failed response with a message and no exception, so
                    // it is logged only as an alert.
                    return new SingleResponse<int?>(false, string.Format(Consumer.Resources.Services.EtiquetaServiceRes.JaExisteUmaCategoriaComNome, dto.Descricao));
                }

                int? codigoCriado;
                ETIQUETAS entity;
                ETIQUETAS anterior = null;

                // A Codigo of 0 means a new category; any other value must refer to an existing
                // row, or DBKeyNotFoundException is thrown.
                if (dto.Codigo != 0)
                {
                    entity = Options.Unit.Etiqueta.Find(dto.Codigo);

                    if (entity == null)
                        throw new DBKeyNotFoundException(dto.Codigo);

                    // The snapshot must be taken before the mapping below overwrites the entity,
                    // because it is the "before" side of the change record.
                    anterior = CALVONO.Common.DetectorAlteracao.ClonarPropriedadesSimples(entity);
                }
                else
                {
                    // A new category goes after the last one of the DTO's Tipo: for example, if
                    // the last order is 4, the new row gets ORDEM 5.
                    entity = new ETIQUETAS
                    {
                        ORDEM = (short)(Options.Unit.Etiqueta.ObterUltimaOrdem(dto.Tipo) + 1)
                    };
                }

                MapperEtiqueta.Map(dto, entity);

                validResponse = entity.GetValidationResponse();
                validResponse.ThrowWhenFalse();

                // The branch depends on the entity's key after mapping: a row with a nonzero
                // CODIGO is modified, and otherwise it is added and Add's returned key is used.
                if (entity.CODIGO != 0)
                {
                    Options.Unit.Etiqueta.Modify(entity);

                    codigoCriado = entity.CODIGO;
                }
                else
                {
                    codigoCriado = Options.Unit.Etiqueta.Add(entity);
                    // The row is read back so that the queue record is built from the stored row,
                    // including its CODIGOGUID.
                    entity = Options.Unit.Etiqueta.Find(codigoCriado.Value);

                    if (entity == null)
                        throw new DBKeyNotFoundException(codigoCriado.Value);
                }

                if (RegrasSincronizacaoCatalogo.PermitePublicarEtiqueta(entity.TIPO))
                {
                    var filaSincronizacaoService = SrvFactory.CriarFilaSincronizacaoService(Options);

                    // anterior is set only when an existing row was loaded, so it decides between
                    // a change record and an insertion record.
                    if (anterior != null)
                    {
                        validResponse = filaSincronizacaoService.RegistrarAlteracao(
                            codigoCriado.Value,
                            new RegistroAlteracao<ETIQUETAS>(
                                TabelasCatalogoOnline.Categoria,
                                entity.CODIGOGUID,
                                anterior,
                                entity));
                    }
                    else
                    {
                        validResponse = filaSincronizacaoService.RegistrarInclusao(
                            codigoCriado.Value,
                            new RegistroInclusao<ETIQUETAS>(
                                TabelasCatalogoOnline.Categoria,
                                entity.CODIGOGUID,
                                entity));
                    }

                    // The category is already saved at this point, so a queue failure is logged
                    // and the save still returns the code.
                    if (!validResponse.Success)
                        Logger?.WriteResponse(validResponse);
                }

                return new SingleResponse<int?>(codigoCriado);
            }
            catch (ResponseException rEx)
            {
                Logger?.WriteException(rEx);
                return rEx.Response.ToSingleResponse<int?>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<int?>(ex);
            }
        }

        /// <summary>
        /// Soft delete: the row stays in the table with DATADELETE set and a marked description,
        /// and a deletion is queued when the row's TIPO is publishable.
        /// </summary>
        public IExecutionResponse Excluir(int codigo)
        {
            try
            {
                ETIQUETAS entity = Options.Unit.Etiqueta.Find(codigo);

                if (entity == null)
                    throw new DBKeyNotFoundException(codigo);

                // A second delete of the same row is rejected with a rule error rather than
                // re-stamped.
                if (entity.DATADELETE.HasValue)
                    throw new RuleValidationException("Categoria já excluída.");

                // The server's clock is read once, so DATADELETE and the queued deletion carry the
                // same timestamp.
                var dataExclusao = Options.Unit.Db.ObterDataHoraServidor();
                // The prefix marks the row as deleted in its description, and LadoEsquerdo(50) is
                // applied to the prefixed text.
                entity.DESCRICAO = $"* Excluído * {entity.DESCRICAO}".LadoEsquerdo(50);
                entity.DATADELETE = dataExclusao;

                Options.Unit.Etiqueta.Modify(entity);

                if (RegrasSincronizacaoCatalogo.PermitePublicarEtiqueta(entity.TIPO))
                {
                    var validResponse = SrvFactory
                        .CriarFilaSincronizacaoService(Options)
                        .RegistrarExclusao(
                            codigo,
                            new RegistroBase(
                                TabelasCatalogoOnline.Categoria,
                                entity.CODIGOGUID,
                                dataExclusao));

                    if (!validResponse.Success)
                        Logger?.WriteResponse(validResponse);
                }

                return new ExecutionResponse();
            }
            catch (ResponseException rEx)
            {
                Logger?.WriteException(rEx);
                return rEx.Response.ToExecutionResponse();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ExecutionResponse(ex);
            }
        }

        /// <summary>
        /// Finds by key only, so a soft-deleted category is still returned; a missing key is logged
        /// as an error message and returned as a failed response.
        /// </summary>
        public SingleResponse<EtiquetaModel> Selecionar(int codigo)
        {
            try
            {
                ETIQUETAS entity = Options.Unit.Etiqueta.Find(codigo);
        
                if (entity == null)
                    throw new DBKeyNotFoundException(codigo);
        
                return new SingleResponse<EtiquetaModel>(entity.MapToModel());
            }
            catch (DBKeyNotFoundException dbEx)
            {
                Logger?.WriteError(dbEx.Message);
                return new SingleResponse<EtiquetaModel>(dbEx);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<EtiquetaModel>(ex);
            }
        }

        /// <summary>
        /// A null param means any TIPO and no product filter. Soft-deleted rows are always
        /// excluded. With ApenasComProdutos set, a category must have at least one product whose
        /// DESCONTINUADO is Nao.
        /// </summary>
        public ListResponse<EtiquetaModel> Pesquisar(PesquisarParam param)
        {
            try
            {
                var tipo = param?.Tipo;
                var apenasComProdutos = param?.ApenasComProdutos ?? false;
                var config = ConfiguracaoFlyweight.GetProdutoConfig();
                var listaEtiquetas = Options.Unit.Etiqueta
                    .Select(new CALVONO.Common.Data.EF.Patterns.V2.Repositories.EFSelectParam<CALVONO.Consumer.Data.Entities.ETIQUETAS>()
                    {
                        Filter = e => e.DATADELETE == null
                                && (tipo == null || e.TIPO == tipo)
                                && (apenasComProdutos == false || e.PRODUTOS.Any(p => p.DESCONTINUADO == OpcoesSN.Nao)),
                        Order = query => config.OrdenacaoCategorias != default(OpcoesOrdenacaoProduto).GetDescription()
                            ? query.OrderBy(e => e.ORDEM).ThenBy(e => e.DESCRICAO)
                            : query.OrderBy(e => e.DESCRICAO),

                    }, x => x.MapToModel()
                    ).ToList();

                return new ListResponse<EtiquetaModel>(listaEtiquetas);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ListResponse<EtiquetaModel>(ex);
            }
        }

        /// <summary>
        /// True when the category has at least one product that is either not discontinued or still
        /// has a detail without DATADELETE. An unknown code gives false, not an error, and the
        /// category's own DATADELETE is not checked.
        /// </summary>
        public SingleResponse<bool> VerificarProdutoAtivo(int codigo)
        {
            try
            {
                var filterParam = new CALVONO.Common.Data.EF.Patterns.V2.Repositories.EFFilterParam<ETIQUETAS>
                {
                    Filter = e => e.CODIGO == codigo
                              && e.PRODUTOS.Any(p =>
                                   p.DESCONTINUADO == OpcoesSN.Nao ||
                                   p.PRODUTODETALHE.Any(pd => pd.DATADELETE == null))
                };

                return new SingleResponse<bool>(Options.Unit.Etiqueta.Exists(filterParam));
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<bool>(ex);
            }
        }

        /// <summary>
        /// Sets ORDEM on one row only: other categories are not shifted, and the value is not
        /// range-checked. The snapshot taken first becomes the "before" side of the queued change.
        /// </summary>
        public IExecutionResponse AlterarOrdem(int codigo, short ordem)
        {
            try
            {
                var entity = Options.Unit.Etiqueta.Find(codigo);

                if (entity == null)
                    throw new DBKeyNotFoundException(codigo);

                var anterior = CALVONO.Common.DetectorAlteracao.ClonarPropriedadesSimples(entity);

                entity.ORDEM = ordem;

                Options.Unit.Etiqueta.Modify(entity);

                if (RegrasSincronizacaoCatalogo.PermitePublicarEtiqueta(entity.TIPO))
                {
                    var validResponse = SrvFactory
                        .CriarFilaSincronizacaoService(Options)
                        .RegistrarAlteracao(
                            codigo,
                            new RegistroAlteracao<ETIQUETAS>(
                                TabelasCatalogoOnline.Categoria,
                                entity.CODIGOGUID,
                                anterior,
                                entity));

                    if (!validResponse.Success)
                        Logger?.WriteResponse(validResponse);
                }

                return new ExecutionResponse();
            }
            catch (ResponseException rEx)
            {
                Logger?.WriteException(rEx);
                return rEx.Response.ToExecutionResponse();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ExecutionResponse(ex);
            }
        }

        /// <summary>
        /// Lists non-deleted categories whose TIPO equals tipo exactly, always sorted by DESCRICAO
        /// regardless of the ordering setting that Pesquisar uses.
        /// </summary>
        public ListResponse<EtiquetaModel> ListarTodos(string tipo)
        {
            try
            {
                var listaEtiquetas = Options.Unit.Etiqueta
                    .Select(new CALVONO.Common.Data.EF.Patterns.V2.Repositories.EFSelectParam<CALVONO.Consumer.Data.Entities.ETIQUETAS>()
                    {
                        Filter = e => e.DATADELETE == null && e.TIPO == tipo,
                        Order = query => query.OrderBy(e => e.DESCRICAO),
                    }, x => x.MapToModel()
                    ).ToList();

                return new ListResponse<EtiquetaModel>(listaEtiquetas);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ListResponse<EtiquetaModel>(ex);
            }
        }
    }
}
