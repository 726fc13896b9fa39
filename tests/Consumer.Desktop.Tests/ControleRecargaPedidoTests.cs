using Consumer.ServiceAbstractions.Services.Pedidos;
using Consumer.Utils.WindowsDesktop.Pedidos;
using Xunit;

namespace Consumer.Desktop.Tests
{
    /// <summary>Deferral of partial order reloads while a write operation runs.</summary>
    public class ControleRecargaPedidoTests
    {
        [Fact]
        public void Sem_operacao_a_recarga_segue_de_imediato()
        {
            var controle = new ControleRecargaPedido();

            Assert.False(controle.OperacaoEmAndamento);
            // With no operation open the call returns false, so the caller reloads at once instead
            // of queueing.
            Assert.False(controle.AdiarSeEmOperacao(AlteracoesPedido.Itens, 10));
            Assert.Equal(SituacaoRecargaPendente.SemPendente, controle.RegistrarRecargaCompleta().Situacao);
        }

        [Fact]
        public void Recarga_adiada_e_executada_no_fim_da_operacao()
        {
            var controle = new ControleRecargaPedido();
            controle.IniciarOperacao();

            Assert.True(controle.AdiarSeEmOperacao(AlteracoesPedido.Itens, 10));
            // The order code passed here matches the deferred one (10), and telaEncerrada is
            // false, so the reload is handed back to run.
            var desfecho = controle.ConcluirOperacao(10, telaEncerrada: false);

            Assert.Equal(SituacaoRecargaPendente.Executar, desfecho.Situacao);
            Assert.Equal(AlteracoesPedido.Itens, desfecho.Alteracao);
            Assert.Equal(10, desfecho.CodigoPedido);
            Assert.False(controle.OperacaoEmAndamento);
        }

        [Fact]
        public void Origens_diferentes_viram_recarga_completa()
        {
            var controle = new ControleRecargaPedido();
            controle.IniciarOperacao();
            controle.AdiarSeEmOperacao(AlteracoesPedido.Itens, 10);
            controle.AdiarSeEmOperacao(AlteracoesPedido.Itens, 10);
            Assert.Equal(AlteracoesPedido.Itens, controle.ConcluirOperacao(10, false).Alteracao);

            controle.IniciarOperacao();
            controle.AdiarSeEmOperacao(AlteracoesPedido.Itens, 10);
            controle.AdiarSeEmOperacao(AlteracoesPedido.Cliente, 10);
            Assert.Equal(AlteracoesPedido.Todos, controle.ConcluirOperacao(10, false).Alteracao);
        }

        [Fact]
        public void So_a_ultima_operacao_decide_a_pendencia()
        {
            var controle = new ControleRecargaPedido();
            controle.IniciarOperacao();
            controle.IniciarOperacao();
            controle.AdiarSeEmOperacao(AlteracoesPedido.ValorTotal, 7);

            // Two starts and one conclusion leave one operation open. The outcome carries no
            // change, and the deferral survives to the second conclusion.
            var primeira = controle.ConcluirOperacao(7, false);
            Assert.Equal(SituacaoRecargaPendente.OutrasOperacoesEmAndamento, primeira.Situacao);
            Assert.Null(primeira.Alteracao);
            Assert.True(controle.OperacaoEmAndamento);

            Assert.Equal(SituacaoRecargaPendente.Executar, controle.ConcluirOperacao(7, false).Situacao);
        }

        [Fact]
        public void Pendencia_descartada_por_tela_encerrada_pedido_trocado_ou_recarga_completa()
        {
            var controle = new ControleRecargaPedido();

            controle.IniciarOperacao();
            controle.AdiarSeEmOperacao(AlteracoesPedido.Itens, 10);
            Assert.Equal(SituacaoRecargaPendente.DescartadaTelaEncerrada, controle.ConcluirOperacao(10, telaEncerrada: true).Situacao);

            controle.IniciarOperacao();
            controle.AdiarSeEmOperacao(AlteracoesPedido.Itens, 10);
            // Concluding for order 11 while order 10's reload is pending drops it, and the outcome
            // still reports the deferred order's code.
            var trocado = controle.ConcluirOperacao(11, false);
            Assert.Equal(SituacaoRecargaPendente.DescartadaPedidoTrocado, trocado.Situacao);
            Assert.Equal(10, trocado.CodigoPedido);

            controle.IniciarOperacao();
            controle.AdiarSeEmOperacao(AlteracoesPedido.Status, 10);
            // A full reload during the operation reports the pending change as covered and clears
            // it, so the later conclusion finds nothing pending.
            var coberta = controle.RegistrarRecargaCompleta();
            Assert.Equal(SituacaoRecargaPendente.CobertaPorRecargaCompleta, coberta.Situacao);
            Assert.Equal(AlteracoesPedido.Status, coberta.Alteracao);
            Assert.Equal(SituacaoRecargaPendente.SemPendente, controle.ConcluirOperacao(10, false).Situacao);
        }
    }
}
