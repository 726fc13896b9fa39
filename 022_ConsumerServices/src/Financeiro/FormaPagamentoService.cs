/*
 * Passes each payment-method query, keyed by the payment-method code, to the service that
 * SrvFactory.CriarFormaPagamentoService returns. The factory is called again on every request, and
 * that service's response is returned as it is, with no state kept here.
 */
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services.Financas.FormaPagamentoModels;

namespace Consumer.Services.Financeiro
{
    /// <summary>
    /// Legacy entry to the payment methods, answered by the V20 FormaPagamentoService.
    /// </summary>
    public class FormaPagamentoService : ServiceContext
    {
        public SingleResponse<FormaPagamentoDto> Selecionar(int codFormaPagto)
            => SrvFactory.CriarFormaPagamentoService().Selecionar(codFormaPagto);

        public SingleResponse<bool> RequerOperadoraCartao(int codFormaPagto)
            => SrvFactory.CriarFormaPagamentoService().RequerOperadoraCartao(codFormaPagto);

        public SingleResponse<DadosPgtoObrigacao> RequerDadosPagamento(int codFormaPagto)
            => SrvFactory.CriarFormaPagamentoService().RequerDadosPagamento(codFormaPagto);
    }
}
