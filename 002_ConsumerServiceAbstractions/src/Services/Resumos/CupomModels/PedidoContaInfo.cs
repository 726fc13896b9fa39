using System;
using CALVONO.Common;

namespace Consumer.ServiceAbstractions.Services.Resumos.CupomModels
{
    /// <summary>
    /// The order as the bill receipt shows it: customer, times, number, table and totals.
    /// </summary>
    public class PedidoContaInfo
    {
        /// <summary>
        /// Kind and origin use CALVONO.Common enums.
        /// </summary>
        public PedidosTipo TipoEnum { get; set; }
        public PedidoOrigens Origem { get; set; }

        /// <summary>
        /// Nullable: an order may have no customer code, while the name and phone fields below are
        /// plain strings.
        /// </summary>
        public int? CodigoCliente { get; set; }
        public string NomeCliente { get; set; }
        public string TelefoneCliente { get; set; }
        /// <summary>
        /// Flag paired with the CpfCnpj field below.
        /// </summary>
        public bool ExibeCpfCliente { get; set; }
        public string CpfCnpj { get; set; }
        public string NomePedido { get; set; }

        public DateTime AbertoEm { get; set; }
        /// <summary>
        /// Nullable, unlike AbertoEm; TempoPermanencia is kept as text, not a TimeSpan.
        /// </summary>
        public DateTime? FinalizadoEm { get; set; }
        public string TempoPermanencia { get; set; }
        public int QuantidadePessoas { get; set; }

        /// <summary>The order's password when it has one, else its number.</summary>
        public string SenhaOuNumero { get; set; }
        /// <summary>
        /// Senha is stored on its own as well as feeding into SenhaOuNumero.
        /// </summary>
        public string Senha { get; set; }
        public string InfoOrigem { get; set; }
        /// <summary>
        /// Has no initialiser, unlike the address objects of the other receipt models, so it stays
        /// null until set.
        /// </summary>
        public MesaComandaContaInfo InfoMesaComanda { get; set; }

        public string NomeAtendente { get; set; }
        public string NomeContatoLogado { get; set; }

        /// <summary>
        /// Money totals are non-nullable decimals, so each reads as zero when not set.
        /// </summary>
        public decimal ValorItens { get; set; }
        public decimal TotalDescontoIcmsDeson { get; set; }
        public decimal TotalDesconto { get; set; }
        public decimal TotalServico { get; set; }
        public decimal ValorEntrega { get; set; }
        public decimal ValorIva { get; set; }
        public decimal ValorTotal { get; set; }
    }

    /// <summary>
    /// Two descriptions for a table or tab, held by PedidoContaInfo.InfoMesaComanda.
    /// </summary>
    public class MesaComandaContaInfo
    {
        public string Descricao { get; set; }
        public string DescricaoMesa { get; set; }
    }
}
