/*
 * Shapes the body of an on-demand delivery request for a local order, together with the record
 * logged for that request. The customer's phone is split into country code, area code and number.
 * The delivery section holds the restaurant fee and an address with coordinates. The items carry
 * unit, base, complement and total prices, and the payment holds a list of methods, each with an
 * optional card brand. Money in the request is double, while the log record uses decimal.
 */
using System.Collections.Generic;

namespace DeliveryIntegration.Domain.Models
{
    /// <summary>
    /// Pedido enviado ao iFood para solicitar a entrega sob demanda de um pedido local.
    /// </summary>
    public class PedidoEntregaModel
    {
        /// <summary>
        /// Integer code of the local order, unlike the string ids of the platform models.
        /// </summary>
        public int codigoPedido { get; set; }
        public Cliente cliente { get; set; }
        public Entrega entrega { get; set; }
        public List<ItemPedido> items { get; set; }
        public Pagamento pagamento { get; set; }
    }

    public class Cliente
    {
        public string nome { get; set; }
        public Telefone telefone { get; set; }
    }

    public class Telefone
    {
        public string codigoPais { get; set; }
        public string codigoArea { get; set; }
        public string numero { get; set; }
    }

    public class Entrega
    {
        /// <summary>
        /// Double, like every money value in the request.
        /// </summary>
        public double taxaRestaurante { get; set; }
        public EnderecoEntrega enderecoEntrega { get; set; }
    }

    public class EnderecoEntrega
    {
        public string cep { get; set; }
        public string numero { get; set; }
        public string rua { get; set; }
        public string complemento { get; set; }
        public string bairro { get; set; }
        public string cidade { get; set; }
        public string estado { get; set; }
        public string pais { get; set; }
        public string referencia { get; set; }
        public Coordenadas coordenadas { get; set; }
    }

    public class Coordenadas
    {
        public double latitude { get; set; }
        public double longitude { get; set; }
    }

    /// <summary>
    /// Item do pedido de entrega, com o valor já rateado.
    /// </summary>
    public class ItemPedido
    {
        public string id { get; set; }
        public string nome { get; set; }
        public string codigoExterno { get; set; }
        /// <summary>
        /// Whole units only: a fractional local quantity has to be rounded before it fits here.
        /// </summary>
        public int quantidade { get; set; }
        public double precoUnitario { get; set; }
        public double preco { get; set; }
        public double precoComplemento { get; set; }
        /// <summary>
        /// Nothing here ties the item's prices together; the builder must keep them consistent.
        /// </summary>
        public double precoTotal { get; set; }
        public List<Complemento> complementos { get; set; }
    }

    /// <summary>
    /// Has no members, so any entry in complementos carries no data and serializes as an empty
    /// object.
    /// </summary>
    public class Complemento
    {
    }

    public class Pagamento
    {
        public List<Metodo> metodos { get; set; }
    }

    public class Metodo
    {
        public string metodo { get; set; }
        public string tipo { get; set; }
        public double valor { get; set; }
        /// <summary>
        /// Optional; left null for methods that are not cards.
        /// </summary>
        public Cartao cartao { get; set; }
    }

    public class Cartao
    {
        public string bandeira { get; set; }
    }

    /// <summary>
    /// Registro de uma solicitação de entrega sob demanda (pedido, cotação, pagamento e valores).
    /// </summary>
    public class LogSobDemandaModel
    {
        /// <summary>
        /// String id of the platform order, unlike the integer codigoPedido of the request.
        /// </summary>
        public string CodigoPedidoIfood { get; set; }
        public string CotacaoId { get; set; }
        public string MetodoPagamento { get; set; }
        /// <summary>
        /// Decimal amounts, whereas the request carries the same kinds of values as double.
        /// </summary>
        public decimal ValorPedido { get; set; }
        public decimal ValorEntrega { get; set; }
        public decimal ValorSobDemanda { get; set; }
        public string Status { get; set; }
    }
}
