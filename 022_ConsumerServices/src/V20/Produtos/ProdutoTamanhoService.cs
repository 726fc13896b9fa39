/*
 * Application service for product sizes (PRODUTOTAMANHO), each tied to a personalized product type
 * by CODIGOPRODUTOPERSONALIZADO. Save and delete work through the repositories on Options.Unit and
 * use the server clock for every timestamp. After the row is stored, they queue an online-catalog
 * sync entry through the service from SrvFactory. The queries here ignore soft-deleted rows
 * (DATADELETE set), except ObterSizeSync by code. Every public method catches its exceptions and
 * returns a response object instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CALVONO.Common.Data.EF.Patterns.V2.Repositories;
using CALVONO.Consumer.Data.Context;
using CALVONO.Consumer.Data.Entities;
using CALVONO.Common;
using CALVONO.Common.Extensions;
using Consumer.ServiceAbstractions.Services.Produtos.ProdutoTamanhoModels;
using Consumer.CommonObjects;
using Consumer.CommonObjects.Responses;
using Consumer.Common.Db;
using Consumer.ServiceAbstractions.Services.Produtos;
using Consumer.Services.V20.Produtos.Mappers;
using Consumer.Utils.Extensions.Logging;
using Consumer.Utils.Extensions.Responses;
using Consumer.ServiceAbstractions.Services.Geral.FilaSincronizacaoModels;
using Newtonsoft.Json;

namespace Consumer.Services.V20.Produtos
{
    public class ProdutoTamanhoService : ServiceUnit, IProdutoTamanhoService
    {
        /// <summary>
        /// Verifica se já existe outro tamanho com a mesma descrição ou sigla (case-insensitive).
        /// Exclui o próprio registro quando está em edição (Codigo diferente de 0).
        /// </summary>
        private bool VerificarDuplicado(ProdutoTamanhoDto dto)
        {
            // Both values are trimmed and lower-cased so that " GRANDE " and "grande" match the
            // lower-cased column values in the filter below.
            var nome = dto.Descricao?.Trim().ToLower();
            var sigla = dto.Sigla?.Trim().ToLower();
            var codigo = dto.Codigo;
            var codigoTipo = dto.CodigoProdutoPersonalizado;

            // A size counts as a duplicate when it is not deleted, belongs to the same
            // personalized type and matches either the description or the sigla. The key of the
            // record being edited is left out, so that saving size 5 unchanged does not count size
            // 5 as its own duplicate.
            EFFilterParam<PRODUTOTAMANHO> param = new()
            {
                Filter = r => r.CODIGO != codigo
                           && r.DATADELETE == null
                           && r.CODIGOPRODUTOPERSONALIZADO == codigoTipo
                           && (r.DESCRICAO.ToLower() == nome || r.SIGLA.ToLower() == sigla)
            };

            return Options.Unit.ProdutoTamanho.Exists(param);
        }

        public SingleResponse<int?> Salvar(ProdutoTamanhoDto dto)
        {
            try
            {
                // Checks the incoming DTO first; ThrowWhenFalse turns a failed check into a
                // ResponseException, which the first catch converts into the returned response.
                var validacao = dto.GetValidationResponse();
                validacao.ThrowWhenFalse();

                // A duplicate is a normal failed response with the formatted message, not an
                // exception, so nothing is logged.
                if (VerificarDuplicado(dto))
                {
                    return new SingleResponse<int?>(false,
                        string.Format(Resources.Services.ProdutoTamanhoServiceRes.JaExisteCadastroComDescricaoOuSigla,
                                      dto.Descricao, dto.Sigla));
                }

                int? codigoTamanho;
                PRODUTOTAMANHO? objAntigo = null;

                PRODUTOTAMANHO? entity = null;
                // One server timestamp is used for DATAINSERT or DATAUPDATE and for the sync
                // record, so both carry the same time.
                DateTime now = Options.Unit.Db.ObterDataHoraServidor();

                // A nonzero Codigo means edit: the stored row must exist, and a simple-property
                // snapshot of it is kept as the "before" state for the sync change record.
                if (dto.Codigo != 0)
                {
                    entity = Options.Unit.ProdutoTamanho.Find(dto.Codigo);

                    if (entity is null)
                        throw new DBKeyNotFoundException(dto.Codigo);

                    objAntigo = entity.ClonarPropriedadesSimples();
                    entity.DATAUPDATE = now;
                }
                else
                {
                    entity = new();
                    entity.DATAINSERT = now;
                }

                // The entity is checked again after mapping, because the DTO check does not cover
                // the mapped values.
                MapperProdutoTamanho.Map(dto, entity);
                validacao = entity.GetValidationResponse();
                validacao.ThrowWhenFalse();

                // The branch depends on the entity's key after mapping. On insert, Add returns the
                // new key, and the row is read back by that key so that the sync record below is
                // built from the stored row.
                if (entity.CODIGO != 0)
                {
                    Options.Unit.ProdutoTamanho.Modify(entity);
                    codigoTamanho = entity.CODIGO;
                }
                else
                {
                    codigoTamanho = Options.Unit.ProdutoTamanho.Add(entity);
                    entity = Options.Unit.ProdutoTamanho.Find(codigoTamanho!.Value);

                    if (entity is null)
                        throw new DBKeyNotFoundException(codigoTamanho!.Value);
                }

                // objAntigo is set only on the edit path, so it decides whether the sync queue
                // gets a change record (old and new values) or an insertion record.
                var srvFilaSincronizacao = SrvFactory.CriarFilaSincronizacaoService(Options);

                if (objAntigo is not null) {
                    validacao = srvFilaSincronizacao.RegistrarAlteracao(codigoTamanho.Value, new RegistroAlteracao<PRODUTOTAMANHO>(TabelasCatalogoOnline.ProdutoTamanho,
                                                                                                                                    entity.CODIGOGUID,
                                                                                                                                    objAntigo,
                                                                                                                                    entity,
                                                                                                                                    now));
                } else {
                    validacao = srvFilaSincronizacao.RegistrarInclusao(codigoTamanho.Value, new RegistroInclusao<PRODUTOTAMANHO>(TabelasCatalogoOnline.ProdutoTamanho,
                                                                                                                                entity.CODIGOGUID,
                                                                                                                                entity,
                                                                                                                                now));
                }

                // A failed sync registration is only logged; the save is still reported as
                // successful with the size's key.
                if (!validacao.Success) Logger?.WriteResponse(validacao);

                return new SingleResponse<int?>(codigoTamanho);
            }
            catch (ResponseException ex)
            {
                Logger?.WriteException(ex);
                return ex.Response.ToSingleResponse<int?>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<int?>(ex);
            }
        }

        /// <summary>
        /// Critério padrão para "existem produtos ativos vinculados ao tamanho":
        /// PRODUTODETALHE não deletado (DATADELETE == null) E não pausado (DATAPAUSADO == null).
        /// </summary>
        private EFFilterParam<PRODUTODETALHE> CriarFiltroProdutosAtivos(int codigoTamanho)
        {
            // Matches details of this size that are neither deleted nor paused. Excluir uses it to
            // block deletion, and ContarProdutosVinculados uses it to count, so both apply the
            // same rule.
            return new EFFilterParam<PRODUTODETALHE>
            {
                Filter = r => r.CODIGOPRODUTOTAMANHO == codigoTamanho
                           && r.DATADELETE == null
                           && r.DATAPAUSADO == null
            };
        }

        /// <summary>
        /// Soft-deletes a size and its remaining product details, discontinues personalizable
        /// products left without sizes, and queues sync deletions.
        /// </summary>
        public IExecutionResponse Excluir(int codigo)
        {
            try
            {
                var tamanho = Options.Unit.ProdutoTamanho.Find(codigo);

                // A missing key throws and ends in the ResponseException or general catch, so it
                // comes back as a failed response.
                if (tamanho is null)
                    throw new DBKeyNotFoundException(codigo);

                var filtro = CriarFiltroProdutosAtivos(codigo);
                // Any active detail stops the deletion with a message; no data is changed and no
                // sync entry is queued.
                if (Options.Unit.ProdutoDetalhe.Exists(filtro))
                    return new ExecutionResponse(false, Resources.Services.ProdutoTamanhoServiceRes.ExistemProdutosAtivosVinculados);

                DateTime now = Options.Unit.Db.ObterDataHoraServidor();

                tamanho.ClonarPropriedadesSimples();

                // Active details were ruled out above, so this query can only return details that
                // are paused but not deleted. TrackEntity is set, and PRODUTOS is included, so the
                // changes made to these details and their products below are tracked by the
                // context; they are not passed to Modify here.
                var param = new EFSelectParam<PRODUTODETALHE>();
                param.SelectOptions.TrackEntity = true;
                param.SelectOptions.Includes.Add(r => r.PRODUTOS);
                param.Filter = r => r.CODIGOPRODUTOTAMANHO == codigo && r.DATADELETE == null;

                var produtosDetalhesTamanho = Options.Unit.ProdutoDetalhe.Select(param).ToList();

                // 1. Marca os ProdutoDetalhe para exclusão lógica
                foreach (var item in produtosDetalhesTamanho)
                {
                    // Every selected detail gets the same server timestamp as the size itself.
                    item.DATADELETE = now;
                }

                // 2. Desativa os Produtos que ficarem sem nenhum detalhe vinculado
                var produtosAfetados = produtosDetalhesTamanho
                    .Select(p => p.PRODUTOS)
                    .Distinct();

                // With tracked loading, each product row is one instance in the context, so
                // Distinct leaves each affected product once even when several of its details were
                // removed.
                foreach (var produto in produtosAfetados)
                {
                    // Só desativa se for personalizável e não tiver mais detalhes ativos
                    if (produto.PERSONALIZAVEL && produto.RetornaProdutosDetalheTamanhos().Count() == 0)
                    {
                        // The product is flagged with OpcoesSN.Sim and its name gets the
                        // 13-character "* Excluído * " prefix, passed through LadoEsquerdo(100).
                        produto.DESCONTINUADO = OpcoesSN.Sim;
                        produto.NOME = ("* Excluído * " + produto.NOME).LadoEsquerdo(100);
                    }
                }

                // The size keeps its row but its description gets the same prefix, passed through
                // LadoEsquerdo(30); for example, "Grande" becomes "* Excluído * Grande", 19
                // characters. The name and prefix change only on delete.
                tamanho.DESCRICAO = ("* Excluído * " + tamanho.DESCRICAO).LadoEsquerdo(30);
                tamanho.DATADELETE = now;
                Options.Unit.ProdutoTamanho.Modify(tamanho);

                var srvFilaSincronizacao = SrvFactory.CriarFilaSincronizacaoService(Options);

                // The size's deletion is queued first, then one deletion per detail soft-deleted
                // above. Each failure is only logged and does not stop the rest or change the
                // result.
                var validacao = srvFilaSincronizacao.RegistrarExclusao(tamanho.CODIGO,
                                            new RegistroBase(TabelasCatalogoOnline.ProdutoTamanho,
                                                             tamanho.CODIGOGUID,
                                                             now));

                if (!validacao.Success) Logger?.WriteResponse(validacao);

                for (int i = 0; i < produtosDetalhesTamanho.Count; i++)
                {
                    validacao = srvFilaSincronizacao.RegistrarExclusao(produtosDetalhesTamanho[i].CODIGO,
                                                    new RegistroBase(TabelasCatalogoOnline.ProdutoDetalhe,
                                                                     produtosDetalhesTamanho[i].CODIGOGUID,
                                                                     now));

                    if (!validacao.Success) Logger?.WriteResponse(validacao);
                }

                return new ExecutionResponse();
            }
            catch (ResponseException ex)
            {
                Logger?.WriteException(ex);
                return ex.Response.ToExecutionResponse();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ExecutionResponse(ex);
            }
        }

        /// <summary>
        /// Lista os tamanhos ativos de um tipo de produto personalizado, ordenados pela descrição.
        /// </summary>
        public ListResponse<ProdutoTamanhoModel> ListarPorTipo(int codigoProdutoPersonalizado)
        {
            try
            {
                // Only non-deleted sizes of the given type, sorted by description; an unknown type
                // gives an empty list, not an error.
                var param = new EFSelectParam<PRODUTOTAMANHO>
                {
                    Filter = r => r.CODIGOPRODUTOPERSONALIZADO == codigoProdutoPersonalizado
                               && r.DATADELETE == null,
                    Order = r => r.OrderBy(t => t.DESCRICAO)
                };

                return new ListResponse<ProdutoTamanhoModel>(Options.Unit.ProdutoTamanho.Select(param, MapperProdutoTamanho.MapToModel));
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ListResponse<ProdutoTamanhoModel>(ex);
            }
        }

        public SingleResponse<ProdutoTamanhoModel> Selecionar(int codigo)
        {
            try
            {
                // Find applies no DATADELETE filter, so a soft-deleted size is still returned with
                // its prefixed description.
                var entity = Options.Unit.ProdutoTamanho.Find(codigo);

                if (entity is null)
                    throw new DBKeyNotFoundException(codigo);

                return new SingleResponse<ProdutoTamanhoModel>(MapperProdutoTamanho.MapToModel(entity));
            }
            catch (DBKeyNotFoundException ex)
            {
                // A missing key is logged as a plain error message rather than with the full
                // exception.
                Logger?.WriteError(ex.Message);
                return new SingleResponse<ProdutoTamanhoModel>(ex);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<ProdutoTamanhoModel>(ex);
            }
        }

        public SingleResponse<int> ContarProdutosVinculados(int codigo)
        {
            try
            {
                // Counts only details that are neither deleted nor paused. A result of 0 means
                // Excluir will not refuse for linked products.
                var filtro = CriarFiltroProdutosAtivos(codigo);
                return new SingleResponse<int>(Options.Unit.ProdutoDetalhe.Count(filtro));
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<int>(ex);
            }
        }

        public ListResponse<ProdutoVinculadoTamanhoModel> ListarProdutosVinculados(int codigoTamanho)
        {
            try
            {
                // Unlike ContarProdutosVinculados, paused details are listed too, so this list can
                // be longer than that count. PRODUTOS is included so that the mapper can read the
                // product of each detail.
                var param = new EFSelectParam<PRODUTODETALHE>
                {
                    Filter = r => r.CODIGOPRODUTOTAMANHO == codigoTamanho
                               && r.DATADELETE == null
                };
                param.SelectOptions.Includes.Add(r => r.PRODUTOS);

                return new ListResponse<ProdutoVinculadoTamanhoModel>(
                    Options.Unit.ProdutoDetalhe.Select(param, MapperProdutoTamanho.MapToVinculadoModel)
                    .ToList());
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ListResponse<ProdutoVinculadoTamanhoModel>(ex);
            }
        }

        public SingleResponse<SizeSyncInfo> ObterSizeSync(int codProdutoTamanho)
        {
            try
            {
                // Filters by key alone, so a soft-deleted size is still found. The personalized
                // type is loaded with it so that MapperSizeSync can use it.
                var param = new EFSelectParam<PRODUTOTAMANHO>()
                {
                    Filter = r => r.CODIGO == codProdutoTamanho
                };

                param.SelectOptions.Includes.Add(r => r.PRODUTOPERSONALIZADO);

                var entity = Options.Unit.ProdutoTamanho.FindFirst(param);

                if (entity is null)
                    throw new DBKeyNotFoundException(codProdutoTamanho);

                return new SingleResponse<SizeSyncInfo>(MapperSizeSync.MapToSizeSyncInfo(entity));
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);
                return ex.Response.ToSingleResponse<SizeSyncInfo>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<SizeSyncInfo>(ex);
            }
        }

        /// <summary>
        /// Builds sync data from a queued message instead of the database row, using only the
        /// fields in the message's change data and resolving the type's GUID.
        /// </summary>
        public SingleResponse<SizeSyncInfo> ObterSizeSync(MensagemInfo mensagem)
        {
            int? codigoTipoTamanho = null;
            try
            {
                // DadosAlteracao is read as a dictionary keyed by PRODUTOTAMANHO column names, so
                // a field left out of the message stays at its default in the result.
                var dados = JsonConvert.DeserializeObject<Dictionary<string, object?>>(mensagem.DadosAlteracao)!;

                var entity = new SizeSyncInfo()
                {
                    Guid = new Guid(mensagem.Guid),
                    Codigo = mensagem.CodigoOrigem,
                };

                // For example, data holding only {"DESCRICAO":"Grande"} sets Nome, leaves Sigla
                // and QtdMaximaPartes unset, and makes the type code come from the stored row.
                if (dados.TryGetValue(nameof(PRODUTOTAMANHO.DESCRICAO), out object? valor)) entity.Nome = valor?.ToString();
                if (dados.TryGetValue(nameof(PRODUTOTAMANHO.SIGLA), out valor)) entity.Sigla = valor?.ToString();
                if (dados.TryGetValue(nameof(PRODUTOTAMANHO.QTDMAXIMAPARTES), out valor)) entity.QtdMaximaPartes = valor?.ToInt16OrNull();

                if (dados.TryGetValue(nameof(PRODUTOTAMANHO.CODIGOPRODUTOPERSONALIZADO), out valor)) codigoTipoTamanho = valor?.ToInt32OrNull();

                // When the message does not carry the type, or carries a value that does not
                // convert, the type is read from the stored size by CodigoOrigem, which must then
                // exist.
                if (codigoTipoTamanho is null)
                {
                    var entityProduto = Options.Unit.ProdutoTamanho.Find(mensagem.CodigoOrigem);

                    if (entityProduto is null)
                        throw new DBKeyNotFoundException(mensagem.CodigoOrigem);

                    codigoTipoTamanho = entityProduto.CODIGOPRODUTOPERSONALIZADO;
                }

                var entityTipo = Options.Unit.ProdutoPersonalizado.Find(codigoTipoTamanho!.Value);

                if (entityTipo is null)
                    throw new DBKeyNotFoundException(codigoTipoTamanho!.Value);

                // A type with no ULTIMOENVIOEM fails with CatalogSyncException, so a size is not
                // sent before its personalized type has been sent.
                if (entityTipo.ULTIMOENVIOEM is null)
                    throw new CatalogSyncException(entityTipo.CODIGO, TabelasCatalogoOnline.ProdutoPersonalizado);

                // Guid.Parse throws FormatException on a malformed CODIGOGUID, which ends in the
                // general catch below.
                entity.TipoTamanhoGuid = System.Guid.Parse(entityTipo.CODIGOGUID);

                return new SingleResponse<SizeSyncInfo>(entity);
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);
                return ex.Response.ToSingleResponse<SizeSyncInfo>();
            }
            catch (DBKeyNotFoundException ex)
            {
                Logger?.WriteError(ex.Message);
                // For a missing key, only the message is logged, and the result is a failed
                // response carrying that message rather than the exception.
                return new SingleResponse<SizeSyncInfo>(false, ex.Message);
            }
            catch (CatalogSyncException ex)
            {
                Logger?.WriteError(ex.Message);
                return new SingleResponse<SizeSyncInfo>(ex);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<SizeSyncInfo>(ex);
            }
        }
    }
}
