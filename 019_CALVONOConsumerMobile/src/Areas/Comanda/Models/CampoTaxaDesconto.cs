/*
 * Separates the Valor field from the Percentual field, numbered from 1 so a default 0 matches
 * neither member.
 */
namespace CALVONO.Consumer.Mobile.Areas.Comanda.Models
{
    public enum CampoTaxaDesconto
    {
        Valor = 1,
        Percentual = 2
    }
}
