namespace Consumer.Common.Versoes
{
    /// <summary>
    /// Edição do Consumer em uso e os limites que ela impõe.
    /// </summary>
    public interface IVersaoConsumer
    {
        TipoVersaoEnum TipoVersao { get; }

        /// <summary>Pedidos por mês permitidos na versão grátis.</summary>
        int NumeroMaximoPedidosMes { get; }

        /// <summary>Cozinhas listadas; zero ou menos não limita.</summary>
        int NumeroMaximoCozinhas { get; }

        bool AtivarMeldaNia { get; }
    }
}
