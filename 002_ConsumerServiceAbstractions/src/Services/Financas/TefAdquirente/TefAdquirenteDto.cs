/*
 * Card acquirer records in two forms. The full form carries an optional card-processor code; the
 * list form keeps only the code, abbreviation and CNPJ.
 */
namespace Consumer.ServiceAbstractions.Services.Financas.TefAdquirente
{
    public class TefAdquirenteDto
    {
        public int Codigo { get; set; }
        public string Sigla { get; set; }
        public short? CodCredenciadoraCartao { get; set; }
        public string Cnpj { get; set; }
    }

    public class TefAdquirenteItemDto
    {
        public int Codigo { get; set; }
        public string Sigla { get; set; }
        public string Cnpj { get; set; }
    }
}
