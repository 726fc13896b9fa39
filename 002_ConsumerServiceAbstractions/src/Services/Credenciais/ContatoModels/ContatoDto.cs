namespace Consumer.ServiceAbstractions.Services.Credenciais.ContatoModels
{
    public class ContatoDto
    {
        public int Codigo { get; set; }
    }
}
