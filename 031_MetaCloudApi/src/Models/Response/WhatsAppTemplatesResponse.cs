/*
 * Holds one page of the template list, or all pages merged by GetAllTemplatesAsync. The filter
 * methods pick templates by status and treat a null list as empty.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace MetaCloud.Api.Models.Response
{
    public class WhatsAppTemplatesResponse
    {
        [JsonProperty("data")]
        public IEnumerable<WhatsAppTemplate> Templates { get; set; }

        [JsonProperty("paging")]
        public WhatsAppPagingResponse Paging { get; set; }

        public IEnumerable<WhatsAppTemplate> GetApprovedTemplates()
        {
            return FiltrarPorStatus(TemplateStatus.Approved);
        }

        public IEnumerable<WhatsAppTemplate> GetPendingTemplates()
        {
            return FiltrarPorStatus(TemplateStatus.Pending);
        }

        public IEnumerable<WhatsAppTemplate> GetRejectedTemplates()
        {
            return FiltrarPorStatus(TemplateStatus.Rejected);
        }

        /// <summary>
        /// Compares ignoring case, so "approved" matches APPROVED. Where is lazy, so the result
        /// reflects Templates as it stands when it is enumerated, not when it was created.
        /// </summary>
        private IEnumerable<WhatsAppTemplate> FiltrarPorStatus(string status)
        {
            return (Templates ?? Enumerable.Empty<WhatsAppTemplate>())
                .Where(w => string.Equals(w.Status, status, System.StringComparison.OrdinalIgnoreCase));
        }
    }
}
