/*
 * ICMS base-calculation mode stored as short, and ValorOperacao, with value 3, is its only member.
 */
using System.ComponentModel;

namespace Consumer.Services.Fiscal
{
    public enum ModalidadesBCIcms: short
    {
        [Description("Valor da operação")] ValorOperacao = 3
    }
}
