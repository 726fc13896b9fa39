/*
 * Declares read-only access to CRM send channels, as full models, as short-to-string pairs or as
 * one DTO by its short code.
 */
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services.Crm.CanalEnvio;
using System.Collections.Generic;

namespace Consumer.ServiceAbstractions.Services.Crm
{
    public interface ICanalEnvioService
    {
        ListResponse<CanalEnvioModel> Listar();
        ListResponse<KeyValuePair<short, string>> ListarChaveValor();
        SingleResponse<CanalEnvioDto> Selecionar(short codCanalEnvio);
    }
}
