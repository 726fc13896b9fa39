/*
 * Converts campaign rows to the service's model, to a code/name pair and to a DTO, and copies a
 * DTO back onto a row. The model adds display names read through the row's linked channel, type,
 * segment and status records. The DTO and the reverse copy carry only the row's own columns, so
 * MapDto followed by Map round-trips the same fifteen columns.
 */
using System.Collections.Generic;
using CALVONO.Consumer.Data.Entities;
using Consumer.ServiceAbstractions.Services.Crm.Campanhas;

namespace Consumer.Services.V20.Crm.Mappers
{
    public static class MapperCampanha
    {
        /// <summary>
        /// CANALENVIO, CRMTIPOCAMPANHA and CRMSTATUSCAMPANHA must be loaded, since their names are
        /// read without a null check; only CRMSEGMENTO may be absent, which leaves NomeSegmento
        /// null.
        /// </summary>
        public static CampanhaModel Map(this CRMCAMPANHA source)
        {
            return new CampanhaModel
            {
                Codigo = source.CODIGO,
                CodigoTipoCampanha = source.CODIGOCRMTIPOCAMPANHA,
                CodigoSegmento = source.CODIGOCRMSEGMENTO,
                CodigoStatusCampanha = source.CODIGOCRMSTATUSCAMPANHA,
                CodigoCanalEnvio = source.CODIGOCANALENVIO,
                CodigoAgenda = source.CODIGOAGENDA,
                Nome = source.NOME,
                Mensagem = source.MENSAGEM,
                InicioEm = source.INICIOEM,
                TerminoEm = source.TERMINOEM,
                ExcluidoEm = source.EXCLUIDOEM,
                NomeTemplate = source.NOMETEMPLATE,
                ParametrosTemplate = source.PARAMETROSTEMPLATE,
                CodigoCupom = source.CODIGOCUPOM,
                IndiceBotaoCupom = source.INDICEBOTAOCUPOM,
                NomeCanalEnvio = source.CANALENVIO.NOME,
                NomeTipoCampanha = source.CRMTIPOCAMPANHA.NOME,
                NomeSegmento = source.CRMSEGMENTO?.NOME,
                NomeStatusCampanha = source.CRMSTATUSCAMPANHA.NOME,
            };
        }

        /// <summary>
        /// Pairs the row's CODIGO with its NOME without reading any linked record.
        /// </summary>
        public static KeyValuePair<int, string> MapKV(this CRMCAMPANHA source)
        {
            return new KeyValuePair<int, string>(source.CODIGO, source.NOME);
        }

        /// <summary>
        /// Leaves out the display names, so it needs no linked records loaded.
        /// </summary>
        public static CampanhaDto MapDto(this CRMCAMPANHA source)
        {
            return new CampanhaDto
            {
                Codigo = source.CODIGO,
                CodigoTipoCampanha = source.CODIGOCRMTIPOCAMPANHA,
                CodigoSegmento = source.CODIGOCRMSEGMENTO,
                CodigoStatusCampanha = source.CODIGOCRMSTATUSCAMPANHA,
                CodigoCanalEnvio = source.CODIGOCANALENVIO,
                CodigoAgenda = source.CODIGOAGENDA,
                Nome = source.NOME,
                NomeTemplate = source.NOMETEMPLATE,
                ParametrosTemplate = source.PARAMETROSTEMPLATE,
                CodigoCupom = source.CODIGOCUPOM,
                IndiceBotaoCupom = source.INDICEBOTAOCUPOM,
                Mensagem = source.MENSAGEM,
                InicioEm = source.INICIOEM,
                TerminoEm = source.TERMINOEM,
                ExcluidoEm = source.EXCLUIDOEM,
            };
        }

        /// <summary>
        /// Overwrites every listed column of an existing row in place, CODIGO included, so the
        /// DTO's Codigo replaces the row's; linked records on dest are left as they are.
        /// </summary>
        public static void Map(this CampanhaDto source, CRMCAMPANHA dest)
        {
            dest.CODIGO = source.Codigo;
            dest.CODIGOCRMTIPOCAMPANHA = source.CodigoTipoCampanha;
            dest.CODIGOCRMSEGMENTO = source.CodigoSegmento;
            dest.CODIGOCRMSTATUSCAMPANHA = source.CodigoStatusCampanha;
            dest.CODIGOCANALENVIO = source.CodigoCanalEnvio;
            dest.CODIGOAGENDA = source.CodigoAgenda;
            dest.NOME = source.Nome;
            dest.NOMETEMPLATE = source.NomeTemplate;
            dest.PARAMETROSTEMPLATE = source.ParametrosTemplate;
            dest.CODIGOCUPOM = source.CodigoCupom;
            dest.INDICEBOTAOCUPOM = source.IndiceBotaoCupom;
            dest.MENSAGEM = source.Mensagem;
            dest.INICIOEM = source.InicioEm;
            dest.TERMINOEM = source.TerminoEm;
            dest.EXCLUIDOEM = source.ExcluidoEm;
        }
    }
}
