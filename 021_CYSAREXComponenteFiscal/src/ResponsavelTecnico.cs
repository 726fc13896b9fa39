/*
 * Looks up a state code in a fixed table and returns flags saying whether the ZD group and its
 * identifier are required and whether the rule is limited to homologation.
 */
using System.Collections.Generic;
using System.Linq;

namespace CYSAREX.Componente.Fiscal
{
    public class UFResponsavelTecnico 
    {
        public string UF { get; set; }

        public bool RequerGrupoZD { get; set; }

        public bool RequerIdentificadorZD { get; set; }

        public bool SomenteHomologacao { get; set; }
    }

    public class ResponsavelTecnicoService
    {
        public static UFResponsavelTecnico VerificarObrigatoriedadeResponsavel(string uf)
        {
            // The table is rebuilt on each call; all six listed states require the ZD group but
            // not its identifier, and none of them is limited to homologation.
            var _listaObrigatoriedade = new List<UFResponsavelTecnico>()
            {
                new UFResponsavelTecnico { UF = "AM", RequerGrupoZD = true, RequerIdentificadorZD = false, SomenteHomologacao = false },
                new UFResponsavelTecnico { UF = "MS", RequerGrupoZD = true, RequerIdentificadorZD = false, SomenteHomologacao = false },
                new UFResponsavelTecnico { UF = "PE", RequerGrupoZD = true, RequerIdentificadorZD = false, SomenteHomologacao = false },
                new UFResponsavelTecnico { UF = "PR", RequerGrupoZD = true, RequerIdentificadorZD = false, SomenteHomologacao = false },
                new UFResponsavelTecnico { UF = "SC", RequerGrupoZD = true, RequerIdentificadorZD = false, SomenteHomologacao = false },
                new UFResponsavelTecnico { UF = "TO", RequerGrupoZD = true, RequerIdentificadorZD = false, SomenteHomologacao = false }
            };

            // The match is exact and case-sensitive, so "sc" or an unlisted state such as "SP"
            // yields null rather than an entry with every flag false.
            return _listaObrigatoriedade.Where(r => r.UF == uf).FirstOrDefault();
        }
    }
}
