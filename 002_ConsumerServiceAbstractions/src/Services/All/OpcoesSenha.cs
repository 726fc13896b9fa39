/*
 * NumeroMesa and NumeroMesaComanda both equal Mesa (0), so comparisons cannot tell the three
 * apart.
 */
namespace Consumer.ServiceAbstractions.Services.All
{
    public enum OpcoesSenha
    {
        Mesa,
        Comanda,
        NumeroMesa = Mesa,
        NumeroMesaComanda = Mesa
    }
}
