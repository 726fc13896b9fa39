/*
 * Immutable record describing an open table with its order, user, optional total, bill-request
 * flag and status text.
 */
namespace ComandaApp.Domain.Models.Responses
{
    public record OpenTableResponseDto
    {
        public int Number { get; init; }
        public int OrderId { get; init; }
        /// <summary>
        /// Required, so every object initializer must set both OpenedAt and Status.
        /// </summary>
        public required DateTime OpenedAt { get; init; }
        public decimal? TotalAmount { get; init; }
        public bool BillRequested { get; init; }
        public int UserId { get; init; }
        public string UserName { get; init; } = string.Empty;
        public required string Status { get; init; } = string.Empty;
    }
}
