namespace Consumer.ServiceAbstractions.Services.Geral.ManutencaoBDModels
{
    public class NovoHistoricoBackupDto
    {

    }
}
