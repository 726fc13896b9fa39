using Consumer.CommonObjects;
using Consumer.Resources.Services;
using Consumer.Services.V20.Produtos;
using Consumer.Utils.Extensions.Logging;
using CALVONO.Consumer.Data.Entities;
using System.Collections.Generic;
using System.Linq;

namespace Consumer.Services.V20.Pedidos
{
    public partial class ItemPedidoService
    {
        /// <summary>
        /// Lista os códigos de detalhe de gorjeta duplicados de um pedido.
        /// </summary>
        /// <param name="codPedido">Código do pedido</param>
        /// <returns>Lista com os códigos de detalhe duplicados</returns>
        private List<int> ListarDetalhesGorjetaDuplicadosInternal(int codPedido)
        {
            // Only type-8 lines are checked here, so configured tip products recorded under
            // another type don't count as duplicates.
            var codigosGorjeta = Options.Unit.PedidoItem.ListarDetalhesPorTipo(codPedido,
                8);

            return GorjetaDuplicidade.ListarDetalhesDuplicados(codigosGorjeta);
        }

        /// <summary>
        /// Valida se o pedido possui mais de um item de gorjeta com o mesmo produto de detalhe.
        ///
        /// Implementado para impedir a ocorrência de dupla gorjeta no mesmo pedido.
        /// </summary>
        /// <param name="codPedido">Código do pedido</param>
        /// <exception cref="RuleValidationException">Quando houver duplicidade de item de gorjeta</exception>
        private void ValidarUnicidadeGorjetaInternal(int codPedido)
        {
            var detalhesDuplicados = ListarDetalhesGorjetaDuplicadosInternal(codPedido);
            if (detalhesDuplicados.Count == 0)
            {
                return;
            }

            Logger?.WriteInfo($"Pedido {codPedido}: duplicidade de item de gorjeta detectada nos detalhes {string.Join(", ", detalhesDuplicados)}.");

            // This version throws to stop the operation, while ValidarItensGorjetaInternal returns
            // messages so the caller decides; both use the same duplicate check.
            throw new RuleValidationException(string.Format(PedidoServiceRes.ItemGorjetaDuplicado, codPedido));
        }

        /// <summary>
        /// Realiza as validações relacionadas aos itens de gorjeta do pedido.
        ///
        /// Implementado para bloquear a finalização de pedidos com dupla gorjeta.
        /// </summary>
        /// <param name="codPedido">Código do pedido</param>
        /// <returns>Lista com as mensagens de erro encontradas (vazia quando não há erros)</returns>
        private List<string> ValidarItensGorjetaInternal(int codPedido)
        {
            var erros = new List<string>();

            var detalhesDuplicados = ListarDetalhesGorjetaDuplicadosInternal(codPedido);
            if (detalhesDuplicados.Count > 0)
            {
                Logger?.WriteInfo($"Pedido {codPedido}: duplicidade de item de gorjeta nos detalhes {string.Join(", ", detalhesDuplicados)} - finalização barrada.");
                // One message per order, no matter how many details are duplicated.
                erros.Add(string.Format(PedidoServiceRes.PedidoComItemGorjetaDuplicado, codPedido));
            }

            return erros;
        }
    }
}
