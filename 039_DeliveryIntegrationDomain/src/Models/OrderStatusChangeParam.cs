using DeliveryIntegration.Domain.Enumerators;

namespace DeliveryIntegration.Domain.Models
{
    /// <summary>
    /// Mudança de situação de um pedido integrado; Code e Justification valem para o cancelamento.
    /// </summary>
    public class OrderStatusChangeParam
    {
        public StatusOrderIntegration Status { get; set; }
        public string Code { get; set; }
        public string Justification { get; set; }

        public OrderStatusChangeParam()
        {
        }

        public OrderStatusChangeParam(StatusOrderIntegration status)
        {
            Status = status;
        }
    }

    /// <summary>
    /// Origem de um pedido a gravar: o provider e o evento que o trouxe.
    /// </summary>
    public class CriarPedidoParam
    {
        public short ProviderID { get; set; }
        public string EventID { get; set; }
    }

    /// <summary>
    /// Motivo de cancelamento aceito por uma plataforma: código local, descrição e código do
    /// motivo na plataforma.
    /// </summary>
    public class CancellationType
    {
        public int Code { get; set; }
        public string Description { get; set; }
        public string ReasonCode { get; set; }

        public CancellationType()
        {
        }

        public CancellationType(int code, string description, string reasonCode)
        {
            Code = code;
            Description = description;
            ReasonCode = reasonCode;
        }
    }

    /// <summary>
    /// Loja de uma plataforma, como aparece na escolha da loja a vincular.
    /// </summary>
    public class LojaModel
    {
        public string Id { get; set; }
        public string Nome { get; set; }
    }
}
