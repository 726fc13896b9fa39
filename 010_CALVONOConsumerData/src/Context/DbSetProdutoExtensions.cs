/*
 * Builds Entity Framework queries over products (PRODUTOS) and inspects their detail rows
 * (PRODUTODETALHE). Each listing method drops products whose category (ETIQUETAS) carries a delete
 * date, applies its own filters, then goes through the shared Ordenar. Ordenar reads the two
 * static sort strings at the moment the query is built, so they must be set before a listing is
 * requested, and they affect every caller in the process. ListarTodosParaVenda is the base for the
 * per-platform wrappers. Per-product helpers pick active detail rows, and ExcluirProduto
 * soft-deletes a customizable product after checking its orders.
 */
using CALVONO.Common;
using CALVONO.Common.Extensions;
using CALVONO.Consumer.Data.Entities;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data.Entity;
using System.Linq;

namespace CALVONO.Consumer.Data.Context
{
    public static class DbSetProdutoExtensions
    {
        /// <summary>
        /// Static, so one value is shared by all callers. Only an exact match with the description
        /// of OpcoesOrdenacaoProduto.Descricao sorts categories by name; any other value, null
        /// included, sorts by category ORDEM and then by name.
        /// </summary>
        public static string OrdenacaoCategorias { get; set; }
        /// <summary>
        /// Only an exact match with the description of OpcoesOrdenacaoProduto.Ordem adds product
        /// ORDEM before NOME; otherwise products inside a category are sorted by name alone.
        /// </summary>
        public static string OrdenacaoProdutos { get; set; }

        /// <summary>
        /// The category key always comes first, so products stay grouped by category, and NOME is
        /// always the last key. Example: Descricao for categories and Ordem for products gives
        /// ETIQUETAS.DESCRICAO, ORDEM, NOME.
        /// </summary>
        private static IOrderedQueryable<PRODUTOS> Ordenar(IQueryable<PRODUTOS> query)
        {
            var queryOrdernada = OrdenacaoCategorias == OpcoesOrdenacaoProduto.Descricao.GetDescription()
                ? query.OrderBy(p => p.ETIQUETAS.DESCRICAO)
                : query.OrderBy(p => p.ETIQUETAS.ORDEM).ThenBy(p => p.ETIQUETAS.DESCRICAO);

            if (OrdenacaoProdutos == OpcoesOrdenacaoProduto.Ordem.GetDescription())
                queryOrdernada = queryOrdernada
                                    .ThenBy(p => p.ORDEM);

            queryOrdernada = queryOrdernada
                                .ThenBy(p => p.NOME);

            return queryOrdernada;
        }

        private static IQueryable<PRODUTOS> Listar(this IDbSet<PRODUTOS> dbSet, string descontinuado = "N")
        {
            if (dbSet == null)
                throw new ArgumentNullException("set");

            var query = dbSet
                .Where(p => !p.ETIQUETAS.DATADELETE.HasValue);
                
            // The default "N" keeps only rows explicitly marked as not discontinued; passing null
            // turns the filter off, so every DESCONTINUADO value passes.
            if (descontinuado != null)
                query = query
                            .Where(p => p.DESCONTINUADO == descontinuado);

            query = Ordenar(query);

            return query;
        }

        public static IQueryable<PRODUTOS> ListarPorEtiquetaETipo(this IDbSet<PRODUTOS> dbSet, ProdutoTipos? tipo = null, int? codigoEtiqueta = null, string descontinuado = "N")
        {
            if (dbSet == null)
                throw new ArgumentNullException("set");

            var query = dbSet
                .Where(p => !p.ETIQUETAS.DATADELETE.HasValue);

            var codigoProdutoTipo = (int?)tipo;
            
            // A null tipo is also different from Personalizavel, so null or any other type keeps
            // only PERSONALIZAVEL false rows. Example: tipo null with codigoEtiqueta 5 lists the
            // non-customizable products of category 5, whatever their type.
            if (tipo != ProdutoTipos.Personalizavel)
                query = query
                    .Where(p => p.PERSONALIZAVEL == false);
            else
                query = query
                    .Where(p => p.PERSONALIZAVEL == true);

            if (codigoEtiqueta.HasValue)
                query = query.Where(p => p.CODIGOETIQUETA == codigoEtiqueta);

            // Applied only when a type was given; for Personalizavel it narrows the PERSONALIZAVEL
            // true rows by type code as well.
            if (codigoProdutoTipo.HasValue)
                query = query.Where(p => p.CODIGOPRODUTOTIPO == codigoProdutoTipo);
            
            if (descontinuado != null)
                query = query
                            .Where(p => p.DESCONTINUADO == descontinuado);

            query = Ordenar(query);

            return query;
        }

        public static IQueryable<PRODUTOS> ListarPorTipo(this IDbSet<PRODUTOS> dbSet, ProdutoTipos? tipo, string descontinuado = "N")
        {
            if (dbSet == null)
                throw new ArgumentNullException("set");

            var query = dbSet
                .Where(p => !p.ETIQUETAS.DATADELETE.HasValue);
            
            var codigoProdutoTipo = (int?)tipo;
            
            // Unlike ListarPorEtiquetaETipo, there is no else branch. With Personalizavel, the
            // PERSONALIZAVEL flag is not filtered and only the type code selects rows.
            if (tipo != ProdutoTipos.Personalizavel)
                query = query
                    .Where(p => p.PERSONALIZAVEL == false);

            if (codigoProdutoTipo.HasValue)
                query = query.Where(p => p.CODIGOPRODUTOTIPO == codigoProdutoTipo);
            
            if (descontinuado != null)
                query = query
                            .Where(p => p.DESCONTINUADO == descontinuado);

            query = Ordenar(query);

            return query;
        }

        /// <summary>
        /// Extends IQueryable rather than IDbSet, so it can be chained onto a query that is already
        /// filtered. It excludes DESCONTINUADO "S" instead of requiring "N", so rows with other or
        /// null values still pass.
        /// </summary>
        public static IQueryable<PRODUTOS> ListarTodosParaVenda(this IQueryable<PRODUTOS> dbSet, PlataformaVendaProdutos plataforma = PlataformaVendaProdutos.ConsumerRestaurante)
        {
            if (dbSet == null)
                throw new ArgumentNullException("set");

            // Declared as int? so Contains compares directly with the nullable CODIGOPRODUTOTIPO
            // column. Products with a null type, or any type not in this list, are excluded.
            var codigoProdutoTipoList = new List<int?>
            { 
                (int)ProdutoTipos.Simples,
                (int)ProdutoTipos.Combo,
                (int)ProdutoTipos.Personalizavel
            };
            
            // A product also needs at least one detail row that is not deleted and whose size is
            // not deleted; this stops the listing from showing products with nothing to sell.
            var query = dbSet
                .Where(p => p.ETIQUETAS.DATADELETE == null
                    && p.DESCONTINUADO != "S"
                    && codigoProdutoTipoList.Contains(p.CODIGOPRODUTOTIPO)
                    && p.PRODUTODETALHE.Count(p2 => p2.DATADELETE == null && p2.PRODUTOTAMANHO.DATADELETE == null) > 0
            );

            // Each platform additionally requires at least one unpaused detail row that has that
            // platform's flag set.
            switch (plataforma)
            {
                case PlataformaVendaProdutos.ConsumerRestaurante:
                    query = query.Where(p => p.PRODUTODETALHE.Any(pd => pd.DATAPAUSADO == null));
                    break;
                case PlataformaVendaProdutos.ComandaMobadega:
                    query = query.Where(p => p.PRODUTODETALHE.Any(pd => pd.DATAPAUSADO == null && pd.DESKTOP));
                    break;
                case PlataformaVendaProdutos.ComandaMobile:
                    query = query.Where(p => p.PRODUTODETALHE.Any(pd => pd.DATAPAUSADO == null && pd.COMANDAMOBILE));
                    break;
                case PlataformaVendaProdutos.CardapioDigital:
                    query = query.Where(p => p.PRODUTODETALHE.Any(pd => pd.DATAPAUSADO == null && pd.CARDAPIODIGITAL));
                    break;
                case PlataformaVendaProdutos.MeldaNia:
                    query = query.Where(p => p.PRODUTODETALHE.Any(pd => pd.DATAPAUSADO == null && pd.MELDANIA));
                    break;
                // Any value without its own case behaves like ConsumerRestaurante and requires
                // only an unpaused detail.
                default:
                    query = query.Where(p => p.PRODUTODETALHE.Any(pd => pd.DATAPAUSADO == null));
                    break;
            }

            query = Ordenar(query);

            return query;
        }

        /// <summary>
        /// These wrappers differ only in the platform passed. ListarComanda uses ComandaMobile, not
        /// ComandaMobadega.
        /// </summary>
        public static IQueryable<PRODUTOS> ListarCardapio(this IDbSet<PRODUTOS> dbSet)
        {
            return dbSet.ListarTodosParaVenda(PlataformaVendaProdutos.CardapioDigital);
        }

        public static IQueryable<PRODUTOS> ListarMeldania(this IDbSet<PRODUTOS> dbSet)
        {
            return dbSet.ListarTodosParaVenda(PlataformaVendaProdutos.MeldaNia);
        }

        public static IQueryable<PRODUTOS> ListarComanda(this IDbSet<PRODUTOS> dbSet)
        {
            return dbSet.ListarTodosParaVenda(PlataformaVendaProdutos.ComandaMobile);
        }

        /// <summary>
        /// Uses the default ConsumerRestaurante platform rules.
        /// </summary>
        public static IQueryable<PRODUTOS> ListarFiscal(this IDbSet<PRODUTOS> dbSet)
        {
            return dbSet.ListarTodosParaVenda()
              // Combo é sempre desconsiderado
              .Where(p => p.CODIGOPRODUTOTIPO != (int)ProdutoTipos.Combo);
        }

        /// <summary>
        /// The branch is chosen by whether the text parses as an int, then by the custom-code,
        /// exact and local flags. The optional category filter and the shared ordering run last.
        /// </summary>
        public static IQueryable<PRODUTOS> ListarPorNomeOuCodigo(this IQueryable<PRODUTOS> dbSet, string query, bool isCodigoPersonalizado = false, int? codigoEtiqueta = null, bool isPesquisaLocal = false, bool forcarBuscaExata = false)
        {
            IQueryable<PRODUTOS> produtos = null;
            // Custom-code comparisons use this truncated text. Name and category searches use the
            // full query.
            var queryCodigoPersonalizado = query.Truncate(13);

            // Example: "123" with isCodigoPersonalizado false matches CODIGO == 123 only. With it
            // true, the text is compared against CODIGOPERSONALIZADO either exactly or as a
            // substring. "0123" also parses, to 123.
            if (int.TryParse(query, out var codigo))
            {
                if (isCodigoPersonalizado)
                {
                    if (forcarBuscaExata)
                    {
                        produtos = dbSet.Where(p =>
                            p.CODIGOPERSONALIZADO == queryCodigoPersonalizado);
                    }
                    else
                    {
                        produtos = dbSet.Where(p =>
                            p.CODIGOPERSONALIZADO.Contains(queryCodigoPersonalizado));
                    }
                }                    
                else
                    produtos = dbSet.Where(p => 
                        p.CODIGO == codigo);  
            }
            else
            {
                if (isCodigoPersonalizado && forcarBuscaExata) {
                    // The local branch normalises both sides with ToAccentCaseInsensitive. The
                    // other branch uses plain equality, leaving case and accent handling to the
                    // data source.
                    if (isPesquisaLocal)
                    {
                        produtos = dbSet.Where(p =>
                            p.CODIGOPERSONALIZADO.ToAccentCaseInsensitive() == queryCodigoPersonalizado.ToAccentCaseInsensitive());
                    }
                    else
                    {
                        produtos = dbSet.Where(p =>
                            p.CODIGOPERSONALIZADO == queryCodigoPersonalizado);
                    }
                } else
                {
                    // This is a substring search. The custom code is only considered when
                    // isCodigoPersonalizado is true. The local branch searches NomeExtendido and
                    // the category description. The other branch searches NOME, the category
                    // description and the customization description of each size.
                    if (isPesquisaLocal)
                    {
                        produtos = dbSet.Where(p =>
                            (isCodigoPersonalizado && p.CODIGOPERSONALIZADO.ToAccentCaseInsensitive().Contains(queryCodigoPersonalizado.ToAccentCaseInsensitive())) ||
                            p.NomeExtendido.ToAccentCaseInsensitive().Contains(query.ToAccentCaseInsensitive()) ||
                            p.ETIQUETAS.DESCRICAO.ToAccentCaseInsensitive().Contains(query.ToAccentCaseInsensitive()));
                    }
                    else
                    {
                        // ToLower on both sides makes the match case-insensitive; for example,
                        // "coca" finds "Coca-Cola". The PRODUTOTAMANHO null check skips detail
                        // rows without a size before their customization is read.
                        produtos = dbSet.Where(p =>
                            (isCodigoPersonalizado && p.CODIGOPERSONALIZADO.Contains(queryCodigoPersonalizado)) ||
                            p.NOME.ToLower().Contains(query.ToLower()) ||
                            p.ETIQUETAS.DESCRICAO.ToLower().Contains(query.ToLower()) ||
                            p.PRODUTODETALHE.Any(pd => pd.PRODUTOTAMANHO != null && pd.PRODUTOTAMANHO.PRODUTOPERSONALIZADO.DESCRICAO.ToLower().Contains(query.ToLower())));
                    }
                }
            }

            // A category of zero or less is treated as no filter.
            if (codigoEtiqueta.HasValue && codigoEtiqueta > 0)
                produtos = produtos
                    .Where(p => p.CODIGOETIQUETA == codigoEtiqueta);

            produtos = Ordenar(produtos);

            return produtos;
        }

        /// <summary>
        /// Works on the product's loaded PRODUTODETALHE collection. It returns the first
        /// non-deleted detail without a size, in collection order, or null when there is none.
        /// </summary>
        public static PRODUTODETALHE RetornaProdutoDetalhePrincipal(this PRODUTOS item)
        {
            if (item.PERSONALIZAVEL)
                throw new Exception("Método não aceito para produtos personalizáveis.");            

            var detalhe = item.PRODUTODETALHE
                .Where(p =>
                    p.DATADELETE == null
                    && p.CODIGOPRODUTOTAMANHO == null)
                .FirstOrDefault();

            return detalhe;
        }

        /// <summary>
        /// Returns only non-deleted size rows whose size is also not deleted, cheapest first and
        /// then by product name. The result is deferred, so it is re-evaluated each time it is
        /// enumerated.
        /// </summary>
        public static IEnumerable<PRODUTODETALHE> RetornaProdutosDetalheTamanhos(this PRODUTOS item)
        {
            if (!item.PERSONALIZAVEL)
                throw new Exception("Método não aceito para produtos não personalizáveis.");
                        
            var detalhes = item.PRODUTODETALHE
                .Where(p =>
                    p.DATADELETE == null
                    && p.CODIGOPRODUTOTAMANHO != null
                    && p.PRODUTOTAMANHO.DATADELETE == null
                )
                .OrderBy(p => p.PRECOVENDA)
                .ThenBy(p => p.PRODUTOS.NOME);

            return detalhes;
        }

        /// <summary>
        /// Adds paused rows to the exclusions. ConsumerRestaurante and unlisted platforms add no
        /// flag filter; each other platform keeps only rows with its flag set.
        /// </summary>
        public static IEnumerable<PRODUTODETALHE> RetornaProdutosDetalheTamanhosParaVenda(this PRODUTOS item, PlataformaVendaProdutos plataforma = PlataformaVendaProdutos.ConsumerRestaurante)
        {
            if (!item.PERSONALIZAVEL)
                throw new Exception("Método não aceito para produtos não personalizáveis.");

            var detalhes = item.PRODUTODETALHE
                .Where(p =>
                    p.DATADELETE == null &&
                    p.CODIGOPRODUTOTAMANHO != null &&
                    p.PRODUTOTAMANHO.DATADELETE == null &&
                    p.DATAPAUSADO == null);

            switch (plataforma)
            {
                case PlataformaVendaProdutos.ConsumerRestaurante:
                    break;
                case PlataformaVendaProdutos.ComandaMobadega:
                    detalhes = detalhes.Where(p => p.DESKTOP);
                    break;
                case PlataformaVendaProdutos.ComandaMobile:
                    detalhes = detalhes.Where(p => p.COMANDAMOBILE);
                    break;
                case PlataformaVendaProdutos.CardapioDigital:
                    detalhes = detalhes.Where(p => p.CARDAPIODIGITAL);
                    break;
                case PlataformaVendaProdutos.MeldaNia:
                    detalhes = detalhes.Where(p => p.MELDANIA);
                    break;
                default:
                    break;
            }

            detalhes = detalhes
                .OrderBy(p => p.PRECOVENDA)
                .ThenBy(p => p.PRODUTOS.NOME);

            return detalhes;
        }
        
        /// <summary>
        /// Returns an empty string on success, or the message for the first blocking detail.
        /// Nothing is saved here: the caller has to save the context for the changes to persist.
        /// </summary>
        public static string ExcluirProduto(this PRODUTOS item, ConsumerContext context, List<PRODUTODETALHE> produtosDetalhe)
        {
            if (!item.PERSONALIZAVEL)
                throw new Exception("Método não aceito para produtos não personalizáveis.");

            var mensagem = string.Empty;

            // Discards the context's pending changes first, so only the changes made below are
            // staged.
            ConsumerContext.UndoingChangesDbContextLevel(context);
            
            foreach (var detalhe in produtosDetalhe)
            {
                // The NFC-e configuration is read from the first CONFIGNFCE row on every loop
                // pass.
                if (context.CONFIGNFCE.FirstOrDefault().UTILIZANFCE == 1)
                {
                    var inicio = context.CONFIGNFCE.FirstOrDefault().DATAINICIALUSO;

                    // Blocks when the product uses NFC-e and the detail is in a closed order with
                    // a positive total. That order must have closed on or after the NFC-e start
                    // date and have no note emitted, meaning NOTAEMITIDA is 0 or null.
                    if (detalhe.PRODUTOS?.UTILIZANFCE == 1 && detalhe.ITENSPEDIDO
                        .Where(i => i.DATADELETE == null
                            && i.PEDIDOS.DATADELETE == null
                            && i.PEDIDOS.DATAFECHAMENTO != null
                            && i.PEDIDOS.VALORTOTAL > 0
                            && i.PEDIDOS.DATAFECHAMENTO >= inicio
                            && (i.PEDIDOS.NOTAEMITIDA == 0 || i.PEDIDOS.NOTAEMITIDA == null)
                        ).Count() > 0)
                    {
                        mensagem = "Não é possível excluir este produto porque ele está vinculado à um pedido com NF pendente para emissão.";
                        return mensagem;
                    }
                }

                // Any non-deleted item in a still-open order blocks deletion, whether or not NFC-e
                // is in use.
                if (detalhe.ITENSPEDIDO
                    .Where(i => i.DATADELETE == null
                        && i.PEDIDOS.DATADELETE == null
                        && i.PEDIDOS.DATAFECHAMENTO == null
                    ).Count() > 0)
                {
                    mensagem = "Não é possível excluir este produto porque ele está vinculado à um pedido em aberto.";
                    return mensagem;
                }

                // Soft delete. Detail rows handled before a blocking one already carry this date
                // in memory when the method returns early.
                detalhe.DATADELETE = DateTime.Now;
            }

            // The prefix marks the name visibly, and "S" removes the product from
            // ListarTodosParaVenda and from the default "N" listings.
            item.NOME = $"* Excluído * {item.NOME}";
            item.DESCONTINUADO = "S";

            if (!string.IsNullOrEmpty(mensagem))
                ConsumerContext.UndoingChangesDbContextLevel(context);

            return mensagem;
        }

        /// <summary>
        /// Returns the first active, non-discontinued product of the same type whose name matches
        /// case-insensitively, or null. A codigoCategoria of zero or less searches every category.
        /// </summary>
        public static PRODUTOS RetornaProdutoNomeDuplicado(this IDbSet<PRODUTOS> dbSet, string nome, ProdutoTipos tipo, int codigoCategoria, int? codigoProduto = null)
        {
            if (dbSet == null)
                throw new ArgumentNullException("set");

            var codigoProdutoTipo = (int)tipo;
            // When editing, pass the product's own code so that the product is not reported as its
            // own duplicate.
            var query = codigoProduto == null ? dbSet : dbSet.Where(p => p.CODIGO != codigoProduto);

            var produtos = query
                            .FirstOrDefault(p =>
                                      p.ETIQUETAS.DATADELETE == null
                                && p.DESCONTINUADO != "S" 
                                && p.CODIGOPRODUTOTIPO == codigoProdutoTipo
                                && (codigoCategoria > 0 ? p.CODIGOETIQUETA == codigoCategoria : true)
                                && p.NOME.ToLower() == nome.ToLower());

            return produtos;
        }
    }
}
