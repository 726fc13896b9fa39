/*
 * Chooses between Desconto and TaxaServico, numbered from 1 so a default 0 matches neither member.
 */
namespace CALVONO.Consumer.Mobile.Areas.Comanda.Models
{
    public enum OpcaoTaxaDesconto
    {
        Desconto = 1,
        TaxaServico = 2
    }
}
