using System.Data.Entity;

namespace CALVONO.Common.Data.EF
{
    /// <summary>
    /// Renova a conexão de um contexto EF (por exemplo depois de uma falha de rede); retorna false
    /// quando a conexão do contexto não é do tipo tratado pela implementação.
    /// </summary>
    public interface IContextManager
    {
        bool RefreshConnection<T>(T context) where T : DbContext;
    }
}
