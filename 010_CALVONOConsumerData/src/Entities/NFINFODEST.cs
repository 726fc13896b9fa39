using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CALVONO.Consumer.Data.Entities
{
    [Table("Firebird.NFINFODEST")]
    public class NFINFODEST
    {

        /// <summary>
        /// Not generated: the recipient takes the code of its invoice, so set it to NFINFO.CODIGO
        /// after that value is known.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public long CODIGO { get; set; }

        /// <summary>
        /// Optional link to a stored contact, so recipients typed in at the counter without a
        /// contact record are allowed.
        /// </summary>
        public int? CODCONTATO { get; set; }

        /// <summary>
        /// Preenchimento
        /// NFCe: Informar apenas para Operação com Consumidor Final (indFinal=1) identificado.
        /// Para emitente pessoa jurídica e a identificação do destinatário for requerida a critério da UF(1)
        /// </summary>
        [StringLength(14)]
        public string E02_CNPJ { get; set; }

        /// <summary>
        /// Preenchimento:
        /// NFCe: Informar apenas para operação com Consumidor Final (indFinal=1) identificado. Para emitente pessoa jurídica e a  identificação do destinatário for requerida a critério da UF. (1)
        /// Validação:
        /// - Se UF=EX e idEstrangeiro for não informado, DV do CPF deve ser válido
        /// </summary>
        [StringLength(11)]
        public string E03_CPF { get; set; }

        /// <summary>
        /// Tag: idEstrangeiro
        /// Tipo: TString
        /// Tam: até 20 caracteres
        /// Preenchimento:
        /// NFCe: Informação obrigatória no caso de operação com consumidor final (indFinal=1) Estrangeiro (UF=EX)
        /// </summary>
        [StringLength(20)]
        public string E03A_IDESTRANGEIRO { get; set; }

        /// <summary>
        /// Tag: xNome
        /// Tipo: TString
        /// Tam: 2-60 caracteres
        /// Preenchimento:
        /// NFCe: Informar a razão social ou o nome do destinatário, desde que a identificação do destinatário esteja de acordo com a regulamentação estadual do Estado da Unidade Federada(1)
        /// Validação:
        /// - Em operação interna de venda ao consumidor, o uso da tag
        /// ainda que em branco, é obrigatório, caso a legislação interna do Estado autorize sua constituição
        /// </summary>
        [StringLength(60, MinimumLength = 2)]
        public string E04_XNOME { get; set; }

        /// <summary>
        /// MinimumLength applies only when a value is present; null passes, but a one-character
        /// street or city name fails validation.
        /// </summary>
        [StringLength(60, MinimumLength = 2)]
        public string E06_XLGR { get; set; }

        [StringLength(60)]
        public string E07_NRO { get; set; }

        [StringLength(60)]
        public string E08_XCPL { get; set; }

        [StringLength(60)]
        public string E09_XBAIRRO { get; set; }

        /// <summary>
        /// Optional municipality code held as a number, so leading zeros are not kept.
        /// </summary>
        public int? E10_CMUN { get; set; }

        [StringLength(60, MinimumLength = 2)]
        public string E11_XMUN { get; set; }

        [StringLength(2)]
        public string E12_UF { get; set; }

        /// <summary>
        /// Eight characters, the postal code without its hyphen.
        /// </summary>
        [StringLength(8)]
        public string E13_CEP { get; set; }

        [StringLength(14)]
        public string E16_FONE { get; set; }

        /// <summary>
        /// 1 - Contribuinte ICMS (informar a IE do destinatário)
        /// 2 - Contribuinte isento de Inscrição no cadastro de Contribuintes do ICMS
        /// 9 - Não Contribuinte, que pode ou não possuir Inscrição Estadual no Cadastro de Contribuintes do ICMS.
        /// </summary>
        public short? E16A_INDIEDEST { get; set; }

        [StringLength(14)]
        public string E17_IE { get; set; }

        [StringLength(60)]
        public string E19_EMAIL { get; set; }

        public int? E14_CPAIS { get; set; }

        [StringLength(60)]
        public string E15_XPAIS { get; set; }

        public virtual NFINFO NFINFO { get; set; }
    }
}
