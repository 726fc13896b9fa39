/*
 * Plain holder for a message with an id, a name and untyped details.
 */
namespace Consumer.Providers.Application.Models
{
    public class ResultMessage
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Message { get; set; }
        public object Details { get; set; }
    }
}
