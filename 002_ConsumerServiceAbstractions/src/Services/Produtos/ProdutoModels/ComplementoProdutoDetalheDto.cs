/*
 * Add-on of a product detail: GUID codes for it and its option, description, price, and nullable
 * paused and deleted dates.
 */
using System;
using System.Collections.Generic;

namespace Consumer.ServiceAbstractions.Services.Produtos.ProdutoModels
{
    public class ComplementoProdutoDetalheDto
    {
        public string CodigoGuid { get; set; }
        public string CodigoGuidOpcao { get; set; }
        public string Descricao { get; set; }
        public decimal Valor { get; set; }
        public DateTime? DataPausado { get; set; }
        public DateTime? DataDelete { get; set; }
    }
}
