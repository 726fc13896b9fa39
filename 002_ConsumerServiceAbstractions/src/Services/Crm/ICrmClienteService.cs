/*
 * Declares CRM client records: search by parameters or by a DateTime interval, counts per segment,
 * save and delete, updates from new-message and new-order info, and a per-client flag that allows
 * messages.
 */
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services.Crm.Clientes;
using Consumer.ServiceAbstractions.Services.Crm.Filas;
using Consumer.ServiceAbstractions.Services.Crm.Segmentos;
using System;

using CALVONO.Common;

namespace Consumer.ServiceAbstractions.Services.Crm
{
    public interface ICrmClienteService
    {
        ListResponse<CrmClienteModel> Pesquisar(PesquisaClienteCrmParam param);
        ListResponse<CrmClienteModel> PesquisarMensagensSemPedido(Intervalo<DateTime> intervalo);
        ListResponse<CrmClienteModel> PesquisarPedidosFinalizados(Intervalo<DateTime> intervalo);
        SingleResponse<int?> ContarPorSegmento(CrmSegmentos segmento);
        SingleResponse<CrmClienteDto> Selecionar(int codCliente);
        SingleResponse<int?> Salvar(CrmClienteDto dto);
        IExecutionResponse Excluir(int codCliente);

        /// <summary>
        /// Message updates name the client explicitly, while order updates take only the
        /// InfoCrmNovoPedido object.
        /// </summary>
        IExecutionResponse AtualizarMensagem(int codCliente, InfoCrmNovaMensagem fila);
        IExecutionResponse AtualizarPedido(InfoCrmNovoPedido fila);

        IExecutionResponse AtualizarEnvioMensagem(int codCliente, bool permitir);
        /// <summary>
        /// Returns bool?, so an unknown answer can be reported as null.
        /// </summary>
        SingleResponse<bool?> PermiteEnviarMensagem(int codCliente);
    }
}
