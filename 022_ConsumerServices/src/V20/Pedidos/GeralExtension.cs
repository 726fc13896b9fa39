/*
 * Maps each operation parameter type to the MensagemNotificacaoParam that
 * ComumPedidoService.CriarMensagemNotificacao turns into a queue message. Every overload goes
 * through Criar and copies only the origin and station its parameter type offers. Whatever a type
 * does not offer stays at the default origin and a null station. Tipo is never set here, so it
 * keeps its default value. Callers choose the kind of change, except for mobile processing, which
 * defaults to Itens.
 */
using Consumer.ServiceAbstractions.RepositoriesCmd.VendaCmd;
using Consumer.ServiceAbstractions.Services.All;
using Consumer.ServiceAbstractions.Services.Pedidos;
using Consumer.ServiceAbstractions.Services.Pedidos.ComumPedidoModels;
using Consumer.ServiceAbstractions.Services.Pedidos.ItemPedidoModels;
using Consumer.ServiceAbstractions.Services.Pedidos.PedidoModels;
using Consumer.ServiceAbstractions.Services.Pedidos.VendaModels;

namespace Consumer.Services.Extensoes
{
    /// <summary>
    /// Builds the change notification of an order from the parameters of the operation that
    /// changed it: the kind of change, and the origin and station when the parameters carry them.
    /// </summary>
    public static class GeralExtension
    {
        /// <summary>
        /// Only these three fields are filled; omitted arguments give default(OrigemOperacao) and a
        /// null station name.
        /// </summary>
        private static MensagemNotificacaoParam Criar(AlteracoesPedido alteracao, OrigemOperacao origem = default, string nomeEstacao = null)
            => new MensagemNotificacaoParam { Alteracao = alteracao, OrigemOperacao = origem, NomeEstacao = nomeEstacao };

        public static MensagemNotificacaoParam CriarMensagemNotificacao(this NovoPedidoParam param, AlteracoesPedido alteracao)
            => Criar(alteracao, param.OrigemOperacao, param.NomeEstacao);

        public static MensagemNotificacaoParam CriarMensagemNotificacao(this FinalizacaoVendaParam param, AlteracoesPedido alteracao)
            => Criar(alteracao, param.OrigemOperacao, param.NomeEstacao);

        public static MensagemNotificacaoParam CriarMensagemNotificacao(this AtualizacaoValorParam param, AlteracoesPedido alteracao)
            => Criar(alteracao, param.OrigemOperacao, param.NomeEstacao);

        /// <summary>Orders processed from the mobile app notify a change of their items.</summary>
        public static MensagemNotificacaoParam CriarMensagemNotificacao(this ProcessamentoMobileParam param, AlteracoesPedido alteracao = AlteracoesPedido.Itens)
            => Criar(alteracao, param.OrigemOperacao, param.NomeEstacao);

        /// <summary>
        /// Item parameters carry only the origin, so the station name stays null.
        /// </summary>
        public static MensagemNotificacaoParam CriarMensagemNotificacao(this NovoItemParam param, AlteracoesPedido alteracao)
            => Criar(alteracao, param.OrigemOperacao);

        public static MensagemNotificacaoParam CriarMensagemNotificacao(this CopiarItemParam param, AlteracoesPedido alteracao)
            => Criar(alteracao, param.OrigemOperacao);

        /// <summary>
        /// Reopening a sale passes only the station; the origin keeps its default.
        /// </summary>
        public static MensagemNotificacaoParam CriarMensagemNotificacao(this ReabrirVendaParam param, AlteracoesPedido alteracao)
            => Criar(alteracao, nomeEstacao: param.NomeEstacao);

        /// <summary>
        /// These overloads have no origin or station to copy (deletion, empty-order deletion,
        /// merge, item edit and item removal), so they send only the kind of change.
        /// </summary>
        public static MensagemNotificacaoParam CriarMensagemNotificacao(this ExclusaoPedidoParam param, AlteracoesPedido alteracao)
            => Criar(alteracao);

        public static MensagemNotificacaoParam CriarMensagemNotificacao(this ExcluirPedidoSemItensParam param, AlteracoesPedido alteracao)
            => Criar(alteracao);

        public static MensagemNotificacaoParam CriarMensagemNotificacao(this JuncaoParam param, AlteracoesPedido alteracao)
            => Criar(alteracao);

        public static MensagemNotificacaoParam CriarMensagemNotificacao(this VendaEdicaoItemParam param, AlteracoesPedido alteracao)
            => Criar(alteracao);

        public static MensagemNotificacaoParam CriarMensagemNotificacao(this VendaExclusaoItemParam param, AlteracoesPedido alteracao)
            => Criar(alteracao);

        /// <summary>
        /// The closing status carries the origin but no station.
        /// </summary>
        public static MensagemNotificacaoParam CriarMensagemNotificacao(this DefinicaoStatusFechamentoParam param, AlteracoesPedido alteracao)
            => Criar(alteracao, param.OrigemOperacao);

        /// <summary>
        /// The delivery status update carries both origin and station; its parameter type is
        /// written with its full namespace.
        /// </summary>
        public static MensagemNotificacaoParam CriarMensagemNotificacao(this Consumer.ServiceAbstractions.Services.Pedidos.DeliveryModels.AtualizacaoStatusParam param, AlteracoesPedido alteracao)
            => Criar(alteracao, param.OrigemOperacao, param.NomeEstacao);

        /// <summary>
        /// Quantity changes and item printing also send only the kind of change.
        /// </summary>
        public static MensagemNotificacaoParam CriarMensagemNotificacao(this VendaAlteracaoQuantidadeItemParam param, AlteracoesPedido alteracao)
            => Criar(alteracao);

        public static MensagemNotificacaoParam CriarMensagemNotificacao(this ItemPedidoImpressaoParam param, AlteracoesPedido alteracao)
            => Criar(alteracao);
    }
}
