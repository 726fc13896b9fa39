/*
 * Names an installation type together with its action; the action is Nenhuma unless one is passed
 * to the constructor.
 */
namespace Consumer.Common.Geral
{
    public class TipoInstalacao
    {
        public string Nome { get; set; }

        public AcoesInstalacao Acao { get; set; }

        public TipoInstalacao()
        {
            Acao = AcoesInstalacao.Nenhuma;
        }
        
        public TipoInstalacao(string nome)
        {
            Nome = nome;
            Acao = AcoesInstalacao.Nenhuma;
        }

        public TipoInstalacao(string nome, AcoesInstalacao acao)
        {
            Nome = nome;
            Acao = acao;
        }
    }
}
