/*
 * Extends the string-keyed CRUD contract with lookups that all take the same machine id string:
 * one returns a single row, two return sequences and one returns a bool.
 */
using System.Collections.Generic;
using CALVONO.Consumer.Data.Entities;
using Consumer.Abstractions.Data.V2.Repositories.Crud;

namespace Consumer.ServiceAbstractions.Repositories
{
    /// <summary>
    /// Repository for APPDELIVERYCONFIG keyed by string.
    /// </summary>
    public interface IAppDeliveryConfigRepository : ICrudRepository<APPDELIVERYCONFIG, string>
    {
        APPDELIVERYCONFIG Selecionar(string maquinaId);
        IEnumerable<APPDELIVERYCONFIG> SelecionarOutrasMaquinas(string maquinaId);
        IEnumerable<APPDELIVERYCONFIG> SelecionarOutrasMaquinasOnline(string maquinaId);
        bool VerificarOutrasMaquinasOnline(string maquinaId);
    }
}
