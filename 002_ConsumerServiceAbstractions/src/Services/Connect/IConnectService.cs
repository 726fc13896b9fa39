/*
 * Declares synchronisation for the Connect feature: identifier assignment, listing pending items,
 * base version updates, start and end markers for a sync run, and redoing sync for chosen tables
 * or for everything.
 */
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.RepositoriesCmd.ConnectCmd;
using Consumer.ServiceAbstractions.Services.Connect.ConnectModels;
using System.Collections.Generic;

namespace Consumer.ServiceAbstractions.Services.Connect
{
    public interface IConnectService
    {
        SingleResponse<bool?> VerificarIdVazio();
        IExecutionResponse AtribuirIdentificador(AtribuicaoIdentificadorParam param);
        ListResponse<PendenciaSincronizacaoInfo> ListarPendencias();
        SingleResponse<bool> VerificarSincronizacaoPendente();
        IExecutionResponse AtualizarVersaoBase(AtualizacaoBaseParam param);
        IExecutionResponse RegistrarInicioSincronizacao();
        IExecutionResponse RegistrarTerminoSincronizacao();
        IExecutionResponse AtualizarSolicitacaoExclusao(bool preencher);
        /// <summary>
        /// Unlike the other members it returns a bare Dictionary rather than a response wrapper.
        /// </summary>
        Dictionary<string, string> ListarOpcoesRefazer();
        IExecutionResponse RefazerSincronizacao(string[] tabelas);
        IExecutionResponse RefazerTodaSincronizacao(string descricaoComplementar);
    }
}
