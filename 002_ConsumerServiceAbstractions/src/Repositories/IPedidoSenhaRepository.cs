/*
 * Entity repository for PEDIDOSENHA with two update-style calls that each return an int.
 */
using Consumer.Abstractions.Data.V2.Repositories;
using CALVONO.Consumer.Data.Entities;

namespace Consumer.ServiceAbstractions.Repositories
{
    public interface IPedidoSenhaRepository : IEntityRepository<PEDIDOSENHA>
    {
        /// <summary>
        /// Takes each configuration value as its own argument instead of an entity.
        /// </summary>
        int AtualizarConfiguracao(string utilizar, int numeroInicial, string modulos, string cupom, string cupomNF);

        int LimparNumeroAtual();
    }
}
