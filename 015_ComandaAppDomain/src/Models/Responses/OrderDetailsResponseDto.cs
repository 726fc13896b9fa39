namespace ComandaApp.Domain.Models.Responses;

/// <summary>
/// DTO contendo os detalhes de um pedido específico
/// </summary>
public class OrderDetailsResponseDto
{
/// <summary>
/// Identificador único do pedido
/// </summary>
public int OrderId { get; set; }

/// <summary>
/// Número do pedido para facilitar identificação
/// </summary>
public int? Number { get; set; }

/// <summary>
/// Data e hora de abertura do pedido
/// </summary>
public DateTime OpeningDate { get; set; }

/// <summary>
/// Data e hora de fechamento do pedido (pode ser null se ainda estiver aberto)
/// </summary>
public DateTime? CloseDate { get; set; }

/// <summary>
/// Observações gerais do pedido
/// </summary>
public string? Observation { get; set; }

/// <summary>
/// Tag do pedido para identificação externa
/// </summary>
public string Tag { get; set; } = string.Empty;

/// <summary>
/// Nome do usuário que criou o pedido
/// </summary>
public string CreatorOrderUserName { get; set; } = string.Empty;

/// <summary>
/// Nome do colaborador responsável pelo pedido
/// </summary>
public string CollaboratorName { get; set; } = string.Empty;

/// <summary>
/// Indica se o pedido está em processo de fechamento
/// </summary>
public bool InClosing { get; set; }

/// <summary>
/// Total de pessoas na mesa/pedido
/// </summary>
public int PeopleQuantity { get; set; }

/// <summary>
/// Nome do cliente
/// </summary>
public string? ClientName { get; set; }

/// <summary>
/// ID do cliente (se não for anônimo)
/// </summary>
public int? ClientId { get; set; }

/// <summary>
/// Indica se o pedido está fechado
/// </summary>
public bool Close { get; set; }

/// <summary>
/// Lista de itens do pedido com suas observações
/// </summary>
public List<OrderItemDto> Items { get; set; } = [];

/// <summary>
/// Resumo financeiro do pedido
/// </summary>
public OrderSummaryDetailDto Summary { get; set; } = new();

/// <summary>
/// Indica se o pedido pode ser fechado (não tem quantidade negativa)
/// </summary>
public bool EnableOrderClosure { get; set; }

/// <summary>
/// Indica se o pedido está habilitado para pagamento
/// </summary>
public bool EnablePayment { get; set; }
}

/// <summary>
/// DTO para informações de um item do pedido
/// </summary>
public class OrderItemDto
{
/// <summary>
/// ID do produto
/// </summary>
public int ProductId { get; set; }

/// <summary>
/// ID do detalhe do produto
/// </summary>
public int ProductDetailId { get; set; }

/// <summary>
/// Nome do produto para exibição
/// </summary>
public string ProductName { get; set; } = string.Empty;

/// <summary>
/// Tipo do item (copa, normal, etc.)
/// </summary>
public int ItemType { get; set; }

/// <summary>
/// Quantidade do produto no pedido
/// </summary>
public decimal Quantity { get; set; }

/// <summary>
/// Preço unitário do produto
/// </summary>
public decimal UnitPrice { get; set; }

/// <summary>
/// Preço total do item (quantity * unitPrice)
/// </summary>
public decimal TotalPrice { get; set; }

/// <summary>
/// ID do usuário que criou o item inicialmente
/// </summary>
public int CreatorItemUserId { get; set; }

/// <summary>
/// Nome do usuário que criou o item inicialmente
/// </summary>
public string CreatorItemUserName { get; set; } = string.Empty;

/// <summary>
/// Observações e categorias de observação do item
/// </summary>
public ItemObservationDto Observation { get; set; } = new();

/// <summary>
/// Complementos associados ao item
/// </summary>
public List<OrderItemComplementDto> Complements { get; set; } = [];

/// <summary>
/// Itens filhos (subitens)
/// </summary>
public List<OrderItemDto> ChildItems { get; set; } = [];
}

/// <summary>
/// DTO para observações de um item
/// </summary>
public class ItemObservationDto
{
/// <summary>
/// Observação em formato livre
/// </summary>
public string Free { get; set; } = string.Empty;

/// <summary>
/// Lista de observações por categoria
/// </summary>
public List<ItemObservationItemDto> List { get; set; } = [];
}

/// <summary>
/// DTO para uma observação específica
/// </summary>
public class ItemObservationItemDto
{
/// <summary>
/// Chave da observação (ID)
/// </summary>
public int Key { get; set; }

/// <summary>
/// Descrição da observação
/// </summary>
public string Description { get; set; } = string.Empty;
}

/// <summary>
/// DTO para complementos de um item do pedido
/// </summary>
public class OrderItemComplementDto
{
/// <summary>
/// ID do produto complemento
/// </summary>
public int ProductId { get; set; }

/// <summary>
/// ID do detalhe do produto complemento
/// </summary>
public int ProductDetailId { get; set; }

/// <summary>
/// Nome do complemento para exibição
/// </summary>
public string ProductName { get; set; } = string.Empty;

/// <summary>
/// Quantidade do complemento
/// </summary>
public decimal? Quantity { get; set; }

/// <summary>
/// Preço unitário do complemento
/// </summary>
public decimal? UnitPrice { get; set; }

/// <summary>
/// Preço total do complemento (quantity * unitPrice)
/// </summary>
public decimal TotalPrice { get; set; }
}

/// <summary>
/// DTO para resumo financeiro detalhado do pedido
/// </summary>
public class OrderSummaryDetailDto
{
/// <summary>
/// Valor total dos itens no pedido
/// </summary>
public decimal ItemsValue { get; set; }

/// <summary>
/// Valor total da taxa de serviço
/// </summary>
public decimal ServiceValue { get; set; }

/// <summary>
/// Valor total dos descontos aplicados
/// </summary>
public decimal DiscountTotal { get; set; }

/// <summary>
/// Valor total do pedido (itens + serviço - descontos)
/// </summary>
public decimal TotalValue { get; set; }

/// <summary>
/// Valor total já pago do pedido
/// </summary>
public decimal TotalPaid { get; set; }

/// <summary>
/// Valor restante para pagamento (Total - Pago)
/// </summary>
public decimal RemainingToPay { get; set; }

/// <summary>
/// Lista de pagamentos efetuados no pedido (quando aplicável)
/// </summary>
public List<PaymentMethodDto> Payments { get; set; } = [];
}

/// <summary>
/// DTO para métodos de pagamento
/// </summary>
public class PaymentMethodDto
{
/// <summary>
/// Descrição do método de pagamento
/// </summary>
public string Method { get; set; } = string.Empty;

/// <summary>
/// Observação sobre o pagamento
/// </summary>
public string? Observation { get; set; }

/// <summary>
/// Valor do pagamento
/// </summary>
public decimal Value { get; set; }
}
