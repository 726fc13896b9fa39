// Stands in for the LayoutConv enum of the vendor's NFC-e component: the layout of the text
// handed to ConverterLoteParaXml. Only the member the project uses is declared.
namespace NFCeX
{
    public enum LayoutConv
    {
        lkTXTDataSet
    }
}
