using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CALVONO.Consumer.Data.Entities
{
    [Table("Firebird.NFITEMCOFINS")]
    public class NFITEMCOFINS
    {
        /// <summary>
        /// Not generated: the COFINS row reuses its item's CODIGO as its key, so the item must be
        /// saved first.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public long CODIGO { get; set; }

        /// <summary>
        /// One character choosing between percentage and per-quantity taxation; it decides which of
        /// the value pairs below apply.
        /// </summary>
        [StringLength(1)]
        public string TIPOALIQUOTA { get; set; }

        #region Grupo COFINS Tributado pela Alíquota
        /// <summary>
        /// CST – Código de Situação Tributária da COFINS
        /// Tipos:
        /// 01 - Operação Tributável
        /// 02 - Operação Tributável
        /// 03 - Operação Tributável
        /// 04 - Operação Tributável
        /// 05 - Operação Tributável
        /// 06 – Operação Tributável
        /// 07 – Operação Isenta da Contribuição
        /// 08 – Operação Sem Incidência da Contribuição
        /// 09 – Operação com Suspensão da Contribuição
        /// 49 – Outras Operações de Saída
        /// 50 – Operação com Direito a Crédito – Vinculada Exclusivamente a Receita Tributada no Mercado Interno
        /// 51 – Operação com Direito a Crédito – Vinculada Exclusivamente a Receita Não-Tributada no Mercado Interno
        /// 52 – Operação com Direito a Crédito – Vinculada Exclusivamente a Receita de Exportação
        /// 53 – Operação com Direito a Crédito – Vinculada a Receitas Tributadas e Não-Tributadas no Mercado Interno
        /// 54 – Operação com Direito a Crédito – Vinculada a Receitas Tributadas no Mercado Interno e de Exportação
        /// 55 – Operação com Direito a Crédito – Vinculada a Receitas Não Tributadas no Mercado Interno e de Exportação
        /// 56 – Operação com Direito a Crédito – Vinculada a Receitas Tributadas e Não-Tributadas no Mercado Interno, e de Exportação
        /// 60 – Crédito Presumido – Operação de Aquisição Vinculada Exclusivamente a Receita Tributada no Mercado Interno
        /// 61 – Crédito Presumido – Operação de Aquisição Vinculada Exclusivamente a Receita Não-Tributada no Mercado Interno
        /// 62 – Crédito Presumido – Operação de Aquisição Vinculada Exclusivamente a Receita de Exportação
        /// 63 – Crédito Presumido – Operação de Aquisição Vinculada a Receitas Tributadas e Não-Tributadas no Mercado Interno
        /// 64 – Crédito Presumido – Operação de Aquisição Vinculada a Receitas Tributadas no Mercado Interno e de Exportação
        /// 65 – Crédito Presumido – Operação de Aquisição Vinculada a Receitas Não-Tributadas no Mercado Interno e de Exportação
        /// 66 – Crédito Presumido – Operação de Aquisição Vinculada a Receitas Tributadas e Não-Tributadas no Mercado Interno e de Exportação
        /// 67 – Crédito Presumido – Outras Operações
        /// 70 – Operação de Aquisição sem Direito a Crédito
        /// 71 – Operação de Aquisição com Isenção
        /// 72 – Operação de Aquisição com Suspensão
        /// 73 – Operação de Aquisição a Alíquota Zero
        /// 74 – Operação de Aquisição sem Incidência da Contribuição
        /// 75 – Operação de Aquisição por Substituição Tributária
        /// 98 – Outras Operações de Entrada
        /// 99 – Outras Operações
        /// </summary>
        [StringLength(2)]
        [Required]
        public string S06_CST { get; set; }

        /// <summary>
        /// S07 vBC -  Base de Cálculo da COFINS
        /// Preenchimento: -
        /// Valor da BC da COFINS: Valor decimal com número má-
        /// ximo de casas decimais conforme Leiaute da NF-e
        /// Ex. Grupo de tributação pela alíquota:
        /// Valor da BC da COFINS =
        /// vProd[i21]  vCOFINS[i24] +
        /// vFrete [i15] + vSeg [i16] + vOutro[19]
        /// Ex. Grupo de tributação por quantidade:
        /// Valor da BC da COFINS =
        /// qBCprod[d29] * vAliqProd[i25]
        /// </summary>
        [Range(0, double.MaxValue)]
        public decimal? S07_VBC { get; set; }

        /// <summary>
        /// 08 – pCOFINS Alíquota da COFINS(em percentual)
        /// </summary>
        [Range(0, 100)]
        public decimal? S08_PCOFINS { get; set; }

        /// <summary>
        /// Base de Cálculo da COFINS(em reais)
        /// </summary>
        [Range(0, double.MaxValue)]
        public decimal? S09_QBCPROD { get; set; }

        /// <summary>
        /// Alíquota da COFINS(em reais)
        /// </summary>
        [Range(0, double.MaxValue)]
        public decimal? S10_VALIQPROD { get; set; }

        /// <summary>
        /// Valor da COFINS
        /// </summary>
        [Range(0, double.MaxValue)]
        public decimal? S11_VCOFINS { get; set; }
        #endregion
        public virtual NFITEM NFITEM { get; set; }
    }
}
