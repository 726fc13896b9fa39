using System.Collections.Generic;
using Consumer.Abstractions.Data.V2.Repositories.Crud;
using CALVONO.Consumer.Data.Entities;

namespace Consumer.ServiceAbstractions.Repositories
{
    /// <summary>
    /// Repository for PAGAMENTOS keyed by int; several queries take apenasAtivos to leave out
    /// inactive payments.
    /// </summary>
    public interface IPagamentoRepository : ICrudRepository<PAGAMENTOS, int>
    {
        /// <summary>
        /// Informar se o pedido possui algum pagamento ativo
        /// </summary>
        /// <param name="codPedido">código do pedido</param>
        /// <returns></returns>
        bool VerificarPagamentoAtivo(int codPedido);

        /// <summary>
        /// Listar todos os pagamentos do pedido
        /// </summary>
        /// <param name="codPedido">código do pedido</param>
        IEnumerable<PAGAMENTOS> ListarPedido(int codPedido, bool apenasAtivos);

        /// <summary>
        /// Listar todos os codigos de pagamento do pedido
        /// </summary>
        /// <param name="codPedido">código do pedido</param>
        IEnumerable<int> ListarCodigoPedido(int codPedido, bool apenasAtivos);

        /// <summary>
        /// Checks for an integrated payment matching value, note, authorization number and an
        /// optional NSU; the NSU is nullable so it can be absent.
        /// </summary>
        bool VerificarPagamentoIntegrado(decimal valor, string observacao, string numeroAutorizacao, long? nsuTransacao);

        /// <summary>
        /// Selecionar o ultimo caixa do pedido 
        /// </summary>
        /// <param name="codPedido"></param>
        /// <returns></returns>
        CAIXA SelecionarUltimoCaixaPedido(int codPedido);


    }
}
