using CALVONO.Common.Custom.Devs;
using RFW.Common;
using RFW.Common.Mapper.Attribute;
using RFW.Common.ObjectViews.Attributes;

namespace Consumer.ServiceAbstractions.Services.Financas.CaixaModels
{
    /// <summary>
    /// Supplier choice for expense operations.
    /// </summary>
    public class FornecedorItem
    {
        public int Codigo { get; set; }

        public string Nome { get; set; }
    }
}
