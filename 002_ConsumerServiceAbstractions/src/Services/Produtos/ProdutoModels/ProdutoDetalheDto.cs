/*
 * Editable product detail record: size, cost and sale price, stock levels and control flag,
 * barcode, one visibility flag per sales channel, and a paused flag.
 */
using System;
using System.Collections.Generic;

namespace Consumer.ServiceAbstractions.Services.Produtos.ProdutoModels
{
    public class ProdutoDetalheDto
    {
        public int Codigo { get; set; }
        public int? CodigoProdutoTamanho { get; set; }
        public decimal? PrecoCusto { get; set; }
        public decimal PrecoVenda { get; set; }
        /// <summary>
        /// Stock figures are nullable; EstoqueControlado is a separate flag.
        /// </summary>
        public decimal? EstoqueAtual { get; set; }
        public decimal? EstoqueMinimo { get; set; }
        public bool EstoqueControlado { get; set; }
        public string CodigoBarra { get; set; }
        public bool Desktop { get; set; }
        public bool ComandaMobile { get; set; }
        public bool CardapioDigital { get; set; }
        public bool Meldania { get; set; }
        public bool Pausado { get; set; }
    }
}
