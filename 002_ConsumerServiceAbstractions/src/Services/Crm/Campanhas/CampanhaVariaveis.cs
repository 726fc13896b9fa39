/*
 * String tokens that each start with @. Each token name matches a DadosMensagem property, except
 * that the cashback one is spelled SaldoCashBackConsumer there. The class is partial, so it may
 * gain more tokens.
 */
namespace Consumer.ServiceAbstractions.Services.Crm.Campanhas
{
    public static partial class CampanhaVariaveis
    {
        public static string CodigoPedido => "@CodigoPedido";
        public static string NomeCliente => "@NomeCliente";
        public static string PrimeiroNome => "@PrimeiroNome";
        public static string ProdutoPreferido => "@ProdutoPreferido";
        public static string UltimaCompra => "@UltimaCompra";
        public static string LinkCardapio => "@LinkCardapio";
        public static string SaldoCashbackConsumer => "@SaldoCashbackConsumer";
    }
}
