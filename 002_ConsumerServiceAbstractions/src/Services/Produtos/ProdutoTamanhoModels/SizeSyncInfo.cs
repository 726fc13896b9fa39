/*
 * Size for catalogue sync: GUID, local code, name, abbreviation, its size type GUID and an
 * optional QtdMaximaPartes.
 */
using System;
using System.Collections.Generic;

namespace Consumer.ServiceAbstractions.Services.Produtos.ProdutoTamanhoModels
{
    public class SizeSyncInfo
    {
        public Guid Guid { get; set; }
        public int Codigo { get; set; }
        public string Nome { get; set; }
        public string Sigla { get; set; }
        public Guid TipoTamanhoGuid { get; set; }
        public short? QtdMaximaPartes { get; set; }
    }
}
