using System.ComponentModel;

namespace CALVONO.Common
{
    /// <summary>
    /// O Cliente de acordo com sua Origem em nosso Sistema.
    /// </summary>
    public enum ClienteOrigemSistema : short
    {
        /// <summary>
        /// Esta origem foi integrada via API do Sistema de APP iFood.
        /// </summary>
        [Description("Integração iFood")]
        IFood = 9,

        /// <summary>
        /// Esta origem foi integrada via API do Sistema de gestão de Clientes MeldaNia.
        /// </summary>        
        [Description("Integração MeldaNia")]
        MeldaNia = 10,

        /// <summary>
        /// Esta origem foi integrada via API do Sistema 99Food.
        /// </summary>        
        [Description("Integração 99Food")]
        Didi = 11,

        /// <summary>
        /// Esta origem foi integrada via API customizada de terceiros.
        /// </summary>        
        [Description("Integração Custom Api")]
        ApiTerceiro = 12,

        /// <summary>
        /// Esta origem foi integrada via API do Marketplace MeldaNia.
        /// </summary>        
        [Description("Integração MeldaNia-Marketplace")]
        MeldaNiaMarketplace = 13,

        // Other names the callers use.
        [Description("Integração MeldaNia")]
        MeldaNiaOnline = MeldaNia,
        /// <summary>
        /// Each alias shares its target's value, so ToString on 9 may return IFood or
        /// IfoodDelivery. Compare and persist by number, never by name.
        /// </summary>
        [Description("Integração iFood")]
        IfoodDelivery = IFood,
        [Description("Integração 99Food")]
        NoventaNoveFoodDelivery = Didi,
        /// <summary>
        /// DidiFood and NoventaNoveFoodDelivery both resolve to 11, the same as Didi.
        /// </summary>
        [Description("Integração 99Food")]
        DidiFood = Didi,
    }
}
