using System.Collections.Generic;
using System.Linq;
using DeliveryIntegration.Domain.Models;
using MeldaNia.Dto;
using Newtonsoft.Json;
using Consumer.Services.Infra.RepositoriesCmd.Mapping;

namespace Consumer.Services.V20.Pedidos
{
    /// <summary>
    /// Extrai descrição das formas de pagamento vindas das integrações.
    /// </summary>
    public static class FormasPagamentoIntegracao
    {
        /// <summary>MeldaNia: pagamentos do payload do pedido.</summary>
        public static IEnumerable<(int? IdLocal, string Descricao)> ExtrairMeldaNia(string json)
        {
            // A null or empty payload yields null, and the check below turns that into an
            // empty sequence.
            var pedido = string.IsNullOrEmpty(json) ? null : JsonConvert.DeserializeObject<MdPedidoDto>(json);
            if (pedido?.MdPagamentosDto == null) return Enumerable.Empty<(int?, string)>();

            // ToList evaluates the result now, so the deserialized payload is not read again on
            // each enumeration.
            return pedido.MdPagamentosDto
                .Select(pagamento => (IdLocal: (int?)pagamento.CodigoMetodoPagto, pagamento.DescricaoMetodoPagto))
                .ToList();
        }

        /// <summary>DeliveryHub: métodos de pagamento ativos em payments.methods (valor > 0).</summary>
        public static IEnumerable<(int? IdLocal, string Descricao)> ExtrairDeliveryHub(string json)
        {
            DeliveryIntegration.Domain.Models.PedidoModel pedido =
                string.IsNullOrEmpty(json) ? null : JsonConvert.DeserializeObject<DeliveryIntegration.Domain.Models.PedidoModel>(json);
            if (pedido?.Payments?.Methods == null) return Enumerable.Empty<(int?, string)>();

            // Methods whose value is zero or negative are left out. For example, a value of 10 for
            // card and 0 for cash yields only card.
            return pedido.Payments.Methods
                .Where(metodo => metodo.Value > 0)
                .Select(metodo => (IdLocal: metodo.LocalId, metodo.Description))
                .ToList();
        }

        /// <summary>Junta descrições na ordem recebida, preferindo a descrição local quando houver.</summary>
        public static string Descrever(
            IEnumerable<(int? IdLocal, string Descricao)> formas,
            IReadOnlyDictionary<int, string> descricoesLocais)
        {
            // A local description replaces the integration's text only when IdLocal has a value
            // and is found in descricoesLocais. Otherwise the integration's text is kept, and the
            // order stays unchanged.
            return PedidoMap.FormatarFormasPagamento(
                formas.Select(forma => forma.IdLocal.HasValue &&
                    descricoesLocais.TryGetValue(forma.IdLocal.Value, out string descricao)
                        ? descricao
                        : forma.Descricao));
        }
    }
}
