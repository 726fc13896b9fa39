/*
 * Converts AGENDA rows to AgendaModel, to AgendaDto or to a code/name pair, and writes an
 * AgendaDto back onto a row. Each direction copies the same five fields: code, name and the
 * inserted, altered and excluded timestamps.
 */
using Consumer.ServiceAbstractions.Services.Geral.AgendaModels;
using CALVONO.Consumer.Data.Entities;
using System.Collections.Generic;

namespace Consumer.Services.V20.Geral.Mappers
{
    public static class MapperAgenda
    {
        public static AgendaModel Map(this AGENDA source)
        {
            var dest = new AgendaModel()
            {
                Codigo = source.CODIGO,
                Nome = source.NOME,
                InseridoEm = source.INSERIDOEM,
                AlteradoEm = source.ALTERADOEM,
                ExcluidoEm = source.EXCLUIDOEM,
            };

            return dest;
        }

        public static KeyValuePair<short, string> MapKV(this AGENDA source)
        {
            // Keys the pair by the short CODIGO; CODIGO 3 with NOME "Loja" gives [3, Loja].
            var dest = new KeyValuePair<short, string>(source.CODIGO, source.NOME);
            return dest;
        }

        public static AgendaDto MapDto(this AGENDA source)
        {
            var dest = new AgendaDto()
            {
                Codigo = source.CODIGO,
                Nome = source.NOME,
                InseridoEm = source.INSERIDOEM,
                AlteradoEm = source.ALTERADOEM,
                ExcluidoEm = source.EXCLUIDOEM,
            };

            return dest;
        }

        /// <summary>
        /// Overwrites all five fields on dest, CODIGO and the timestamps included, so a DTO left at
        /// default values resets them on the row.
        /// </summary>
        public static void Map(this AgendaDto source, AGENDA dest)
        {
            dest.CODIGO = source.Codigo;
            dest.NOME = source.Nome;
            dest.INSERIDOEM = source.InseridoEm;
            dest.ALTERADOEM = source.AlteradoEm;
            dest.EXCLUIDOEM = source.ExcluidoEm;
        }
    }
}
