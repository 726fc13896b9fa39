
/*
 * Input for opening a cash session: user, opening balance and note.
 */
namespace Consumer.ServiceAbstractions.Services.Financas.CaixaModels;

public class AberturaCaixaParam
{
    public int CodigoUsuario { get; set; }

    public decimal SaldoInicial { get; set; }

    public string Observacao { get; set; }
}
