/*
 * Holds the outcome flags of a payment step: finalize, print, refresh, print a service ticket and
 * finalize the delivery status. It also carries an optional fiado LancamentoParam and the
 * PagamentoPos list, which stays null until assigned.
 */
using System.Collections.Generic;

namespace Consumer.ServiceAbstractions.Services.Financas.PagamentoModels
{
    public class RespostaPagamento
    {
        public bool Finalizar { get; set; }
        public bool Imprimir { get; set; }
        public Consumer.ServiceAbstractions.Services.Financas.ContaCorrenteModels.LancamentoParam Fiado { get; set; }
        public bool Atualizar { get; set; }
        public bool ImprimirSenhaAtendimento { get; set; }
        public bool FinalizarStatusDelivery { get; set; }
        public List<PagamentoPos> PagamentoPosList { get; set; }
    }
}
