/*
 * Plain data holder: a string code and three independent boolean flags, with no validation or
 * behavior.
 */
using System;

namespace Consumer.Services.Fiscal
{
    public class UFResponsavelTecnico
    {
        public String UF {  get; set; }
        public Boolean RequerGrupoZD {  get; set; }
        public Boolean RequerIdentificadorZD {  get; set; }
        public Boolean SomenteHomologacao { get; set; }

        /// <summary>
        /// Leaves UF null and every flag false until set.
        /// </summary>
        public UFResponsavelTecnico() { }
    }
}
