/*
 * Holds the base address that AuthService puts before its auth endpoint paths.
 */
namespace Consumer.Auth.Provider
{
    public class AuthSettings
    {
        public string AuthApiAddress { get; set; }
    }
}
