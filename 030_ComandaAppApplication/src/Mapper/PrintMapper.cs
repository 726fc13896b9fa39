/*
 * Converts a domain print-text DTO into the contract response that callers receive, written as an
 * extension method.
 */
using ComandaApp.Contracts.Responses.Print;
using ComandaApp.Domain.Models.Responses;

namespace ComandaApp.Application.Mapper
{
    public static class PrintMapper
    {
        public static OrderPrintTextResponse ToResponse(this OrderPrintTextResponseDto dto)
        {
            // Copies the three fields unchanged, with no formatting or validation here.
            return new OrderPrintTextResponse
            {
                Success = dto.Success,
                PrintContent = dto.PrintContent,
                PrintWidth = dto.PrintWidth
            };
        }

    }
}
