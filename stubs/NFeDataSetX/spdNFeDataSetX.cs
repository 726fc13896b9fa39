// Stands in for spdNFeDataSetX of the vendor's NFeDataSetX.dll. The project only creates it and
// hands it around; no member of it is called.
namespace NFeDataSetX
{
    public class spdNFeDataSetX
    {
    }
}
