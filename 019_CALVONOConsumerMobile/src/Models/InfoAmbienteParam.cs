namespace CALVONO.Consumer.Mobile.Models
{
    /// <summary>
    /// Quem lança no pedido e de onde: o colaborador e o usuário logados e o IP do aparelho.
    /// </summary>
    public class InfoAmbienteParam
    {
        public int CodigoColaborador { get; set; }

        public int CodigoUsuario { get; set; }

        public string MaquinaId { get; set; }
    }
}
