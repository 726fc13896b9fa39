using System.Collections.Generic;

namespace CALVONO.Common.Data.Command
{
    /// <summary>
    /// A select without WHERE/ORDER BY plus the aliases its tables take in the text, so that
    /// filters and orders given by table and column can be written against the right alias.
    /// </summary>
    public class CommandQuery
    {
        public string SqlText { get; set; }

        public List<NameAlias> Aliases { get; set; } = new List<NameAlias>();
    }

    /// <summary>Table (or derived table) name and the alias it takes in a query.</summary>
    public class NameAlias
    {
        public NameAlias()
        {
        }

        public NameAlias(string name, string alias)
        {
            Name = name;
            Alias = alias;
        }

        public string Name { get; set; }

        public string Alias { get; set; }
    }
}
