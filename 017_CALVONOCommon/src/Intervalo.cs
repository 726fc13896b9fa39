namespace CALVONO.Common
{
    /// <summary>
    /// Intervalo fechado entre <see cref="Inicio"/> e <see cref="Termino"/> (por exemplo um período
    /// de datas de uma pesquisa).
    /// </summary>
    public class Intervalo<T>
    {
        public T Inicio { get; set; }

        public T Termino { get; set; }

        public Intervalo()
        {
        }

        public Intervalo(T inicio, T termino)
        {
            Inicio = inicio;
            Termino = termino;
        }
    }
}
