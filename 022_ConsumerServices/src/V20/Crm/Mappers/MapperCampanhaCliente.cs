/*
 * Maps campaign-recipient rows to a model enriched with the client's name and phone, and to a
 * plain DTO, and copies a DTO back onto a row in place.
 */
using CALVONO.Consumer.Data.Entities;
using Consumer.ServiceAbstractions.Services.Crm.Campanhas;

namespace Consumer.Services.V20.Crm.Mappers
{
    public static class MapperCampanhaCliente
    {
        /// <summary>
        /// CLIENTE must be loaded. FoneCliente takes FONEPRINCIPAL unless it is null, so an empty
        /// main phone is kept rather than falling back to FONECELULAR.
        /// </summary>
        public static CampanhaClienteModel Map(this CRMCAMPANHACLIENTE source)
        {
            return new CampanhaClienteModel
            {
                Codigo = source.CODIGO,
                CodigoCampanha = source.CODIGOCRMCAMPANHA,
                CodigoCliente = source.CODIGOCLIENTE,
                EnviadoEm = source.ENVIADOEM,
                ExcluidoEm = source.EXCLUIDOEM,
                NomeCliente = source.CLIENTE.NOME,
                FoneCliente = source.CLIENTE.FONEPRINCIPAL ?? source.CLIENTE.FONECELULAR,
            };
        }

        public static CampanhaClienteDto MapDto(this CRMCAMPANHACLIENTE source)
        {
            return new CampanhaClienteDto
            {
                Codigo = source.CODIGO,
                CodigoCampanha = source.CODIGOCRMCAMPANHA,
                CodigoCliente = source.CODIGOCLIENTE,
                EnviadoEm = source.ENVIADOEM,
                ExcluidoEm = source.EXCLUIDOEM,
            };
        }

        /// <summary>
        /// Writes all five columns onto the existing row, CODIGO included.
        /// </summary>
        public static void Map(this CampanhaClienteDto source, CRMCAMPANHACLIENTE dest)
        {
            dest.CODIGO = source.Codigo;
            dest.CODIGOCRMCAMPANHA = source.CodigoCampanha;
            dest.CODIGOCLIENTE = source.CodigoCliente;
            dest.ENVIADOEM = source.EnviadoEm;
            dest.EXCLUIDOEM = source.ExcluidoEm;
        }
    }
}
