/*
 * Kitchen names held as const strings. C# inlines consts, so other assemblies that use them need
 * rebuilding after an edit.
 */
using CALVONO.Common;

namespace CALVONO.Consumer.Data.Enumeradores
{
    public static class CozinhasVirtuais
    {
        public const string CozinhaTotem = "* Totem *";
        public const string CozinhaCardapioQR = "* Cardápio QR-Code *";
        public const string MesmaDoCaixa = "Mesma do Caixa";
    }
}
