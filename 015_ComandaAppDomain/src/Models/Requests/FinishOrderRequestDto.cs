/*
 * Identifies an order to finish, with an optional document number and document type.
 */
using ComandaApp.Domain.Enums;

namespace ComandaApp.Domain.Models.Requests;

public class FinishOrderRequestDto
{
    public int OrderId { get; set; }
    public string? DocumentNumber { get; set; }
    public DocumentTypes? DocumentType { get; set; }
}
