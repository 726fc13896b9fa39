namespace CALVONO.Common
{
    /// <summary>
    /// Each value is an explicit number, not an ordinal, so reordering members changes nothing. The
    /// numbers rise in the listed order, and blank lines split the capitals by region. ToString
    /// returns the identifier with its accents and underscores, such as "São_Luís", so display code
    /// must replace the underscores. Enum.Parse by name needs the exact accented spelling, so
    /// "Belem" does not match Belém. A member's value must stay the same if it is renamed.
    /// </summary>
    public enum Capitais
    {
        /// <summary>
        /// ESTADO DE RONDÔNIA - RO
        /// </summary>
        Porto_Velho = 17,
        /// <summary>
        /// ESTADO DO ACRE - AC
        /// </summary>
        Rio_Branco = 67,
        /// <summary>
        /// ESTADO DO AMAZONAS - AM
        /// </summary>
        Manaus = 112,
        /// <summary>
        /// ESTADO DE RORAIMA - RR
        /// </summary>
        Boa_Vista = 139,
        /// <summary>
        /// ESTADO DO PARÁ - PA
        /// </summary>
        Belém = 170,
        /// <summary>
        /// ESTADO DO AMAPÁ - AP
        /// </summary>
        Macapá = 304,
        /// <summary>
        /// ESTADO DE TOCANTINS - TO
        /// </summary>
        Palmas = 444,

        /// <summary>
        /// ESTADO DO MARANHÃO - MA
        /// </summary>
        São_Luís = 636,
        /// <summary>
        /// ESTADO DO PIAUÍ - PI
        /// </summary>
        Teresina = 883,
        /// <summary>
        /// ESTADO DO CEARÁ - CE
        /// </summary>
        Fortaleza = 950,
        /// <summary>
        /// ESTADO DO RIO GRANDE DO NORTE - RN
        /// </summary>
        Natal = 1164,
        /// <summary>
        /// ESTAO DA PARAÍBA - PB
        /// </summary>
        João_Pessoa = 1338,
        /// <summary>
        /// ESTADO DE PERNAMBUCO - PE
        /// </summary>
        Recife = 1597,
        /// <summary>
        /// ESTADO DE ALAGOAS - AL
        /// </summary>
        Maceió = 1697,
        /// <summary>
        /// ESTADO DE SERGIPE - SE
        /// </summary>
        Aracaju = 1755,
        /// <summary>
        /// ESTADO DE BAHIA - BA
        /// </summary>
        Salvador = 2163,


        /// <summary>
        /// ESTADO DE MINAS GERAIS - MG
        /// </summary>
        Belo_Horizonte = 2310,
        /// <summary>
        /// ESTADO DEL ESPÍRITO SANTO - ES
        /// </summary>
        Vitória = 3175,
        /// <summary>
        /// ESTADO DO RIO DE JANEIRO - RJ
        /// </summary>
        Rio_de_Janeiro = 3243,
        /// <summary>
        /// ESTADO DE SÃO PAULO - SP
        /// </summary>
        São_Paulo = 3830,


        /// <summary>
        /// ESTADO DO PARANÁ - PR
        /// </summary>
        Curitiba = 4006,
        /// <summary>
        /// ESTADO DE SANTA CATARINA - SC
        /// </summary>
        Florianópolis = 4399,
        /// <summary>
        /// ESTADO DO RIO GRANDE DO SUL - RS
        /// </summary>
        Porto_Alegre = 4934,


        /// <summary>
        /// ESTADO DO MATO GROSSO DO SUL - MS
        /// </summary>
        Campo_Grande = 5125,
        /// <summary>
        /// ESTADO DO MATO GROSSO - MT
        /// </summary>
        Cuiabá = 5222,
        /// <summary>
        /// ESTADO DE GOIÁS - GO
        /// </summary>
        Goiânia = 5420,
        /// <summary>
        /// DISTRITO FEDERAL - DF
        /// </summary>
        Brasília = 5572
    }
}
