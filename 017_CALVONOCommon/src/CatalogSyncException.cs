/*
 * Exception that keeps a record's source code and table name, and says in its message that the
 * record has no send date.
 */
using System;

namespace CALVONO.Common
{
    public class CatalogSyncException : Exception
    {
        public int CodigoOrigem { get; private set; }
        public string Tabela { get; private set; }

        public CatalogSyncException(int codOrigem, string tabela)
            : base($"{tabela} ({codOrigem}) não possui data de envio.")
        {
            CodigoOrigem = codOrigem;
            Tabela = tabela;
        }
    }
}
