namespace CALVONO.Common
{
    /// <summary>
    /// Each member's trailing comment gives the period it covers; the numbers are explicit.
    /// </summary>
    public enum AcessoRemotoDisponibilidade
    {
        Plantao = 0, //de {datainicio} até {datatermino}
        Normal = 1,  //de {datainicio}h até o termino do mes
        Indisponivel = 2 //Sem disponibilidade de horas
    }
}
