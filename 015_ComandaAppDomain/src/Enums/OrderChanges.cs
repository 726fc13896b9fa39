namespace ComandaApp.Domain.Enums
{
    /// <summary>
    /// Representa as mudanças possíveis em um pedido.
    /// </summary>
    public enum OrderChanges
    {
        /// <summary>Outro tipo de mudança não mapeado nos demais valores.</summary>
        Outros = 0,
        /// <summary>Criação do pedido.</summary>
        Criacao = 1,
        /// <summary>Fechamento do pedido.</summary>
        Fechamento = 2,
        /// <summary>Finalização do pedido.</summary>
        Finalizacao = 3,
        /// <summary>Colaborador responsável pelo pedido foi alterado.</summary>
        Colaborador = 4,
        /// <summary>Cliente do pedido foi alterado.</summary>
        Cliente = 5,
        /// <summary>Itens do pedido foram comandados, alterados ou removidos.</summary>
        Itens = 6,
        /// <summary>Valor total do pedido foi alterado.</summary>
        ValorTotal = 7,
        /// <summary>Pedido foi excluído.</summary>
        Exclusao = 8,
        /// <summary>Status do pedido foi alterado.</summary>
        Status = 9,
        /// <summary>Lista de status do pedido foi alterada.</summary>
        StatusLista = 10,
        /// <summary>Estoque mínimo do produto foi ultrapassado.</summary>
        EstoqueMinimo = 11,
    }
}
