/*
 * Converts failures from the Meta API client, and Meta's template rejection reasons, into short
 * Portuguese texts for the merchant. Traduzir(Exception) first sorts by exception type. For an API
 * error it hands the error body to the private overload. That overload checks in a fixed order:
 * missing body, known subcode, expired token, permission codes, rate limits, Meta's own user
 * message, and finally the raw message. DescreverMotivoReprovacao is separate and maps a rejection
 * reason to a phrase that completes a sentence.
 */
using System;
using MetaCloud.Api.Exceptions;
using MetaCloud.Api.Models.Response;

namespace Consumer.Services.Meta.Templates
{
    /// <summary>
    /// Traduz falhas da Meta em texto apresentável ao comerciante.
    /// </summary>
    public static class TradutorErroMeta
    {
        // error_subcode das falhas de template.
        private const int TemplateJaExiste = 2388024;
        private const int LimiteDeTemplates = 2388019;
        private const int LimiteDeCaracteres = 2388040;
        private const int CabecalhoInvalido = 2388047;
        private const int CorpoInvalido = 2388072;
        private const int RodapeInvalido = 2388073;
        private const int VariaveisDemais = 2388293;
        private const int VariavelNaPonta = 2388299;

        private const int TokenExpirado = 190;
        private const int LimiteDeRequisicoesApp = 4;
        private const int LimiteDeRequisicoesConta = 80007;

        /// <summary>
        /// Appended to both the expired-token text and the permission text, so both tell the
        /// merchant to redo the integration.
        /// </summary>
        private const string RefazerIntegracao = "Refaça a integração em Configurações do Disparador.";

        public static string Traduzir(Exception ex)
        {
            // The API exception's Error goes to the private overload, which also handles a null
            // Error.
            if (ex is MetaApiException api)
            {
                return Traduzir(api.Error);
            }
            // TaskCanceledException also gets the timeout text, so a cancelled request reads as a
            // timeout too.
            if (ex is TimeoutException || ex is System.Threading.Tasks.TaskCanceledException)
            {
                return "A Meta não respondeu a tempo. Verifique a internet e tente de novo.";
            }
            if (ex is System.Net.Http.HttpRequestException)
            {
                return "Não foi possível falar com a Meta. Verifique a internet e tente de novo.";
            }

            // Any other exception type passes its own Message through untranslated. A null ex
            // fails every type test and then throws NullReferenceException here.
            return ex.Message;
        }

        private static string Traduzir(MetaApiError erro)
        {
            if (erro == null)
            {
                return "A Meta não respondeu como esperado. Tente de novo em alguns minutos.";
            }

            // A recognised subcode takes priority over every code check below, so a known template
            // error never gets the generic expired, permission or rate-limit text.
            string porSubcodigo = TraduzirSubcodigo(erro.ErrorSubcode);
            if (porSubcodigo != null)
            {
                return porSubcodigo;
            }

            if (erro.Code == TokenExpirado)
            {
                return $"A conexão com a Meta expirou. {RefazerIntegracao}";
            }

            // Code 200, for example, gets the permission text, while code 4 skips this check and
            // matches the rate-limit check below.
            if (EhErroDePermissao(erro.Code))
            {
                return $"A integração com a Meta não tem permissão para essa operação. {RefazerIntegracao}";
            }

            if (erro.Code == LimiteDeRequisicoesApp || erro.Code == LimiteDeRequisicoesConta)
            {
                return "A Meta limitou as requisições da sua conta. Aguarde alguns minutos e tente de novo.";
            }

            // Meta's own user-facing text is used, when it is not blank, ahead of the generic
            // fallback.
            if (!string.IsNullOrWhiteSpace(erro.ErrorUserMessage))
            {
                return erro.ErrorUserMessage;
            }

            // This is the last resort. If erro.Message is null, concatenation leaves the text
            // ending right after the colon.
            return "A Meta recusou a operação: " + erro.Message;
        }

        private static string TraduzirSubcodigo(int? subcodigo)
        {
            // A missing subcode returns null, so the caller moves on to the code checks.
            if (!subcodigo.HasValue)
            {
                return null;
            }

            switch (subcodigo.Value)
            {
                case TemplateJaExiste:
                    return "Já existe um modelo com esse nome na sua conta. Escolha outro nome.";
                case LimiteDeTemplates:
                    return "Sua conta atingiu o limite de modelos da Meta. Exclua no WhatsApp Manager os modelos que não usa mais.";
                case LimiteDeCaracteres:
                    return "Um dos campos passou do limite de caracteres da Meta.";
                case CabecalhoInvalido:
                    return "O cabeçalho está em um formato que a Meta não aceita.";
                case CorpoInvalido:
                    return "O texto da mensagem está em um formato que a Meta não aceita.";
                case RodapeInvalido:
                    return "O rodapé está em um formato que a Meta não aceita.";
                case VariaveisDemais:
                    return "O texto tem variáveis demais para o tamanho da mensagem. Escreva mais palavras ao redor delas.";
                case VariavelNaPonta:
                    return "O texto não pode começar nem terminar com variável.";
                // Unlisted subcodes also return null and fall through to the same code checks.
                default:
                    return null;
            }
        }

        /// <summary>
        /// Códigos de permissão que só refazer a integração resolve: 3, 10 e
        /// a faixa 200 a 299.
        /// </summary>
        private static bool EhErroDePermissao(int codigo)
        {
            // Both bounds are inclusive: 200 and 299 count as permission errors, 300 does not.
            return codigo == 3 || codigo == 10 || (codigo >= 200 && codigo <= 299);
        }

        /// <summary>
        /// Motivo da reprovação: o que o comerciante precisa ler para corrigir
        /// o template, em vez do código da Meta.
        /// </summary>
        public static string DescreverMotivoReprovacao(string motivo)
        {
            // The comparison ignores case through ToUpperInvariant. A null reason makes the switch
            // value null, so it lands on the default phrase.
            switch (motivo?.ToUpperInvariant())
            {
                case "INVALID_FORMAT":
                    return "formato inválido (variáveis, caracteres ou estrutura)";
                case "ABUSIVE_CONTENT":
                    return "conteúdo considerado abusivo";
                case "PROMOTIONAL":
                    return "conteúdo promocional em categoria que não permite";
                // These two reasons share one phrase.
                case "TAG_CONTENT_MISMATCH":
                case "INCORRECT_CATEGORY":
                    return "o conteúdo não corresponde à categoria";
                case "SCAM":
                    return "conteúdo considerado enganoso";
                default:
                    return "motivo não informado pela Meta";
            }
        }
    }
}
