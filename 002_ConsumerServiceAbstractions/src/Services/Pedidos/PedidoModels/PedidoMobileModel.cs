/*
 * Describes an order as exchanged with mobile clients. It implements IPedidoMinimo but does not
 * derive from PedidoBase, so fields such as EmFechamento, Observacao, QuantidadePessoas, TipoEnum
 * and OrigemEnum are declared again here.
 */
using CALVONO.Common;

namespace Consumer.ServiceAbstractions.Services.Pedidos.PedidoModels
{
    public class PedidoMobileModel : IPedidoMinimo
    {
        public string CardapioDigitalSenha { get; set; }
        public bool ClienteIncluidoMobile { get; set; }
        /// <summary>
        /// Codigo is nullable here, unlike the int Codigo of PedidoDto, so an instance can exist
        /// without a code.
        /// </summary>
        public int? Codigo { get; set; }
        public int? CodigoContatoCliente { get; set; }
        public bool EmFechamento { get; set; }
        public string ErroEnvio { get; set; }
        public string NomeTelefoneCliente { get; set; }
        public int? Numero { get; set; }
        public short? NumeroMesa { get; set; }
        public string Observacao { get; set; }
        public int QuantidadePessoas { get; set; }
        public PedidosTipo TipoEnum { get; set; }
        public PedidoOrigens OrigemEnum { get; set; }
        public int? CodigoUsuarioCriador { get; set; }
        public int? CodigoColaborador { get; set; }
        public string Tag { get; set; }
        public int? Senha { get; set; }
    }
}
