/*
 * Reversal request: adds a note and a remove-receipt flag to the fields inherited from
 * OrigemBaseParam.
 */
using Consumer.ServiceAbstractions.Services.All;

namespace Consumer.ServiceAbstractions.Services.Financas.ContaCorrenteModels;

public class EstornoParam: OrigemBaseParam
{
    public string Observacao { get; set; }

    public bool RemoverRecebimento { get; set; }
}
