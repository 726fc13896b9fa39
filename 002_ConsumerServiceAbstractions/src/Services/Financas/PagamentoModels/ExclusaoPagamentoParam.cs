/*
 * Extends BaseParam with a cash movement note; the two-argument constructor sets the inherited
 * CodigoUsuario and the note in one call.
 */
using Consumer.ServiceAbstractions.Services.All;

namespace Consumer.ServiceAbstractions.Services.Financas.PagamentoModels
{
    public class ExclusaoPagamentoParam : BaseParam
    {
        public string ObsMovimentacaoCaixa { get; set; }

        /// <summary>
        /// Needed explicitly, because declaring the two-argument constructor removes the implicit
        /// parameterless one.
        /// </summary>
        public ExclusaoPagamentoParam()
        {
        }

        public ExclusaoPagamentoParam(int codUsuario, string obsMovimento)
        {
            CodigoUsuario = codUsuario;
            ObsMovimentacaoCaixa = obsMovimento;
        }
    }
}
