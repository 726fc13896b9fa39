namespace CALVONO.Common
{
    public enum PlataformaVendaProdutos
    {
        QualquerUma = 0,
        DesktopPdv = 1,
        ComandaMobile = 2,
        CardapioDigital = 3,
        Online = 4,
        Totem = 5
    }
}
