/*
 * Holds a list of CatalogChange records with LastSequence and HasMore. Changes has no initializer,
 * so it stays null unless the body sets it.
 */
using System.Collections.Generic;
using Consumer.Providers.Application.Models;

namespace MeldaNia.Provider.Models.CatalogSync
{
    public class GetChangesResponse : Response
    {
        public long LastSequence { get; set; }

        public bool HasMore { get; set; }

        public List<CatalogChange> Changes { get; set; }
    }
}
