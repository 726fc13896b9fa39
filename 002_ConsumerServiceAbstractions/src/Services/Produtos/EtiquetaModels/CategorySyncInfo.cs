/*
 * Category data for synchronization: a Guid identity alongside the integer code, the name and an
 * optional order.
 */
using System;
using System.Collections.Generic;

namespace Consumer.ServiceAbstractions.Services.Produtos.EtiquetaModels
{
    public class CategorySyncInfo
    {
        public Guid Guid { get; set; }
        public int Codigo { get; set; }
        public string Nome { get; set; }
        public int? Ordem { get; set; }
    }
}
