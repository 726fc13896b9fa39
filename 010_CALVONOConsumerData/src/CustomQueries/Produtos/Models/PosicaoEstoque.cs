/*
 * Holds one row of codes, descriptive text, cost figures, a quantity and a last-movement
 * timestamp, and performs no computation.
 */
using System;

namespace CALVONO.Consumer.Data.CustomQueries.Produtos.Models
{
    public class PosicaoEstoque
    {
        public int CODIGO { get; set; }
        public int CODIGOPDV { get; set; }
        public string NOME { get; set; }
        public string DESCRICAOCATEGORIA { get; set; }
        public string DESCRICAOPRODUTOTIPO { get; set; }
        public string UNIDADECOMERCIALIZACAO { get; set; }
        public decimal? PRECOCUSTO { get; set; }
        public decimal? CUSTOMEDIO { get; set; }
        public decimal QUANTIDADE { get; set; }
        /// <summary>
        /// Non-nullable, so an unset value reads as DateTime.MinValue rather than null.
        /// </summary>
        public DateTime ULTIMAMOVIMENTACAO { get; set; }


    }
}
