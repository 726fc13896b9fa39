/*
 * Runs thirteen GUID-fill commands one after another, one per catalog table, and reports how many
 * rows they updated in total. Each command's nullable count adds 0 when it is null. An exception
 * from any command stops the ones after it and returns a failed response without a count.
 */
using System;
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services.Geral;
using Consumer.ServiceAbstractions.Services.Geral.MeldaNiaGuideModels;
using Consumer.Utils.Extensions.Logging;

namespace Consumer.Services.V20.Geral
{
    /// <summary>
    /// Fills the GUIDs the online menu identifies records by, for every catalog table rows that
    /// still have none.
    /// </summary>
    public class MeldaNiaGuidService : ServiceUnit, IMeldaNiaGuidService
    {
        public IExecutionResponse AtualizarGuid(AtualizacaoParam param)
        {
            try
            {
                var cmd = Options.CmdUnit.MeldaNiaGuidCmd;
                // For example, 5 labels and 2 products updated, with every other command returning
                // 0 or null, gives a total of 7.
                int total = (cmd.AtualizarGuidEtiquetas() ?? 0)
                          + (cmd.AtualizarGuidProdutos() ?? 0)
                          + (cmd.AtualizarGuidProdutoDetalhe() ?? 0)
                          + (cmd.AtualizarGuidProdutoDetalheComplemento() ?? 0)
                          + (cmd.AtualizarGuidProdutoPersonalizado() ?? 0)
                          + (cmd.AtualizarGuidProdutoTamanho() ?? 0)
                          + (cmd.AtualizarGuidComboItem() ?? 0)
                          + (cmd.AtualizarGuidComboItemOpcao() ?? 0)
                          + (cmd.AtualizarGuidWizard() ?? 0)
                          + (cmd.AtualizarGuidWizardPerguntas() ?? 0)
                          + (cmd.AtualizarGuidWizardOpcoes() ?? 0)
                          + (cmd.AtualizarGuidPromocao() ?? 0)
                          + (cmd.AtualizarGuidTaxaEntrega() ?? 0);

                // The total goes into the success message text, not into a data field.
                return new ExecutionResponse(true, $"{total} registro(s) atualizado(s).");
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ExecutionResponse(ex);
            }
        }
    }
}
