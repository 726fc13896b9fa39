using Consumer.ServiceAbstractions.Services.All;
using System;

namespace Consumer.ServiceAbstractions.Services.Configuracoes.ConfiguracaoEstacaoModels
{
    /// <summary>
    /// Marked Serializable so it can be passed on wherever BaseParam is serialized.
    /// </summary>
    [Serializable]
    public class ReiniciarParam : BaseParam
    {
        /// <summary>
        /// True para Reiniciar Serviço de NFe, False para Aguardar Pedido
        /// </summary>
        public bool ReiniciarNFe { get; set; } = true;

        /// <summary>
        /// True para Reiniciar Serviço de NFCe, False para Aguardar Pedido
        /// </summary>
        public bool ReiniciarNFCe { get; set; } = true;

        public string Motivo { get; set; }
    }
}
