/*
 * Returns a new Credencial with a fixed test user name and password on each call.
 */
namespace MelvoLix
{
    public static class FactoryFiscal
    {
        public static Credencial ObterAutorizacaoTeste()
        {
            return new Credencial
            {
                Usuario = "admin",
                Senha = "<SENHA_TESTE>"
            };
        }
    }
}
