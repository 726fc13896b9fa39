using CALVONO.Common;

namespace Consumer.Services.All
{
    /// <summary>
    /// Shared extension helpers for order item types and item quantities.
    /// </summary>
    public static class PedidoItemFuncoes
    {
        /// <summary>
        /// Representa combos (kits) e itens com tamanhos personalizáveis.
        /// </summary>
        public static bool VerificarComboOuTamanhoPersonalizado(this PedidoItemTipos self)
        {
            // Every type not listed in the switch falls through and returns false.
            bool retorno = false;

            switch (self)
            {
                // Combo and TamanhoPersonalizado share one branch; a new type counts only if it is
                // added here.
                case PedidoItemTipos.Combo:
                case PedidoItemTipos.ProdutoTamanhoPersonalizado:

                    retorno = true;
                    break;
            }

            return retorno;
        }


        /// <summary>
        /// Single place for the quantity rule, so both public overloads always agree; the value 4
        /// is passed to Truncar.
        /// </summary>
        private static decimal CalcularQuantidadeItemInternal(this decimal self)
        {
            return FormatacaoHelper.Truncar(self, 4);

        }

        /// <summary>
        /// No momento que é direcionado a um Pedido, se utiliza desse metodo para truncar a
        /// quantidade, para evitar divergência entre a quantidade que efetivamente é aceita no
        /// frente de caixa.
        /// </summary>
        public static decimal CalcularQuantidadeItem(this decimal self)
        {
            return CalcularQuantidadeItemInternal(self);
        }

        /// <summary>
        /// A null input stays null unless zeroSeNulo is true, in which case it becomes 0. A
        /// non-null input is never replaced by 0.
        /// </summary>
        public static decimal? CalcularQuantidadeItem(this decimal? self, bool zeroSeNulo)
        {
            decimal? retorno = null;
            if (self.HasValue)
            {
                retorno = CalcularQuantidadeItemInternal(self.Value);
            }

            // Runs only when the input was null, because the truncated value of a present input
            // always has a value.
            if (!retorno.HasValue && zeroSeNulo)
            {
                decimal temp = 0;
                retorno = temp;
            }

            return retorno;
        }
    }
}
