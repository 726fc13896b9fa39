/*
 * Input to IEtiquetaService.Salvar: the code, description and type of a category.
 */
using System;
using System.Collections.Generic;

namespace Consumer.ServiceAbstractions.Services.Produtos.EtiquetaModels
{
    public class EtiquetaDto
    {
        public int Codigo { get; set; }
        public string Descricao { get; set; }
        public string Tipo { get; set; }
    }
}
