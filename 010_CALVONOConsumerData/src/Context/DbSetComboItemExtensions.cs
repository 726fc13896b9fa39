/*
 * Extension that picks the cheapest undeleted option of a combo item by PRECONOCOMBO, returning
 * null when none remain.
 */
using System;
using System.Linq;
using CALVONO.Consumer.Data.Entities;

namespace CALVONO.Consumer.Data.Context
{
    public static class DbSetComboItemExtensions
    {
        public static COMBOITEMOPCAO RetornaOpcaoMaisBarata(this COMBOITEM item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("set");
            }

            // Deleted options are filtered out before sorting, so a soft-deleted cheaper option is
            // never returned.
            return item.COMBOITEMOPCAO.Where(o => o.DATADELETE == null)
                .OrderBy(o => o.PRECONOCOMBO).FirstOrDefault();
        }
    }
}
