/*
 * Declares a single listing of POS entries as int code and text pairs.
 */
using Consumer.CommonObjects.Responses;
using System.Collections.Generic;


namespace Consumer.ServiceAbstractions.Services.Financas
{
    public interface IPosService
    {
        ListResponse<KeyValuePair<int, string>> ListarSelecao();
    }
}
