/*
 * Parameter names held as plain strings with no @ prefix, unlike the tokens in CampanhaVariaveis.
 * Each value equals its own property name.
 */
namespace Consumer.ServiceAbstractions.Services.Crm.Segmentos
{
    public static class CrmSegmentoVariaveis
    {
        public static string DiasUltimoPedido => "DiasUltimoPedido";
        public static string ValorTicketMedio => "ValorTicketMedio";
        public static string QuantidadePedidos => "QuantidadePedidos";
        public static string MediaDiasEntrePedidos => "MediaDiasEntrePedidos";
        public static string CadastroUltimosDias => "CadastroUltimosDias";
    }
}
