/*
 * Finds the complements that a set of product details have in common. It loads each detail's
 * complements, narrows the running list to the CODIGO values every detail offers, filters the
 * result by the sale platform's flag, and maps each remaining row to a sale view model. Errors are
 * logged and returned as a failed list response.
 */
using CALVONO.Common;
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services.Produtos;
using Consumer.ServiceAbstractions.Services.Produtos.ProdutoInfoModels;
using Consumer.Utils.Extensions.Logging;
using CALVONO.Consumer.Data.Entities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Consumer.Services.V20.Produtos
{
    /// <summary>
    /// Product queries over several product details at once.
    /// </summary>
    public class ProdutoHubService : ServiceUnit, IProdutoHubService
    {
        /// <summary>
        /// The complements that every given product detail offers (as for the flavours of a split
        /// size), in the order of the first detail, limited to the platform
        /// as in ListarSabor.
        /// </summary>
        public ListResponse<ProdutoDetalheVendaViewModel> ListarComplementosCompartilhadosPorProdutosDetalheVenda(int[] codProdutoDetalheLista, PlataformaVendaProdutos plataforma)
        {
            try
            {
                // Null means no detail has been read yet. This lets the first detail's list be
                // taken whole instead of being intersected with an empty list.
                List<PRODUTODETALHE> compartilhados = null;

                // A null array counts as empty, and repeated codes are read once. With no codes
                // the list stays null and the result is empty.
                foreach (var codProdutoDetalhe in (codProdutoDetalheLista ?? new int[0]).Distinct())
                {
                    var complementos = Options.Unit.ProdutoDetalhe.ListarComplementos(codProdutoDetalhe).ToList();
                    // Keeps the running entries whose CODIGO this detail also offers, in the order
                    // of the first detail. For example, {1,2,3} then {3,1} gives [1,3].
                    compartilhados = compartilhados == null
                        ? complementos
                        : compartilhados.Where(c => complementos.Any(o => o.CODIGO == c.CODIGO)).ToList();
                }

                // Desktop, MobileComanda, CardapioDigital and MeldaNia each test their own row
                // flag. Any other platform value keeps every row.
                var lista = (compartilhados ?? new List<PRODUTODETALHE>())
                    .Where(r => plataforma == PlataformaVendaProdutos.Desktop ? r.DESKTOP
                        : plataforma == PlataformaVendaProdutos.MobileComanda ? r.COMANDAMOBILE
                        : plataforma == PlataformaVendaProdutos.CardapioDigital ? r.CARDAPIODIGITAL
                        : plataforma == PlataformaVendaProdutos.MeldaNia ? r.MELDANIA
                        : true)
                    .Select(r =>
                    {
                        // The fields set after MapDetalheVenda overwrite what it filled in, taking
                        // the product name and tag from the row's PRODUTOS.
                        var model = MapperInfo.MapDetalheVenda(r);
                        model.CodigoProdutoDetalhe = r.CODIGO;
                        model.CodigoCategoriaProduto = r.PRODUTOS.CODIGOETIQUETA;
                        model.NomeProduto = r.PRODUTOS.NOME;
                        model.Valor = r.PRECOVENDA;
                        return model;
                    })
                    .ToList();

                return new ListResponse<ProdutoDetalheVendaViewModel>(lista);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ListResponse<ProdutoDetalheVendaViewModel>(ex);
            }
        }
    }
}
