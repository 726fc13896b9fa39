/*
 * Groups fixed string and char values for customer records as compile-time constants, which are
 * copied into calling code when that code is compiled.
 */
namespace ComandaApp.Domain.Enums;

public class CustomerConstants
{
    public const string CUSTOMER_TYPE = "CF";
    public const string MOBILE_REFERENCE = "Comanda Mobile";
    public const char BLOCK_SALE_DEFAULT = 'S';
    public const string OTHER_ADDRESS_DESCRIPTION = "Outros - Cardápio QR-Code";
    public const string MAIN_ADDRESS_DESCRIPTION = "Principal";
}
