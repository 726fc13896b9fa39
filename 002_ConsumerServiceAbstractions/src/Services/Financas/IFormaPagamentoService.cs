/*
 * Declares payment-method operations: selection and listing, card-operator lookups, links to
 * FormaPagamentoPrazoItem records saved together through an IEnumerable, and Pix key linking per
 * operator. It also lists fiscal payment means, inserts, updates and deletes methods, and checks
 * what data a method requires.
 */
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services.Financas.FormaPagamentoModels;
using Consumer.ServiceAbstractions.Services.Financas.PagamentoModels;
using System.Collections.Generic;

namespace Consumer.ServiceAbstractions.Services.Financas
{
    public interface IFormaPagamentoService
    {
        SingleResponse<FormaPagamentoDto> Selecionar(int codFormaPagto);
        /// <summary>
        /// The excluidos array is optional and defaults to null.
        /// </summary>
        ListResponse<FormaPagamentoDto> Listar(int[] excluidos = null);
        ListResponse<FormaPagamentoDto> ListarTodas();
        ListResponse<OperadoraCartaoModel> ListarOperadorasPorForma(int codFormaPagamento);
        ListResponse<OperadoraCartaoModel> ListarTodasOperadoras();
        /// <summary>
        /// Returns only the short operator codes for a method, while ListarOperadorasPorForma
        /// returns full OperadoraCartaoModel items.
        /// </summary>
        ListResponse<short> ListarOperadoras(int codFormaPagamento);
        ListResponse<FormaPagamentoPrazoItem> ListarVinculos(int codFormaPagamento);
        IExecutionResponse SalvarVinculos(int codFormaPagamento, IEnumerable<FormaPagamentoPrazoItem> vinculos);
        IExecutionResponse VincularChavePix(short codigoOperadora);
        IExecutionResponse VincularChavePixOnline(short codigoOperadora);
        ListResponse<KeyValuePair<int, string>> ListarMeioPagamentoFiscal(short[] ignorar);

        /// <summary>
        /// The credenciadora code is a nullable short here, matching the short operator codes taken
        /// by the Pix linking methods.
        /// </summary>
        SingleResponse<int> Inserir(string descricao, int codigoFiscal, short? codigoCredenciadora);
        IExecutionResponse Alterar(int codigo, string descricao, int codigoFiscal, short? codigoCredenciadora);
        IExecutionResponse Excluir(int codigo);

        SingleResponse<bool> RequerOperadoraCartao(int codFormaPagto);
        SingleResponse<DadosPgtoObrigacao> RequerDadosPagamento(int codFormaPagto);
        ListResponse<int> RetornaCodigosPagamentosOnline();
    }
}
