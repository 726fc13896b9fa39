/*
 * Checks a WhatsApp message template against what this system can send and collects the findings
 * in an AnaliseTemplateMeta. Analisar walks the template's components in order and hands each one
 * to a checker chosen by its type. The checkers append error or ok items, record body variables
 * that map to known campaign variables, and set flags such as a required header image or the
 * coupon button position. Types are compared after upper-casing, so lower-case input also matches.
 * Anything not listed is rejected with a readable label from the Descrever helpers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MetaCloud.Api.Models;
using Consumer.ServiceAbstractions.Services.Crm.Campanhas;

namespace Consumer.Services.Meta.Templates
{
    public static class AnalisadorTemplateMeta
    {
        public static AnaliseTemplateMeta Analisar(WhatsAppTemplate template)
        {
            // A null template gives an analysis with a null name and no components, so it holds no
            // items at all.
            var analise = new AnaliseTemplateMeta(template?.Name);

            foreach (var componente in template?.Components ?? new List<TemplateComponentResponse>())
            {
                switch (componente.Type?.ToUpperInvariant())
                {
                    case "HEADER":
                        AnalisarCabecalho(componente, analise);
                        break;
                    case "BODY":
                        AnalisarCorpo(componente.Text, analise);
                        break;
                    case "FOOTER":
                        AnalisarRodape(componente.Text, analise);
                        break;
                    case "BUTTONS":
                        AnalisarBotoes(componente.Buttons ?? new List<TemplateButtonResponse>(), analise);
                        break;
                    // Also reached when the component type is null. The label then ends with an
                    // empty type name.
                    default:
                        var descricao = DescreverComponente(componente.Type);
                        analise.Adicionar(ItemAnaliseTemplate.Erro(descricao, "O Consumer não envia esse tipo de conteúdo.", descricao));
                        break;
                }
            }

            return analise;
        }

        /// <summary>
        /// Each variable name counts once even if it repeats, so a body with the same variable
        /// twice gets a single classification item. Names that CampanhaVariaveis doesn't know are
        /// still classified but are not added to Variaveis.
        /// </summary>
        private static void AnalisarCorpo(string? texto, AnaliseTemplateMeta analise)
        {
            var nomes = VariavelTemplateMeta.Encontrar(texto)
                .Select(o => o.Nome)
                .Distinct();

            foreach (var nome in nomes)
            {
                analise.Adicionar(VariavelTemplateMeta.Classificar(nome));

                var variavel = CampanhaVariaveis.BuscarPorNomeMeta(nome);
                if (variavel != null)
                {
                    analise.Variaveis.Add(variavel);
                }
            }
        }

        private static void AnalisarCabecalho(TemplateComponentResponse cabecalho, AnaliseTemplateMeta analise)
        {
            // An image header is the only media header accepted. It adds no item and just sets
            // ExigeImagemCabecalho so the image is asked for later. A text header passes unless it
            // holds a variable, and any other format, null included, is an error.
            var formato = cabecalho.Format?.ToUpperInvariant();

            if (formato == "IMAGE")
            {
                analise.ExigeImagemCabecalho = true;
                return;
            }

            if (formato == "TEXT")
            {
                if (VariavelTemplateMeta.ContemVariavel(cabecalho.Text))
                {
                    analise.Adicionar(ItemAnaliseTemplate.Erro("Cabeçalho",
                        "Use variáveis só no corpo da mensagem.", "variável no cabeçalho"));
                }
                return;
            }

            // formato is already upper-cased at this point, and the case labels in
            // DescreverFormatoCabecalho rely on that.
            var descricao = DescreverFormatoCabecalho(formato);
            analise.Adicionar(ItemAnaliseTemplate.Erro("Cabeçalho",
                "Cabeçalho com " + descricao + " não é aceito. Use imagem JPG ou PNG.", descricao));
        }

        private static void AnalisarRodape(string? texto, AnaliseTemplateMeta analise)
        {
            if (VariavelTemplateMeta.ContemVariavel(texto))
            {
                analise.Adicionar(ItemAnaliseTemplate.Erro("Rodapé",
                    "Use variáveis só no corpo da mensagem.", "variável no rodapé"));
            }
        }

        /// <summary>
        /// Button order matters because indice is the zero-based position stored for a coupon
        /// button. If the template has several copy-code buttons, the position of the last one
        /// wins.
        /// </summary>
        private static void AnalisarBotoes(List<TemplateButtonResponse> botoes, AnaliseTemplateMeta analise)
        {
            for (var indice = 0; indice < botoes.Count; indice++)
            {
                var botao = botoes[indice];
                var elemento = "Botão \"" + botao.Text + "\"";

                switch (botao.Type?.ToUpperInvariant())
                {
                    case "URL":
                        AnalisarBotaoLink(botao, elemento, analise);
                        break;

                    // A copy-code button is accepted without adding an item. The stored position
                    // alone marks that a coupon code must be supplied.
                    case "COPY_CODE":
                        analise.IndiceBotaoCupom = indice;
                        break;

                    case "PHONE_NUMBER":
                        analise.Adicionar(ItemAnaliseTemplate.Erro(elemento,
                            "Botão de ligar não é aceito.", "botão de ligar"));
                        break;

                    case "QUICK_REPLY":
                        analise.Adicionar(ItemAnaliseTemplate.Erro(elemento,
                            "Botão de resposta rápida não é aceito.", "botão de resposta rápida"));
                        break;

                    default:
                        var descricao = DescreverBotao(botao.Type);
                        analise.Adicionar(ItemAnaliseTemplate.Erro(elemento, descricao + " não é aceito.", descricao));
                        break;
                }
            }
        }

        /// <summary>
        /// A URL containing a variable is rejected. A fixed URL is kept in BotoesLinkFixo and
        /// reported as ok.
        /// </summary>
        private static void AnalisarBotaoLink(TemplateButtonResponse botao, string elemento, AnaliseTemplateMeta analise)
        {
            if (VariavelTemplateMeta.ContemVariavel(botao.Url))
            {
                analise.Adicionar(ItemAnaliseTemplate.Erro(elemento,
                    "Link com variável não é aceito. Use link fixo.", "botão de link dinâmico"));
                return;
            }

            analise.BotoesLinkFixo.Add(new BotaoLinkFixo(botao.Text, botao.Url));
            analise.Adicionar(ItemAnaliseTemplate.Ok(elemento, "Link fixo no modelo"));
        }

        /// <summary>
        /// Expects an upper-cased format. Unknown or null values fall back to a generic label built
        /// from the raw value.
        /// </summary>
        private static string DescreverFormatoCabecalho(string? formato)
        {
            switch (formato)
            {
                case "VIDEO":
                    return "vídeo";
                case "DOCUMENT":
                    return "documento (PDF)";
                case "LOCATION":
                    return "localização";
                case "GIF":
                    return "GIF";
                default:
                    return "cabeçalho do tipo " + formato;
            }
        }

        /// <summary>
        /// Upper-cases the type itself, since it receives the button type exactly as given.
        /// </summary>
        private static string DescreverBotao(string? tipo)
        {
            switch (tipo?.ToUpperInvariant())
            {
                case "CATALOG":
                    return "catálogo";
                case "MPM":
                    return "catálogo de vários produtos";
                case "FLOW":
                    return "Flows";
                case "OTP":
                    return "código de verificação";
                default:
                    return "botão do tipo " + tipo;
            }
        }

        private static string DescreverComponente(string? tipo)
        {
            switch (tipo?.ToUpperInvariant())
            {
                case "CAROUSEL":
                    return "carrossel";
                case "LIMITED_TIME_OFFER":
                    return "oferta por tempo limitado";
                default:
                    return "componente do tipo " + tipo;
            }
        }
    }
}
