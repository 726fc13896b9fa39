using System.Collections.Generic;
using System.Linq;

namespace Consumer.CommonObjects.RequestResults
{
    /// <summary>
    /// Itens lidos da resposta de uma requisição. Sem itens (conteúdo ausente ou ilegível), o
    /// resultado não é sucesso e <see cref="ReasonPhrase"/> diz o porquê.
    /// </summary>
    public class ListRequestResult<T>
    {
        public const string ConteudoNaoLido = "Não foi possível ler o conteúdo da resposta.";

        public List<T> Items { get; }
        public string ReasonPhrase { get; }

        public ListRequestResult(IEnumerable<T> items)
        {
            Items = items?.ToList();
            if (Items == null)
                ReasonPhrase = ConteudoNaoLido;
        }
    }
}
