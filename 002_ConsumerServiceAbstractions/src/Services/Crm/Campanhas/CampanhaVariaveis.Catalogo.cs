using System.Collections.Generic;
using System.Linq;

namespace Consumer.ServiceAbstractions.Services.Crm.Campanhas
{
    public static partial class CampanhaVariaveis
    {
        /// <summary>
        /// Variables a campaign message can use; each has a reader in the campaign resolver.
        /// </summary>
        public static IReadOnlyList<CampanhaVariavel> Disponiveis { get; } = new List<CampanhaVariavel>
        {
            new CampanhaVariavel(NomeCliente, "nomecliente", "Nome do cliente", "Nome completo do cliente", "Maria da Silva", ""),
            new CampanhaVariavel(PrimeiroNome, "primeironome", "Primeiro nome", "Primeiro nome do cliente", "Maria", ""),
            new CampanhaVariavel(ProdutoPreferido, "produtopreferido", "Produto preferido", "Produto que o cliente mais pede", "Pizza Calabresa", ""),
            new CampanhaVariavel(LinkCardapio, "linkcardapio", "Link do cardápio", "Endereço do cardápio digital", "https://cardapio.exemplo", ""),
        };

        /// <summary>
        /// Template names (lowercase) of variables that the official API cannot fill.
        /// </summary>
        public static IReadOnlyList<string> IndisponiveisMeta { get; } = new List<string>
        {
            "codigopedido", "ultimacompra", "saldocashbackconsumer"
        };

        /// <summary>
        /// The available variable whose template name is exactly nomeMeta; null when none is.
        /// </summary>
        public static CampanhaVariavel BuscarPorNomeMeta(string nomeMeta)
        {
            return Disponiveis.FirstOrDefault(v => v.NomeMeta == nomeMeta);
        }
    }
}
