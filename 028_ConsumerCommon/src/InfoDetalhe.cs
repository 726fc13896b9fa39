/*
 * Plain mutable pair of message and detail text implementing IInfoDetalhe.
 */
using Consumer.Abstractions.Operations;

namespace Consumer.Common
{
    public class InfoDetalhe : IInfoDetalhe
    {
        public string Mensagem { get; set; }
        public string Detalhe { get; set; }
    }
}
