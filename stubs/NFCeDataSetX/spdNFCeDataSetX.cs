// Stands in for spdNFCeDataSetX of the vendor's NFC-e dataset component. The project only
// creates it and hands it around; no member of it is called.
namespace NFCeDataSetX
{
    public class spdNFCeDataSetX
    {
    }
}
