namespace Consumer.ServiceAbstractions.Services.Credenciais.ContatoModels
{
    public class ContatoDetalheModel
    {

    }
}
