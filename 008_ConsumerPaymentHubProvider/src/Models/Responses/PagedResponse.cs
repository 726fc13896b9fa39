using System.Collections.Generic;

namespace Consumer.PaymentHub.Provider.Models.Responses
{
    /// <summary>
    /// Página de itens aninhada numa resposta, no mesmo formato das buscas paginadas.
    /// </summary>
    public class PagedResponse<T>
    {
        public int PageSize { get; set; }
        public int Page { get; set; }
        public int Total { get; set; }
        public IEnumerable<T> Items { get; set; }
    }
}
