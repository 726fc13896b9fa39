/*
 * Size type for catalogue sync: GUID, local code and name; SizeSyncInfo refers to it through
 * TipoTamanhoGuid.
 */
using System;
using System.Collections.Generic;

namespace Consumer.ServiceAbstractions.Services.Produtos.ProdutoPersonalizadoModels
{
    public class SizeTypeSyncInfo
    {
        public Guid Guid { get; set; }
        public int Codigo { get; set; }
        public string Nome { get; set; }
    }
}
