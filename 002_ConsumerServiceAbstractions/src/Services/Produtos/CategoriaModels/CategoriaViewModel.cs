/*
 * Category as shown in lists: its code, name, type and a short sort order.
 */
using System;
using System.Collections.Generic;

namespace Consumer.ServiceAbstractions.Services.Produtos.CategoriaModels
{
    public class CategoriaViewModel
    {
        public int Codigo { get; set; }
        public string Nome { get; set; }
        public string Tipo { get; set; }
        public short Ordem { get; set; }
    }
}
