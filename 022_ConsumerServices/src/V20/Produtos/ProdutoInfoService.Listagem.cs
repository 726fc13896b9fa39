/*
 * Lists the lookup data a sale screen needs, such as categories (ETIQUETAS), observations,
 * technical-sheet entries, flavours by size and delivery fees. It also selects single products and
 * product details, and checks whether any size is active. Each public method builds an
 * EFSelectParam or EFFilterParam holding a filter expression and often an order, passes it to a
 * repository on Options.Unit, and maps each returned entity into a view model through MapperInfo,
 * MapperProduto or inline. It then wraps the result in a ListResponse or SingleResponse. Every
 * method converts a ResponseException into its response and wraps any other exception, so callers
 * get a failed response rather than an exception.
 */
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services.Produtos;
using Consumer.ServiceAbstractions.Services.Produtos.ProdutoInfoModels;
using Consumer.Utils.Extensions.Logging;
using Consumer.Utils.Extensions.Responses;
using CALVONO.Common;
using CALVONO.Common.Data.EF.Patterns.V2.Repositories;
using CALVONO.Common.Extensions;
using CALVONO.Consumer.Data.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using Consumer.Abstractions.Data.V2.Repositories;
using Consumer.CommonObjects;
using CALVONO.Consumer.Data.Context;

namespace Consumer.Services.V20.Produtos
{
    public partial class ProdutoInfoService
    {
        #region ..: Etiquetas :..

        /// <summary>
        /// Chooses the category sort from the product configuration. When OrdenacaoCategorias
        /// equals the description text of OpcoesOrdenacaoProduto.DESCRICAO, categories sort by
        /// DESCRICAO alone. Any other value, including an empty or unknown one, sorts by ORDEM and
        /// breaks ties by DESCRICAO. GetProdutoConfig is called on each call, so the order follows
        /// whatever the configuration holds at that moment.
        /// </summary>
        private Func<IQueryable<ETIQUETAS>, IOrderedQueryable<ETIQUETAS>> CreateOrderCategoriaInternal()
        {
            Func<IQueryable<ETIQUETAS>, IOrderedQueryable<ETIQUETAS>> ordenacao;

            if (ConfiguracaoFlyweight.GetProdutoConfig().OrdenacaoCategorias == OpcoesOrdenacaoProduto.DESCRICAO.GetDescription())
            {
                ordenacao = r => r.OrderBy(s => s.DESCRICAO);
            }
            else
            {
                ordenacao = r => r.OrderBy(s => s.ORDEM).ThenBy(s => s.DESCRICAO);
            }

            return ordenacao;
        }

        /// <inheritdoc/>
        public ListResponse<ItemExibicaoInt32> ListarCategoria()
        {
            try
            {
                var lista = new List<ItemExibicaoInt32>();
                ItemExibicaoInt32 item;

                // This overload lists every category not soft-deleted (DATADELETE null), always by
                // DESCRICAO. It ignores the OrdenacaoCategorias setting and the type, product and
                // platform checks of the overload below. An empty table gives a successful empty
                // list.
                var filtros = new EFSelectParam<CALVONO.Consumer.Data.Entities.ETIQUETAS>();
                
                filtros.Order = r => r.OrderBy(p => p.DESCRICAO);
                filtros.Filter = r => r.DATADELETE == null;

                // Select returns the entities in the Order set above, and the loop maps them one
                // by one without reordering, so the response keeps that sort.
                var itens = Options.Unit.Etiqueta.Select(filtros);

                foreach (var produto in itens)
                {
                    item = MapperInfo.MapExibicao(produto);
                    lista.Add(item);
                }
                
                return new ListResponse<ItemExibicaoInt32>(lista);
            }
            catch (ResponseException ex)
            {
                // The ResponseException already carries a response, which is logged and converted
                // to a list response of this element type. Logger may be null, in which case
                // nothing is logged but the response is still returned.
                Logger?.WriteResponse(ex.Response);
                return ex.Response.ToListResponse<ItemExibicaoInt32>();
            }
            catch (Exception ex)
            {
                // Any other failure, including one thrown by the repository or the mapper, becomes
                // a ListResponse built from the exception instead of propagating to the caller.
                Logger?.WriteException(ex);
                return new ListResponse<ItemExibicaoInt32>(ex);
            }
        }

        /// <inheritdoc/>
        public ListResponse<ItemExibicaoInt32> ListarCategoria(string tipo, PlataformaVendaProdutos plataforma)
        {
            try
            {
                ItemExibicaoInt32 item;
                var lista = new List<ItemExibicaoInt32>();

                System.Linq.Expressions.Expression<Func<ETIQUETAS, bool>> filtro = r => r.TIPO == tipo 
                    && r.DATADELETE == null
                    && r.PRODUTOS.Any(s => s.DESCONTINUADO == OpcoesSN.Nao)
                    && r.PRODUTOS.Any(s => s.PRODUTODETALHE.Any(t => t.DATAPAUSADO == null && t.DATADELETE == null && 
                    (plataforma == PlataformaVendaProdutos.Todos ||
                    (plataforma == PlataformaVendaProdutos.Desktop && t.DESKTOP) ||
                    (plataforma == PlataformaVendaProdutos.MobileComanda && t.COMANDAMOBILE) ||
                    (plataforma == PlataformaVendaProdutos.CardapioDigital && t.CARDAPIODIGITAL) ||
                    (plataforma == PlataformaVendaProdutos.MeldaNia && t.MELDANIA))));

                var filtros = new EFSelectParam<ETIQUETAS>();
                filtros.Filter = filtro;
                // Unlike the overload above, this one uses the configured category order from
                // CreateOrderCategoriaInternal.
                filtros.Order = CreateOrderCategoriaInternal();

                var itens = Options.Unit.Etiqueta.Select(filtros);

                foreach (var produto in itens)
                {
                    item = MapperInfo.MapExibicao(produto);
                    lista.Add(item);
                }

                return new ListResponse<ItemExibicaoInt32>(lista);
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);
                return ex.Response.ToListResponse<ItemExibicaoInt32>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ListResponse<ItemExibicaoInt32>(ex);
            }
        }

        /// <inheritdoc/>
        public ListResponse<ItemExibicaoInt32> ListarObservacao(PesquisaObservacaoParam param)
        {
            try
            {
                ItemExibicaoInt32 item;
                var lista = new List<ItemExibicaoInt32>();

                var filtros = new EFSelectParam<OBSERVACOES>();
                filtros.Order = r => r.OrderBy(p => p.DESCRICAO);
                // Only observations whose CODIGO appears in param.CodigosSelecionados are
                // returned, sorted by DESCRICAO. An empty list of codes matches nothing and gives
                // a successful empty list.
                filtros.Filter = r => param.CodigosSelecionados.Contains(r.CODIGO);

                var itens = Options.Unit.Observacao.Select(filtros);

                foreach (var observacao in itens)
                {
                    item = MapperInfo.MapExibicao(observacao);
                    lista.Add(item);
                }

                return new ListResponse<ItemExibicaoInt32>(lista);
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);
                return ex.Response.ToListResponse<ItemExibicaoInt32>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ListResponse<ItemExibicaoInt32>(ex);
            }
        }

        /// <inheritdoc/>
        public ListResponse<ItemExibicaoInt32> ListarObservacao(int codCategoria)
        {
            try
            {
                ItemExibicaoInt32 item;
                var lista = new List<ItemExibicaoInt32>();

                var filtros = new EFSelectParam<OBSERVACOES>();
                filtros.Order = r => r.OrderBy(p => p.DESCRICAO);
                // The filter runs on observation rows, so an observation linked to this category
                // through the ETIQUETAS navigation is returned once, even when it also belongs to
                // other categories.
                filtros.Filter = r => r.ETIQUETAS.Any(s => s.CODIGO == codCategoria);

                var itens = Options.Unit.Observacao.Select(filtros);

                foreach (var observacao in itens)
                {
                    item = MapperInfo.MapExibicao(observacao);
                    lista.Add(item);
                }

                return new ListResponse<ItemExibicaoInt32>(lista);
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);
                return ex.Response.ToListResponse<ItemExibicaoInt32>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ListResponse<ItemExibicaoInt32>(ex);
            }
        }

        /// <inheritdoc/>
        public ListResponse<ItemExibicaoInt32> ListarObservacaoProduto(int codProdutoDetalhe)
        {
            try
            {
                ItemExibicaoInt32 item;
                var lista = new List<ItemExibicaoInt32>();

                // Resolves the detail's category through the repository first, then filters
                // observations by that category exactly as ListarObservacao(int) does.
                var codcategoria = Options.Unit.ProdutoDetalhe.SelecionarCategoria(codProdutoDetalhe);

                var filtros = new EFSelectParam<OBSERVACOES>();
                filtros.Order = r => r.OrderBy(p => p.DESCRICAO);
                filtros.Filter = r => r.ETIQUETAS.Any(s => s.CODIGO == codcategoria);

                var itens = Options.Unit.Observacao.Select(filtros);

                foreach (var observacao in itens)
                {
                    item = MapperInfo.MapExibicao(observacao);
                    lista.Add(item);
                }

                return new ListResponse<ItemExibicaoInt32>(lista);
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);
                return ex.Response.ToListResponse<ItemExibicaoInt32>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ListResponse<ItemExibicaoInt32>(ex);
            }
        }

        /// <inheritdoc/>
        public ListResponse<ItemExibicaoInt32> ListarObservacaoCategorias(int[] codCategoriaLista)
        {
            try
            {
                ItemExibicaoInt32 item;
                var lista = new List<ItemExibicaoInt32>();

                // Duplicates are dropped before the codes enter the query, so {3, 3, 7} filters
                // with {3, 7}. A null array makes Distinct throw ArgumentNullException, which the
                // general catch turns into a failed response. An empty array matches no
                // observation.
                var codigos = codCategoriaLista.Distinct().ToArray();

                var filtros = new EFSelectParam<OBSERVACOES>();
                filtros.Order = r => r.OrderBy(p => p.DESCRICAO);
                // Any is evaluated per observation, so one linked to several of the listed
                // categories still appears only once.
                filtros.Filter = r => r.ETIQUETAS.Any(s => codigos.Contains(s.CODIGO));

                var itens = Options.Unit.Observacao.Select(filtros);

                foreach (var observacao in itens)
                {
                    item = MapperInfo.MapExibicao(observacao);
                    lista.Add(item);
                }

                return new ListResponse<ItemExibicaoInt32>(lista);
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);
                return ex.Response.ToListResponse<ItemExibicaoInt32>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ListResponse<ItemExibicaoInt32>(ex);
            }
        }

        #endregion

        #region ..: Produtos :..

        /// <inheritdoc/>
        public ListResponse<ItemExibicaoInt32> ListarFichaTecnica(int codProdutoDetalhe)
        {
            try
            {
                ItemExibicaoInt32 item;
                var lista = new List<ItemExibicaoInt32>();

                // No filter or order is applied here. The entries are mapped in the order
                // ListarProdutoDetalhe returns them.
                var produtosDetalhe = Options.Unit.ProdutoFicha.ListarProdutoDetalhe(codProdutoDetalhe);

                foreach (var produto in produtosDetalhe)
                {
                    item = MapperInfo.MapExibicao(produto);
                    lista.Add(item);
                }

                return new ListResponse<ItemExibicaoInt32>(lista);
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);
                return ex.Response.ToListResponse<ItemExibicaoInt32>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ListResponse<ItemExibicaoInt32>(ex);
            }
        }

        /// <inheritdoc/>
        public ListResponse<ProdutoDetalheVendaViewModel> ListarSabor(int codProdutoPersonalizado, int codTamanho,
                                                                        PlataformaVendaProdutos plataforma)
        {
            try
            {
                var lista = new List<ProdutoDetalheVendaViewModel>();

                var opcoes = new EFSelectParam<CALVONO.Consumer.Data.Entities.PRODUTODETALHE>();
                // A detail qualifies as a flavour when its size belongs to the given personalized
                // product and has the given size code. The detail must be neither paused nor
                // deleted, its size must not be deleted, and its product must not be discontinued
                // (DESCONTINUADO "N").
                opcoes.Filter = r => r.PRODUTOTAMANHO.CODIGOPRODUTOPERSONALIZADO == codProdutoPersonalizado
                                     && r.PRODUTOTAMANHO.CODIGO == codTamanho
                                     && r.DATAPAUSADO == null && r.DATADELETE == null && r.PRODUTOTAMANHO.DATADELETE == null
                                     && r.PRODUTOS.DESCONTINUADO == "N";

                switch (plataforma)
                {
                    case PlataformaVendaProdutos.Desktop:
                        opcoes.Filter = opcoes.Filter.And(r => r.DESKTOP);
                        break;

                    case PlataformaVendaProdutos.MobileComanda:
                        opcoes.Filter = opcoes.Filter.And(r => r.COMANDAMOBILE);
                        break;

                    case PlataformaVendaProdutos.CardapioDigital:
                        opcoes.Filter = opcoes.Filter.And(r => r.CARDAPIODIGITAL);
                        break;

                    case PlataformaVendaProdutos.MeldaNia:
                        opcoes.Filter = opcoes.Filter.And(r => r.MELDANIA);
                        break;
                }

                // Sorted by product name only; details whose products share a name keep whatever
                // order the database returns.
                opcoes.Order = r => r.OrderBy(p => p.PRODUTOS.NOME);

                var ordenacao = Options.Unit.ProdutoDetalhe.Select(opcoes);

                foreach (var o in ordenacao)
                {
                    // The view model is filled inline rather than through
                    // MapperInfo.MapDetalheVenda, so only these six fields are set. Nome comes
                    // from the product and NomeExtendido from the detail.
                    var detalhe = new ProdutoDetalheVendaViewModel
                    {
                        Codigo = o.CODIGO,
                        Nome = o.PRODUTOS.NOME,
                        NomeExtendido = o.NomeExtendido,
                        CodigoCategoria = o.PRODUTOS.CODIGOETIQUETA,
                        CodigoProduto = o.PRODUTOS.CODIGO,
                        CodigoPersonalizado = o.PRODUTOS.CODIGOPERSONALIZADO
                    };

                    lista.Add(detalhe);
                }

                return new ListResponse<ProdutoDetalheVendaViewModel>(lista);
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);
                return ex.Response.ToListResponse<ProdutoDetalheVendaViewModel>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ListResponse<ProdutoDetalheVendaViewModel>(ex);
            }
        }

        /// <inheritdoc/>
        public ListResponse<TaxaEntregaModel> ListarTaxaEntrega()
        {
            try
            {
                TaxaEntregaModel model;

                var lista = new List<TaxaEntregaModel>();

                // DateTime.Now is read once and captured by the filter, so every fee is compared
                // with the same local-time instant.
                var dataAtual = DateTime.Now;

                var opcoes = new EFSelectParam<TAXAENTREGA>();
                // A fee is listed when it is not discontinued ("S") and no pause window is open:
                // both bounds null, both already past, or both still ahead. With now at 12:00, a
                // pause from 10:00 to 14:00 hides the fee and one that ended at 11:00 keeps it. A
                // fee with only a start or only an end set matches none of the three cases and is
                // left out.
                opcoes.Filter = r => r.DESCONTINUADO != "S"
                                     && (r.PAUSATEMPORARIAINICIO == null && r.PAUSATEMPORARIAFIM == null 
                                         || r.PAUSATEMPORARIAINICIO < dataAtual && r.PAUSATEMPORARIAFIM < dataAtual
                                         || r.PAUSATEMPORARIAINICIO > dataAtual && r.PAUSATEMPORARIAFIM > dataAtual);

                opcoes.Order = r => r.OrderBy(s => s.DESCRICAO);

                var taxaEntregas = Options.Unit.TaxaEntrega.Select(opcoes);
                foreach (var taxaEntrega in taxaEntregas)
                {
                    model = MapperInfo.MapExibicao(taxaEntrega);
                    lista.Add(model);
                }

                return new ListResponse<TaxaEntregaModel>(lista);
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);
                return ex.Response.ToListResponse<TaxaEntregaModel>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ListResponse<TaxaEntregaModel>(ex);
            }
        }

        #region ..: ProdutoVenda :..

        /// <inheritdoc/>
        public SingleResponse<ProdutoVendaViewModel> Selecionar(int codProduto)
        {
            try
            {
                // Find looks the product up by key. A missing product raises KeyNotFoundException
                // with the code as its message, and the general catch turns it into a failed
                // response rather than an empty one.
                var produto = Options.Unit.Produto.Find(codProduto);
                if (produto == null)
                {
                    throw new System.Collections.Generic.KeyNotFoundException(codProduto.ToString());
                }

                // The mapper gets true here, where ListarProduto passes the
                // PermiteEstoqueNegativoProdutos setting. PossuiWizard then costs one more
                // repository call for this product.
                var model = MapperProduto.MapToProdutoVendaViewModel(produto, true);
                model.PossuiWizard = Options.Unit.ProdutoDetalheWizard.VerificarPerguntasAtivasProduto(model.Codigo);
                
                return new SingleResponse<ProdutoVendaViewModel>(model);
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);
                return ex.Response.ToSingleResponse<ProdutoVendaViewModel>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<ProdutoVendaViewModel>(ex);
            }
        }

        /// <inheritdoc/>
        public SingleResponse<ProdutoDetalheVendaViewModel> SelecionarDetalhe(int codProdutoDetalhe)
        {
            try
            {
                var filter = new EFFilterParam<PRODUTODETALHE>();
                filter.Filter = r => r.CODIGO == codProdutoDetalhe;

                // Only CODIGO is tested, so a deleted or paused detail is still returned. A
                // missing one throws KeyNotFoundException, which becomes a failed response.
                var produtoDetalhe = Options.Unit.ProdutoDetalhe.FindFirst(filter);
                if (produtoDetalhe == null)
                {
                    throw new System.Collections.Generic.KeyNotFoundException(codProdutoDetalhe.ToString());
                }

                var model = MapperInfo.MapDetalheVenda(produtoDetalhe);
                return new SingleResponse<ProdutoDetalheVendaViewModel>(model);
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);
                return ex.Response.ToSingleResponse<ProdutoDetalheVendaViewModel>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<ProdutoDetalheVendaViewModel>(ex);
            }
        }

        /// <inheritdoc/>
        public SingleResponse<ProdutoDetalheVendaViewModel> SelecionarDetalhe(int codProduto, int codTamanho)
        {
            try
            {
                var filter = new EFFilterParam<PRODUTODETALHE>();
                // Unlike the single-code overload, this one skips details with DATADELETE set, but
                // paused details are still found. The not-found message joins both codes, e.g. "12
                // - 3".
                filter.Filter = r => r.CODIGOPRODUTO == codProduto && r.CODIGOPRODUTOTAMANHO == codTamanho && r.DATADELETE == null;

                var produtoDetalhe = Options.Unit.ProdutoDetalhe.FindFirst(filter);
                if (produtoDetalhe == null)
                {
                    throw new System.Collections.Generic.KeyNotFoundException($"{codProduto} - {codTamanho}");
                }

                var model = MapperInfo.MapDetalheVenda(produtoDetalhe);
                return new SingleResponse<ProdutoDetalheVendaViewModel>(model);
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);
                return ex.Response.ToSingleResponse<ProdutoDetalheVendaViewModel>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<ProdutoDetalheVendaViewModel>(ex);
            }
        }

        /// <inheritdoc/>
        public ListResponse<ProdutoDetalheVendaViewModel> ListarComplementos(int codProdutoDetalhe)
        {
            try
            {
                ProdutoDetalheVendaViewModel model;
                var lista = new List<ProdutoDetalheVendaViewModel>();

                // Choosing the complements is left to the repository. Each result is mapped with
                // MapDetalheVenda, the same mapping SelecionarDetalhe uses.
                var pdtoDetalhes = Options.Unit.ProdutoDetalhe.ListarComplementos(codProdutoDetalhe);

                foreach (var item in pdtoDetalhes)
                {
                    model = MapperInfo.MapDetalheVenda(item);
                    lista.Add(model);
                }

                return new ListResponse<ProdutoDetalheVendaViewModel>(lista);
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);
                return ex.Response.ToListResponse<ProdutoDetalheVendaViewModel>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ListResponse<ProdutoDetalheVendaViewModel>(ex);
            }
        }

        #endregion

        #endregion

        #region ..: Tamanho :..

        /// <inheritdoc/>
        public SingleResponse<bool> VerificarTamanhosAtivos()
        {
            try
            {
                var filtros = new EFSelectParam<CALVONO.Consumer.Data.Entities.PRODUTOTAMANHO>();
                filtros.Filter = r => r.DATADELETE == null;

                // Exists answers whether any size is not soft-deleted, without loading the rows.
                // An empty table gives false.
                var existeCadastrado = Options.Unit.ProdutoTamanho.Exists(filtros);
                return new SingleResponse<bool>(existeCadastrado);
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);
                return ex.Response.ToSingleResponse<bool>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<bool>(ex);
            }
        }

        #endregion
    }
}
