using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ApiClient.Abstractions.Entregador
{
    /// <summary>
    /// Status de um pedido em entrega, trocado com a API de entregadores (mensagens do hub e
    /// sincronização de status). Nenhum código do sistema lê campos dele: guarda os campos JSON
    /// como vieram, para repassá-los sem perda.
    /// </summary>
    public class StatusModel
    {
        [JsonExtensionData]
        public IDictionary<string, JToken> Dados { get; set; } = new Dictionary<string, JToken>();
    }
}
