/*
 * Holds a single settable Descricao text and no other state.
 */
namespace Consumer.Services.Fiscal
{
    public class Certificado
    {
        public string Descricao { get; set; }
    }


}
