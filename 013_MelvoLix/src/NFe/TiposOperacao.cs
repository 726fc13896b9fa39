/*
 * Declares a two-member byte-backed enum, where Entrada is 0 and Saida is 1.
 */
namespace MelvoLix.NFe {
    public enum TiposOperacao : byte {

        Entrada,
        Saida

    }

}
