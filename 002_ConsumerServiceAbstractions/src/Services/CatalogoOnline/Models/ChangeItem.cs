using System;
using System.Collections.Generic;

namespace Consumer.ServiceAbstractions.Services.CatalogoOnline.Models
{
    /// <summary>
    /// One change to publish to the online catalog: the entity, the operation read from the
    /// synchronization queue and only the fields that changed, by their catalog names.
    /// </summary>
    public class ChangeItem
    {
        public Guid EntityId { get; set; }
        public string EntityType { get; set; }
        public string Operation { get; set; }
        public Dictionary<string, object> Fields { get; set; } = new Dictionary<string, object>();
    }
}
