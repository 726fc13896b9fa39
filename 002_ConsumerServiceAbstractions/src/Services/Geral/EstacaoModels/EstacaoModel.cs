namespace Consumer.ServiceAbstractions.Services.Geral.EstacaoModels
{
    /// <summary>A workstation (ESTACAO), filled by name from the entity.</summary>
    public class EstacaoModel
    {
        public short Codigo { get; set; }
        public string Nome { get; set; }
    }
}
