/*
 * Maps segment condition rows to a model that keeps the operator as its stored text, and to a DTO
 * that parses the operator into FilterOperators. A DTO is written back with the operator's enum
 * name.
 */
using Consumer.Abstractions.Data.Filters;
using Consumer.ServiceAbstractions.Services.Crm.Segmentos;
using CALVONO.Consumer.Data.Entities;
using System;

namespace Consumer.Services.V20.Crm.Mappers
{
    public static class MapperSegmentoConfig
    {
        public static SegmentoConfigModel Map(this CRMSEGMENTOCONFIG source)
        {
            return new SegmentoConfigModel
            {
                Codigo = source.CODIGO,
                Parametro = source.PARAMETRO,
                Operador = source.OPERADOR,
                Valor = source.VALOR,
            };
        }

        public static SegmentoConfigDto MapDto(this CRMSEGMENTOCONFIG source)
        {
            var result = new SegmentoConfigDto
            {
                Codigo = source.CODIGO,
                CodigoSegmento = source.CODIGOCRMSEGMENTO,
                Parametro = source.PARAMETRO,
                Valor = source.VALOR,
            };

            // Parsing ignores case. On null or unrecognised text, Operador keeps its default, and
            // the reverse Map would then store that default.
            if (Enum.TryParse<FilterOperators>(source.OPERADOR, true, out var parseOperador))
            {
                result.Operador = parseOperador;
            }

            return result;
        }

        public static void Map(this SegmentoConfigDto source, CRMSEGMENTOCONFIG dest)
        {
            dest.CODIGO = source.Codigo;
            dest.CODIGOCRMSEGMENTO = source.CodigoSegmento;
            dest.PARAMETRO = source.Parametro;
            // Stores the enum member name, so text read in another letter case is rewritten in the
            // enum's own spelling.
            dest.OPERADOR = source.Operador.ToString();
            dest.VALOR = source.Valor;
        }
    }
}
