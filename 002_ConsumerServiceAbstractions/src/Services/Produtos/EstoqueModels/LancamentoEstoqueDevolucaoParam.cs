using System;
using System.Collections.Generic;

namespace Consumer.ServiceAbstractions.Services.Produtos.EstoqueModels
{
    /// <summary>
    /// Stock return for a removed order item: the reason, the moment of the removal and the items
    /// whose stock goes back (null: every item).
    /// </summary>
    public class LancamentoEstoqueDevolucaoParam : LancamentoEstoqueParam
    {
        public string Observacao { get; set; }
        public DateTime Momento { get; set; }
        public List<int> DevolucaoEstoque { get; set; }
    }
}
