/*
 * Flat row for one contact inside a GrupoUnificacaoModel's Membros. It carries identity, address,
 * block flags, and order and balance figures, with Selecionado as a per-row selection flag.
 */
using System;

namespace Consumer.ServiceAbstractions.Services.Clientes.Models
{
    public class ClienteUnificacaoModel
    {
        public Boolean Selecionado { get; set; }
        /// <summary>
        /// The code is nullable, so a row can exist without one.
        /// </summary>
        public Int32? Codigo { get; set; }
        public String NivelConfianca { get; set; }
        public String Nome { get; set; }
        public String NomeGrupo { get; set; }
        public String CpfCnpj { get; set; }
        public String Info { get; set; }
        public String FonePrincipal { get; set; }
        public String FoneCelular { get; set; }
        public String Email { get; set; }
        /// <summary>
        /// Birth date and current account balance are nullable, so a missing value stays null
        /// instead of becoming zero or MinValue.
        /// </summary>
        public DateTime? DataNascimento { get; set; }
        public Decimal? SaldoAtualContaCorrente { get; set; }
        public String RgOuIe { get; set; }

        public String Logradouro { get; set; }
        public String Numero { get; set; }
        public String Bairro { get; set; }
        public String Complemento { get; set; }
        public String Referencia { get; set; }
        public String Cidade { get; set; }
        public String Uf { get; set; }
        public String Cep { get; set; }

        /// <summary>
        /// These flags are non-nullable and read as false until a caller sets them.
        /// </summary>
        public Boolean BloqueadoFidelidade { get; set; }
        public Boolean BloqueadoFiado { get; set; }
        public Boolean PedidosEmAberto { get; set; }
        public Boolean PossuiIntegracao { get; set; }

        /// <summary>
        /// The counters and balances below are non-nullable and default to zero, unlike
        /// SaldoAtualContaCorrente above. Origens is a single string, not a list.
        /// </summary>
        public Int32 TotalPedidos { get; set; }
        public DateTime? DataUltimoPedido { get; set; }
        public String Origens { get; set; }
        public Int32 QuantidadePedidosEmAberto { get; set; }
        public Decimal SaldoCashback { get; set; }
        public Decimal SaldoPontosFidelidade { get; set; }
    }
}
