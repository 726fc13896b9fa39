/*
 * Converts segment rows to a model, to a DTO and to a code/name pair, and copies a DTO back onto a
 * row. The SISTEMA flag is turned into a bool on the way out and back into Sim or Nao on the way
 * in.
 */
using System.Collections.Generic;
using CALVONO.Consumer.Data.Entities;
using Consumer.ServiceAbstractions.Services.Crm.Segmentos;
using Consumer.CommonObjects;

namespace Consumer.Services.V20.Crm.Mappers
{
    public static class MapperSegmento
    {
        public static SegmentoModel Map(this CRMSEGMENTO source)
        {
            return new SegmentoModel
            {
                Codigo = source.CODIGO,
                Nome = source.NOME,
                Sistema = source.SISTEMA == OpcoesSN.Sim,
            };
        }

        public static KeyValuePair<short, string> MapKV(this CRMSEGMENTO source)
        {
            return new KeyValuePair<short, string>(source.CODIGO, source.NOME);
        }

        public static SegmentoDto MapDto(this CRMSEGMENTO source)
        {
            return new SegmentoDto
            {
                Codigo = source.CODIGO,
                Nome = source.NOME,
                Sistema = source.SISTEMA == OpcoesSN.Sim,
            };
        }

        /// <summary>
        /// Reading counts only Sim as true, so any other stored value comes back as Nao after
        /// MapDto and then Map. CODIGO is overwritten too.
        /// </summary>
        public static void Map(this SegmentoDto source, CRMSEGMENTO dest)
        {
            dest.CODIGO = source.Codigo;
            dest.NOME = source.Nome;
            dest.SISTEMA = source.Sistema ? OpcoesSN.Sim : OpcoesSN.Nao;
        }
    }
}
