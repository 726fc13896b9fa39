/*
 * Moves the four columns of a campaign send record between the row and its DTO in both directions.
 * The reverse copy overwrites an existing row in place, CODIGO included.
 */
using CALVONO.Consumer.Data.Entities;
using Consumer.ServiceAbstractions.Services.Crm.Campanhas;

namespace Consumer.Services.V20.Crm.Mappers
{
    public static class MapperCampanhaEnvio
    {
        public static CampanhaEnvioDto MapDto(this CRMCAMPANHAENVIO source)
        {
            return new CampanhaEnvioDto
            {
                Codigo = source.CODIGO,
                CodigoCampanha = source.CODIGOCRMCAMPANHA,
                CodigoCliente = source.CODIGOCLIENTE,
                EnviadoEm = source.ENVIADOEM,
            };
        }

        /// <summary>
        /// dest must already exist; this method creates nothing.
        /// </summary>
        public static void Map(this CampanhaEnvioDto source, CRMCAMPANHAENVIO dest)
        {
            dest.CODIGO = source.Codigo;
            dest.CODIGOCRMCAMPANHA = source.CodigoCampanha;
            dest.CODIGOCLIENTE = source.CodigoCliente;
            dest.ENVIADOEM = source.EnviadoEm;
        }
    }
}
