/*
 * Holds whether IVA applies and the percentage to use; the percentage has no declared range.
 */
namespace Consumer.ServiceAbstractions.Services.Configuracoes.ConfiguracaoModels
{
    public class IvaConfig
    {
        /// <summary>
        /// consumer/ATIVO_IVA,ATIVO
        /// </summary>
        public bool Ativo { get; set; }
        public decimal Percentual { get; set; }
    }
}
