/*
 * Carries three flags for an item listing; both constructors set IgnorarItensServico, and only the
 * three-argument constructor sets the other two.
 */
namespace Consumer.ServiceAbstractions.Repositories.Models
{
    /// <summary>
    /// Filter for listing the items of an order.
    /// </summary>
    public class FiltroItem
    {
        /// <summary>
        /// With this constructor the other two flags keep the bool default, false.
        /// </summary>
        public FiltroItem(bool ignorarItensServico)
        {
            IgnorarItensServico = ignorarItensServico;
        }

        public FiltroItem(bool ignorarItensServico, bool incluirExcluidos, bool incluirFilhos) : this(ignorarItensServico)
        {
            IncluirExcluidos = incluirExcluidos;
            IncluirFilhos = incluirFilhos;
        }

        public bool IncluirExcluidos { get; set; }
        public bool IncluirFilhos { get; set; }
        public bool IgnorarItensServico { get; set; }
    }
}
