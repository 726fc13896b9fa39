/*
 * Enumerates the CRM segment kinds as short values 1 to 5, each with a System.ComponentModel
 * Description label; short is also the type ICrmSegmentoService uses for codSegmento.
 */
using System.ComponentModel;

namespace Consumer.ServiceAbstractions.Services.Crm.Segmentos
{
    /// <summary>
    /// Enum com todos os tipos de segmentos
    /// </summary>
    public enum CrmSegmentos : short
    {
        [Description("Clientes Inativos")]
        ClientesInativos = 1,

        [Description("Ticket Médio Baixo")]
        TicketMedioBaixo = 2,

        [Description("Ticket Médio Alto")]
        TicketMedioAlto = 3,

        [Description("Novos Clientes")]
        NovosClientes    = 4,

        [Description("Clientes Frequentes")]
        ClientesFrequentes = 5,
    }
}
