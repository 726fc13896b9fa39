/*
 * Process-wide settings held in static properties. Any code can set or read them at any time, and
 * every caller sees the same current values. No member here loads, validates or resets them, so
 * each value stays at its type's default until some caller assigns it. Many switches are stored as
 * strings rather than booleans, so callers have to agree on the text they compare against.
 */
using System.Data;

namespace CALVONO.Common
{
    public class clsParametros
    {
        #region Propriedades

        /// <summary>
        /// Nullable, so it can hold no value at all; it starts as null.
        /// </summary>
        public static int? CodigoCaixaAberto { get; set; }

        public static string NomeEstabelecimento { get; set; }

        public static string MesaOuComanda { get; set; }

        /// <summary>
        /// Int settings start at 0 until assigned.
        /// </summary>
        public static int NumeroFichas { get; set; }

        public static string Endereco { get; set; }

        public static string Telefone { get; set; }

        public static int TaxaServico { get; set; }

        public static string Cidade { get; set; }

        public static string Uf { get; set; }

        public static string Bairro { get; set; }

        public static string Cep { get; set; }

        /// <summary>
        /// Coordinates are nullable and stay null until set, separate from the address strings.
        /// </summary>
        public static double? Lat { get; set; }

        public static double? Lon { get; set; }

        public static string AtivaBuscaPersonalizadaProduto { get; set; }

        public static int CodigoContatoLogado { get; set; }

        public static string NomeContatoLogado { get; set; }

        /// <summary>
        /// Rebuilt on every read from the two current values. Code 7 with name "X" gives "7: X".
        /// Before either is set, it gives "0: ", because null interpolates as empty.
        /// </summary>
        public static string CodigoNomeContatoLogado => $"{CodigoContatoLogado}: {NomeContatoLogado}";
        public static string MesaOuComandaDescricao { get; set; }

        public static bool Administrador { get; set; }

        public static string VersaoDatabase { get; set; }

        public static bool AtualizacaoLocalAutorizada { get; set; }

        /// <summary>
        /// Holds a shared DataTable reference, so changes made through any caller's reference are
        /// seen by all.
        /// </summary>
        public static DataTable DtCozinhas { get; set; }
        public static string Cnpj { get; set; }
        public static string Ie { get; set; }

        public static string PastaBackup { get; set; }

        public static string AgruparItens { get; set; }

        public static string PizzaValorMaior { get; set; }

        public static string UsarMapasDelivery { get; set; }

        public static string ImprimirCodigoProdutoCupomCozinha { get; set; }

        public static string PortaIcBox { get; set; }

        public static string IgnoraPrimeiroDigitoIcBox { get; set; }

        public static string Numero { get; set; }

        public static string CobrarComplementoParcial { get; set; }

        public static string NomeProdutoPersonalizado { get; set; }

        public static string AtivarProdutoPersonalizado { get; set; }

        public static DataTable DtProdutosTamanhos { get; set; }

        public static string MensagemCupom1 { get; set; }

        public static string MensagemCupom2 { get; set; }

        public static string AtribuirUsuarioNovoPedido { get; set; }

        public static string RemoverComplementosCupom { get; set; }

        public static string RazaoSocial { get; set; }

        public static string ExibirDocumentoCupom { get; set; }

        public static string ImprimirContaAoMarcarFechamento { get; set; }

        public static string ImprimirCupomCancelamento { get; set; }

        public static string ReimpressaoMobile { get; set; }

        public static string RemoverObservacoesCupom { get; set; }

        public static string AtribuirUsuarioNovoPedidoEntregador { get; set; }

        /// <summary>
        /// The only setting with an initializer, so it reads true until assigned.
        /// </summary>
        public static bool LiberarModuloPermiteRemoverInsumos { get; set; } = true;
        #endregion

        /// <summary>
        /// All members are static, so an instance carries no state of its own.
        /// </summary>
        public clsParametros() { }
    }
}
