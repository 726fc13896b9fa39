/*
 * Result type of UserService.CheckCredentialsAsync, adding a Success flag and a Message to
 * Response.
 */
namespace Consumer.PaymentHub.Provider.Models.Responses
{
    public class CheckUserCredentialsResponse : Response
    {
        public bool Success { get; set; }
        public string Message { get; set; }
    }
}
