using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

using Consumer.ServiceAbstractions.Services.Crm.Campanhas;

namespace Consumer.Services.Meta.Templates;

/// <summary>Lê os placeholders do texto do template e decide se cada um pode ir para a Meta.</summary>
public static class VariavelTemplateMeta
{
    /// <summary>Token aceito no texto: {{nome}} com espaços nas pontas opcionais.</summary>
    private static readonly Regex RegexVariavel = new Regex(@"\{\{\s*([^{}]*?)\s*\}\}", RegexOptions.Compiled);

    /// <summary>Encontra as variáveis do texto na ordem em que aparecem.</summary>
    public static IReadOnlyList<OcorrenciaVariavel> Encontrar(string texto)
    {
        // Empty or null text gives an empty list instead of running the pattern.
        return string.IsNullOrEmpty(texto)
            ? new OcorrenciaVariavel[0]
            : RegexVariavel.Matches(texto).Cast<Match>()
                .Select(m => new OcorrenciaVariavel(m.Groups[1].Value, m.Value, m.Index, m.Length))
                .ToList();
    }

    /// <summary>Indica se o texto tem ao menos uma variável.</summary>
    public static bool ContemVariavel(string texto)
    {
        return !string.IsNullOrEmpty(texto) && RegexVariavel.IsMatch(texto);
    }

    /// <summary>Tira as variáveis do texto: fica só o que o cliente de fato digitou.</summary>
    public static string RemoverVariaveis(string texto)
    {
        // Replaced with a space, not removed, so surrounding words stay separate for counting.
        return string.IsNullOrEmpty(texto) ? string.Empty : RegexVariavel.Replace(texto, " ");
    }

    /// <summary>
    /// Troca cada placeholder pelo exemplo da variável; o link do cardápio, quando configurado,
    /// entra no lugar do exemplo da variável de cardápio.
    /// </summary>
    public static string PreencherComExemplos(string texto, string linkCardapio)
    {
        if (string.IsNullOrEmpty(texto))
            return string.Empty;

        return RegexVariavel.Replace(texto, m =>
        {
            var variavel = CampanhaVariaveis.BuscarPorNomeMeta(m.Groups[1].Value);

            // Unknown names are left as typed in the filled text.
            if (variavel == null)
                return m.Value;

            // The configured link wins over the example only for the menu variable; with no link
            // the example is used.
            if (variavel.EhLinkCardapio && !string.IsNullOrWhiteSpace(linkCardapio))
                return linkCardapio;

            return variavel.Exemplo;
        });
    }

    /// <summary>
    /// Diz se um nome de variável do texto pode ir para a Meta: os disponíveis passam com o
    /// título e o exemplo; os demais reprovam por número, maiúsculas, indisponibilidade na
    /// API Oficial ou nome fora da lista.
    /// </summary>
    public static ItemAnaliseTemplate Classificar(string nome)
    {
        var token = "{{" + nome + "}}";
        var variavel = CampanhaVariaveis.BuscarPorNomeMeta(nome);

        if (variavel != null)
            return ItemAnaliseTemplate.Ok(token, $"{variavel.Titulo} (ex.: {variavel.Exemplo})");

        // Checked before the case-insensitive lookup so "{{1}}"-style names get their own message;
        // an empty name skips this and falls to the later checks.
        if (nome.Length > 0 && nome.All(char.IsDigit))
            return ItemAnaliseTemplate.Erro(token, "Variável com número. Use o tipo de variável Nome na Meta.", $"variável com número ({token})");

        var parecida = CampanhaVariaveis.Disponiveis.FirstOrDefault(v => string.Equals(v.NomeMeta, nome, StringComparison.OrdinalIgnoreCase));

        if (parecida != null)
            return ItemAnaliseTemplate.Erro(token, $"Escreva em minúsculas: {parecida.TokenMeta}.", $"variável com maiúsculas ({token})");

        // Lookup is by lowercase name, so any casing of an unavailable variable gets this message.
        if (CampanhaVariaveis.IndisponiveisMeta.Contains(nome.ToLowerInvariant()))
            return ItemAnaliseTemplate.Erro(token, "Essa variável não está disponível na API Oficial.", $"variável indisponível na API Oficial ({token})");

        return ItemAnaliseTemplate.Erro(token, "Não é uma variável do Consumer.", $"variável fora da lista ({token})");
    }
}
