/*
 * Input for building a size structure: the main flavour as a full view model, the selected
 * flavours as IProdutoDetalheVendaInfo, the value settings, the order origin and an optional
 * collaborator code.
 */
using System.Collections.Generic;
using CALVONO.Common;

namespace Consumer.ServiceAbstractions.Services.Produtos.ProdutoInfoModels
{
    public class CriacaoEstruturaTamanhoParam
    {
        public int? CodigoColaborador { get; set; }
        public PedidoOrigens Origem { get; set; }
        public List<IProdutoDetalheVendaInfo> SaboresSelecionados { get; set; }
        public ProdutoDetalheVendaViewModel SaborPrincipal { get; set; }
        public ValorEstruturaParam Valor { get; set; }
    }
}
