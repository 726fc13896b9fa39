/*
 * Phone number split into four string parts: country, area, and left and right number pieces.
 */
namespace Consumer.ServiceAbstractions.Services.Crm.Fone
{
    public class NumeroFone
    {
        public string CodigoPais { get; set; }
        public string CodigoArea { get; set; }
        public string NumeroTelefoneEsquerda { get; set; }
        public string NumeroTelefoneDireita { get; set; }

    }
}
