using System.Threading;
using Consumer.ServiceAbstractions.Services.Pedidos;

namespace Consumer.Utils.WindowsDesktop.Pedidos;

/// <summary>
/// Controla o diferimento das recargas parciais do pedido enquanto uma operação de escrita
/// (incluir item, incluir pagamento ou finalizar) está em andamento. Ao término da operação é
/// decidido o desfecho da pendência: descartada quando a tela foi encerrada ou o pedido foi
/// trocado, ou reexecutada contra o pedido corrente.
///
/// O contador usa Interlocked, e a pendência simples não está protegida por lock.
/// </summary>
public sealed class ControleRecargaPedido
{
    /// <summary>
    /// Counts nested write operations; a reload is deferred while it is above zero.
    /// </summary>
    private int operacoesEmAndamento;
    private AlteracoesPedido? recargaPendente;
    /// <summary>
    /// Tracks the order of the latest deferred reload; each new deferral overwrites it.
    /// </summary>
    private int? codigoPedidoPendente;

    /// <summary>Indica se há alguma operação de escrita em andamento.</summary>
    public bool OperacaoEmAndamento => Volatile.Read(ref operacoesEmAndamento) > 0;

    /// <summary>
    /// Marca o início de uma operação de escrita sobre o pedido.
    /// </summary>
    public void IniciarOperacao()
    {
        Interlocked.Increment(ref operacoesEmAndamento);
    }

    /// <summary>
    /// Tenta diferir a recarga parcial informada. Retorna <see langword="true"/> quando uma operação
    /// está em andamento e a recarga foi adiada para depois dela; <see langword="false"/> quando não
    /// há operação, e a recarga deve seguir de imediato. Quando já existe uma pendência de origem
    /// diferente, a pendência é consolidada para a recarga completa.
    /// </summary>
    public bool AdiarSeEmOperacao(AlteracoesPedido alteracao, int? codigoPedido)
    {
        // The count and the pending fields are read apart without a lock, so a concurrent finish
        // can clear the pending data between the check and the write.
        if (!OperacaoEmAndamento)
        {
            return false;
        }

        recargaPendente = recargaPendente is null || recargaPendente == alteracao
            ? alteracao
            : AlteracoesPedido.Todos;
        codigoPedidoPendente = codigoPedido;

        return true;
    }

    /// <summary>
    /// Trata a recarga completa durante uma operação de escrita. Quando havia uma recarga pendente,
    /// ela é descartada com o desfecho <see cref="SituacaoRecargaPendente.CobertaPorRecargaCompleta"/>.
    /// </summary>
    public DesfechoRecargaPendente RegistrarRecargaCompleta()
    {
        // With no operation running nothing is discarded, even if a pending value remains.
        if (!OperacaoEmAndamento || recargaPendente is null)
        {
            return new DesfechoRecargaPendente(SituacaoRecargaPendente.SemPendente, null, null);
        }

        var desfecho = new DesfechoRecargaPendente(
            SituacaoRecargaPendente.CobertaPorRecargaCompleta, recargaPendente, codigoPedidoPendente);

        recargaPendente = null;
        codigoPedidoPendente = null;

        return desfecho;
    }

    /// <summary>
    /// Encerra uma operação de escrita e decide o desfecho da pendência quando a operação termina por
    /// completo. Com outras operações ainda em execução, devolve <see cref="SituacaoRecargaPendente.OutrasOperacoesEmAndamento"/>
    /// e mantém a pendência para o término da última.
    /// </summary>
    public DesfechoRecargaPendente ConcluirOperacao(int? codigoPedidoAtual, bool telaEncerrada)
    {
        // Only the call that brings the count to zero settles the pending reload; more finishes
        // than starts drive it below zero.
        if (Interlocked.Decrement(ref operacoesEmAndamento) > 0)
        {
            return new DesfechoRecargaPendente(SituacaoRecargaPendente.OutrasOperacoesEmAndamento, null, null);
        }

        // The pending data is cleared before the checks so that no outcome leaves it behind.
        var alteracao = recargaPendente;
        var codigoPedidoRegistrado = codigoPedidoPendente;
        recargaPendente = null;
        codigoPedidoPendente = null;

        if (alteracao is null)
        {
            return new DesfechoRecargaPendente(SituacaoRecargaPendente.SemPendente, null, null);
        }

        if (telaEncerrada)
        {
            return new DesfechoRecargaPendente(SituacaoRecargaPendente.DescartadaTelaEncerrada, alteracao, codigoPedidoRegistrado);
        }

        // Two null codes compare equal, so a reload deferred with no order still runs when the
        // screen is still without one.
        if (codigoPedidoAtual != codigoPedidoRegistrado)
        {
            return new DesfechoRecargaPendente(SituacaoRecargaPendente.DescartadaPedidoTrocado, alteracao, codigoPedidoRegistrado);
        }

        return new DesfechoRecargaPendente(SituacaoRecargaPendente.Executar, alteracao, codigoPedidoRegistrado);
    }
}

/// <summary>
/// Situação da recarga pendente ao término de uma operação de escrita.
/// </summary>
public enum SituacaoRecargaPendente
{
    /// <summary>Outras operações ainda estão em andamento; a pendência é mantida.</summary>
    OutrasOperacoesEmAndamento,

    /// <summary>Não havia recarga pendente.</summary>
    SemPendente,

    /// <summary>Recarga coberta por uma recarga completa posterior; descartada.</summary>
    CobertaPorRecargaCompleta,

    /// <summary>Pendência descartada por a tela do pedido não estar mais aberta.</summary>
    DescartadaTelaEncerrada,

    /// <summary>Pendência descartada por o pedido ter sido trocado durante a operação.</summary>
    DescartadaPedidoTrocado,

    /// <summary>Recarga pendente válida; deve ser reexecutada contra o pedido corrente.</summary>
    Executar,
}

/// <summary>
/// Descreve o desfecho da recarga pendente ao término de uma operação de escrita.
/// </summary>
public sealed class DesfechoRecargaPendente
{
    public DesfechoRecargaPendente(
        SituacaoRecargaPendente situacao,
        AlteracoesPedido? alteracao,
        int? codigoPedido)
    {
        Situacao = situacao;
        Alteracao = alteracao;
        CodigoPedido = codigoPedido;
    }

    /// <summary>Situação da recarga pendente no término da operação de escrita.</summary>
    public SituacaoRecargaPendente Situacao { get; }

    /// <summary>Recarga pendente registrada; nula quando não havia pendência.</summary>
    public AlteracoesPedido? Alteracao { get; }

    /// <summary>Pedido ao qual a pendência pertence; nulo quando a tela estava sem pedido.</summary>
    public int? CodigoPedido { get; }
}
