using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;


namespace Consumer.Services.Meta.Templates;

/// <summary>Valida o rascunho do wizard antes da submissão ao BSP.</summary>
public static class ValidadorRascunhoTemplateMeta
{
    /// <summary>Limite de caracteres do corpo na Meta.</summary>
    public const int TamanhoMaximoCorpo = 1024;

    /// <summary>Limite de caracteres do rodapé na Meta.</summary>
    public const int TamanhoMaximoRodape = 60;

    /// <summary>Limite de caracteres do nome derivado.</summary>
    public const int TamanhoMaximoNome = 60;

    /// <summary>Limite de caracteres da URL do botão.</summary>
    public const int TamanhoMaximoLink = 2000;

    /// <summary>Palavras fixas exigidas por variável: corpo só com placeholder reprova.</summary>
    private const int PalavrasFixasPorVariavel = 3;

    private const string ElementoNome = "Nome do modelo";
    private const string ElementoTexto = "Texto";

    /// <summary>Nome técnico que a Meta aceita.</summary>
    private static readonly Regex RegexNome = new Regex("^[a-z0-9_]+$");

    /// <summary>Recorta palavras fora dos placeholders: letras e dígitos do Unicode.</summary>
    private static readonly Regex RegexPalavra = new Regex(@"[\p{L}\p{N}]+");

    /// <summary>Monta a lista completa dos itens de análise do rascunho.</summary>
    public static IReadOnlyList<ItemAnaliseTemplate> Validar(RascunhoTemplateMeta rascunho, IEnumerable<string> nomesEmUso)
    {
        // The name item is always first, so the analysis list never comes back empty, even for a
        // blank draft.
        var itens = new List<ItemAnaliseTemplate> { ValidarNome(rascunho.NomeTecnico, nomesEmUso) };

        itens.AddRange(ValidarCorpo(rascunho));

        // A blank footer is optional and adds no item; the length check runs on the trimmed text.
        if (!string.IsNullOrWhiteSpace(rascunho.Rodape))
            itens.Add(ValidarRodape(rascunho.Rodape.Trim()));

        // Image, coupon and menu items appear only when the draft opts into them, so the list
        // length varies with the choices.
        if (rascunho.IncluirImagem)
            itens.Add(ImagemCabecalhoMeta.Avaliar(rascunho.ImagemAmostra, "Imagem de amostra"));

        if (rascunho.IncluirBotaoCupom)
            itens.Add(CupomTemplateMeta.Avaliar(rascunho.CodigoCupomExemplo, "Botão copiar código"));

        if (rascunho.IncluirBotaoCardapio)
            itens.Add(ValidarBotaoCardapio(rascunho.LinkCardapio));

        return itens;
    }

    /// <summary>Junta as pendências (erros e pendentes) em uma linha para mensagens de exceção.</summary>
    public static string DescreverPendencias(IEnumerable<ItemAnaliseTemplate> itens)
    {
        // Only non-Ok items are joined; a null or all-Ok list gives an empty string.
        return string.Join("; ", (itens ?? Enumerable.Empty<ItemAnaliseTemplate>())
            .Where(i => i.Situacao != SituacaoItemTemplate.Ok)
            .Select(i => $"[{i.Situacao}] {i.Elemento}: {i.Descricao}"));
    }

    /// <summary>Valida o nome técnico e a unicidade na conta.</summary>
    private static ItemAnaliseTemplate ValidarNome(string nome, IEnumerable<string> nomesEmUso)
    {
        if (string.IsNullOrWhiteSpace(nome))
            return ItemAnaliseTemplate.Pendente(ElementoNome, "Informe um nome para o modelo.");

        // Length is checked before the pattern, and both failures share one message.
        if (nome.Length > TamanhoMaximoNome || !RegexNome.IsMatch(nome))
            return ItemAnaliseTemplate.Erro(ElementoNome, $"Use até {TamanhoMaximoNome} letras minúsculas, números ou \"_\".");

        // Uniqueness is case-insensitive even though the pattern only admits lowercase, so names
        // stored in any case in the account still collide.
        if ((nomesEmUso ?? Enumerable.Empty<string>()).Contains(nome, StringComparer.OrdinalIgnoreCase))
            return ItemAnaliseTemplate.Erro(ElementoNome, $"Já existe um modelo chamado {nome} na sua conta. Escolha outro nome.");

        return ItemAnaliseTemplate.Ok(ElementoNome, nome);
    }

    /// <summary>Valida o corpo: tamanho, variáveis e proporção texto-variável.</summary>
    private static IEnumerable<ItemAnaliseTemplate> ValidarCorpo(RascunhoTemplateMeta rascunho)
    {
        // Trimming first means leading or trailing spaces neither count toward the 1024 limit nor
        // hide a placeholder at the edges.
        var corpo = rascunho.Corpo?.Trim() ?? string.Empty;

        // An empty body returns only the pending item and skips every variable check.
        if (corpo.Length == 0)
            return new[] { ItemAnaliseTemplate.Pendente(ElementoTexto, "Escreva o texto da mensagem.") };

        var itens = new List<ItemAnaliseTemplate>();

        if (corpo.Length > TamanhoMaximoCorpo)
            itens.Add(ItemAnaliseTemplate.Erro(ElementoTexto, $"O texto tem {corpo.Length} caracteres. O limite da Meta é {TamanhoMaximoCorpo}."));

        // Positions in these matches refer to the trimmed body, which the position checks below
        // rely on.
        var ocorrencias = VariavelTemplateMeta.Encontrar(corpo);

        itens.AddRange(ValidarVariaveis(ocorrencias, rascunho.LinkCardapio));
        itens.AddRange(ValidarPosicaoVariaveis(corpo, ocorrencias));

        // Each variable needs three fixed words; with 2 variables the body needs at least 6 words
        // outside the placeholders, or a warning is added.
        if (ocorrencias.Count > 0 && ContarPalavrasFixas(corpo) < ocorrencias.Count * PalavrasFixasPorVariavel)
            itens.Add(ItemAnaliseTemplate.Aviso(ElementoTexto, "Pouco texto para a quantidade de variáveis: a Meta pode reprovar. Escreva mais palavras ao redor delas."));

        return itens;
    }

    /// <summary>Valida cada variável do texto: qualidade do token e resolução até o preenchimento.</summary>
    private static IEnumerable<ItemAnaliseTemplate> ValidarVariaveis(IReadOnlyList<OcorrenciaVariavel> ocorrencias, string linkCardapio)
    {
        // Grouping by name reports each variable once, however often it repeats.
        foreach (var grupo in ocorrencias.GroupBy(o => o.Nome))
        {
            var primeira = grupo.First();
            var comEspacos = grupo.FirstOrDefault(o => o.ComEspacos);

            // A token with spaces reports only that error and skips classification, duplicate and
            // menu checks for that name.
            if (comEspacos != null)
            {
                yield return ItemAnaliseTemplate.Erro(comEspacos.TextoOriginal, $"Tire os espaços de dentro das chaves: {comEspacos.Token}.");
                continue;
            }

            yield return VariavelTemplateMeta.Classificar(grupo.Key);

            if (grupo.Count() > 1)
                yield return ItemAnaliseTemplate.Erro(primeira.Token, "Use cada variável uma vez só no texto.");

            // The menu link variable is flagged here, inside the body, as well as by the menu
            // button check, since the body can use it without the button.
            if (primeira.Variavel?.EhLinkCardapio == true && string.IsNullOrWhiteSpace(linkCardapio))
                yield return ItemAnaliseTemplate.Erro(primeira.Token, "Configure o cardápio MeldaNia para usar o Link do cardápio.");
        }
    }

    /// <summary>Variável na ponta ou colada em outra reprova o envio na Meta.</summary>
    private static IEnumerable<ItemAnaliseTemplate> ValidarPosicaoVariaveis(string corpo, IReadOnlyList<OcorrenciaVariavel> ocorrencias)
    {
        if (ocorrencias.Count == 0)
            yield break;

        // Matches come in text order, so the first and last entries are the edges of the body.
        if (ocorrencias[0].Posicao == 0)
            yield return ItemAnaliseTemplate.Erro("Início do texto", "O texto não pode começar com variável. Ex.: \"Oi {{primeironome}}\".");

        if (ocorrencias[ocorrencias.Count - 1].Fim == corpo.Length)
            yield return ItemAnaliseTemplate.Erro("Fim do texto", "O texto não pode terminar com variável. Termine com uma palavra ou pontuação.");

        for (var i = 1; i < ocorrencias.Count; i++)
        {
            // The gap runs from the end of one match to the start of the next; only whitespace
            // between them counts as touching.
            var entre = corpo.Substring(ocorrencias[i - 1].Fim, ocorrencias[i].Posicao - ocorrencias[i - 1].Fim);

            if (string.IsNullOrWhiteSpace(entre))
                yield return ItemAnaliseTemplate.Erro(ocorrencias[i - 1].Token + ocorrencias[i].Token, "Coloque texto ou pontuação entre as variáveis.");
        }
    }

    /// <summary>Valida o rodapé: tamanho e ausência de variável.</summary>
    private static ItemAnaliseTemplate ValidarRodape(string rodape)
    {
        if (rodape.Length > TamanhoMaximoRodape)
            return ItemAnaliseTemplate.Erro("Rodapé", $"O rodapé tem {rodape.Length} caracteres. O limite da Meta é {TamanhoMaximoRodape}.");

        if (VariavelTemplateMeta.ContemVariavel(rodape))
            return ItemAnaliseTemplate.Erro("Rodapé", "O rodapé não aceita variáveis. Use variáveis só no texto.");

        return ItemAnaliseTemplate.Ok("Rodapé", "Texto fixo");
    }

    /// <summary>Valida o botão do cardápio e sua URL.</summary>
    private static ItemAnaliseTemplate ValidarBotaoCardapio(string linkCardapio)
    {
        const string elemento = "Botão \"Peça pelo nosso cardápio\"";

        if (string.IsNullOrWhiteSpace(linkCardapio))
            return ItemAnaliseTemplate.Erro(elemento, "Configure o cardápio MeldaNia para incluir o botão.");

        if (!linkCardapio.StartsWith("https://", StringComparison.OrdinalIgnoreCase) || linkCardapio.Length > TamanhoMaximoLink)
            return ItemAnaliseTemplate.Erro(elemento, $"O link do cardápio precisa começar com https:// e ter até {TamanhoMaximoLink} caracteres.");

        return ItemAnaliseTemplate.Ok(elemento, linkCardapio);
    }

    /// <summary>Conta as palavras do corpo sem as variáveis.</summary>
    private static int ContarPalavrasFixas(string corpo)
    {
        // Placeholders become a space so words on each side of a token are not glued into one.
        return RegexPalavra.Matches(VariavelTemplateMeta.RemoverVariaveis(corpo)).Count;
    }
}
