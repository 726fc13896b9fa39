/*
 * Searches products for a sale by product code, custom code, EAN-13, scale barcode or name, and
 * lists products by category and sized details by product or personalized product. Search filters
 * are LINQ expressions built in layers. CriarFiltroBaseProdutoVenda sets the sellable-product
 * conditions for a platform, CriarFiltroPrimario adds a code match, CriarFiltroSecundario adds a
 * name match, and PesquisarProdutosIntenal runs one query per pass and appends the results.
 * DecomporCodigoBarras splits a 13- or 14-digit barcode according to the product configuration
 * into CodigoProduto or CodigoEAN. PesquisarProdutoPorCodigoBarras looks a detail up by those same
 * fields of its Info. Public methods return failed responses instead of throwing.
 */
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services.Produtos;
using Consumer.ServiceAbstractions.Services.Produtos.ProdutoInfoModels;
using Consumer.Utils.Extensions.Logging;
using Consumer.Utils.Extensions.Responses;
using CALVONO.Common;
using CALVONO.Consumer.Data.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using Consumer.Abstractions.Data.V2.Repositories;
using Consumer.CommonObjects;
using Consumer.Common.Db;
using Consumer.ServiceAbstractions.Services.Configuracoes.ConfiguracaoModels;
using CALVONO.Common.Extensions;

namespace Consumer.Services.V20.Produtos
{
    public partial class ProdutoInfoService
    {
        #region ..: Consultas internas :..

        private System.Linq.Expressions.Expression<Func<PRODUTODETALHE, bool>> CriarFiltroPlataforma(PlataformaVendaProdutos plataforma)
        {
            System.Linq.Expressions.Expression<Func<PRODUTODETALHE, bool>> filtroPlataformaVenda = r => r.DESKTOP;

            switch (plataforma)
            {
                case PlataformaVendaProdutos.MobileComanda:
                    filtroPlataformaVenda = r => r.COMANDAMOBILE;
                    break;

                case PlataformaVendaProdutos.CardapioDigital:
                    filtroPlataformaVenda = r => r.CARDAPIODIGITAL;
                    break;

                case PlataformaVendaProdutos.MeldaNia:
                    filtroPlataformaVenda = r => r.MELDANIA;
                    break;
                
                case PlataformaVendaProdutos.Totem:
                {
                    filtroPlataformaVenda = r => r.TOTEM;
                    break;
                }
            }

            return filtroPlataformaVenda;
        }

        /// <summary>
        /// Builds the condition a product must meet to be offered for sale. Its category must not
        /// be deleted, the product must not be discontinued, and, when validarTipoProduto is set,
        /// its type must be in the fixed list. It also needs at least one detail that is neither
        /// deleted nor paused and has either no size or a size that is not deleted.
        /// </summary>
        private System.Linq.Expressions.Expression<Func<CALVONO.Consumer.Data.Entities.PRODUTOS, bool>> CriarFiltroBaseProdutoVenda(PlataformaVendaProdutos plataforma, bool validarTipoProduto)
        {
            // The list is int? so Contains can compare against the nullable CODIGOPRODUTOTIPO. A
            // product whose type is null never passes, because the list holds no null.
            var codigoProdutoTipoList = new List<int?>()
            {
                1,
                4,
                5,
            };

            // ETIQUETA DESATIVADA 
            System.Linq.Expressions.Expression<Func<CALVONO.Consumer.Data.Entities.PRODUTOS, bool>> filtroBaseProduto = r => r.ETIQUETAS.DATADELETE == null 
                && r.DESCONTINUADO != "S";

            if (validarTipoProduto)
            {
                filtroBaseProduto = filtroBaseProduto.And(r => codigoProdutoTipoList.Contains(r.CODIGOPRODUTOTIPO));
            }

            switch (plataforma)
            {
                case PlataformaVendaProdutos.Desktop:
                    // PRODUTO DESATIVADO PARA DESKTOP, ETIQUETA DESATIVADA, SEM PCO CADASTRADO
                    filtroBaseProduto = filtroBaseProduto.And(r => r.PRODUTODETALHE.Any(s => s.DESKTOP && s.DATADELETE == null && s.DATAPAUSADO == null &&
                        (s.CODIGOPRODUTOTAMANHO == null || s.PRODUTOTAMANHO.DATADELETE == null)));
                    break;

                case PlataformaVendaProdutos.MobileComanda:
                    filtroBaseProduto = filtroBaseProduto.And(r => r.PRODUTODETALHE.Any(s => s.COMANDAMOBILE && s.DATADELETE == null && s.DATAPAUSADO == null &&
                        (s.CODIGOPRODUTOTAMANHO == null || s.PRODUTOTAMANHO.DATADELETE == null)));
                    break;

                case PlataformaVendaProdutos.CardapioDigital:
                    filtroBaseProduto = filtroBaseProduto.And(r => r.PRODUTODETALHE.Any(s => s.CARDAPIODIGITAL && s.DATADELETE == null && s.DATAPAUSADO == null &&
                        (s.CODIGOPRODUTOTAMANHO == null || s.PRODUTOTAMANHO.DATADELETE == null)));
                    break;

                case PlataformaVendaProdutos.MeldaNia:
                    filtroBaseProduto = filtroBaseProduto.And(r => r.PRODUTODETALHE.Any(s => s.MELDANIA && s.DATADELETE == null && s.DATAPAUSADO == null &&
                        (s.CODIGOPRODUTOTAMANHO == null || s.PRODUTOTAMANHO.DATADELETE == null)));
                    break;
                
                case PlataformaVendaProdutos.Totem:
                {
                    filtroBaseProduto = filtroBaseProduto.And(r => r.PRODUTODETALHE.Any(s => s.TOTEM && s.DATADELETE == null && s.DATAPAUSADO == null &&
                        (s.CODIGOPRODUTOTAMANHO == null || s.PRODUTOTAMANHO.DATADELETE == null)));

                    break;
                }
                default:
                    // PRODUTO DESATIVADO, ETIQUETA DESATIVADA, SEM PCO CADASTRADO
                    filtroBaseProduto = filtroBaseProduto.And(r => r.PRODUTODETALHE.Any(s => s.DATADELETE == null && s.DATAPAUSADO == null &&
                        (s.CODIGOPRODUTOTAMANHO == null || s.PRODUTOTAMANHO.DATADELETE == null)));
                    break;
            }

            return filtroBaseProduto;
        }

        /// <summary>
        /// Produces the code-match filter for the first search pass, or null when the text cannot
        /// be used as a code. PesquisarProdutosIntenal reads null as "skip this pass".
        /// </summary>
        private System.Linq.Expressions.Expression<Func<CALVONO.Consumer.Data.Entities.PRODUTOS, bool>> CriarFiltroPrimario(System.Linq.Expressions.Expression<Func<CALVONO.Consumer.Data.Entities.PRODUTOS, bool>> filtroBase,
            PesquisaProdutoParam param)
        {
            System.Linq.Expressions.Expression<Func<CALVONO.Consumer.Data.Entities.PRODUTOS, bool>> filtroCodigo = null;

            var conteudo = param.Conteudo;

            if (ConfiguracaoFlyweight.GetProdutoConfig().AtivaBuscaPersonalizadaProduto)
            {
                // With custom-code search enabled, the text goes through Helper.Truncate with 15
                // and is compared with CODIGOPERSONALIZADO as text. Any text, numeric or not,
                // builds a filter in this branch.
                string codPersonalizado = CALVONO.Common.Helper.Truncate(conteudo, 15);
                filtroCodigo = r => r.CODIGOPERSONALIZADO == codPersonalizado;
            }
            else // se esse valor for não numérico, o if não entra entra na condição
            {
                int codigoint;
                // Otherwise only text that parses as an int searches by CODIGO. "00123" finds
                // product 123, while "12a" or a value beyond int range leaves filtroCodigo null.
                if (int.TryParse(conteudo, out codigoint))
                {
                    filtroCodigo = r => r.CODIGO == codigoint;
                }
            }

            // possui resultado primário
            System.Linq.Expressions.Expression<Func<CALVONO.Consumer.Data.Entities.PRODUTOS, bool>> resultadoPrimario = null;
            if (filtroCodigo != null)
            {
                // The code test is ANDed onto the base filter, so a product whose code matches is
                // still hidden if it fails the platform, status or type checks.
                resultadoPrimario = filtroBase.And(filtroCodigo);
            }
            
            return resultadoPrimario;
        }

        /// <summary>
        /// Matches a detail by exact barcode text and skips deleted or paused ones. The platform,
        /// the product's status and its category are not part of this filter.
        /// </summary>
        private System.Linq.Expressions.Expression<Func<PRODUTODETALHE, bool>> CriarFiltroProdutoDetalheEAN13(string codigoEAN)
        {
            System.Linq.Expressions.Expression<Func<PRODUTODETALHE, bool>> ean13 = r => r.CODIGOBARRA == codigoEAN
                && r.DATADELETE == null && r.DATAPAUSADO == null;

            return ean13;
        }

        /// <summary>
        /// Name-match filter for the second pass: products whose NOME contains the text, on top of
        /// the base filter. It returns null for null or empty text. The minimum length is enforced
        /// by PesquisarProdutosIntenal, not here.
        /// </summary>
        private System.Linq.Expressions.Expression<Func<CALVONO.Consumer.Data.Entities.PRODUTOS, bool>> CriarFiltroSecundario(System.Linq.Expressions.Expression<Func<CALVONO.Consumer.Data.Entities.PRODUTOS, bool>> filtroBase,
            PesquisaProdutoParam param)
        {
            System.Linq.Expressions.Expression<Func<CALVONO.Consumer.Data.Entities.PRODUTOS, bool>> resultadoSecundario = null;

            var conteudo = param.Conteudo;

            if (!string.IsNullOrEmpty(conteudo))
            {
                resultadoSecundario = filtroBase.And(r => r.NOME.Contains(conteudo));
            }

            return resultadoSecundario;
        }

        private CALVONO.Common.Data.EF.Patterns.V2.Repositories.EFSelectParam<PRODUTODETALHE> CriarFiltroProdutoDetalheTamanhoVenda(
            int codProduto, PlataformaVendaProdutos plataforma)
        {
            var filter = new CALVONO.Common.Data.EF.Patterns.V2.Repositories.EFSelectParam<PRODUTODETALHE>();

            filter.Filter = r => r.CODIGOPRODUTO == codProduto
                                 && r.DATADELETE == null && r.DATAPAUSADO == null
                                 && r.CODIGOPRODUTOTAMANHO != null && r.PRODUTOTAMANHO.DATADELETE == null;

            switch (plataforma)
            {
                case PlataformaVendaProdutos.Desktop:
                    filter.Filter = filter.Filter.And(r => r.DESKTOP);
                    break;

                case PlataformaVendaProdutos.MobileComanda:
                    filter.Filter = filter.Filter.And(r => r.COMANDAMOBILE);
                    break;

                case PlataformaVendaProdutos.CardapioDigital:
                    filter.Filter = filter.Filter.And(r => r.CARDAPIODIGITAL);
                    break;

                case PlataformaVendaProdutos.MeldaNia:
                    filter.Filter = filter.Filter.And(r => r.MELDANIA);
                    break;
            }

            filter.Order = r => r.OrderBy(p => p.PRECOVENDA);

            return filter;
        }

        /// <summary>
        /// Runs up to two passes and concatenates their results, primary before secondary. The
        /// primary pass is always listed. The secondary pass is added only when
        /// ApenasFiltroPrimario is false and the text has at least
        /// MinimoCaracteresPesquisaDescricao characters, so "5" searches by code only while "55"
        /// searches by code and then by name.
        /// </summary>
        private IEnumerable<CALVONO.Consumer.Data.Entities.PRODUTOS> PesquisarProdutosIntenal(PesquisaProdutoParam param)
        {
            var resultados = new List<CALVONO.Consumer.Data.Entities.PRODUTOS>();

            bool haDados;

            var tiposPesquisa = new List<TiposResultadoProdutoVenda>()
            {
                TiposResultadoProdutoVenda.ResultadoPrimario
            };

            // ApenasFiltroPrimario - Não está sendo utilizada regra para retorno apenas do codigo de barra - pesquisa produto do mobile.
            if (!param.ApenasFiltroPrimario)
            {
                if (!string.IsNullOrEmpty(param.Conteudo) && param.Conteudo.Length >= MinimoCaracteresPesquisaDescricao)
                {
                    tiposPesquisa.Add(TiposResultadoProdutoVenda.ResultadoSecundario);
                }
            }

            var filter = new CALVONO.Common.Data.EF.Patterns.V2.Repositories.EFSelectParam<CALVONO.Consumer.Data.Entities.PRODUTOS>();

            foreach (var tipo in tiposPesquisa)
            {
                haDados = false;
                // One EFSelectParam is reused across passes. Its Filter is rebuilt from the base
                // filter at the start of each pass, so the code condition of the first pass never
                // carries into the name pass.
                filter.Filter = CriarFiltroBaseProdutoVenda(param.Plataforma, true);

                if (tipo == TiposResultadoProdutoVenda.ResultadoPrimario)
                {
                    if (!string.IsNullOrEmpty(param.Conteudo))
                    {
                        // Empty text skips the primary pass. Otherwise a null from
                        // CriarFiltroPrimario also leaves haDados false, so no query runs for that
                        // pass.
                        filter.Filter = CriarFiltroPrimario(filter.Filter, param);
                        if (filter.Filter != null)
                        {
                            haDados = true;
                        }
                    }
                }
                else if (tipo == TiposResultadoProdutoVenda.ResultadoSecundario)
                {
                    filter.Filter = CriarFiltroSecundario(filter.Filter, param);

                    if (filter.Filter != null)
                    {
                        haDados = true;
                    }
                }

                if (haDados)
                {
                    var dados = Options.Unit.Produto.Select(filter);

                    // Results are appended without removing repeats, so a product matched by both
                    // code and name appears twice, first from the primary pass.
                    if (dados.Count() > 0)
                    {
                        resultados.AddRange(dados);
                    }
                }
            }

            return resultados;
        }

        #endregion

        #region ..: Métodos Internos :..

        /// <inheritdoc/>
        public SingleResponse<decimal> CalcularQuantidadeItemCodigoBarraInternal(IProdutoDetalheVendaInfo produto, decimal? totalPagarKg)
        {
            try
            {
                // Quantity stays 1 when PorKgOuLt is false, and also when totalPagarKg is null or
                // PrecoVenda is zero or negative. In those last cases the division is never
                // attempted, so a zero price cannot cause a divide-by-zero.
                decimal quantidade = 1;

                // fixar em 1 quando não é por kg
                if (produto.PorKgOuLt == false)
                {
                    return new SingleResponse<decimal>(quantidade);
                }
                
                // calcular qual é a quantidade
                if (totalPagarKg.HasValue && produto.PrecoVenda > 0)
                {
                    // com 3 casas decimais
                    quantidade = Math.Round(totalPagarKg.Value / produto.PrecoVenda, 3, MidpointRounding.AwayFromZero);

                    // validando com 3 casas decimais
                    if ((quantidade * produto.PrecoVenda).TruncarValor() != totalPagarKg)
                    {
                        // com 4 casas decimais
                        quantidade = Math.Round(totalPagarKg.Value / produto.PrecoVenda, 4, MidpointRounding.AwayFromZero);
                    }
                }

                // Example: a total of 10.00 at a price of 30.00 gives 0.333 at three places. If
                // 0.333 × 30.00 after TruncarValor does not equal 10.00, the quantity becomes
                // 0.3333. The three-place result is kept whenever it reproduces the total.
                return new SingleResponse<decimal>(quantidade);
            }
            catch (Exception ex)
            {
                // This method catches only Exception, so every failure, including a
                // ResponseException, is logged and wrapped in the same way.
                Logger?.WriteException(ex);
                return new SingleResponse<decimal>(ex);
            }
        }

        /// <inheritdoc/>
        public SingleResponse<CodigoBarrasInfo> DecomporCodigoBarras(string conteudo)
        {
            try
            {
                // não é codigo de barras
                if (conteudo?.Length != 13 
                    && conteudo?.Length != 14)
                {
                    // A null string, or any length other than 13 or 14, returns an empty response
                    // rather than an error.
                    return new SingleResponse<CodigoBarrasInfo>();
                }

                // modelo inicial
                long codigoEAN13 = 0;

                // codigoAny tem 14, remove o caracter inicial e transforma em long
                if (conteudo.Length == 14)
                {
                    // For 14 characters the first one is dropped and the remaining 13 are parsed.
                    // A parse failure leaves codigoEAN13 at 0.
                    long.TryParse(conteudo.Remove(0, 1), out codigoEAN13);
                }
                // codigoAny tem 13 transforma em long
                else if (conteudo.Length == 13)
                {
                    long.TryParse(conteudo, out codigoEAN13);
                }

                // Content that does not parse leaves zero and gets an empty response. Leading
                // zeros are lost in the long, so the string below is padded back to 13 digits.
                if (codigoEAN13 == 0)
                {
                    return new SingleResponse<CodigoBarrasInfo>();
                }

                // For example, 12345678905 becomes "0012345678905". Every Substring index below
                // relies on this fixed length of 13.
                var codigoAsString = codigoEAN13.ToString("D13");

                CodigoBarrasInfo model = null;

                var configuracao = ConfiguracaoFlyweight.GetProdutoConfig();

                string codigoBarrasString;

                // codigo de barras por kg (balança)
                if (configuracao.AtivarCodigoBarrasKg
                    && codigoAsString.Substring(0,1) == configuracao.CodigoBarrasKgDigito.ToString())
                {
                    // A scale barcode is recognized only when AtivarCodigoBarrasKg is on and the
                    // first digit equals CodigoBarrasKgDigito. The layout is one flag digit, then
                    // CodigoBarrasKgQtdCaracProd product digits, then the amount, and the last
                    // character is never read. With 4 product digits, "2012300012509" gives
                    // product "0123" and amount "0001250".
                    model = new CodigoBarrasInfo();

                    // codigo 
                    codigoBarrasString = codigoAsString.Substring(1, configuracao.CodigoBarrasKgQtdCaracProd);

                    // remove zeros a esquerda, quando não há vínculo com codigo personalizado
                    if (codigoBarrasString.VerificarSomenteNumeros())
                    {
                        // For example, "0123" becomes "123", while a part containing any non-digit
                        // keeps its characters unchanged.
                        codigoBarrasString = codigoBarrasString.ToInt32().ToString();
                    }

                    model.CodigoProduto = codigoBarrasString;

                    // valor total
                    var valor = codigoAsString.Substring(configuracao.CodigoBarrasKgQtdCaracProd + 1,
                        12 - configuracao.CodigoBarrasKgQtdCaracProd - 1);
                    // The amount takes 11 minus CodigoBarrasKgQtdCaracProd characters. A comma is
                    // inserted before its last two digits before ToDecimal parses it, so "0001250"
                    // becomes "00012,50".
                    model.TotalPagarKg = valor.Insert(valor.Length - 2, ",").ToDecimal();
                }
                // codigo ean13 do produto
                else if (configuracao.UtilizarCodigoBarrasEAN13)
                {
                    // Otherwise, with EAN-13 enabled, the padded 13-digit text is returned as
                    // CodigoEAN. With neither option on, model stays null and the response carries
                    // no data.
                    model = new CodigoBarrasInfo { CodigoEAN = codigoAsString };
                }

                return new SingleResponse<CodigoBarrasInfo>(model);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<CodigoBarrasInfo>(ex);
            }
        }

        #endregion

        #region ..: Operacao :..

        /// <inheritdoc/>
        public SingleResponse<ProdutoVendaViewModel> PesquisarProduto(PesquisaProdutoParam param)
        {
            try
            {
                ProdutoVendaViewModel viewModel = null;

                // Only the first product of the combined passes is mapped, so a code match wins
                // over a name match. No match at all gives a successful response with a null
                // model.
                var produtos = PesquisarProdutosIntenal(param);
                if (produtos != null && produtos.Any())
                {
                    viewModel = MapperProduto.MapToProdutoVendaViewModel(produtos.FirstOrDefault(), false);
                    viewModel.PossuiWizard = Options.Unit.ProdutoDetalheWizard.VerificarPerguntasAtivasProduto(viewModel.Codigo);
                }

                return new SingleResponse<ProdutoVendaViewModel>(viewModel);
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
        public ListResponse<ProdutoVendaViewModel> PesquisarProdutos(PesquisaProdutoParam param)
        {
            try
            {
                ProdutoVendaViewModel viewModel;
                var list = new List<ProdutoVendaViewModel>();

                // The codes of products with an active wizard are fetched once and checked per
                // product. This avoids one VerificarPerguntasAtivasProduto call per product, which
                // the single-product search makes.
                var wizardAtivo = Options.Unit.ProdutoDetalheWizard.ObterCodigosComWizardAtivo();

                var produtos = PesquisarProdutosIntenal(param);
                foreach (var produto in produtos)
                {
                    viewModel = MapperProduto.MapToProdutoVendaViewModel(produto, false);
                    viewModel.PossuiWizard = wizardAtivo.Contains(produto.CODIGO);
                    list.Add(viewModel);
                }

                return new ListResponse<ProdutoVendaViewModel>(list);
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);
                return ex.Response.ToListResponse<ProdutoVendaViewModel>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ListResponse<ProdutoVendaViewModel>(ex);
            }
        }

        /// <inheritdoc/>
        public SingleResponse<ProdutoDetalheVendaViewModel> PesquisarProdutoPorCodigoBarras(PesquisaProdutoCodBarrasParam param)
        {
            try
            {
                ProdutoDetalheVendaViewModel viewModel = null;

                // codigo
                if (param.Info.CodigoProduto != null)
                {
                    // The decoded product code runs only the primary pass, matched by CODIGO or
                    // CODIGOPERSONALIZADO according to the configuration. Plataforma is not set
                    // here, so the base filter uses the enum's default value.
                    var param1 = new PesquisaProdutoParam()
                    {
                        Conteudo = param.Info.CodigoProduto.ToString(),
                        ApenasFiltroPrimario = true
                    };

                    var produtos = PesquisarProdutosIntenal(param1);

                    if (produtos != null && produtos.Any())
                    {
                        var produto = produtos.FirstOrDefault();
                        // The first matching product's detail comes from SelecionarPorProduto.
                        // When that returns null, the response carries no model.
                        var produtoDetalheEntitie = Options.Unit.ProdutoDetalhe.SelecionarPorProduto(produto.CODIGO);

                        if (produtoDetalheEntitie != null)
                        {
                            viewModel = MapperProdutoDetalhe.MapToProdutoDetalheVenda(produtoDetalheEntitie);
                        }
                    }
                }
                else if (!string.IsNullOrEmpty(param.Info.CodigoEAN))
                {
                    // CodigoProduto takes precedence: the EAN is matched directly on details only
                    // when no product code is present. With neither set, the response is empty.
                    var filtro = new CALVONO.Common.Data.EF.Patterns.V2.Repositories.EFFilterParam<PRODUTODETALHE>();
                    filtro.Filter = CriarFiltroProdutoDetalheEAN13(param.Info.CodigoEAN);

                    var pdtoDetalheEan13 = Options.Unit.ProdutoDetalhe.FindFirst(filtro);
                    if (pdtoDetalheEan13 != null)
                    {
                        viewModel = MapperProdutoDetalhe.MapToProdutoDetalheVenda(pdtoDetalheEan13);
                    }
                }

                return new SingleResponse<ProdutoDetalheVendaViewModel>(viewModel);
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
        public ListResponse<ProdutoVendaViewModel> ListarProduto(PlataformaVendaProdutos plataforma, 
                                                                 ListagemProdutoParam param)
        {
            try
            {
                var list = new List<ProdutoVendaViewModel>();

                var wizardAtivos = Options.Unit.ProdutoDetalheWizard.ObterCodigosComWizardAtivo();
                var produtoConfig = ConfiguracaoFlyweight.GetProdutoConfig();

                // CriarOpcoes supplies the configured category and product order, and the filter
                // is assigned to it afterwards.
                var filtro = CriarOpcoes();

                // Filtro Base Venda
                filtro.Filter = CriarFiltroBaseProdutoVenda(plataforma, true);

                if (param.CodigoCategoria.HasValue)
                {
                    // A null CodigoCategoria lists products of every category.
                    filtro.Filter = filtro.Filter.And(r => r.CODIGOETIQUETA == param.CodigoCategoria);
                }

                // These Includes ask the repository to load UNIDADECOMERCIALIZACAO1 and ETIQUETAS
                // together with each product.
                filtro.SelectOptions.Includes.Add(r => r.UNIDADECOMERCIALIZACAO1);
                filtro.SelectOptions.Includes.Add(r => r.ETIQUETAS);
                
                // ordenacao
                var produtos = Options.Unit.Produto.Select(filtro);
                
                // mapeamento de resultados
                foreach (var p in produtos)
                {
                    // The same PermiteEstoqueNegativoProdutos value from the configuration is
                    // passed to the mapper for every product.
                    var produtoMap = MapperProduto.MapToProdutoVendaViewModel(p, produtoConfig.PermiteEstoqueNegativoProdutos);
                    produtoMap.PossuiWizard = wizardAtivos.Contains(p.CODIGO);

                    list.Add(produtoMap);
                }
                return new ListResponse<ProdutoVendaViewModel>(list);
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);
                return ex.Response.ToListResponse<ProdutoVendaViewModel>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ListResponse<ProdutoVendaViewModel>(ex);
            }
        }

        /// <inheritdoc/>
        public SingleResponse<bool> VerificarProdutoCadastrado()
        {
            try
            {
                var filter = new CALVONO.Common.Data.EF.Patterns.V2.Repositories.EFFilterParam<PRODUTOS>();
                // Exists checks, without loading rows, for any product whose CODIGOPRODUTOTIPO
                // differs from 6. Only Exception is caught, so a ResponseException is also wrapped
                // rather than converted.
                filter.Filter = r => r.CODIGOPRODUTOTIPO != 6;

                var produtoExistente = Options.Unit.Produto.Exists(filter);
                return new SingleResponse<bool>(produtoExistente);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<bool>(ex);
            }
        }

        #region ..: ProdutoTamanho :..

        /// <inheritdoc/>
        public SingleResponse<ProdutoTamanhoVendaViewModel> SelecionarDetalheTamanhoPorProduto(int codProdutoDetalhe)
        {
            try
            {
                var filter = new CALVONO.Common.Data.EF.Patterns.V2.Repositories.EFFilterParam<PRODUTODETALHE>();
                filter.Filter = r => r.CODIGO == codProdutoDetalhe;

                // Looks the detail up by code with no state check. A missing code throws
                // KeyNotFoundException without a message, which becomes a failed response.
                var produtoDetalheEntitie = Options.Unit.ProdutoDetalhe.FindFirst(filter);
                if (produtoDetalheEntitie == null)
                {
                    throw new System.Collections.Generic.KeyNotFoundException();
                }

                return new SingleResponse<ProdutoTamanhoVendaViewModel>(MapperProdutoDetalhe.MapTamanhoVenda(produtoDetalheEntitie));
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);
                return ex.Response.ToSingleResponse<ProdutoTamanhoVendaViewModel>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<ProdutoTamanhoVendaViewModel>(ex);
            }
        }

        /// <inheritdoc/>
        public ListResponse<ProdutoTamanhoVendaViewModel> ListarDetalheTamanhoPorProduto(int codProduto, PesquisaProdutoTamanhoParam param)
        {
            try
            {
                var filtro = new CALVONO.Common.Data.EF.Patterns.V2.Repositories.EFSelectParam<PRODUTODETALHE>();
                // Keeps the product's sized details that are neither deleted nor paused, on a
                // personalizable product that is not discontinued and whose category and size are
                // not deleted. Details without a size are excluded.
                filtro.Filter = r => r.CODIGOPRODUTO == codProduto && r.CODIGOPRODUTOTAMANHO != null && r.DATADELETE == null && r.DATAPAUSADO == null && 
                                    r.PRODUTOS.PERSONALIZAVEL && r.PRODUTOS.DESCONTINUADO == OpcoesSN.Nao && r.PRODUTOS.ETIQUETAS.DATADELETE == null && r.PRODUTOTAMANHO.DATADELETE == null; 

                // plataforma de venda
                if (param.Plataforma != PlataformaVendaProdutos.Todos)
                {
                    var filtroPlataformaVenda = CriarFiltroPlataforma(param.Plataforma);
                    filtro.Filter = filtro.Filter.And(filtroPlataformaVenda);
                }

                // Cheapest size first.
                filtro.Order = r => r.OrderBy(p => p.PRECOVENDA);

                var produtoDetalheEntities = Options.Unit.ProdutoDetalhe.Select(filtro);

                var produtosVenda = new List<ProdutoTamanhoVendaViewModel>();

                foreach (var item in produtoDetalheEntities)
                {
                    var produtoVenda = MapperProdutoDetalhe.MapTamanhoVenda(item);
                    produtosVenda.Add(produtoVenda);
                }

                return new ListResponse<ProdutoTamanhoVendaViewModel>(produtosVenda);
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);
                return ex.Response.ToListResponse<ProdutoTamanhoVendaViewModel>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ListResponse<ProdutoTamanhoVendaViewModel>(ex);
            }
        }

        /// <inheritdoc/>
        public ListResponse<ProdutoTamanhoVendaViewModel> ListarDetalheTamanhoPorProdutoPersonalizado(int codProdutoPersonalizado, PesquisaProdutoTamanhoParam param)
        {
            try
            {
                var filtro = new CALVONO.Common.Data.EF.Patterns.V2.Repositories.EFSelectParam<PRODUTODETALHE>();
                // Selects details across every product whose size belongs to the personalized
                // product. Unlike ListarDetalheTamanhoPorProduto, it does not test PERSONALIZAVEL
                // or whether the size is deleted.
                filtro.Filter = r => r.DATADELETE == null && r.DATAPAUSADO == null 
                    && r.PRODUTOS.ETIQUETAS.DATADELETE == null && r.PRODUTOS.DESCONTINUADO == OpcoesSN.Nao && r.PRODUTOTAMANHO.CODIGOPRODUTOPERSONALIZADO == codProdutoPersonalizado;

                // codigo do tamanho detalhado
                if (param.CodigoTamanho.HasValue)
                {
                    // With CodigoTamanho set, only that size is kept; null keeps every size of the
                    // personalized product.
                    filtro.Filter = filtro.Filter.And(r => r.CODIGOPRODUTOTAMANHO == param.CodigoTamanho);
                }

                // plataforma de venda
                if (param.Plataforma != PlataformaVendaProdutos.Todos)
                {
                    var filtroPlataformaVenda = CriarFiltroPlataforma(param.Plataforma);
                    filtro.Filter = filtro.Filter.And(filtroPlataformaVenda);
                }

                // Grouped by category description, then by product name.
                filtro.Order = r => r.OrderBy(p => p.PRODUTOS.ETIQUETAS.DESCRICAO).ThenBy(p => p.PRODUTOS.NOME);

                var produtoDetalheEntities = Options.Unit.ProdutoDetalhe.Select(filtro);

                var produtosVenda = new List<ProdutoTamanhoVendaViewModel>();

                foreach (var item in produtoDetalheEntities)
                {
                    var produtoVenda = MapperProdutoDetalhe.MapTamanhoVenda(item);
                    produtosVenda.Add(produtoVenda);
                }

                return new ListResponse<ProdutoTamanhoVendaViewModel>(produtosVenda);
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);
                return ex.Response.ToListResponse<ProdutoTamanhoVendaViewModel>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ListResponse<ProdutoTamanhoVendaViewModel>(ex);
            }
        }

        /// <inheritdoc/>
        public SingleResponse<TamanhoInfoViewModel> SelecionarTamanho(int codTamanho)
        {
            try
            {
                var filter = new CALVONO.Common.Data.EF.Patterns.V2.Repositories.EFFilterParam<PRODUTOTAMANHO>();
                filter.Filter = r => r.CODIGO == codTamanho;

                // Size lookup by code with no deleted check. A missing size becomes a failed
                // response through KeyNotFoundException.
                var produtoTamanho = Options.Unit.ProdutoTamanho.FindFirst(filter);
                if (produtoTamanho == null)
                {
                    throw new System.Collections.Generic.KeyNotFoundException();
                }

                return new SingleResponse<TamanhoInfoViewModel>(MapperProdutoTamanho.Map(produtoTamanho));
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);
                return ex.Response.ToSingleResponse<TamanhoInfoViewModel>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<TamanhoInfoViewModel>(ex);
            }
        }

        /// <inheritdoc/>
        public ListResponse<TamanhoInfoViewModel> ListarTamanhosProduto(int codProduto)
        {
            try
            {
                var lst = new List<TamanhoInfoViewModel>();

                // Sizes come from SelecionarTamanhosProduto, and each is mapped with
                // MapperProdutoTamanho.Map in the order returned.
                var produtosTamanhos = Options.Unit.ProdutoTamanho.SelecionarTamanhosProduto(codProduto);
                foreach (var item in produtosTamanhos)
                {
                    var model = MapperProdutoTamanho.Map(item);
                    lst.Add(model);
                }

                return new ListResponse<TamanhoInfoViewModel>(lst);
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);
                return ex.Response.ToListResponse<TamanhoInfoViewModel>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ListResponse<TamanhoInfoViewModel>(ex);
            }
        }

        #endregion

        #endregion
    }
}
