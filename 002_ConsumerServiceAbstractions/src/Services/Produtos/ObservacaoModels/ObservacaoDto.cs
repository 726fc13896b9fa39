/*
 * Observation with its code, its description and the array of linked category codes, as
 * IObservacaoService.Selecionar returns it.
 */
using System;
using System.Collections.Generic;

namespace Consumer.ServiceAbstractions.Services.Produtos.ObservacaoModels
{
    public class ObservacaoDto
    {
        public int Codigo { get; set; }
        public string Descricao { get; set; }
        public int[] CodigosEtiqueta { get; set; }
    }
}
