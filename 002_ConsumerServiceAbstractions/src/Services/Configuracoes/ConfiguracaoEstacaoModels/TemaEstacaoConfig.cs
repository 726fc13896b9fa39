/*
 * Holds the identifier of the theme chosen for a station.
 */
namespace Consumer.ServiceAbstractions.Services.Configuracoes.ConfiguracaoEstacaoModels
{
    public class TemaEstacaoConfig
    {
        public string IdentificadorTema { get; set; }
    }
}
