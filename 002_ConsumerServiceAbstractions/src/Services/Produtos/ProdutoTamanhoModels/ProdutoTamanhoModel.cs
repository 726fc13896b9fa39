/*
 * Same fields and types as ProdutoTamanhoDto, kept as a separate model type.
 */
using System;
using System.Collections.Generic;

namespace Consumer.ServiceAbstractions.Services.Produtos.ProdutoTamanhoModels
{
    public class ProdutoTamanhoModel
    {
        public int Codigo { get; set; }
        public int CodigoProdutoPersonalizado { get; set; }
        public string Descricao { get; set; }
        public string Sigla { get; set; }
        public short QtdMaximaPartes { get; set; }
    }
}
