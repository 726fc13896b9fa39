using System;
using System.Collections.Generic;
using System.Linq;
using Consumer.ServiceAbstractions.Services.Crm.Campanhas;
using Consumer.ServiceAbstractions.Services.Crm.Diversos;
using Consumer.Services.V20.Crm;
using MetaCloud.Api.Models;
using MetaCloud.Api.Models.Request;
using CALVONO.Common;

namespace Consumer.Services.Meta.Templates
{
    /// <summary>
    /// Regras de montagem do template no disparo da campanha.
    /// </summary>
    public static class EnvioCampanhaMeta
    {
        /// <summary>
        /// Prazo em que o mediaId da imagem de cabeçalho já publicado pode ser
        /// reaproveitado. Acima de 25 dias a mídia é publicada de novo.
        /// </summary>
        public static readonly TimeSpan ValidadeMidiaCabecalho = TimeSpan.FromDays(25);

        /// <summary>
        /// Decide se um mediaId já publicado ainda é utilizável: existe, tem
        /// momento registrado e ainda está dentro da validade. Um mediaId
        /// expirado é inútil e precisa ser descartado para republicar.
        /// </summary>
        public static bool PodeReaproveitarMidia(string mediaId, DateTime? enviadaEm, DateTime agora)
        {
            // A send time later than agora is rejected. The age check is strict, so media sent 24
            // days 23 hours ago is reused, and media sent exactly 25 days ago is published again.
            return !string.IsNullOrEmpty(mediaId)
                && enviadaEm.HasValue
                && enviadaEm.Value <= agora
                && (agora - enviadaEm.Value) < ValidadeMidiaCabecalho;
        }

        /// <summary>
        /// Monta o envio do template para um destinatário.
        /// Os parâmetros saem com o nome da variável aprovada, fornecida pelo
        /// mecanismo de template (NOME_CLIENTE, PRODUTO_PREFERIDO...), e o
        /// código do cupom no botão sai maiúsculo.
        /// </summary>
        public static WhatsAppMessageRequest MontarRequest(CampanhaModel campanha, DadosMensagem dados,
                                                           string telefone, string midiaCabecalho)
        {
            List<WhatsAppTemplateComponent> componentes = new List<WhatsAppTemplateComponent>();

            // With a null or empty media id the message has no header component.
            if (!string.IsNullOrEmpty(midiaCabecalho))
            {
                componentes.Add(WhatsAppTemplateComponent.CreateImageHeader(midiaCabecalho));
            }

            // Parameters keep the order read from ParametrosTemplate, and each value is resolved
            // by its variable name.
            List<WhatsAppTemplateParameter> parametros = CampanhaVariaveis.LerParametrosTemplate(campanha.ParametrosTemplate)
                .Select(nome => WhatsAppTemplateParameter.CreateNamedText(nome, ResolvedorVariavelCampanha.ResolverPorNomeMeta(nome, dados)))
                .ToList();

            // With zero parameters the BODY component is omitted entirely.
            if (parametros.Count > 0)
            {
                componentes.Add(WhatsAppTemplateComponent.CreateBody(parametros));
            }

            // The button goes out only when both the coupon code and the button index are present;
            // the campaign's coupon code is the text the button copies.
            if (campanha.CodigoCupom.HasValue && campanha.IndiceBotaoCupom.HasValue)
            {
                componentes.Add(WhatsAppTemplateComponent.CreateCopyCodeButton(
                    campanha.IndiceBotaoCupom.Value,
                    campanha.CodigoCupom.Value.ToString()));
            }

            // The phone number is converted to E.164, with Brazil as the region.
            return new WhatsAppMessageRequest
            {
                To = Helper.RetornaTelefoneFormatoE164(telefone, "BR"),
                Template = new WhatsAppTemplateRequest
                {
                    Name = campanha.NomeTemplate,
                    Language = new WhatsAppTemplateLanguage { Code = "pt_BR" },
                    Components = componentes,
                }
            };
        }

        /// <summary>
        /// Protege contra envio com parâmetro vazio: a Meta rejeita o template
        /// e o destinatário fica "Erro". Confere destinatário, nome do template,
        /// quantidade de parâmetros e que nenhum deles esteja em branco.
        /// </summary>
        public static bool ValidarRequest(CampanhaModel campanha, WhatsAppMessageRequest request, out int esperados, out int recebidos)
        {
            // A null template or component list gives an empty list, so recebidos becomes 0.
            List<WhatsAppTemplateParameter> cheios = request.Template?.Components?
                .Where(c => c.IsBody)
                .SelectMany(c => c.Parameters)
                .ToList() ?? new List<WhatsAppTemplateParameter>();

            // A campaign with no parameters expects 0, so a request with no body still passes this
            // count check.
            esperados = CampanhaVariaveis.LerParametrosTemplate(campanha.ParametrosTemplate).Count;
            recebidos = cheios.Count;

            // All four conditions must hold. A single blank parameter text fails the whole
            // request.
            return !string.IsNullOrEmpty(request.To)
                && !string.IsNullOrEmpty(request.Template?.Name)
                && recebidos == esperados
                && cheios.All(p => !string.IsNullOrWhiteSpace(p.Text));
        }
    }
}
