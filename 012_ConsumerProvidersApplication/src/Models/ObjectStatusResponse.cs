/*
 * One entry of a multi-status payload: optional status, untyped data.
 */
namespace Consumer.Providers.Application.Models
{
    public class ObjectStatusResponse
    {
        public int? Status { get; set; }
        public object Data { get; set; }

        public ObjectStatusResponse() { }
    }
}
