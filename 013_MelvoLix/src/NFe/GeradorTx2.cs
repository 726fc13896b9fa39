namespace MelvoLix.NFe
{
    /// <summary>
    /// Base of the TX2 generators: the content the subclass writes in PrepararItens.
    /// </summary>
    public abstract class GeradorTx2 : Gerador
    {
        public ConteudoEmissao Conteudo { get; set; }
    }
}
