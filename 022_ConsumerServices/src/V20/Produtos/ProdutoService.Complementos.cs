/*
 * Maintains the links between product variants and their add-on variants, stored as
 * PRODUTODETALHECOMPLEMENTO rows with CODIGOPRODUTODETALHE as the main variant and
 * CODIGOPRODUTODETALHECOMPLEMENTO as the add-on, and lists variants for the screens that pick and
 * show those links. VincularProdutos fixes the add-on and takes the main variants;
 * VincularComplementos fixes the main variant and takes the add-ons. Both replace the whole set of
 * links on their side and queue an inclusion or exclusion for each change. The listing methods
 * filter on deletion, pause, discontinued product and product type in varying combinations, and
 * most order by category description and then product name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Consumer.CommonObjects;
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services.Geral;
using Consumer.ServiceAbstractions.Services.Geral.FilaSincronizacaoModels;
using Consumer.ServiceAbstractions.Services.Produtos.ProdutoModels;
using Consumer.Utils.Extensions.Logging;
using Consumer.Utils.Extensions.Responses;
using CALVONO.Common;
using CALVONO.Common.Data.EF.Patterns.V2.Repositories;
using CALVONO.Common.Extensions;

namespace Consumer.Services.V20.Produtos
{
    public partial class ProdutoService
    {
        /// <summary>
        /// Makes the given main variants the complete set linked to the add-on codProdutoDetalhe.
        /// Existing links are kept, missing ones are created and queued as inclusions, and every
        /// other link of this add-on is removed and queued as an exclusion. For stored links to
        /// variants 5 and 7 and a list of 7 and 9, the link to 7 stays, one to 9 is created and the
        /// one to 5 is removed; an empty list removes them all.
        /// </summary>
        public IExecutionResponse VincularProdutos(int codProdutoDetalhe, List<int> produtosVincular)
        {
            try
            {
                IExecutionResponse execRes;
                // Codes of links that must survive the clean-up pass, both found and newly
                // created; a duplicate in the input finds the link created for its first
                // occurrence and adds nothing new.
                List<int> vinculosParaNaoAlterar = new List<int>();
                int codigo;
                CALVONO.Consumer.Data.Entities.PRODUTODETALHECOMPLEMENTO entidade;
                IFilaSincronizacaoService srvFilaSincronizacao = SrvFactory.CriarFilaSincronizacaoService(Options);

                foreach (var produtoVincular in produtosVincular)
                {
                    // Arguments are (main variant, add-on), the same order VincularComplementos
                    // uses.
                    entidade = Options.Unit.ProdutoDetalheComplemento.Selecionar(produtoVincular, codProdutoDetalhe);

                    if (entidade != null)
                    {
                        vinculosParaNaoAlterar.Add(entidade.CODIGO);
                        continue;
                    }

                    entidade = new CALVONO.Consumer.Data.Entities.PRODUTODETALHECOMPLEMENTO
                    {
                        CODIGOPRODUTODETALHE = produtoVincular,
                        CODIGOPRODUTODETALHECOMPLEMENTO = codProdutoDetalhe
                    };

                    // The new link is validated before Add; a failed check throws through
                    // ThrowWhenFalse and ends the loop.
                    execRes = entidade.GetValidationResponse();

                    execRes.ThrowWhenFalse();

                    codigo = Options.Unit.ProdutoDetalheComplemento.Add(entidade);

                    // The new link is read back so the inclusion record carries the stored row and
                    // its CODIGOGUID.
                    entidade = Options.Unit.ProdutoDetalheComplemento.Find(codigo);

                    if (entidade == null)
                        throw new Consumer.Common.Db.DBKeyNotFoundException(codigo);

                    // No moment is passed to this queue record, unlike the combo saves; a failed
                    // queue call is only logged.
                    execRes = srvFilaSincronizacao.RegistrarInclusao(codigo, new RegistroInclusao<CALVONO.Consumer.Data.Entities.PRODUTODETALHECOMPLEMENTO>(TabelasCatalogoOnline.ProdutoDetalheComplemento, entidade.CODIGOGUID, entidade));

                    if (!execRes.Success)
                        Logger?.WriteResponse(execRes);

                    vinculosParaNaoAlterar.Add(codigo);
                }

                // Listar with a null first argument returns every link of this add-on whatever the
                // main variant; links not in the keep list are deleted through Remove rather than
                // marked with a date.
                foreach (var prodDetaComp in Options.Unit.ProdutoDetalheComplemento.Listar(null, codProdutoDetalhe))
                {
                    if (!vinculosParaNaoAlterar.Contains(prodDetaComp.CODIGO))
                    {
                        Options.Unit.ProdutoDetalheComplemento.Remove(prodDetaComp.CODIGO);

                        execRes = srvFilaSincronizacao.RegistrarExclusao(prodDetaComp.CODIGO, new RegistroBase(TabelasCatalogoOnline.ProdutoDetalheComplemento, prodDetaComp.CODIGOGUID));

                        if (!execRes.Success)
                            Logger?.WriteResponse(execRes);
                    }
                }

                // Success is returned once every link is processed, even if some queue calls
                // failed and were logged.
                return new ExecutionResponse();
            }
            catch (ResponseException exc)
            {
                Logger?.WriteException(exc);
                return exc.Response.ToExecutionResponse();
            }
            catch (Exception exc)
            {
                Logger?.WriteException(exc);
                return new ExecutionResponse(exc);
            }
        }
        /// <summary>
        /// Mirror of VincularProdutos: the main variant codProdutoDetalhe is fixed and the list is
        /// the full set of add-ons it should have, with the same keep, create and remove steps and
        /// the same handling of duplicates and an empty list.
        /// </summary>
        public IExecutionResponse VincularComplementos(int codProdutoDetalhe, List<int> complementosVincular)
        {
            try
            {
                IExecutionResponse execRes;
                List<int> vinculosExistentes = new List<int>();
                int codigo;
                CALVONO.Consumer.Data.Entities.PRODUTODETALHECOMPLEMENTO entidade;
                IFilaSincronizacaoService srvFilaSincronizacao = SrvFactory.CriarFilaSincronizacaoService(Options);

                foreach (var complementoVincular in complementosVincular)
                {
                    entidade = Options.Unit.ProdutoDetalheComplemento.Selecionar(codProdutoDetalhe, complementoVincular);

                    if (entidade != null)
                    {
                        vinculosExistentes.Add(entidade.CODIGO);
                        continue;
                    }

                    entidade = new CALVONO.Consumer.Data.Entities.PRODUTODETALHECOMPLEMENTO
                    {
                        CODIGOPRODUTODETALHE = codProdutoDetalhe,
                        CODIGOPRODUTODETALHECOMPLEMENTO = complementoVincular
                    };

                    // Validation runs before Add, so an invalid link throws before anything is
                    // written for it.
                    execRes  = entidade.GetValidationResponse();

                    execRes.ThrowWhenFalse();

                    codigo = Options.Unit.ProdutoDetalheComplemento.Add(entidade);

                    entidade = Options.Unit.ProdutoDetalheComplemento.Find(codigo);

                    if (entidade == null)
                        throw new Consumer.Common.Db.DBKeyNotFoundException(codigo);

                    execRes = srvFilaSincronizacao.RegistrarInclusao(codigo, new RegistroInclusao<CALVONO.Consumer.Data.Entities.PRODUTODETALHECOMPLEMENTO>(TabelasCatalogoOnline.ProdutoDetalheComplemento, entidade.CODIGOGUID, entidade));

                    if (!execRes.Success)
                        Logger?.WriteResponse(execRes);

                    vinculosExistentes.Add(codigo);
                }

                // Listar with a null second argument returns every link where this variant is the
                // main one, whatever the add-on.
                foreach (var prodDetaComp in Options.Unit.ProdutoDetalheComplemento.Listar(codProdutoDetalhe, null))
                {
                    if (!vinculosExistentes.Contains(prodDetaComp.CODIGO))
                    {
                        Options.Unit.ProdutoDetalheComplemento.Remove(prodDetaComp.CODIGO);

                        execRes = srvFilaSincronizacao.RegistrarExclusao(prodDetaComp.CODIGO, new RegistroBase(TabelasCatalogoOnline.ProdutoDetalheComplemento, prodDetaComp.CODIGOGUID));

                        if (!execRes.Success)
                            Logger?.WriteResponse(execRes);
                    }
                }

                return new ExecutionResponse();
            }
            catch (ResponseException exc)
            {
                Logger?.WriteException(exc);
                return exc.Response.ToExecutionResponse();
            }
            catch (Exception exc)
            {
                Logger?.WriteException(exc);
                return new ExecutionResponse(exc);
            }
        }
        /// <summary>
        /// Lists variants that can be linked to an add-on: not deleted, product not discontinued,
        /// and product type Produto, or Especial with a size that is not deleted.
        /// </summary>
        public ListResponse<ProdutoDetalheSelectViewModel> RetornaProdutosDetalheParaAtribuirEmComplemento()
        {
            // Label placed before the variant code in sized names.
            string strCodigo = "Cód.";
            try
            {
                var lstComplementos = new List<ProdutoDetalheSelectViewModel>();
                var param = new CALVONO.Common.Data.EF.Patterns.V2.Repositories.EFSelectParam<CALVONO.Consumer.Data.Entities.PRODUTODETALHE>();
                // Especial variants also need their size not deleted; Produto variants have no
                // size condition.
                param.Filter = r => r.DATADELETE == null
                                 && r.PRODUTOS.DESCONTINUADO == OpcoesSN.Nao
                                    && (r.PRODUTOS.CODIGOPRODUTOTIPO == ((int)ProdutoTipos.Produto) || (r.PRODUTOS.CODIGOPRODUTOTIPO == ((int)ProdutoTipos.Especial) && r.PRODUTOTAMANHO.DATADELETE == null));
                param.Order = (r) => r.OrderBy(s => s.PRODUTOS.ETIQUETAS.DESCRICAO).ThenBy(s => s.PRODUTOS.NOME);
                param.SelectOptions.Includes.Add(e => e.PRODUTOS);
                param.SelectOptions.Includes.Add(e => e.PRODUTOTAMANHO);
                param.SelectOptions.Includes.Add(e => e.PRODUTOS.ETIQUETAS);

                ProdutoDetalheSelectViewModel item;
                foreach (var data in Options.Unit.ProdutoDetalhe.Select(param))
                {
                    // Sized variants get a composed name: with a custom product description Pizza,
                    // product name Calabresa, size Grande and variant code 42 the name is Pizza
                    // Calabresa Grande (Cód. 42); unsized variants show only the product name.
                    item = new ProdutoDetalheSelectViewModel
                    {
                        NomeCategoriaProduto = data.PRODUTOS.ETIQUETAS.DESCRICAO,
                        NomeProduto = (data.CODIGOPRODUTOTAMANHO == null) ?
                                    data.PRODUTOS.NOME
                                    :
                                    (data.PRODUTOTAMANHO.PRODUTOPERSONALIZADO.DESCRICAO + " " + data.PRODUTOS.NOME + " " + data.PRODUTOTAMANHO.DESCRICAO + " (" + strCodigo + " " + data.CODIGO.ToString() + ")"),
                        CodigoCategoriaProduto = data.PRODUTOS.CODIGOETIQUETA,
                        CodigoProdutoDetalhe = data.CODIGO,
                    };
                    lstComplementos.Add(item);
                }

                return new ListResponse<ProdutoDetalheSelectViewModel>(lstComplementos);
            }
            catch (ResponseException exc)
            {
                Logger?.WriteException(exc);
                return exc.Response.ToListResponse<ProdutoDetalheSelectViewModel>();
            }
            catch (Exception exc)
            {
                Logger?.WriteException(exc);
                return new ListResponse<ProdutoDetalheSelectViewModel>(exc);
            }
        }

        /// <summary>
        /// Lists add-on variants (product type Complemento) that can be linked to products, with
        /// the sale price as Valor; paused variants are not excluded here.
        /// </summary>
        public ListResponse<ProdutoDetalheSelectViewModel> RetornaProdutosDetalheComplementoParaAtribuirEmProduto()
        {
            try
            {
                var lstComplementos = new List<ProdutoDetalheSelectViewModel>();
                var param = new CALVONO.Common.Data.EF.Patterns.V2.Repositories.EFSelectParam<CALVONO.Consumer.Data.Entities.PRODUTODETALHE>();
                param.Filter = r => r.DATADELETE == null && r.PRODUTOS.DESCONTINUADO == OpcoesSN.Nao && r.PRODUTOS.CODIGOPRODUTOTIPO == ((int)ProdutoTipos.Complemento);
                param.Order = (r) => r.OrderBy(s => s.PRODUTOS.ETIQUETAS.DESCRICAO).ThenBy(s => s.PRODUTOS.NOME);
                param.SelectOptions.Includes.Add(r => r.PRODUTOS);
                param.SelectOptions.Includes.Add(r => r.PRODUTOS.ETIQUETAS);

                ProdutoDetalheSelectViewModel item;
                foreach (var data in Options.Unit.ProdutoDetalhe.Select(param))
                {
                    item = new ProdutoDetalheSelectViewModel
                    {
                        NomeCategoriaProduto = data.PRODUTOS.ETIQUETAS.DESCRICAO,
                        NomeProduto = data.PRODUTOS.NOME,
                        CodigoCategoriaProduto = data.PRODUTOS.CODIGOETIQUETA,
                        CodigoProdutoDetalhe = data.CODIGO,
                        Valor = data.PRECOVENDA
                    };
                    lstComplementos.Add(item);
                }

                return new ListResponse<ProdutoDetalheSelectViewModel>(lstComplementos);
            }
            catch (ResponseException exc)
            {
                Logger?.WriteException(exc);
                return exc.Response.ToListResponse<ProdutoDetalheSelectViewModel>();
            }
            catch (Exception exc)
            {
                Logger?.WriteException(exc);
                return new ListResponse<ProdutoDetalheSelectViewModel>(exc);
            }
        }

        /// <summary>
        /// Lists variants whose product type is in param.Tipos, optionally only unpaused ones and
        /// only those enabled on one sale platform.
        /// </summary>
        public Consumer.CommonObjects.Responses.ListResponse<ProdutoDetalheSelectViewModel> ListarPorTipoProduto(PesquisaListaTipoProdutoParam param)
        {
            // The enum values become nullable ints so Contains matches the nullable
            // CODIGOPRODUTOTIPO column. This runs before the try, so an error here reaches the
            // caller as an exception instead of an error response.
            var codigosProdutoTipo = Array.ConvertAll(param.Tipos.ToArray(), value => new Nullable<int>((int)value)).ToList();

            try
            {
                var lstComplementos = new List<ProdutoDetalheSelectViewModel>();
                var paramProdutoDetalhe = new CALVONO.Common.Data.EF.Patterns.V2.Repositories.EFSelectParam<CALVONO.Consumer.Data.Entities.PRODUTODETALHE>();
                // The base filter also drops variants whose category is deleted, a check the other
                // lists here do not make.
                paramProdutoDetalhe.Filter = r => r.DATADELETE == null && r.PRODUTOS.DESCONTINUADO == OpcoesSN.Nao && r.PRODUTOS.ETIQUETAS.DATADELETE == null && codigosProdutoTipo.Contains(r.PRODUTOS.CODIGOPRODUTOTIPO);

                // Each optional condition is ANDed onto the current filter, so every earlier
                // condition still applies.
                if (param.SomenteAtivos)
                {
                    paramProdutoDetalhe.Filter = paramProdutoDetalhe.Filter.And(r => r.DATAPAUSADO == null);
                }

                // A platform outside the four cases adds no platform condition, so variants
                // enabled on any platform are listed.
                switch (param.Plataforma)
                {
                    case PlataformaVendaProdutos.Desktop:
                        paramProdutoDetalhe.Filter = paramProdutoDetalhe.Filter.And(r => r.DESKTOP);
                        break;

                    case PlataformaVendaProdutos.ComandaMobile:
                        paramProdutoDetalhe.Filter = paramProdutoDetalhe.Filter.And(r => r.COMANDAMOBILE);
                        break;

                    case PlataformaVendaProdutos.CardapioDigital:
                        paramProdutoDetalhe.Filter = paramProdutoDetalhe.Filter.And(r => r.CARDAPIODIGITAL);
                        break;

                    case PlataformaVendaProdutos.MeldaNia:
                        paramProdutoDetalhe.Filter = paramProdutoDetalhe.Filter.And(r => r.MELDANIA);
                        break;

                    default:

                        break;
                }

                paramProdutoDetalhe.Order = (r) => r.OrderBy(s => s.PRODUTOS.ETIQUETAS.DESCRICAO).ThenBy(s => s.PRODUTOS.NOME);
                paramProdutoDetalhe.SelectOptions.Includes.Add(r => r.PRODUTOS);
                paramProdutoDetalhe.SelectOptions.Includes.Add(r => r.PRODUTOS.ETIQUETAS);
                paramProdutoDetalhe.SelectOptions.Includes.Add(r => r.PRODUTOS.UNIDADECOMERCIALIZACAO1);
                paramProdutoDetalhe.SelectOptions.Includes.Add(r => r.PRODUTOTAMANHO);

                // NomeProduto uses the variant's extended size name for customizable products and
                // the plain product name otherwise, while NomeSimplesProduto always holds the
                // plain name. Tipo and Tamanho use null-conditional reads, so a variant without a
                // size gives a null Tamanho.
                var lst = Options.Unit.ProdutoDetalhe.Select(paramProdutoDetalhe)
                            .Select(item => new ProdutoDetalheSelectViewModel
                            {
                                NomeCategoriaProduto = item.PRODUTOS.ETIQUETAS.DESCRICAO,
                                NomeProduto = item.PRODUTOS.PERSONALIZAVEL ? item.NomeExtendidoTamanho : item.PRODUTOS.NOME,
                                NomeSimplesProduto = item.PRODUTOS.NOME,
                                CodigoCategoriaProduto = item.PRODUTOS.CODIGOETIQUETA,
                                CodigoProdutoDetalhe = item.CODIGO,
                                Valor = item.PRECOVENDA,
                                UnidadeComercializacao = item.PRODUTOS.UNIDADECOMERCIALIZACAO1.SIGLA,
                                PrecoCusto = item.PRECOCUSTO,
                                NomeProdutoExtendido = item.NomeExtendidoTamanho,
                                Tipo = item?.TipoProdutoPersonalizado,
                                Tamanho = item?.PRODUTOTAMANHO?.DESCRICAO,
                                Descricao = item.PRODUTOS.DESCRICAO
                            }).ToList();

                return new ListResponse<ProdutoDetalheSelectViewModel>(lst);
            }
            catch (ResponseException exc)
            {
                Logger?.WriteException(exc);
                return exc.Response.ToListResponse<ProdutoDetalheSelectViewModel>();
            }
            catch (Exception exc)
            {
                Logger?.WriteException(exc);
                return new ListResponse<ProdutoDetalheSelectViewModel>(exc);
            }
        }
        /// <summary>
        /// Lists main variants linked to the add-on codProdutoDetalheComplemento, keeping only
        /// linked variants that are not deleted, whose size is not deleted, whose product is not
        /// discontinued and whose type is Produto or Especial. Sized names are composed as in
        /// RetornaProdutosDetalheParaAtribuirEmComplemento but without the code suffix.
        /// </summary>
        public ListResponse<ProdutoDetalheSelectViewModel> RetornaProdutosDetalheAtribuidosEmComplemento(int codProdutoDetalheComplemento)
        {
            try
            {
                var lstComplementos = new List<ProdutoDetalheSelectViewModel>();
                var param = new CALVONO.Common.Data.EF.Patterns.V2.Repositories.EFSelectParam<CALVONO.Consumer.Data.Entities.PRODUTODETALHECOMPLEMENTO>();
                param.Filter = r => r.CODIGOPRODUTODETALHECOMPLEMENTO == codProdutoDetalheComplemento && r.PRODUTODETALHE.DATADELETE == null
                && r.PRODUTODETALHE.PRODUTOTAMANHO.DATADELETE == null && r.PRODUTODETALHE.PRODUTOS.DESCONTINUADO == OpcoesSN.Nao &&
                (r.PRODUTODETALHE.PRODUTOS.CODIGOPRODUTOTIPO == (int)ProdutoTipos.Produto || r.PRODUTODETALHE.PRODUTOS.CODIGOPRODUTOTIPO == (int)ProdutoTipos.Especial);
                param.Order = (r) => r.OrderBy(s => s.PRODUTODETALHE.PRODUTOS.ETIQUETAS.DESCRICAO).ThenBy(s => s.PRODUTODETALHE.PRODUTOS.NOME);
                param.SelectOptions.Includes.Add(e => e.PRODUTODETALHE);
                param.SelectOptions.Includes.Add(e => e.PRODUTODETALHE.PRODUTOS);
                param.SelectOptions.Includes.Add(e => e.PRODUTODETALHE.PRODUTOTAMANHO);
                param.SelectOptions.Includes.Add(e => e.PRODUTODETALHE.PRODUTOS.ETIQUETAS);

                ProdutoDetalheSelectViewModel item;
                foreach (var data in Options.Unit.ProdutoDetalheComplemento.Select(param))
                {
                    item = new ProdutoDetalheSelectViewModel
                    {
                        NomeCategoriaProduto = data.PRODUTODETALHE.PRODUTOS.ETIQUETAS.DESCRICAO,
                        NomeProduto = (data.PRODUTODETALHE.CODIGOPRODUTOTAMANHO == null) ?
                                    data.PRODUTODETALHE.PRODUTOS.NOME
                                    :
                                    (data.PRODUTODETALHE.PRODUTOTAMANHO.PRODUTOPERSONALIZADO.DESCRICAO + " " + data.PRODUTODETALHE.PRODUTOS.NOME + " " + data.PRODUTODETALHE.PRODUTOTAMANHO.DESCRICAO),
                        CodigoCategoriaProduto = data.PRODUTODETALHE.PRODUTOS.CODIGOETIQUETA,
                        CodigoProdutoDetalhe = data.PRODUTODETALHE.CODIGO,
                    };
                    lstComplementos.Add(item);
                }

                return new ListResponse<ProdutoDetalheSelectViewModel>(lstComplementos);
            }
            catch (ResponseException exc)
            {
                Logger?.WriteException(exc);
                return exc.Response.ToListResponse<ProdutoDetalheSelectViewModel>();
            }
            catch (Exception exc)
            {
                Logger?.WriteException(exc);
                return new ListResponse<ProdutoDetalheSelectViewModel>(exc);
            }
        }

        /// <summary>
        /// Lists the add-ons linked to the main variant codProdutoDetalhe, keeping only add-on
        /// variants that are not deleted or paused and whose product is a Complemento that is not
        /// discontinued. With retornarSomenteCodigo each entry carries only the add-on variant code
        /// and the name, category and price reads are skipped.
        /// </summary>
        public ListResponse<ProdutoDetalheSelectViewModel> RetornaProdutosDetalheComplementoAtribuidosEmProduto(int codProdutoDetalhe, bool retornarSomenteCodigo = false)
        {
            try
            {
                var lstComplementos = new List<ProdutoDetalheSelectViewModel>();
                var param = new CALVONO.Common.Data.EF.Patterns.V2.Repositories.EFSelectParam<CALVONO.Consumer.Data.Entities.PRODUTODETALHECOMPLEMENTO>();
                param.Filter = r => r.CODIGOPRODUTODETALHE == codProdutoDetalhe && r.PRODUTODETALHE_COMPLEMENTO.DATADELETE == null && r.PRODUTODETALHE_COMPLEMENTO.DATAPAUSADO == null && r.PRODUTODETALHE_COMPLEMENTO.PRODUTOS.DESCONTINUADO == OpcoesSN.Nao && r.PRODUTODETALHE_COMPLEMENTO.PRODUTOS.CODIGOPRODUTOTIPO == (int)ProdutoTipos.Complemento;
                param.Order = (r) => r.OrderBy(s => s.PRODUTODETALHE.PRODUTOS.ETIQUETAS.DESCRICAO).ThenBy(s => s.PRODUTODETALHE.PRODUTOS.NOME);
                param.SelectOptions.Includes.Add(e => e.PRODUTODETALHE);
                param.SelectOptions.Includes.Add(e => e.PRODUTODETALHE.PRODUTOS);
                param.SelectOptions.Includes.Add(e => e.PRODUTODETALHE.PRODUTOS.ETIQUETAS);
                param.SelectOptions.Includes.Add(e => e.PRODUTODETALHE_COMPLEMENTO);
                param.SelectOptions.Includes.Add(e => e.PRODUTODETALHE_COMPLEMENTO.PRODUTOS);

                ProdutoDetalheSelectViewModel item;
                foreach (var data in Options.Unit.ProdutoDetalheComplemento.Select(param))
                {
                    if (retornarSomenteCodigo)
                    {
                        item = new ProdutoDetalheSelectViewModel
                        {
                            CodigoProdutoDetalhe = data.CODIGOPRODUTODETALHECOMPLEMENTO,
                        };
                        lstComplementos.Add(item);
                        continue;
                    }

                    item = new ProdutoDetalheSelectViewModel
                    {
                        NomeCategoriaProduto = data.PRODUTODETALHE_COMPLEMENTO.PRODUTOS.ETIQUETAS.DESCRICAO,
                        NomeProduto = data.PRODUTODETALHE_COMPLEMENTO.PRODUTOS.NOME,
                        CodigoCategoriaProduto = data.PRODUTODETALHE_COMPLEMENTO.PRODUTOS.CODIGOETIQUETA,
                        CodigoProdutoDetalhe = data.CODIGOPRODUTODETALHECOMPLEMENTO,
                        Valor = data.PRODUTODETALHE_COMPLEMENTO.PRECOVENDA,
                    };
                    lstComplementos.Add(item);
                }

                return new ListResponse<ProdutoDetalheSelectViewModel>(lstComplementos);
            }
            catch (ResponseException exc)
            {
                Logger?.WriteException(exc);
                return exc.Response.ToListResponse<ProdutoDetalheSelectViewModel>();
            }
            catch (Exception exc)
            {
                Logger?.WriteException(exc);
                return new ListResponse<ProdutoDetalheSelectViewModel>(exc);
            }
        }

        /// <summary>
        /// Lists the add-ons on sale for several main variants on one platform. Input codes are
        /// de-duplicated before the query, pause is checked on the add-on, and the platform
        /// condition applies to the add-on variant, with other platform values adding none.
        /// </summary>
        public ListResponse<ProdutoDetalheSelectViewModel> ListarComplementosPorProdutoDetalheVenda(int[] codProdutoDetalheLista, PlataformaVendaProdutos plataforma)
        {
            try
            {
                var codigos = codProdutoDetalheLista.Distinct().ToArray();
                var lstComplementos = new List<ProdutoDetalheSelectViewModel>();
                var param = new EFSelectParam<CALVONO.Consumer.Data.Entities.PRODUTODETALHECOMPLEMENTO>();
                // Pause is checked on the add-on variant here.
                param.Filter = r => codigos.Contains(r.CODIGOPRODUTODETALHE) && r.PRODUTODETALHE_COMPLEMENTO.DATADELETE == null && r.PRODUTODETALHE_COMPLEMENTO.DATAPAUSADO == null && r.PRODUTODETALHE_COMPLEMENTO.PRODUTOS.DESCONTINUADO == OpcoesSN.Nao && r.PRODUTODETALHE_COMPLEMENTO.PRODUTOS.CODIGOPRODUTOTIPO == (int)ProdutoTipos.Complemento;

                switch (plataforma)
                {
                    case PlataformaVendaProdutos.Desktop:
                        param.Filter = param.Filter.And(r => r.PRODUTODETALHE_COMPLEMENTO.DESKTOP);
                        break;

                    case PlataformaVendaProdutos.ComandaMobile:
                        param.Filter = param.Filter.And(r => r.PRODUTODETALHE_COMPLEMENTO.COMANDAMOBILE);
                        break;

                    case PlataformaVendaProdutos.CardapioDigital:
                        param.Filter = param.Filter.And(r => r.PRODUTODETALHE_COMPLEMENTO.CARDAPIODIGITAL);
                        break;

                    case PlataformaVendaProdutos.MeldaNia:
                        param.Filter = param.Filter.And(r => r.PRODUTODETALHE_COMPLEMENTO.MELDANIA);
                        break;

                    default:

                        break;
                }

                param.Order = r => r.OrderBy(s => s.PRODUTODETALHE_COMPLEMENTO.PRODUTOS.ETIQUETAS.DESCRICAO).ThenBy(s => s.PRODUTODETALHE_COMPLEMENTO.PRODUTOS.NOME);
                param.SelectOptions.Includes.Add(e => e.PRODUTODETALHE_COMPLEMENTO);
                param.SelectOptions.Includes.Add(e => e.PRODUTODETALHE_COMPLEMENTO.PRODUTOS);
                param.SelectOptions.Includes.Add(e => e.PRODUTODETALHE_COMPLEMENTO.PRODUTOS.ETIQUETAS);

                // An add-on linked to two of the requested variants comes from two link rows;
                // Distinct merges them only as far as the view model's equality allows.
                return new ListResponse<ProdutoDetalheSelectViewModel>(Options.Unit.ProdutoDetalheComplemento.Select(param).
                    Select(r => new ProdutoDetalheSelectViewModel
                    {
                        NomeCategoriaProduto = r.PRODUTODETALHE_COMPLEMENTO.PRODUTOS.ETIQUETAS.DESCRICAO,
                        NomeProduto = r.PRODUTODETALHE_COMPLEMENTO.PRODUTOS.NOME,
                        CodigoCategoriaProduto = r.PRODUTODETALHE_COMPLEMENTO.PRODUTOS.CODIGOETIQUETA,
                        CodigoProdutoDetalhe = r.CODIGOPRODUTODETALHECOMPLEMENTO,
                        Valor = r.PRODUTODETALHE_COMPLEMENTO.PRECOVENDA
                    }).Distinct().ToList());
            }
            catch (ResponseException exc)
            {
                Logger?.WriteException(exc);
                return exc.Response.ToListResponse<ProdutoDetalheSelectViewModel>();
            }
            catch (Exception exc)
            {
                Logger?.WriteException(exc);
                return new ListResponse<ProdutoDetalheSelectViewModel>(exc);
            }
        }

        /// <summary>
        /// Returns the add-ons of a main variant as DTOs carrying two GUIDs: CodigoGuidOpcao is the
        /// link row's and CodigoGuid the add-on variant's. Because the filter excludes deleted and
        /// paused add-ons, DataPausado and DataDelete are null in every row returned. No order is
        /// set.
        /// </summary>
        public ListResponse<ComplementoProdutoDetalheDto> RetornaComplementosProdutoDetalheAtribuidosEmProduto(int codProdutoDetalhe)
        {
            try
            {
                var lstComplementos = new List<ComplementoProdutoDetalheDto>();
                var param = new CALVONO.Common.Data.EF.Patterns.V2.Repositories.EFSelectParam<CALVONO.Consumer.Data.Entities.PRODUTODETALHECOMPLEMENTO>();
                param.Filter = r => r.CODIGOPRODUTODETALHE == codProdutoDetalhe
                && r.PRODUTODETALHE_COMPLEMENTO.DATADELETE == null
                && r.PRODUTODETALHE_COMPLEMENTO.DATAPAUSADO == null
                && r.PRODUTODETALHE_COMPLEMENTO.PRODUTOS.DESCONTINUADO == OpcoesSN.Nao
                && r.PRODUTODETALHE_COMPLEMENTO.PRODUTOS.CODIGOPRODUTOTIPO == (int)ProdutoTipos.Complemento;

                ComplementoProdutoDetalheDto item;
                foreach (var data in Options.Unit.ProdutoDetalheComplemento.Select(param))
                {
                    item = new ComplementoProdutoDetalheDto
                    {
                        Descricao = data.PRODUTODETALHE_COMPLEMENTO.PRODUTOS.NOME,
                        CodigoGuidOpcao = data.CODIGOGUID,
                        Valor = data.PRODUTODETALHE_COMPLEMENTO.PRECOVENDA,
                        CodigoGuid = data.PRODUTODETALHE_COMPLEMENTO.CODIGOGUID,
                        DataPausado = data.PRODUTODETALHE_COMPLEMENTO.DATAPAUSADO,
                        DataDelete = data.PRODUTODETALHE_COMPLEMENTO.DATADELETE
                    };

                    lstComplementos.Add(item);
                }

                return new ListResponse<ComplementoProdutoDetalheDto>(lstComplementos);
            }
            catch (ResponseException exc)
            {
                Logger?.WriteException(exc);
                return exc.Response.ToListResponse<ComplementoProdutoDetalheDto>();
            }
            catch (Exception exc)
            {
                Logger?.WriteException(exc);
                return new ListResponse<ComplementoProdutoDetalheDto>(exc);
            }
        }

        /// <summary>
        /// Returns the CODIGOGUID of a variant that is not deleted and whose product is not
        /// discontinued. When no row matches, reading the missing item throws, the exception is
        /// logged and null is returned, the same result as a failed query.
        /// </summary>
        public string RetornaProdutoDetalheCodigoGuid(int codProdutoDetalhe)
        {
            string codigoGuid = null;
            try
            {
                var param = new CALVONO.Common.Data.EF.Patterns.V2.Repositories.EFSelectParam<CALVONO.Consumer.Data.Entities.PRODUTODETALHE>();
                param.Filter = r => r.CODIGO == codProdutoDetalhe && r.DATADELETE == null && r.PRODUTOS.DESCONTINUADO == OpcoesSN.Nao;
                var item = Options.Unit.ProdutoDetalhe.Select(param).FirstOrDefault();
                codigoGuid = item.CODIGOGUID;
            }
            catch (ResponseException exc)
            {
                Logger?.WriteException(exc);
            }
            catch (Exception exc)
            {
                Logger?.WriteException(exc);
            }
            return codigoGuid;
        }
    }
}
