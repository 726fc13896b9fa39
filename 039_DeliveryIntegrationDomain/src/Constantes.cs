namespace DeliveryIntegration.Domain
{
    public static class Constantes
    {
        /// <summary>Texto usado quando a informação não está disponível.</summary>
        public const string ND = "N/D";
    }

    /// <summary>Códigos de status HTTP comparados pelas integrações.</summary>
    public static class HttpCodes
    {
        public const int Unauthorized401 = 401;
        public const int NotFound404 = 404;
    }
}
