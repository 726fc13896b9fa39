using Consumer.ServiceAbstractions.Services.Crm.Campanhas;

namespace Consumer.Services.Meta.Templates
{
    /// <summary>
    /// Uma variável encontrada no texto do template: nome, o trecho exato do
    /// texto (pode ter espaços dentro das chaves) e a posição em caracteres.
    /// </summary>
    public sealed class OcorrenciaVariavel
    {
        /// <summary>
        /// For example, "{{ primeironome }}" found at position 4 gives Tamanho 18 and Fim 22.
        /// </summary>
        public OcorrenciaVariavel(string nome, string textoOriginal, int posicao, int tamanho)
        {
            Nome = nome;
            TextoOriginal = textoOriginal;
            Posicao = posicao;
            Tamanho = tamanho;
        }

        public string TextoOriginal { get; }
        /// <summary>
        /// This is true when the original text differs from the normalized token, as with "{{ nome
        /// }}" compared to "{{nome}}".
        /// </summary>
        public bool ComEspacos => TextoOriginal != Token;
        /// <summary>Nome da variável no template.</summary>
        public string Nome { get; }
        /// <summary>Posição do "{{" em caracteres dentro do texto.</summary>
        public int Posicao { get; }
        /// <summary>Comprimento em caracteres do trecho "{{nome}}" (o original, com espaços se houver).</summary>
        public int Tamanho { get; }
        /// <summary>Posição logo após o "}}".</summary>
        public int Fim => Posicao + Tamanho;
        /// <summary>Token padronizado, sem espaços.</summary>
        public string Token => "{{" + Nome + "}}";
        /// <summary>
        /// The variable is looked up again on every access. It is null when the name is not
        /// registered.
        /// </summary>
        public CampanhaVariavel Variavel => CampanhaVariaveis.BuscarPorNomeMeta(Nome);
    }
}
