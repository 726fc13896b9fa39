/*
 * Response whose payload lists a status and data for each entry.
 */
namespace Consumer.Providers.Application.Models
{
    public class MultiStatusResponse : Response
    {
        public ObjectStatusResponse[] MultiStatusData { get; set; }
    }
}
