/*
 * Manages custom product types (PRODUTOPERSONALIZADO): saving with a duplicate-description check,
 * soft deletion that is refused while active sizes point at the type, and lookups by code, by
 * product, or among types with active sizes. Saves and deletes take one timestamp from the
 * database server. They then register an inclusion, change or exclusion with the sync queue
 * service built by SrvFactory; if that registration fails it is logged, but the operation still
 * succeeds. Every public method catches exceptions, logs them and returns them as failed response
 * objects instead of throwing.
 */
using Consumer.Abstractions.Data.V2.Repositories;
using Consumer.CommonObjects;
using Consumer.CommonObjects.Logging;
using Consumer.CommonObjects.Responses;
using Consumer.Common.Db;
using Consumer.ServiceAbstractions.Services.Produtos;
using Consumer.ServiceAbstractions.Services.Geral;
using Consumer.ServiceAbstractions.Services.Geral.FilaSincronizacaoModels;
using Consumer.Utils.Extensions;
using Consumer.Utils.Extensions.Responses;
using Consumer.ServiceAbstractions.Services;
using Consumer.ServiceAbstractions.Services.Produtos.ProdutoPersonalizadoModels;
using Consumer.Utils.Extensions.Logging;
using CALVONO.Common;
using CALVONO.Common.Data.EF.Patterns.V2.Repositories;
using CALVONO.Common.Extensions;
using CALVONO.Consumer.Data.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using Consumer.Services.V20.Produtos.Mappers;
using Consumer.Resources.Services;

namespace Consumer.Services.V20.Produtos
{
    public partial class ProdutoPersonalizadoService : ServiceUnit, IProdutoPersonalizadoService
    {
        #region Métodos Privados

        /// <summary>
        /// Returns true when another non-deleted row has the same description, ignoring case; the
        /// row being edited is left out by its code. Example: saving code 5 as " Camisa " looks for
        /// stored descriptions equal to "camisa" among rows whose CODIGO is not 5, so keeping a
        /// row's own description is not a duplicate. Only the incoming value is trimmed; the stored
        /// value is just lower-cased. Deleted rows are skipped, so a deleted type's description can
        /// be reused.
        /// </summary>
        private bool VerificarDuplicado(ProdutoPersonalizadoDto dto)
        {
            var nome = dto.Descricao?.Trim().ToLower();
            var codigo = dto.Codigo;

            return Options.Unit.ProdutoPersonalizado.Exists(new EFFilterParam<PRODUTOPERSONALIZADO>
            {
                Filter = r => r.CODIGO != codigo && r.DATADELETE == null && r.DESCRICAO.ToLower() == nome
            });
        }

        /// <summary>
        /// Returns the saved code on success. A duplicate description returns a failed response
        /// carrying the formatted resource message and writes nothing.
        /// </summary>
        public SingleResponse<int?> Salvar(ProdutoPersonalizadoDto dto)
        {
            try
            {
                var response = dto.GetValidationResponse();
                response.ThrowWhenFalse();

                if (VerificarDuplicado(dto))
                {
                    return new SingleResponse<int?>(
                        false,
                        string.Format(ProdutoPersonalizadoServiceRes.JaExisteCadastroComDescricao, dto.Descricao)
                    );
                }

                int? codigoProdutoPersonalizado;
                PRODUTOPERSONALIZADO item;
                PRODUTOPERSONALIZADO? itemAntes = null;
                // One server timestamp is shared by DATAINSERT or DATAUPDATE and the sync queue
                // entry, so all of them carry the same time.
                var dataServidor = Options.Unit.Db.ObterDataHoraServidor();

                // A dto.Codigo of 0 means a new record. Any other value must match a stored row,
                // or DBKeyNotFoundException is raised.
                if (dto.Codigo != 0)
                {
                    item = Options.Unit.ProdutoPersonalizado.Find(dto.Codigo);

                    if (item is null)
                        throw new DBKeyNotFoundException(dto.Codigo);

                    // Salva cópia dos dados ANTES da modificação
                    itemAntes = item.ClonarPropriedadesSimples();

                    item.DATAUPDATE = dataServidor;
                }
                else
                {
                    item = new PRODUTOPERSONALIZADO
                    {
                        DATAINSERT = dataServidor
                    };
                }

                // The clone above must be taken before this call, because Map copies the dto
                // fields onto item and would overwrite the before-state needed for the change
                // record.
                MapperProdutoPersonalizado.Map(dto, item);

                // Validation runs twice: first on the incoming dto, then on the mapped entity
                // after its dates and fields are set.
                response = item.GetValidationResponse();

                response.ThrowWhenFalse();

                // Insert or update is decided again from the entity's CODIGO after mapping, not
                // from dto.Codigo.
                if (item.CODIGO != 0)
                {
                    Options.Unit.ProdutoPersonalizado.Modify(item);
                    codigoProdutoPersonalizado = item.CODIGO;
                }
                else
                {
                    codigoProdutoPersonalizado = Options.Unit.ProdutoPersonalizado.Add(item);
                    // Re-reading the row after Add gives the queue registration the stored record,
                    // including its CODIGOGUID, rather than the in-memory object.
                    item = Options.Unit.ProdutoPersonalizado.Find(codigoProdutoPersonalizado.Value);

                    if (item is null)
                        throw new DBKeyNotFoundException(codigoProdutoPersonalizado.Value);
                }

                // Registrar na fila de sincronização
                var srvFilaSinc = SrvFactory.CriarFilaSincronizacaoService(Options);

                // itemAntes is set only on the update path, so it is what separates a change from
                // an insertion here.
                if (itemAntes != null)
                {
                    // Registrar alteração com dados antes e depois
                    response = srvFilaSinc.RegistrarAlteracao(
                        codigoProdutoPersonalizado.Value,
                        new RegistroAlteracao<PRODUTOPERSONALIZADO>(
                            TabelasCatalogoOnline.ProdutoPersonalizado,
                            item.CODIGOGUID,
                            itemAntes,
                            item,
                            dataServidor
                        )
                    );
                }
                else
                {
                    // Registrar inclusão (sem dados antes)
                    response = srvFilaSinc.RegistrarInclusao(
                        codigoProdutoPersonalizado.Value,
                        new RegistroInclusao<PRODUTOPERSONALIZADO>(
                            TabelasCatalogoOnline.ProdutoPersonalizado,
                            item.CODIGOGUID,
                            item,
                            dataServidor
                        )
                    );
                }

                // By this point the record is already written. A queue failure is only logged, and
                // the caller still receives the code.
                if (!response.Success)
                {
                    Logger?.WriteResponse(response);
                }

                return new SingleResponse<int?>(codigoProdutoPersonalizado);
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
        /// Active sizes are PRODUTOTAMANHO rows linked to the type whose DATADELETE is null.
        /// Excluir and ContarTamanhosAtivos use this same filter, so they agree on what counts.
        /// </summary>
        private EFFilterParam<PRODUTOTAMANHO> CriarFiltroTamanhosAtivos(int codigoTipo)
        {
            return new EFFilterParam<PRODUTOTAMANHO>
            {
                Filter = r => r.CODIGOPRODUTOPERSONALIZADO == codigoTipo && r.DATADELETE == null
            };
        }

        public IExecutionResponse Excluir(int codigo)
        {
            try
            {
                var item = Options.Unit.ProdutoPersonalizado.Find(codigo);

                if (item is null)
                    throw new DBKeyNotFoundException(codigo);

                var filtroTamanhos = CriarFiltroTamanhosAtivos(codigo);

                // Deletion is refused with a resource message while any active size still refers
                // to the type; nothing is changed in that case.
                if (Options.Unit.ProdutoTamanho.Exists(filtroTamanhos))
                    return new ExecutionResponse(false, ProdutoPersonalizadoServiceRes.ExistemTamanhosVinculados);

                var dataServidor = Options.Unit.Db.ObterDataHoraServidor();

                // The delete is soft: the row stays and DATADELETE is stamped. Its description
                // gets the "* Excluído * " prefix and is passed through LadoEsquerdo(30). The
                // stamped date hides the row from ListarTodos and from the duplicate check.
                item.DESCRICAO = ("* Excluído * " + item.DESCRICAO).LadoEsquerdo(30);
                item.DATADELETE = dataServidor;

                Options.Unit.ProdutoPersonalizado.Modify(item);

                // Registrar exclusão na fila de sincronização
                var srvFilaSinc = SrvFactory.CriarFilaSincronizacaoService(Options);
                // An exclusion entry carries only the table, the GUID and the time, with no record
                // data.
                var response = srvFilaSinc.RegistrarExclusao(
                    codigo,
                    new RegistroBase(
                        TabelasCatalogoOnline.ProdutoPersonalizado,
                        item.CODIGOGUID,
                        dataServidor
                    )
                );

                // As in Salvar, the soft delete stays in place even when the queue registration
                // fails.
                if (!response.Success)
                {
                    Logger?.WriteResponse(response);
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

        #endregion Métodos Privados

        #region Métodos Públicos

        public ListResponse<ProdutoPersonalizadoInfo> ListarTodos()
        {
            try
            {
                // Only non-deleted types are selected, ordered by description. The mapper is
                // passed to Select so each entity comes back as ProdutoPersonalizadoInfo.
                var selectParam = new EFSelectParam<PRODUTOPERSONALIZADO>
                {
                    Filter = r => r.DATADELETE == null,
                    Order = r => r.OrderBy(t => t.DESCRICAO)
                };

                return new ListResponse<ProdutoPersonalizadoInfo>(
                    Options.Unit.ProdutoPersonalizado.Select(selectParam, MapperProdutoPersonalizado.Map)
                );
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ListResponse<ProdutoPersonalizadoInfo>(ex);
            }
        }

        /// <summary>
        /// Busca as informações de um item pelo seu respectivo código
        /// </summary>
        /// <param name="codigo">Código a ser buscado</param>
        /// <returns></returns>
        public SingleResponse<ProdutoPersonalizadoInfo> Selecionar(int codigo)
        {
            try
            {
                var item = Options.Unit.ProdutoPersonalizado.Find(codigo);

                // Unlike ListarTodos, this lookup does not filter on DATADELETE, so a soft-deleted
                // type is still returned by its code.
                if (item is null)
                    throw new DBKeyNotFoundException(codigo);

                return new SingleResponse<ProdutoPersonalizadoInfo>(MapperProdutoPersonalizado.Map(item));
            }
            catch (DBKeyNotFoundException ex)
            {
                // A missing code is logged with its message only, not as a full exception, and
                // returned as a failed response.
                Logger?.WriteError(ex.Message);
                return new SingleResponse<ProdutoPersonalizadoInfo>(ex);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<ProdutoPersonalizadoInfo>(ex);
            }
        }

        /// <summary>
        /// Conta a quantidade de tamanhos ativos para este tipo de produto
        /// </summary>
        /// <param name="codigo">Código do produto personalizado</param>
        public SingleResponse<int> ContarTamanhosAtivos(int codigo)
        {
            try
            {
                var filtroTamanhos = CriarFiltroTamanhosAtivos(codigo);
                // Uses the same active-size filter that blocks Excluir, so any result above zero
                // means deletion of this type would be refused.
                return new SingleResponse<int>(Options.Unit.ProdutoTamanho.Count(filtroTamanhos));
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<int>(ex);
            }
        }

        public ListResponse<ProdutoPersonalizadoInfo> ListarComTamanhoAtivo(bool somentePersonalizavel)
        {
            try
            {
                // Which types qualify, and how somentePersonalizavel narrows them, is decided
                // inside the repository method. Here each returned entity is only mapped, and an
                // empty result gives an empty list.
                var itens = Options.Unit.ProdutoPersonalizado.ListarComTamanhoAtivo(somentePersonalizavel);

                List<ProdutoPersonalizadoInfo> lista = new();
                foreach (var item in itens)
                {
                    var info = MapperProdutoPersonalizado.Map(item);
                    lista.Add(info);
                }

                var response = new ListResponse<ProdutoPersonalizadoInfo>(lista);

                return response;
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);
                return ex.Response.ToListResponse<ProdutoPersonalizadoInfo>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ListResponse<ProdutoPersonalizadoInfo>(ex);
            }
        }

        public SingleResponse<ProdutoPersonalizadoInfo> SelecionarPorProduto(int codProduto)
        {
            try
            {
                // Buscar o PRODUTODETALHE do produto
                var param = new EFSelectParam<PRODUTODETALHE>
                {
                    Filter = r => r.CODIGOPRODUTO == codProduto
                               && r.DATADELETE == null
                               && r.DATAPAUSADO == null
                               && r.CODIGOPRODUTOTAMANHO != null
                };

                var produtoDetalhe = Options.Unit.ProdutoDetalhe.FindFirst(param);

                if (produtoDetalhe == null)
                    throw new RuleValidationException("Produto não possui tamanhos disponíveis!");

                // Pegar o PRODUTOPERSONALIZADO através do tamanho do produto
                var produtoPersonalizado = produtoDetalhe.PRODUTOTAMANHO?.PRODUTOPERSONALIZADO;

                // Because of the null-conditional chain, a null here covers both a detail without
                // a size and a size without a type.
                if (produtoPersonalizado == null)
                    throw new RuleValidationException("Produto personalizado não encontrado!");

                return new SingleResponse<ProdutoPersonalizadoInfo>(MapperProdutoPersonalizado.Map(produtoPersonalizado));
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);
                return ex.Response.ToSingleResponse<ProdutoPersonalizadoInfo>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<ProdutoPersonalizadoInfo>(ex);
            }
        }

        #endregion Métodos Públicos
    }
}
