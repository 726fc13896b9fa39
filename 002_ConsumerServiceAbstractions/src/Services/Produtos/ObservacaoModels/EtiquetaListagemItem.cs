/*
 * Category pick-list entry for observations, holding only a code and a description.
 */
using System;
using System.Collections.Generic;

namespace Consumer.ServiceAbstractions.Services.Produtos.ObservacaoModels
{
    public class EtiquetaListagemItem
    {
        public int Codigo { get; set; }
        public string Descricao { get; set; }
    }
}
