namespace DeliveryIntegration.Domain
{
    public static class Constantes
    {
        /// <summary>Texto usado quando a informação não está disponível.</summary>
        public const string ND = "N/D";

        /// <summary>Início do nome genérico que o 99Food envia no lugar do nome do consumidor.</summary>
        public const string NomeClienteMascaradoDidi = "Cliente 99";
    }

    /// <summary>Códigos de status HTTP comparados pelas integrações.</summary>
    public static class HttpCodes
    {
        public const int Unauthorized401 = 401;
        public const int NotFound404 = 404;
    }
}
