/*
 * Describes one cash register session: opening date and starting balance, with a nullable closing
 * date and final balance.
 */
namespace ComandaApp.Contracts.Responses.CashRegister;

public class CashRegisterResponse
{
    public int Id { get; set; }
    public DateTime OpeningDate { get; set; }
    public DateTime? ClosingDate { get; set; }
    public decimal InitialBalance { get; set; }
    public decimal? FinalBalance { get; set; }
}
