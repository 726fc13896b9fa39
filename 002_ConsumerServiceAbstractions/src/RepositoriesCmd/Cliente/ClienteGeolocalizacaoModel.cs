/*
 * Flat client-and-address row with text address fields and nullable latitude and longitude, so a
 * row can lack coordinates.
 */
namespace Consumer.ServiceAbstractions.RepositoriesCmd.Cliente
{
    public class ClienteGeolocalizacaoModel
    {
        public string Cep { get; set; }
        public string Cidade { get; set; }
        public int Codigo { get; set; }
        /// <summary>
        /// Address code, separate from the client code in Codigo.
        /// </summary>
        public int CodigoEndereco { get; set; }
        public double? Lat { get; set; }
        public string Logradouro { get; set; }
        public double? Lon { get; set; }
        public string Nome { get; set; }
        public string Numero { get; set; }
        public string Status { get; set; }
        public string Uf { get; set; }
    }
}
