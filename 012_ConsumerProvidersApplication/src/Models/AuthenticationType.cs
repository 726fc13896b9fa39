namespace Consumer.Providers.Application.Models
{
    /// <summary>
    /// Especifica os tipos disponíveis de autenticação.
    /// </summary>
    public enum AuthenticationType
    {
        /// <summary>
        /// None is the default value, so an unset authentication type means no authentication.
        /// </summary>
        None,   // Sem autenticação
        Basic,  // Basic Authentication
        Bearer  // Bearer Token Authentication
    }
}
