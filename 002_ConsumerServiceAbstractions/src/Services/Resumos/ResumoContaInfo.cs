using System;
using System.Collections.Generic;
using Consumer.ServiceAbstractions.Services.Resumos.CupomModels;
using Consumer.ServiceAbstractions.Services.Resumos.CupomModels.Commom;

namespace Consumer.ServiceAbstractions.Services.Resumos
{
    /// <summary>
    /// What the bill receipt ("conta") of one order prints: the establishment, the receipt messages, the
    /// order, its delivery, items, payments, campaign balance and the system version.
    /// </summary>
    public class ResumoContaInfo
    {
        /// <summary>When the summary was made; printed as the receipt's print time.</summary>
        public DateTime CriadaEm { get; set; }

        public Version VersaoSistema { get; set; }

        public bool ExibeObservacoes { get; set; }
        public bool ExibeComplementos { get; set; }

        public string MensagemCupom1 { get; set; }
        public string MensagemCupom2 { get; set; }

        public bool ExibeMensagemNaoDocFiscal { get; set; }
        public string MensagemNaoDocFiscal { get; set; }

        public bool ExibeNaoValidoComoRecibo { get; set; }
        public string MensagemNaoValido1 { get; set; }
        public string MensagemNaoValido2 { get; set; }

        public bool ExibeNaoComprovaPagamento { get; set; }
        public string MensagemNaoComprovaPgto { get; set; }

        public EstabelecimentoContaInfo Estabelecimento { get; set; }

        public PedidoContaInfo Pedido { get; set; }

        /// <summary>Null for orders without delivery data.</summary>
        public DeliveryContaInfo Delivery { get; set; }

        public IEnumerable<ImpressaoPedidoItem> Itens { get; set; } = new List<ImpressaoPedidoItem>();

        public FinanceiroContaInfo Financeiro { get; set; }

        /// <summary>Null when the customer takes part in no campaign.</summary>
        public CampanhaContaInfo Campanha { get; set; }
    }
}
