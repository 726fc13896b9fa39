/*
 * Base for responses whose body is a list of items; Items starts empty, not null.
 */
using System.Collections.Generic;

namespace Consumer.Providers.Application.Models
{
    public abstract class ArrayItemsResponse<TItem> : Response
    {
        public List<TItem> Items { get; set; } = new List<TItem>();

        protected ArrayItemsResponse() { }
    }
}
