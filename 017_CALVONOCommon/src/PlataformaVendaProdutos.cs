/*
 * Sales platforms a product can be offered on, with QualquerUma as 0. The members after Totem are
 * aliases that share those stored values.
 */
namespace CALVONO.Common
{
    public enum PlataformaVendaProdutos
    {
        QualquerUma = 0,
        DesktopPdv = 1,
        ComandaMobile = 2,
        CardapioDigital = 3,
        Online = 4,
        Totem = 5,

        // Other names the callers use for the same stored values.
        Outros = QualquerUma,
        ConsumerRestaurante = QualquerUma,
        Todos = QualquerUma,
        Desktop = DesktopPdv,
        ComandaMobadega = DesktopPdv,
        /// <summary>
        /// VendaOnline aliases DesktopPdv and stores 1, not Online's 4.
        /// </summary>
        VendaOnline = DesktopPdv,
        Mobile = ComandaMobile,
        MobileComanda = ComandaMobile,
        Cardapio = CardapioDigital,
        MeldaNia = Online,
        Meldania = Online
    }
}
