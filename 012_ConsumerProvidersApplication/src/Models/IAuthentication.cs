namespace Consumer.Providers.Application.Models
{
    /// <summary>
    /// Define a interface para objetos de autenticação.
    /// </summary>
    public interface IAuthentication
    {
        AuthenticationType Type { get; }
        bool IsValid();
        /// <summary>
        /// Redeclared so every implementation supplies its own string form.
        /// </summary>
        string ToString();
    }
}
