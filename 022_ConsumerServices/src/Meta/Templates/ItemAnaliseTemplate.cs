using System.Collections.Generic;
using System.Linq;

namespace Consumer.Services.Meta.Templates
{
    /// <summary>
    /// Um item da checagem exibido antes do envio do template para a Meta: texto
    /// não aprovado, layout com variável fora do lugar, variável inexistente ou
    /// grande demais, conteúdo bloqueado, imagem e botões.
    /// </summary>
    public sealed class ItemAnaliseTemplate
    {
        public SituacaoItemTemplate Situacao { get; }
        /// <summary>Onde o problema está: "Corpo da mensagem", "Título 1", "{{linkcardapio}}" etc.</summary>
        public string Elemento { get; }
        /// <summary>Texto curto, em português, com o que aconteceu e o que fazer.</summary>
        public string Descricao { get; }
        /// <summary>Trecho exato rejeitado pela Meta (recursoNaoAceito), quando informado.</summary>
        public string RecursoNaoAceito { get; }

        /// <summary>Pendente e Erro impedem o envio; os demais não.</summary>
        public bool Bloqueia => Situacao == SituacaoItemTemplate.Pendente || Situacao == SituacaoItemTemplate.Erro;

        /// <summary>
        /// Instances are created only through the factories below. Only Erro can carry
        /// recursoNaoAceito.
        /// </summary>
        private ItemAnaliseTemplate(SituacaoItemTemplate situacao, string elemento, string descricao, string recursoNaoAceito)
        {
            Situacao = situacao;
            Elemento = elemento;
            Descricao = descricao;
            RecursoNaoAceito = recursoNaoAceito;
        }

        /// <summary>
        /// A regra única de quando o template pode seguir para o Meta: qualquer
        /// item Pendente ou Erro segura o avanço do Continuar.
        /// </summary>
        public static bool PermiteContinuar(IEnumerable<ItemAnaliseTemplate> itens)
        {
            // An empty list allows continuing.
            return !itens.Any(i => i.Bloqueia);
        }

        public static ItemAnaliseTemplate Ok(string elemento, string descricao)
        {
            return new ItemAnaliseTemplate(SituacaoItemTemplate.Ok, elemento, descricao, null);
        }

        /// <summary>
        /// Aviso is shown to the user but does not block.
        /// </summary>
        public static ItemAnaliseTemplate Aviso(string elemento, string descricao)
        {
            return new ItemAnaliseTemplate(SituacaoItemTemplate.Aviso, elemento, descricao, null);
        }

        public static ItemAnaliseTemplate Pendente(string elemento, string descricao)
        {
            return new ItemAnaliseTemplate(SituacaoItemTemplate.Pendente, elemento, descricao, null);
        }

        public static ItemAnaliseTemplate Erro(string elemento, string descricao, string recursoNaoAceito = null)
        {
            return new ItemAnaliseTemplate(SituacaoItemTemplate.Erro, elemento, descricao, recursoNaoAceito);
        }
    }
}
