namespace Consumer.ServiceAbstractions.Services.Geral.CozinhaModels
{
    /// <summary>A kitchen (COZINHAS) and its printer, filled by name from the entity.</summary>
    public class CozinhaInfo
    {
        public int Codigo { get; set; }
        public string Descricao { get; set; }
        public string Impressora { get; set; }
        public string Porta { get; set; }
        public string IP { get; set; }
    }
}
