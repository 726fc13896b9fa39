/*
 * Display theme as two strings: a mode and a primary color.
 */
namespace MeldaNia.Provider.Models.Merchants
{
    public class MerchantTheme
    {
        public string Mode { get; set; }
        public string PrimaryColor { get; set; }
    }
}
