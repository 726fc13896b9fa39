/*
 * Moves a campaign's stored image and its media fields between the row and its DTO in both
 * directions, with IMAGEM carried as Conteudo.
 */
using CALVONO.Consumer.Data.Entities;
using Consumer.ServiceAbstractions.Services.Crm.Campanhas;

namespace Consumer.Services.V20.Crm.Mappers
{
    public static class MapperCampanhaImagem
    {
        public static CampanhaImagemDto MapDto(this CRMCAMPANHAIMAGEM source)
        {
            return new CampanhaImagemDto
            {
                CodigoCampanha = source.CODIGOCRMCAMPANHA,
                Conteudo = source.IMAGEM,
                NomeArquivo = source.NOMEARQUIVO,
                TipoConteudo = source.TIPOCONTEUDO,
                MediaId = source.MEDIAID,
                MediaEnviadaEm = source.MEDIAENVIADAEM,
            };
        }

        /// <summary>
        /// Neither direction carries a CODIGO for the image row itself; the link to the campaign is
        /// CODIGOCRMCAMPANHA. MediaId and MediaEnviadaEm are written back exactly as the DTO holds
        /// them.
        /// </summary>
        public static void Map(this CampanhaImagemDto source, CRMCAMPANHAIMAGEM dest)
        {
            dest.CODIGOCRMCAMPANHA = source.CodigoCampanha;
            dest.IMAGEM = source.Conteudo;
            dest.NOMEARQUIVO = source.NomeArquivo;
            dest.TIPOCONTEUDO = source.TipoConteudo;
            dest.MEDIAID = source.MediaId;
            dest.MEDIAENVIADAEM = source.MediaEnviadaEm;
        }
    }
}
