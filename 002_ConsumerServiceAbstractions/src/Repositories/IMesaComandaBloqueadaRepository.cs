/*
 * Extends the int-keyed MESACOMANDABLOQUEADA CRUD repository with one query that returns a list of
 * int numbers.
 */
using System.Collections.Generic;
using Consumer.Abstractions.Data.V2.Repositories.Crud;
using CALVONO.Consumer.Data.Entities;

namespace Consumer.ServiceAbstractions.Repositories
{
    public interface IMesaComandaBloqueadaRepository : ICrudRepository<MESACOMANDABLOQUEADA, int>
    {
        List<int> SelecionarNumeros();
    }
}
