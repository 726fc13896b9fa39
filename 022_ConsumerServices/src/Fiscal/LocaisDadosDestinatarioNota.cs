/*
 * Source options for a note's recipient data: none, customer, or delivery.
 */
namespace Consumer.Services.Fiscal
{
    public enum LocaisDadosDestinatarioNota
    {
        Nenhum,
        Cliente,
        Delivery
    }
}
