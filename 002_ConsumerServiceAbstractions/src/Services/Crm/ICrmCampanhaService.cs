/*
 * Declares the CRM campaign service on three levels: the campaigns themselves, the clients
 * enrolled in each campaign and the record of each send. Campaigns can be validated and saved as
 * CampanhaDto and moved between states with AlterarStatus or in bulk. Campaign clients have their
 * own code, which is used to record a send or to inactivate them. The counters report pending
 * sends per campaign and sends per campaign type.
 */
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services.Crm.CanalEnvio;
using Consumer.ServiceAbstractions.Services.Crm.Campanhas;
using Consumer.ServiceAbstractions.Services.Crm.StatusCampanha;
using Consumer.ServiceAbstractions.Services.Crm.TipoCampanha;
using System.Collections.Generic;

namespace Consumer.ServiceAbstractions.Services.Crm
{
    public interface ICrmCampanhaService
    {
        ListResponse<CampanhaModel> Listar();
        /// <summary>
        /// The channel is nullable, so the list can be requested without choosing a channel.
        /// </summary>
        ListResponse<CampanhaModel> ListarTodasCampanhas(CanaisEnvio? canalEnvio);
        ListResponse<KeyValuePair<int, string>> ListarChaveValor();
        ListResponse<CampanhaModel> Pesquisar(PesquisaCampanhaParam param);
        SingleResponse<CampanhaDto> Selecionar(int codCampanha);
        SingleResponse<bool> ValidarNomeCampanha(CampanhaDto dto);

        SingleResponse<bool> Validar(CampanhaDto dto);
        SingleResponse<int?> Salvar(CampanhaDto dto);
        IExecutionResponse AlterarStatus(int codCampanha, CampanhaStatus status);
        IExecutionResponse ConcluirEnviadas(TiposCampanha[] tiposCampanha);
        IExecutionResponse PausarTodasCampanhas();
        SingleResponse<ResumoCampanha> ObterInfoEnvio(int codCampanha);
        SingleResponse<int?> ContarEnviosPorTipo(TiposCampanha[] tipos);

        ListResponse<CampanhaVariavelModel> ListarVariaveis();
        ListResponse<CampanhaClienteModel> ListarCliente(int codCampanha);
        ListResponse<CampanhaClienteModel> PesquisarCliente(int codCampanha, PesquisaClienteParam param);
        SingleResponse<CampanhaClienteDto> SelecionarCliente(int codCampanhaCliente);
        /// <summary>
        /// Saving and creating both take a CampanhaClienteDto and return a nullable code.
        /// </summary>
        SingleResponse<int?> SalvarCliente(CampanhaClienteDto dto);
        SingleResponse<int?> CriarCliente(CampanhaClienteDto dto);
        /// <summary>
        /// The moment is nullable, so a send can be recorded without an explicit time.
        /// </summary>
        IExecutionResponse RegistrarEnvioCliente(int codCampanhaCliente, System.DateTime? momento);
        IExecutionResponse InativarCliente(int codCampanhaCliente, InativacaoParam param);
        IExecutionResponse InativarCampanhasCliente(int codCliente);
        ListResponse<KeyValuePair<int, string>> ListarCampanhasCliente(int codCliente);
        SingleResponse<int?> ContarEnvioPendente(int codCampanha);

        SingleResponse<int?> SalvarEnvio(CampanhaEnvioDto dto);
    }
}
