// Stands in for the LayoutConv enum of the vendor's NF-e component: the layout of the text handed
// to ConverterLoteParaXML. Only the member the project uses is declared.
namespace NFeX
{
    public enum LayoutConv
    {
        lkTx2
    }
}
