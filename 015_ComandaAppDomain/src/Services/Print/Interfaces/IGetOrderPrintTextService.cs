/*
 * Builds an order's printable text for a print width given as an int.
 */
using System.Threading.Tasks;
using ComandaApp.Domain.Models.Responses;

namespace ComandaApp.Domain.Services.Print.Interfaces;

public interface IGetOrderPrintTextService
{
    Task<OrderPrintTextResponseDto> GeneratePrintText(int orderId, int printWidth);
}
