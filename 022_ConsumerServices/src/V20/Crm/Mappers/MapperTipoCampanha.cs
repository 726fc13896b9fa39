/*
 * Converts campaign-type rows to a model, to a DTO and to a code/name pair, and copies a DTO back
 * onto a row. SISTEMA reads as true only when it equals Sim, and it is written back as Sim or Nao.
 */
using System.Collections.Generic;
using CALVONO.Consumer.Data.Entities;
using Consumer.ServiceAbstractions.Services.Crm.TipoCampanha;
using Consumer.CommonObjects;

namespace Consumer.Services.V20.Crm.Mappers
{
    public static class MapperTipoCampanha
    {
        public static TipoCampanhaModel Map(this CRMTIPOCAMPANHA source)
        {
            return new TipoCampanhaModel
            {
                Codigo = source.CODIGO,
                Nome = source.NOME,
                Sistema = source.SISTEMA == OpcoesSN.Sim,
            };
        }

        public static KeyValuePair<short, string> MapKV(this CRMTIPOCAMPANHA source)
        {
            return new KeyValuePair<short, string>(source.CODIGO, source.NOME);
        }

        public static TipoCampanhaDto MapDto(this CRMTIPOCAMPANHA source)
        {
            return new TipoCampanhaDto
            {
                Codigo = source.CODIGO,
                Nome = source.NOME,
                Sistema = source.SISTEMA == OpcoesSN.Sim,
            };
        }

        /// <summary>
        /// Writes CODIGO too, so the DTO's code replaces the row's. Any SISTEMA value other than
        /// Sim that was read earlier is saved as Nao.
        /// </summary>
        public static void Map(this TipoCampanhaDto source, CRMTIPOCAMPANHA dest)
        {
            dest.CODIGO = source.Codigo;
            dest.NOME = source.Nome;
            dest.SISTEMA = source.Sistema ? OpcoesSN.Sim : OpcoesSN.Nao;
        }
    }
}
