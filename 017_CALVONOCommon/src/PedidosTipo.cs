using System.ComponentModel;

namespace CALVONO.Common
{
    public enum PedidosTipo
    {
        /// <summary>
        /// Delivery is 0, so an unset value reads as Delivery. Comanda aliases Balcao (-1), not
        /// MesasComandas.
        /// </summary>
        [Description("Caixa")]
        Caixa = -2,
        [Description("Balcão")]
        Balcao = -1,
        [Description("Delivery")]
        Delivery = 0,
        [Description("Mesas/Comandas")]
        MesasComandas = 1,

        // Other names the callers use for the same stored values.
        [Description("Balcão")]
        Comanda = Balcao,
        [Description("Mesas/Comandas")]
        Mesa = MesasComandas,
        [Description("Mesas/Comandas")]
        MesaComanda = MesasComandas,
        [Description("Delivery")]
        Vendas = Delivery,
        // Other names the order services use for the same stored values.
        [Description("Delivery")]
        DELIVERY = Delivery,
        [Description("Mesas/Comandas")]
        MesaOuComanda = MesasComandas,
        [Description("Delivery")]
        Venda = Delivery,
        [Description("Caixa")]
        BalcaoTotal = Caixa,
        /// <summary>
        /// Cartao (2) is a new value, not an alias, and its Description appears on no other member.
        /// </summary>
        [Description("Cartão")]
        Cartao = 2,
        // Other names the mobile app uses for the same stored values.
        [Description("Mesas/Comandas")]
        ComandaIndividual = MesasComandas
    }
}
