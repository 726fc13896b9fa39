/*
 * Builds Entity Framework queries and in-memory lookups over product-detail rows, dropping
 * soft-deleted rows (DATADELETE set), paused rows (DATAPAUSADO set), discontinued products and
 * rows whose label is deleted. Several listing helpers delegate to the first
 * ListarTodosParaVendaPorTipo overload, which supplies default type codes, applies a sales-channel
 * flag and sorts by label description, then product name. Other members start from one loaded item
 * and walk its navigation collections to find linked sheets, promotions, wizard options and combo
 * options, or to recompute stored costs. The returned queries are not executed here, so the
 * database is only hit when the caller enumerates them.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using CALVONO.Common;
using CALVONO.Common.Extensions;
using CALVONO.Consumer.Data.Entities;

namespace CALVONO.Consumer.Data.Context {
	public static class DbSetProdutoDetalheExtensions {
		/// <summary>
		/// Runs in memory through the loaded complement links, because the lambdas are delegates
		/// rather than expressions. It keeps links whose target detail is not deleted, orders them
		/// by that detail's product name and returns the target details. AsQueryable only wraps
		/// that in-memory sequence.
		/// </summary>
		public static IQueryable<PRODUTODETALHE> ListarComplementosPorProdutoDetalhe(this PRODUTODETALHE item) {
			return item.PRODUTODETALHECOMPLEMENTOS_ComplVinculados.Where(delegate(PRODUTODETALHECOMPLEMENTO p) { return !p.PRODUTODETALHE.DATADELETE.HasValue; }).OrderBy<PRODUTODETALHECOMPLEMENTO, string>(delegate(PRODUTODETALHECOMPLEMENTO p) { return p.PRODUTODETALHE.PRODUTOS.NOME; }).Select<PRODUTODETALHECOMPLEMENTO, PRODUTODETALHE>(delegate(PRODUTODETALHECOMPLEMENTO r) { return r.PRODUTODETALHE; })
				.AsQueryable();
		}
		
		/// <summary>
		/// Lists non-deleted details of the given product types whose product has DESCONTINUADO
		/// exactly "N". The tipos list must not be null, because ToArray is called on it.
		/// </summary>
		public static IQueryable<PRODUTODETALHE> ListarPorTipoProduto(this IDbSet<PRODUTODETALHE> dbSet, List<ProdutoTipos> tipos) {
      if (dbSet == null) {
        throw new ArgumentNullException("set");
      }
      
      // Converte list para nullable<int>
      var codigosProdutoTipo = Array.ConvertAll(tipos.ToArray(), (value) => new int?((int)value)).ToList();
      
      // Where
      return dbSet
        .Where(p => !p.PRODUTOS.ETIQUETAS.DATADELETE.HasValue &&
          codigosProdutoTipo.Contains(p.PRODUTOS.CODIGOPRODUTOTIPO) &&
          p.PRODUTOS.DESCONTINUADO == "N" &&
          !p.DATADELETE.HasValue)
        .OrderBy(p => p.PRODUTOS.ETIQUETAS.DESCRICAO)
        .ThenBy(p => p.PRODUTOS.NOME);
    }
		
		/// <summary>
		/// Finds other sellable details that share the same customizable-product code through their
		/// size, excluding the current product. Details that are paused or have DESCONTINUADO other
		/// than "N" are left out, and the result is sorted by product name.
		/// </summary>
		public static IQueryable<PRODUTODETALHE> ListarProdutosDetalhePossiveisMeioMeioParaVenda(this DbSet<PRODUTODETALHE> dbSet,
			int codigoProdutoPersonalizado,
			int codigoProdutoAtual,
			PlataformaVendaProdutos plataforma
		) {
      IQueryable<PRODUTODETALHE> query = dbSet
				.Where(p => !p.DATADELETE.HasValue &&
					!p.DATAPAUSADO.HasValue &&
					p.PRODUTOS.DESCONTINUADO == "N" &&
					!p.PRODUTOS.ETIQUETAS.DATADELETE.HasValue &&
					p.PRODUTOTAMANHO.CODIGOPRODUTOPERSONALIZADO == codigoProdutoPersonalizado &&
					p.CODIGOPRODUTO != codigoProdutoAtual);
			
			// Each case adds its channel flag filter. A platform value with no case here, such as
			// Outros, leaves the query unfiltered by channel.
			switch (plataforma) {
				case PlataformaVendaProdutos.VendaOnline:
					query = query.Where(p => p.DESKTOP);
					break;
				
				case PlataformaVendaProdutos.ComandaMobile:
					query = query.Where(p => p.COMANDAMOBILE);
					break;
				
				case PlataformaVendaProdutos.Cardapio:
					query = query.Where(p => p.CARDAPIODIGITAL);
					break;
				
				case PlataformaVendaProdutos.Meldania:
					query = query.Where(p => p.MELDANIA);
					break;
			}
			
			return query.OrderBy(p => p.PRODUTOS.NOME);
		}
		
		/// <summary>
		/// Results are not tracked by the context, so changes made to them are not picked up on
		/// save. This ordering replaces any earlier OrderBy on the source.
		/// </summary>
		public static IQueryable<PRODUTODETALHE> ApenasComanda(this IQueryable<PRODUTODETALHE> dbSet) {
			return dbSet.AsNoTracking().Where(p => p.COMANDAMOBILE).OrderBy(p => p.PRODUTOS.NOME);
		}
		
		public static IQueryable<PRODUTODETALHE> ApenasCardapio(this IQueryable<PRODUTODETALHE> dbSet) {
			return dbSet.AsNoTracking().Where(p => p.CARDAPIODIGITAL).OrderBy(p => p.PRODUTOS.NOME);
		}
		
		public static IQueryable<PRODUTODETALHE> ApenasMeldania(this IQueryable<PRODUTODETALHE> dbSet) {
			return dbSet.AsNoTracking().Where(p => p.MELDANIA).OrderBy(p => p.PRODUTOS.NOME);
		}

		/// <summary>
		/// Returns the sheet entry whose CODIGOPRODUTODETALHE equals the given parent code, or null
		/// if none matches.
		/// </summary>
		public static PRODUTOFICHA RetornaFicha(this PRODUTODETALHE item, int codigoProdutoDetalhePai) {
			return item.FICHASDOITEM.FirstOrDefault(f => f.CODIGOPRODUTODETALHE == codigoProdutoDetalhePai);
  		}
  		
		/// <summary>
		/// The result is still an unexecuted query. It keeps only details with a size code whose
		/// size is not deleted, and orders by sale price so the cheapest comes first.
		/// </summary>
		public static IEnumerable<PRODUTODETALHE> RetornaProdutosDetalhePersonalizavelPorCodigoProdutoParaVenda(this DbSet<PRODUTODETALHE> dbSet,
			int codigoProduto,
			PlataformaVendaProdutos plataforma
		) {
      IQueryable<PRODUTODETALHE> query = dbSet
        .Where(pd => pd.PRODUTOS.CODIGO == codigoProduto &&
          pd.PRODUTOS.PERSONALIZAVEL &&
          !pd.DATADELETE.HasValue &&
          !pd.DATAPAUSADO.HasValue &&
          pd.CODIGOPRODUTOTAMANHO.HasValue &&
          !pd.PRODUTOTAMANHO.DATADELETE.HasValue);
          
      switch (plataforma) {
				case PlataformaVendaProdutos.VendaOnline:
					query = query.Where(p => p.DESKTOP);
					break;
				
				case PlataformaVendaProdutos.ComandaMobile:
					query = query.Where(p => p.COMANDAMOBILE);
					break;
				
				case PlataformaVendaProdutos.Cardapio:
					query = query.Where(p => p.CARDAPIODIGITAL);
					break;
				
				case PlataformaVendaProdutos.Meldania:
					query = query.Where(p => p.MELDANIA);
					break;
			}
			
			return query.OrderBy(p => p.PRECOVENDA);
		}
		
		/// <summary>
		/// Each FICHASDOITEM entry points to a detail whose sheet uses this item. Entries are kept
		/// when that detail is not deleted and it either has no size or its size is not deleted.
		/// </summary>
		public static IEnumerable<PRODUTODETALHE> ListaVinculosFicha(this PRODUTODETALHE item) {
			return item.FICHASDOITEM.Where(f => !f.PRODUTODETALHE.DATADELETE.HasValue && (f.PRODUTODETALHE.PRODUTOTAMANHO == null || !f.PRODUTODETALHE.PRODUTOTAMANHO.DATADELETE.HasValue)).Select(i => i.PRODUTODETALHE);
		}
		
		/// <summary>
		/// Returns 0 without changes unless the item is of type Insumo. Otherwise it recomputes the
		/// cost of every sheet that uses it, changing only the tracked entities and saving nothing.
		/// </summary>
		public static int AtualizarPrecoCustoFichasTecnicasDesseInsumo(this PRODUTODETALHE item) {
			if (item.PRODUTOS.CODIGOPRODUTOTIPO != (int)ProdutoTipos.Insumo) {
				return 0;
			}
			
			var billsOfMaterial = ListaVinculosFicha(item).ToList();
			
			foreach (var billOfMaterial in billsOfMaterial.ToList()) {
				// Missing quantities or costs count as zero. For example, 2 × 3.50 plus 0.5 × 10
				// gives 12.00.
				var custoFicha = billOfMaterial.ITENSDAFICHA.Sum(f => f.QUANTIDADE.GetValueOrDefault() * f.PRODUTODETALHEITEM.PRECOCUSTO.GetValueOrDefault());

				// Writes and stamps DATAUPDATE only when the value changed. The returned count is
				// still every sheet examined, not only the changed ones.
				if (custoFicha != billOfMaterial.PRECOCUSTO) {
					billOfMaterial.PRECOCUSTO = custoFicha;
					billOfMaterial.DATAUPDATE = DateTime.Now;
				}
			}
			
			return billsOfMaterial.Count;
		}
		
		/// <summary>
		/// A promotion is kept only if the link, the promotion and this detail are all not deleted
		/// and the detail is not paused.
		/// </summary>
		public static IEnumerable<PROMOCAO> ListaVinculosPromocoes(this PRODUTODETALHE item) {
			return item.PROMOCAOPRODUTODETALHE.Where(i => !i.DATADELETE.HasValue && !i.PROMOCAO.DATADELETE.HasValue && !i.PRODUTODETALHE.DATADELETE.HasValue && !i.PRODUTODETALHE.DATAPAUSADO.HasValue).Select(i => i.PROMOCAO);
		}
		
		public static IEnumerable<WIZARDOPCOES> ListaVinculosWizardOpcoes(this PRODUTODETALHE item) {
			return item.WIZARDOPCOES.Where(i => !i.DATADELETE.HasValue && !i.WIZARDPERGUNTAS.DATADELETE.HasValue && !i.PRODUTODETALHE.DATADELETE.HasValue);
		}
		
		public static IEnumerable<COMBOITEMOPCAO> ListaVinculosComboOpcao(this PRODUTODETALHE item) {
			return item.COMBOITEMOPCAO.Where(i => !i.DATADELETE.HasValue && !i.COMBOITEM.DATADELETE.HasValue && !i.COMBOITEM.PRODUTODETALHE.DATADELETE.HasValue).Select(i => i);
		}
		
		/// <summary>
		/// This is the common filter behind most listing helpers. DESCONTINUADO is compared with !=
		/// "S" here, so any value other than "S" passes. Products whose commercial unit code is "l"
		/// are excluded.
		/// </summary>
		public static IQueryable<PRODUTODETALHE> ListarTodosParaVendaPorTipo(this IDbSet<PRODUTODETALHE> dbSet,
			PlataformaVendaProdutos plataforma = PlataformaVendaProdutos.Outros,
			int?[] codigoProdutoTipo = null,
			bool incluirPausados = false
		) {
			if (dbSet == null) {
				throw new ArgumentNullException("set");
			}
			
			// Both null and an empty array fall back to Venda, Kit and Secao. This is why callers
			// that pass an empty params array still get those types.
			if (codigoProdutoTipo == null || codigoProdutoTipo.Length == 0) {
				codigoProdutoTipo = new int?[]{
					(int)ProdutoTipos.Venda,
					(int)ProdutoTipos.Kit,
					(int)ProdutoTipos.Secao
				};
			}

      var query = dbSet.Where(p => !p.PRODUTOS.ETIQUETAS.DATADELETE.HasValue &&
        p.PRODUTOS.DESCONTINUADO != "S" &&
        !p.DATADELETE.HasValue &&
        p.PRODUTOS.UNIDADECOMERCIALIZACAO1.SIGLA != "l"
      ).Where(p => codigoProdutoTipo.Contains(p.PRODUTOS.CODIGOPRODUTOTIPO)
      ).Where(p => !p.PRODUTOTAMANHO.DATADELETE.HasValue);
      
			// By default, paused details are excluded.
			if (!incluirPausados) {
        query = query.Where(p => !p.DATAPAUSADO.HasValue);
			}
			
			// Verifica onde aparece
			switch (plataforma) {
				// This is the only switch in the file with a Totem case. Outros matches no case
				// and adds no channel filter.
				case PlataformaVendaProdutos.VendaOnline:
					query = query.Where(p => p.DESKTOP);
					break;
				
				case PlataformaVendaProdutos.ComandaMobile:
					query = query.Where(p => p.COMANDAMOBILE);
					break;
				
				case PlataformaVendaProdutos.Cardapio:
					query = query.Where(p => p.CARDAPIODIGITAL);
					break;
				
				case PlataformaVendaProdutos.Meldania:
					query = query.Where(p => p.MELDANIA);
					break;
				
				case PlataformaVendaProdutos.Totem:
					query = query.Where(p => p.TOTEM);
					break;
			}
			
			return query.OrderBy(p => p.PRODUTOS.ETIQUETAS.DESCRICAO)
				.ThenBy(p => p.PRODUTOS.NOME);
		}
		
		/// <summary>
		/// Same as above for one type, never including paused details.
		/// </summary>
		public static IQueryable<PRODUTODETALHE> ListarTodosParaVendaPorTipo(this IDbSet<PRODUTODETALHE> dbSet,
			ProdutoTipos tipoProduto,
			PlataformaVendaProdutos plataforma = PlataformaVendaProdutos.Outros
		) {
			return dbSet.ListarTodosParaVendaPorTipo(plataforma, new int?[]{(int)tipoProduto}, false);
		}
		
		/// <summary>
		/// Covers every channel and the default types Venda, Kit and Secao.
		/// </summary>
		public static IQueryable<PRODUTODETALHE> ListarTodosParaVenda(this IDbSet<PRODUTODETALHE> dbSet,
			bool incluirPausados = false
		) {
			return dbSet.ListarTodosParaVendaPorTipo(PlataformaVendaProdutos.Outros, null, incluirPausados);
		}
		
		/// <summary>
		/// An empty params array yields the default types.
		/// </summary>
		public static IQueryable<PRODUTODETALHE> ListarCardapioDigital(this IDbSet<PRODUTODETALHE> dbSet,
			params int?[] codigoProdutoTipo
		) {
			return dbSet.ListarTodosParaVendaPorTipo(PlataformaVendaProdutos.Cardapio, codigoProdutoTipo, false);
		}
		
		/// <summary>
		/// Passes the Meldania platform, so the filter is on the MELDANIA flag.
		/// </summary>
		public static IQueryable<PRODUTODETALHE> ListarVendaOnline(this IDbSet<PRODUTODETALHE> dbSet,
			params int?[] codigoProdutoTipo
		) {
			return dbSet.ListarTodosParaVendaPorTipo(PlataformaVendaProdutos.Meldania, codigoProdutoTipo, false);
		}
		
		/// <summary>
		/// Unlike ListarTodosParaVendaPorTipo, this also admits Cardapio-type products and applies
		/// no switch on channel flags. The default type list is fixed here.
		/// </summary>
		public static IQueryable<PRODUTODETALHE> ListarMeldania(this IDbSet<PRODUTODETALHE> dbSet,
			bool incluirProdutos = false,
			bool ocultarInternos = true,
			bool incluirPausados = false
		) {
			if (dbSet == null) {
				throw new ArgumentNullException("set");
			}

      int?[] codigoProdutoTipo = new int?[]{
				(int)ProdutoTipos.Venda,
				(int)ProdutoTipos.Cardapio,
				(int)ProdutoTipos.Kit,
				(int)ProdutoTipos.Secao
			};
			
      var query =
        dbSet.Where(p => !p.PRODUTOS.ETIQUETAS.DATADELETE.HasValue &&
          p.PRODUTOS.DESCONTINUADO != "S" &&
          !p.DATADELETE.HasValue &&
          p.PRODUTOS.UNIDADECOMERCIALIZACAO1.SIGLA != "l" &&
          codigoProdutoTipo.Contains(p.PRODUTOS.CODIGOPRODUTOTIPO) &&
          !p.PRODUTOTAMANHO.DATADELETE.HasValue
      );

      if (ocultarInternos) {
        // Unless internal items may be shown, an item must be flagged for Meldania or the digital
        // menu, or be of type Cardapio. Items flagged only for the waiter app or the kiosk are
        // hidden.
        query = query.Where(p => p.MELDANIA == true || p.CARDAPIODIGITAL == true || p.PRODUTOS.CODIGOPRODUTOTIPO == (int)ProdutoTipos.Cardapio);
      }

      if (!incluirPausados) {
        query = query.Where(p => !p.DATAPAUSADO.HasValue);
			}

			// The Includes load the related rows together with each detail. Because the results
			// are not tracked, both branches return the same ordering.
			if (incluirProdutos) {
				return query
          .Include(x => x.PRODUTOS)
          .Include(x => x.PRODUTOS.ETIQUETAS)
          .Include(x => x.PRODUTOS.PRODUTOTIPO)
          .Include(x => x.PRODUTOTAMANHO)
          .Include(x => x.PRODUTOTAMANHO.PRODUTOPERSONALIZADO)
          .Include(x => x.COMBOITEM)
          .Include(x => x.COMBOITEMOPCAO)
          .Include(x => x.PRODUTOS.UNIDADECOMERCIALIZACAO1)
          .OrderBy(p => p.PRODUTOS.ETIQUETAS.DESCRICAO)
          .ThenBy(p => p.PRODUTOS.NOME)
          .AsNoTracking()
          ;
			}
			
			return query
        .OrderBy(p => p.PRODUTOS.ETIQUETAS.DESCRICAO)
        .ThenBy(p => p.PRODUTOS.NOME)
        .AsNoTracking()
        ;
		}
		
		/// <summary>
		/// Restricts to COMANDAMOBILE. An empty params array uses the default types.
		/// </summary>
		public static IQueryable<PRODUTODETALHE> ListarComanda(this IDbSet<PRODUTODETALHE> dbSet,
			params Nullable<int>[] codigoProdutoTipo
		) {
			return dbSet.ListarTodosParaVendaPorTipo(PlataformaVendaProdutos.ComandaMobile, codigoProdutoTipo, false);
		}
		
		/// <summary>
		/// Kit is removed after the defaults are applied, so calling with no types returns only
		/// Venda and Secao.
		/// </summary>
		public static IQueryable<PRODUTODETALHE> ListarFiscal(this IDbSet<PRODUTODETALHE> dbSet,
			params int?[] codigoProdutoTipo
		) {
			return dbSet.ListarTodosParaVendaPorTipo(PlataformaVendaProdutos.Outros, codigoProdutoTipo, false)
				.Where(p => p.PRODUTOS.CODIGOPRODUTOTIPO != (int)ProdutoTipos.Kit);
		}
		
		/// <summary>
		/// Throws for any product that is not a Kit. For each non-deleted combo slot it adds the
		/// PRECONOCOMBO of the option returned by RetornaOpcaoMaisBarata, or 0 if there is none.
		/// For example, slots costing 10 and 4.50 give 14.50.
		/// </summary>
		public static decimal RetornaValorMinimoCombo(this PRODUTODETALHE item) {
			if (item.PRODUTOS.CODIGOPRODUTOTIPO != (int)ProdutoTipos.Kit) {
				throw new Exception("Método não aceito para produtos que não sejam do tipo 'Combo'.");
			}
			
			var result = 0M;
			
			foreach (var combo in item.COMBOITEM.Where(o => !o.DATADELETE.HasValue)) {
				result += combo.RetornaOpcaoMaisBarata()?.PRECONOCOMBO ?? 0M;
			}
			
			return result;
		}
		
		/// <summary>
		/// Counts non-deleted details of the given type. When grouping is on, details that share a
		/// CODIGOPRODUTO count once, so one product with three sizes counts 1 instead of 3.
		/// </summary>
		public static int RetornaQtdCadastrada(this IQueryable<PRODUTODETALHE> dbSet, int codigoTipoProduto, bool agruparProdutoTamanho = false) {
			IQueryable<PRODUTODETALHE> query = dbSet.Where(d => !d.DATADELETE.HasValue && d.PRODUTOS.CODIGOPRODUTOTIPO == codigoTipoProduto);
			
			return agruparProdutoTamanho ? query.GroupBy(d => d.CODIGOPRODUTO).Count() : query.Count();
		}
		
		/// <summary>
		/// Returns true only if at least one non-deleted wizard entry has a non-deleted question
		/// with at least one non-deleted option.
		/// </summary>
		public static bool HasWizard(this PRODUTODETALHE item) {
			if (item.PRODUTODETALHEWIZARD == null) {
				return false;
			}
			
			var q = item.PRODUTODETALHEWIZARD.WIZARD.Where(w => !w.DATADELETE.HasValue && !w.WIZARDPERGUNTAS.DATADELETE.HasValue && w.WIZARDPERGUNTAS.WIZARDOPCOES.Any(x => !x.DATADELETE.HasValue)).Count();
			
			return q > 0;
		}
	}
}
