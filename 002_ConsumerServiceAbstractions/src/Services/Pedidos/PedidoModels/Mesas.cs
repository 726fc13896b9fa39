/*
 * Groups open tables and available tables as two lists, each null unless set.
 */
using System.Collections.Generic;

namespace Consumer.ServiceAbstractions.Services.Pedidos.PedidoModels
{
    public class Mesas
    {
        public List<MesasAbertas> MesasAbertas { get; set; }
        public List<MesasDisponiveis> MesasDisponiveis { get; set; }
    }
}
