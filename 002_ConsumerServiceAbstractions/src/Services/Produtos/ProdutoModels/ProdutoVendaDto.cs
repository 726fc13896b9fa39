/*
 * Minimal sale listing of a product: code, name, category text and ProdutoTipos type.
 */
using System;
using System.Collections.Generic;

namespace Consumer.ServiceAbstractions.Services.Produtos.ProdutoModels
{
    public class ProdutoVendaDto
    {
        public int Codigo { get; set; }
        public string Nome { get; set; }
        public string Categoria { get; set; }
        public CALVONO.Common.ProdutoTipos Tipo { get; set; }
    }
}
