using CALVONO.Common.Data.EF.Patterns.V2.Repositories;
using CALVONO.Consumer.Data.Context;
using CALVONO.Consumer.Data.Entities;
using Consumer.ServiceAbstractions.Repositories;

namespace Consumer.Services.Infra.Repositories
{
    /// <summary>
    /// Repository for the ticket-number setup (PEDIDOSENHA, a single row keyed by its starting
    /// number). The writes go straight to the table, with their values as parameters.
    /// </summary>
    public class PedidoSenhaRepository : EFEntityRepository<PEDIDOSENHA, ConsumerContext>, IPedidoSenhaRepository
    {
        public PedidoSenhaRepository(ConsumerContext context) : base(context)
        {
        }

        /// <summary>
        /// Stores the setup in the row, creating it when the table is empty; returns the rows
        /// written. Tracked copies of the row keep their old values until reloaded.
        /// </summary>
        public int AtualizarConfiguracao(string utilizar, int numeroInicial, string modulos, string cupom, string cupomNF)
        {
            var registros = Db.Database.ExecuteSqlCommand(
                "UPDATE PEDIDOSENHA SET UTILIZAR = @p0, NUMEROINICIAL = @p1, MODULOS = @p2, CUPOM = @p3, CUPOMNF = @p4",
                utilizar, numeroInicial, modulos, cupom, cupomNF);

            if (registros == 0)
            {
                registros = Db.Database.ExecuteSqlCommand(
                    "INSERT INTO PEDIDOSENHA (UTILIZAR, NUMEROINICIAL, MODULOS, CUPOM, CUPOMNF) VALUES (@p0, @p1, @p2, @p3, @p4)",
                    utilizar, numeroInicial, modulos, cupom, cupomNF);
            }

            return registros;
        }

        /// <summary>Clears the current ticket number, so numbering starts again from NUMEROINICIAL.</summary>
        public int LimparNumeroAtual()
        {
            return Db.Database.ExecuteSqlCommand("UPDATE PEDIDOSENHA SET NUMEROATUAL = NULL");
        }
    }
}
