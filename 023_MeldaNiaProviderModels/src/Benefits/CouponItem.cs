namespace MeldaNia.Provider.Models.Benefits
{
    /// <summary>
    /// Links a coupon to a merchant item.
    /// </summary>
    public class CouponItem
    {
        public int Id { get; set; } //Campo obrigatório. Chave primária.
        /// <summary>
        /// CouponId is an int here, while Coupon.Id is a long.
        /// </summary>
        public int CouponId { get; set; } //Campo obrigatório. Chave estrangeira.
        public long MerchantItemCode { get; set; } //Campo obrigatório.
        public string MerchantItemId { get; set; }
        public string ExternalId { get; set; }
    }
}
