/*
 * System identification, with name and version both kept as plain strings.
 */
namespace Consumer.Services.Fiscal.UFs.SC.Arquivos
{
    public interface IIdentificacaoSistema
    {
        string Nome { get; set; }
        string Versao { get; set; }
    }
}
