using Consumer.Resources.Services;
using Consumer.ServiceAbstractions.Services.Geral;

namespace Consumer.Services.V20.Geral
{
    /// <summary>
    /// Texts the services put in front of users and in item descriptions.
    /// </summary>
    public class MensagemService : ServiceUnit, IMensagemService
    {
        /// <summary>
        /// Prefix of a recipe item the customer asked to leave out ("SEM cebola").
        /// </summary>
        public string RemoverItemFicha => "SEM";

        public string NaoLocalizado<T>(T id, string origem)
        {
            var mensagem = string.Format(PadraoRes.NaoLocalizado, id);
            return string.IsNullOrEmpty(origem) ? mensagem : $"{origem}: {mensagem}";
        }
    }
}
