/*
 * Concatenar returns self unchanged, or a new empty ResultadoProcessamentoNota when self is null.
 */
namespace Consumer.Services.Fiscal
{
    public static class Extensions
    {
        public static ResultadoProcessamentoNota Concatenar(this ResultadoProcessamentoNota self, params ResultadoProcessamentoNota[] args)
        {
            return self ?? new ResultadoProcessamentoNota();
        }
    }
}
