/*
 * Exposes SalesReceipts as a fixed integer through an expression-bodied static property.
 */
namespace ComandaApp.Domain.Enums;

public static class AccountCategories
{
    public static int SalesReceipts => 1;
}
