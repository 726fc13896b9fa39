using System.Collections.Generic;
using System.Linq;

namespace Consumer.Services.V20.Produtos
{
    public static class GorjetaDuplicidade
    {
        /// <summary>
        /// Retorna os detalhes que aparecem mais de uma vez na lista recebida.
        /// Ordenado em ordem crescente.
        /// </summary>
        public static List<int> ListarDetalhesDuplicados(IEnumerable<int> codigosDetalhe)
        {
            // A null input yields an empty list instead of throwing, so callers can pass an
            // optional collection directly.
            if (codigosDetalhe == null) return new List<int>();
            // Example: 5, 3, 5, 3, 3, 7 returns 3, 5; each duplicated code appears once, however
            // many times it repeats.
            return codigosDetalhe
                .GroupBy(r => r)
                .Where(r => r.Count() > 1)
                .Select(r => r.Key)
                .OrderBy(r => r)
                .ToList();
        }
    }
}
