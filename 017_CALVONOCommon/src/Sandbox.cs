namespace CALVONO.Common
{
    /// <summary>
    /// Modo de execução da aplicação: em sandbox os clientes das APIs externas usam os endereços de
    /// homologação (e as configurações locais de desenvolvimento) em vez dos de produção.
    /// </summary>
    public static class Sandbox
    {
        /// <summary>Verdadeiro quando a aplicação roda em sandbox; falso (produção) por padrão.</summary>
        public static bool IsSandbox { get; set; }
    }
}
