/*
 * Carries one station's enabled flag, code, name, capture point and an optional TEF partner.
 */
using Consumer.TefAbstractions;

namespace Consumer.Services.Tef
{
    public class EstacaoHabilitadaDto
    {
        public bool Habilitada { get; set; }
        public int Codigo { get; set; }
        public string Nome { get; set; }
        public string PontoCaptura { get; set; }
        public TefParceiros? Parceiro { get; set; }
    }
}
