using Consumer.Providers.Application.Models;

namespace MeldaNia.Provider.Models.Sales
{
    /// <summary>
    /// Class for changing the status of order
    /// </summary>
    public class ChangeOrderStatusRequest : Request
    {
        /// <summary>
        /// Property Identifier of the order
        /// </summary>
        public string OrderId { get; set; }

        /// <summary>
        /// Property Identifier of the store
        /// </summary>
        public string MerchantId { get; set; }

        /// <summary>
        /// Property Unique identifier of the order for the store
        /// </summary>
        public int? ReferenceId { get; set; }

        /// <summary>
        /// Property Status of the order
        /// </summary>
        public int Status { get; set; }

        /// <summary>
        /// Property Notes about the status change
        /// </summary>
        public string Notes { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="orderId">id of the current order</param>
        /// <param name="status">status of the current order</param>
        /// <param name="accessToken">access token of the request</param>
        public ChangeOrderStatusRequest(string orderId, int status, string accessToken) : this(accessToken)
        {
           // The constructor chain runs first, so content type, method and bearer token are set
           // before these fields.
           OrderId = orderId;
           Status = status;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="accessToken">access token of the request</param>
        public ChangeOrderStatusRequest(string accessToken)
        {
            // JSON content and PUT are fixed here, so the status change is sent correctly without
            // the caller choosing a method.
            this.ContentType = ContentType.Json;
            this.Method = RequestMethod.PUT;
            this.AddBearerAuthentication(accessToken);
        }
    }
}
