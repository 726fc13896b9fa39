using System;
using Consumer.ServiceAbstractions.Services.Financas.PixOnlineModels;

namespace CALVONO.Consumer.Mobile.Areas.Comanda.Models
{
    /// <summary>
    /// Pagamento por PIX online: além dos dados da inclusão de pagamento, a cobrança gerada e
    /// o momento em que o QR Code deixa de valer.
    /// </summary>
    public class AddPagamentoPixViewModel : AddPagamentoViewModel
    {
        public TransacaoPagamentoPix TransacaoPagtoPix { get; set; }

        public DateTime ExpiresAt { get; set; }
    }
}
