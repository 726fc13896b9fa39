/*
 * Fixed account-category codes 1 to 3, exposed as expression-bodied properties.
 */
namespace Consumer.ServiceAbstractions.Services.Financas;

public static class CategoriaContas
{
    public static int RecebimentoVendas => 1;

    public static int RecebimentoFiado => 2;

    public static int OutrasReceitas => 3;
}
