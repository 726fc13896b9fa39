using System.Collections.Generic;
using System.Linq;

namespace Consumer.ServiceAbstractions.Services.Crm.Campanhas
{
    public static partial class CampanhaVariaveis
    {
        /// <summary>
        /// The Meta names of a template's parameters, in order, as stored in the campaign's
        /// ParametrosTemplate (comma separated).
        /// </summary>
        public static string FormatarParametrosTemplate(IEnumerable<string> nomesMeta)
            => string.Join(",", (nomesMeta ?? Enumerable.Empty<string>()).Where(n => !string.IsNullOrWhiteSpace(n)).Select(n => n.Trim()));

        /// <summary>Reads back what FormatarParametrosTemplate stored; empty when nothing is stored.</summary>
        public static List<string> LerParametrosTemplate(string parametrosTemplate)
            => string.IsNullOrWhiteSpace(parametrosTemplate)
                ? new List<string>()
                : parametrosTemplate.Split(',').Select(n => n.Trim()).Where(n => n.Length > 0).ToList();
    }
}
