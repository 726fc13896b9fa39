namespace Consumer.ServiceAbstractions.Services.Credenciais.ContatoModels
{
    /// <summary>A contact (CONTATOS) in short, filled by name from the entity.</summary>
    public class ContatoInfo
    {
        public int Codigo { get; set; }
        public string Nome { get; set; }
        public string Tipo { get; set; }
        public string FonePrincipal { get; set; }
        public string FoneCelular { get; set; }
        public string Email { get; set; }
        public string WhatsAppId { get; set; }
        public string CnpjOuCpf { get; set; }
    }
}
