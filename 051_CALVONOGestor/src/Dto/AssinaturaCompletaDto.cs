namespace CALVONO.Gestor.Dto
{
    /// <summary>
    /// Subscription read from the licence package: the customer it belongs to and whether it is a free one.
    /// </summary>
    public class AssinaturaCompletaDto
    {
        public ClienteAssinaturaDto Cliente { get; set; }

        /// <summary>Null when the package does not say.</summary>
        public bool? Gratuita { get; set; }
    }

    /// <summary>
    /// Customer of a subscription as the licence manager knows it.
    /// </summary>
    public class ClienteAssinaturaDto
    {
        public int Codigo { get; set; }
        public string Nome { get; set; }
        public string Email { get; set; }
        public string DocumentoPrincipal { get; set; }
    }
}
