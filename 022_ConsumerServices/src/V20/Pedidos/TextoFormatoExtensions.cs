namespace Consumer.Services.V20.Pedidos
{
    internal static class TextoFormatoExtensions
    {
        /// <summary>Fills the placeholders of a resource text: PadraoRes.NaoLocalizado.Format(codPedido).</summary>
        public static string Format(this string formato, params object[] args) => string.Format(formato, args);
    }
}
