/*
 * Rebuilds the parent/child tree of order items, and sorts a flat item list so that each parent
 * comes before its children. AgruparPorCodigoPai works on deep copies and indexes them by Codigo.
 * It nests an item under its parent only when that parent is a root item whose type and quantity
 * pass PaiAceitaRespostaProduto; every other item stays at the root. OrdenarPaisAntesDosFilhos
 * only sorts and builds no nesting: it keys each child on its parent's position.
 */
using MeldaNia.Dto;
using System.Collections.Generic;
using System.Linq;

namespace Consumer.Services.PedidoOnline.Integracoes.Providers
{
    /// <summary>
    /// Monta a hierarquia pai/filho dos itens do pedido (complemento/pizza escolhida).
    /// </summary>
    public static class MeldaNiaItensHierarquia
    {
        /// <summary>
        /// Tipos de PRODUTO_TIPO que aceitam itens filhos no MeldaNia:
        /// 1 = Matriz (tamanho/pai — pizza escolhida), 5 = Pizza meio a meio (Matriz 1/2).
        /// Demais tipos ficam como itens avulsos no nível raiz.
        /// </summary>
        public static bool PaiAceitaRespostaProduto(int? codigoProdutoTipo, decimal? quantidadePai)
        {
            // A missing, zero or negative parent quantity rejects children whatever the product
            // type is.
            if (!quantidadePai.HasValue || quantidadePai.Value <= 0m) return false;
            return codigoProdutoTipo == 1
                || codigoProdutoTipo == 5;
        }

        /// <summary>
        /// Reagrupa itens no nível raiz: filhos cujo pai já existe na lista passam a ser filhos do pai.
        /// Itens órfãos permanecem no nível raiz.
        /// </summary>
        public static List<MdPedidoItemDto> AgruparPorCodigoPai(IEnumerable<MdPedidoItemDto> itens)
        {
            var resultado = new List<MdPedidoItemDto>();
            if (itens == null) return resultado;

            // Working on copies leaves the caller's items unchanged when children are appended
            // below.
            var planos = itens.Select(Clonar).ToList();
            var porCodigo = new Dictionary<long, MdPedidoItemDto>();
            foreach (var item in planos)
            {
                // When codes repeat, the first item wins, so children attach to that first
                // occurrence.
                if (!porCodigo.ContainsKey(item.Codigo))
                    porCodigo.Add(item.Codigo, item);
            }

            foreach (var item in planos)
            {
                MdPedidoItemDto pai = null;
                // Only one level is built. A parent that has its own CodigoPai is rejected, so its
                // children stay at the root. A child whose parent is absent from the list also
                // stays at the root.
                var temPai = item.CodigoPai.HasValue
                    && porCodigo.TryGetValue(item.CodigoPai.Value, out pai)
                    && !pai.CodigoPai.HasValue
                    && PaiAceitaRespostaProduto(pai.CodigoTipoProduto, pai.Quantidade);

                if (temPai)
                {
                    if (pai.MdItensFilhosDto == null)
                        pai.MdItensFilhosDto = new List<MdPedidoItemDto>();
                    // Children keep their input order and are appended after any children already
                    // copied from the source item.
                    pai.MdItensFilhosDto.Add(item);
                }
                else
                {
                    resultado.Add(item);
                }
            }

            return resultado;
        }

        /// <summary>
        /// Ordena para enviar a API na sequência pai → filho.
        /// </summary>
        public static List<MdPedidoItemDto> OrdenarPaisAntesDosFilhos(IEnumerable<MdPedidoItemDto> itens)
        {
            if (itens == null) return new List<MdPedidoItemDto>();

            var lista = itens.ToList();
            var posicaoPorCodigo = new Dictionary<long, int>();
            for (var idx = 0; idx < lista.Count; idx++)
            {
                if (!posicaoPorCodigo.ContainsKey(lista[idx].Codigo))
                    posicaoPorCodigo.Add(lista[idx].Codigo, idx);
            }

            return lista
                .Select((item, indice) => new { item, indice })
                .OrderBy(x =>
                {
                    // The sort key is the parent's index for a child and the item's own index
                    // otherwise. For [A, B, C with pai A] the keys are 0, 1, 0, so A and C tie and
                    // B comes last.
                    if (!x.item.CodigoPai.HasValue) return x.indice;
                    return posicaoPorCodigo.TryGetValue(x.item.CodigoPai.Value, out var paiIdx)
                        ? paiIdx
                        : x.indice;
                })
                .ThenBy(x => x.item.CodigoPai.HasValue ? 1 : 0)
                .ThenBy(x => x.indice)
                .Select(x => x.item)
                .ToList();
        }

        private static MdPedidoItemDto Clonar(MdPedidoItemDto item)
        {
            // Child lists are cloned recursively, so the copy gets new DTOs and lists at every
            // level, while field values are assigned as they are.
            var clone = new MdPedidoItemDto
            {
                Codigo = item.Codigo,
                CodigoPai = item.CodigoPai,
                CodigoCardapioItem = item.CodigoCardapioItem,
                CodigoGuidCardapioItem = item.CodigoGuidCardapioItem,
                CodigoProdutoDetalhe = item.CodigoProdutoDetalhe,
                CodigoTipoProduto = item.CodigoTipoProduto,
                NomeProduto = item.NomeProduto,
                Quantidade = item.Quantidade,
                ValorCustoUnitario = item.ValorCustoUnitario,
                ValorUnitario = item.ValorUnitario,
                Observacoes = item.Observacoes,
                DataInsert = item.DataInsert,
                MdItensFilhosDto = item.MdItensFilhosDto?.Select(Clonar).ToList()
            };
            return clone;
        }
    }
}
