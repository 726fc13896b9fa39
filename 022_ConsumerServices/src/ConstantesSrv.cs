/*
 * Holds a shared status message for another operation already in progress.
 */
namespace Consumer.Services
{
    public static class ConstantesSrv
    {
        public static string OutraOperacaoAndamento => "Outra operação em andamento";
    }
}
