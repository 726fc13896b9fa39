/*
 * Describes an order view: the PedidoBase fields plus the digital-menu password, an editable flag,
 * the number and integration data; Integracao is null unless set.
 */
using System;
using CALVONO.Common;

namespace Consumer.ServiceAbstractions.Services.Pedidos.PedidoModels
{
    public class PedidoVisaoModel : PedidoBase
    {
        public string CardapioDigitalSenha { get; set; }
        public bool Editavel { get; set; }
        public int? Numero { get; set; }
        public bool OrigemIntegracao { get; set; }
        public IntegracaoPedidoModels.IntegracaoInfoModel Integracao { get; set; }
    }
}
