using System.Collections.Generic;
using Consumer.Abstractions.Data.V2.Repositories.Crud;
using CALVONO.Consumer.Data.Entities;

namespace Consumer.ServiceAbstractions.Repositories
{
    /// <summary>
    /// Repository for PAGAMENTOSPREVISTOS keyed by int; ListarPedido can be limited to payments not
    /// yet carried out.
    /// </summary>
    public interface IPagamentoPrevistoRepository : ICrudRepository<PAGAMENTOSPREVISTOS, int>
    {
        /// <summary>
        /// Listar todos os pagamentos previstos em um pedido
        /// </summary>
        /// <param name="codPedido">código do pedido</param>
        IEnumerable<PAGAMENTOSPREVISTOS> ListarPedido(int codPedido, bool apenasNaoEfetivados);
    }
}
