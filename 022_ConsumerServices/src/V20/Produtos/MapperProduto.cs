/*
 * Maps PRODUTOS entities to sale models. The category description comes from the linked ETIQUETAS
 * entity, and the stored type code is cast to ProdutoTipos.
 */
using Consumer.ServiceAbstractions.Services.Produtos;
using Consumer.ServiceAbstractions.Services.Produtos.ProdutoInfoModels;
using Consumer.ServiceAbstractions.Services.Produtos.ProdutoModels;
using CALVONO.Common.Extensions;
using PRODUTOS = CALVONO.Consumer.Data.Entities.PRODUTOS;

namespace Consumer.Services.V20.Produtos
{
    public static class MapperProduto
    {
        public static ProdutoVendaDto Map(this PRODUTOS source)
        {
            var obj = source.MapObject<ProdutoVendaDto>();
            obj.Categoria = source.ETIQUETAS.DESCRICAO;
            obj.Tipo = (CALVONO.Common.ProdutoTipos)source.CODIGOPRODUTOTIPO;
            return obj;
        }

        /// <summary>
        /// permiteEstoqueNegativo defaults to true, so callers that don't pass it never get the
        /// stock suffix on the name.
        /// </summary>
        public static ProdutoVendaViewModel MapToProdutoVendaViewModel(this PRODUTOS source, bool permiteEstoqueNegativo = true)
        {
            var obj = source.MapObject<ProdutoVendaViewModel>();
            obj.Nome = source.NomeExtendido;
            obj.NomeExtendido = source.NomeExtendido;
            obj.CodigoCategoria = source.CODIGOETIQUETA;
            obj.Categoria = source.ETIQUETAS.DESCRICAO;
            obj.PrecoVendaTexto = source.PrecoVendaTexto;
            obj.Tipo = (CALVONO.Common.ProdutoTipos)source.CODIGOPRODUTOTIPO;
            obj.PorKgOuLt = source.PorKgOuLt;
            // PorKg is true only when the commercial unit's sigla equals the Quilo constant; a
            // product without a unit gives false.
            obj.PorKg = source.UNIDADECOMERCIALIZACAO1?.SIGLA == UnidadesComercializacao.Quilo;
            obj.PrecoCusto = source.PRECOCUSTO;
            obj.PrecoVenda = source.PrecoVenda;
            obj.CodigoBarra = source.CodigoBarra;
            // This block sets QtdEstoque only for known stock of zero or below. The "(Sem
            // Estoque)" suffix is added only when negative stock is not allowed.
            if (source.QtdEstoque != null && source.QtdEstoque <= 0)
            {
                if (!permiteEstoqueNegativo)
                    obj.Nome += " (Sem Estoque)";
                obj.QtdEstoque = source.QtdEstoque;
            }
            obj.ControleEstoque = source.EstoqueEhControlado;
            obj.Personalizavel = source.PERSONALIZAVEL;
            return obj;
        }
    }
}
