/*
 * Filter for IEtiquetaService.Pesquisar: a type, plus a nullable flag for listing only categories
 * with products.
 */
using System;
using System.Collections.Generic;

namespace Consumer.ServiceAbstractions.Services.Produtos.EtiquetaModels
{
    public class PesquisarParam
    {
        public string Tipo { get; set; }
        public bool? ApenasComProdutos { get; set; }
    }
}
