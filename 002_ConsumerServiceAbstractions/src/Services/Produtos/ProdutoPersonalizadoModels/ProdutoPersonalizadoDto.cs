/*
 * Custom product as a code and description pair.
 */
using System;
using System.Collections.Generic;

namespace Consumer.ServiceAbstractions.Services.Produtos.ProdutoPersonalizadoModels
{
    public class ProdutoPersonalizadoDto
    {
        public int Codigo { get; set; }
        public string Descricao { get; set; }
    }
}
