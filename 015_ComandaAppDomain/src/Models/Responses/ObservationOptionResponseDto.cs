/*
 * Response that pairs an observation option's id with its display name.
 */
namespace ComandaApp.Domain.Models.Responses
{
    public class ObservationOptionResponseDto
    {
        public int Id { get; set; }
        public string Name { get; set; } = string.Empty;
    }
}
