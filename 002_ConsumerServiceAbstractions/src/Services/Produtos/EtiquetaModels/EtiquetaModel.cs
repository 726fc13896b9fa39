/*
 * Category as returned by IEtiquetaService queries; it adds a short sort order to the code,
 * description and type.
 */
using System;
using System.Collections.Generic;

namespace Consumer.ServiceAbstractions.Services.Produtos.EtiquetaModels
{
    public class EtiquetaModel
    {
        public int Codigo { get; set; }
        public string Descricao { get; set; }
        public string Tipo { get; set; }
        public short Ordem { get; set; }
    }
}
