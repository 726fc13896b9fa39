/*
 * Declares payment-request operations. Novo, Selecionar and Salvar return the dto, while Inserir
 * and Atualizar return an int. Pesquisar filters by capture point, a DateTime Intervalo period,
 * transaction type and situation strings.
 */
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services.Financas.SolicitacaoPagamentoModels;
using System;

namespace Consumer.ServiceAbstractions.Services.Financas
{
    public interface ISolicitacaoPagamentoService
    {
        SingleResponse<SolicitacaoPagamentoDto> Novo();
        SingleResponse<SolicitacaoPagamentoDto> Selecionar(int codPagamento);
        SingleResponse<SolicitacaoPagamentoDto> Salvar(SolicitacaoPagamentoDto dto);

        SingleResponse<int> Inserir(SolicitacaoPagamentoDto solic);
        SingleResponse<int> Atualizar(SolicitacaoPagamentoDto solic);

        ListResponse<SolicitacaoPagamentoDto> Pesquisar(string pontoCaptura, CALVONO.Common.Intervalo<DateTime> periodo, string tipoTransacao, string situacao);
    }
}
