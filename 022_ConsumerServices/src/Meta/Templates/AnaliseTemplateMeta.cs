/*
 * Holds the outcome of one template analysis: the items reported, the campaign variables found,
 * the fixed link buttons, and the header image and coupon flags. Compatibility and the blocking
 * message are computed on each read from the distinct non-null RecursoNaoAceito values of the
 * items. They therefore always reflect every item added so far.
 */
using System.Collections.Generic;
using System.Linq;
using Consumer.ServiceAbstractions.Services.Crm.Campanhas;

namespace Consumer.Services.Meta.Templates
{
    public sealed class AnaliseTemplateMeta
    {
        public AnaliseTemplateMeta(string? nomeTemplate)
        {
            NomeTemplate = nomeTemplate;
        }

        public string? NomeTemplate { get; }

        private readonly List<ItemAnaliseTemplate> itens = new List<ItemAnaliseTemplate>();
        public IReadOnlyList<ItemAnaliseTemplate> Itens => itens;

        public List<CampanhaVariavel> Variaveis { get; } = new List<CampanhaVariavel>();
        public List<BotaoLinkFixo> BotoesLinkFixo { get; } = new List<BotaoLinkFixo>();

        public bool ExigeImagemCabecalho { get; internal set; }

        /// <summary>
        /// Zero-based button position; null means the template has no coupon button.
        /// </summary>
        public int? IndiceBotaoCupom { get; internal set; }

        public bool ExigeCupom => IndiceBotaoCupom.HasValue;

        public bool UsaLinkCardapio => Variaveis.Any(v =>
            string.Equals(v.NomeQrCode, CampanhaVariaveis.LinkCardapio, System.StringComparison.OrdinalIgnoreCase));

        /// <summary>
        /// Duplicates collapse, so two buttons carrying the same rejected feature appear only once
        /// in the message.
        /// </summary>
        public IReadOnlyList<string> RecursosNaoAceitos => itens
            .Where(i => i.RecursoNaoAceito != null)
            .Select(i => i.RecursoNaoAceito!)
            .Distinct()
            .ToList();

        public bool Compativel => RecursosNaoAceitos.Count == 0;

        public string? MensagemBloqueio => Compativel
            ? null
            : "O modelo " + NomeTemplate + " tem recursos que o Consumer não aceita: "
                + string.Join(", ", RecursosNaoAceitos) + ". Escolha outro modelo.";

        /// <summary>
        /// The parameters follow the order in which the variables were found in the body.
        /// </summary>
        public string ParametrosTemplate => CampanhaVariaveis
            .FormatarParametrosTemplate(Variaveis.Select(v => v.NomeMeta));

        internal void Adicionar(ItemAnaliseTemplate item) => itens.Add(item);
    }
}
