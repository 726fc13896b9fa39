using System;
using System.Collections.Generic;
using Consumer.Abstractions.Data.V2.Repositories;
using Consumer.ServiceAbstractions.RepositoriesCmd.CrmCmd;
using Consumer.ServiceAbstractions.Services.Crm.Campanhas;
using CALVONO.Common;

namespace Consumer.ServiceAbstractions.RepositoriesCmd
{
    /// <summary>
    /// CRM campaign figures: summaries, sends, orders and conversion.
    /// </summary>
    public interface ICrmCmdRepository : IRepository
    {
        /// <summary>
        /// Selecionar os dados resumidos de uma campanha
        /// </summary>
        /// <param name="codCampanha">Código da campanha</param>
        ResumoCampanha SelecionarResumoCampanha(int codCampanha);

        /// <summary>
        /// Selecionar a informação 
        /// </summary>
        /// <param name="periodo">Periodo de envio</param>
        InfoCampanhaEnvio SelecionarInfoCampanhaEnvio(Intervalo<DateTime> periodo);

        /// <summary>
        /// Selecionar o info dos pedidos
        /// </summary>
        /// <param name="periodo">periodo de filtragem</param>
        InfoCampanhaPedido SelecionarInfoCampanhaPedido(Intervalo<DateTime> periodo);

        /// <summary>
        /// Selecionar a conversão de uma campanha pela data
        /// </summary>
        /// <param name="inicioEm">Data inicial</param>
        /// <param name="diasValidade">Quantidade de dias a ser considerado para a validade</param>
        IEnumerable<InfoConversaoData> SelecionarConversaoPeriodo(DateTime inicioEm, byte diasValidade);

        /// <summary>
        /// Lists the campaigns of one customer as id/name pairs, limited to the given campaign
        /// statuses.
        /// </summary>
        IEnumerable<KeyValuePair<int, string>> SelecionarCampanhaCliente(int codCliente, short[] statusCampanha);
    }
}
