namespace Consumer.Providers.Application.Models
{
    /// <summary>
    /// Enum que representa os métodos HTTP suportados.
    /// </summary>
    public enum RequestMethod
    {
        /// <summary>
        /// Member names match HTTP method names exactly, so renaming them breaks name-based
        /// mapping.
        /// </summary>
        GET,    // Usado para consultas
        POST,   // Usado para criação
        PUT,    // Usado para atualização
        PATCH,  // Usado para atualizações parciais
        DELETE  // Usado para remoções
    }
}
