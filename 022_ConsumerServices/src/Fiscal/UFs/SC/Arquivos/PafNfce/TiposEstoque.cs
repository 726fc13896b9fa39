/*
 * Stock scope, total or partial. EstoqueTotal is the default zero value.
 */
namespace Consumer.Services.Fiscal.UFs.SC.Arquivos.PafNfce
{
    public enum TiposEstoque
    {
        EstoqueTotal,
        EstoqueParcial
    }
}
