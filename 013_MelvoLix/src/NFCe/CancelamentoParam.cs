/*
 * A plain holder for five strings that are passed together; it sets no defaults and does no
 * validation.
 */
namespace MelvoLix.NFCe
{
    public class CancelamentoParam
    {
        public string Cnpj { get; set; }

        public string Chave { get; set; }

        public string Protocolo { get; set; }

        public string Justificativa { get; set; }

        public string FusoHorario { get; set; }
    }
}
