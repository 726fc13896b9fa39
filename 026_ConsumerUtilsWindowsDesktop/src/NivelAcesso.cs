/*
 * Six access levels with explicit values, Nenhum = 0 through Negado = 5.
 */
namespace Consumer.Utils.WindowsDesktop
{
    public enum NivelAcesso
    {
        Nenhum = 0,

        Leitura = 1,

        GravacaoSemExclusao = 2,

        Gravacao = 3,

        Total = 4,

        Negado = 5
    }
}
