using System.Data.Entity;
using System.Linq;
using CALVONO.Consumer.Data.Entities;

namespace CALVONO.Consumer.Data.Context
{
    public static class DbSetAppDeliveryConfigExtensions
    {
        /// <summary>
        /// Busca no banco uma configuração e seus perfis através do código de composição da máquina
        /// </summary>
        /// <param name="maquinaId">Código de composição da máquina</param>
        public static APPDELIVERYCONFIG PesquisarPorMaquinaId(this IDbSet<APPDELIVERYCONFIG> dbSset, string maquinaId)
        {
            var deliveryConfig = dbSset.FirstOrDefault(p => p.MAQUINAID == maquinaId);
            return deliveryConfig;
        }
    }
}
