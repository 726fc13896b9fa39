/*
 * Minimum order fields: the type and origin enums, then an optional group where the numbers are
 * nullable, while QuantidadePessoas and EmFechamento are non-nullable int and bool despite sitting
 * in that group.
 */
using CALVONO.Common;

namespace Consumer.ServiceAbstractions.Services.Pedidos.PedidoModels
{
    public interface IPedidoMinimo
    {
        PedidosTipo TipoEnum { get; set; }

        PedidoOrigens OrigemEnum { get; set; }

        #region Campos opcionais
        int? Numero { get; set; }

        string Observacao { get; set; }

        int? CodigoUsuarioCriador { get; set; }

        int? CodigoColaborador { get; set; }

        int? CodigoContatoCliente { get; set; }

        string Tag { get; set; }

        int? Senha { get; set; }

        int QuantidadePessoas { get; set; }

        bool EmFechamento { get; set; }

        short? NumeroMesa { get; set; }
        #endregion
    }
}
