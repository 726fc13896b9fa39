/*
 * Maps payment-method entities to DTOs field by field, turning numeric flags into booleans, while
 * the reverse direction delegates to CopyPropertiesTo.
 */
using Consumer.ServiceAbstractions.Services.Financas.FormaPagamentoModels;

using CALVONO.Common.Extensions;
using CALVONO.Consumer.Data.Entities;

namespace Consumer.Services.V20.Financas
{
    public static class MapperFormaPagamento
    {
        public static FormaPagamentoDto Map(this FORMASPAGAMENTO source)
        {
            FormaPagamentoDto result = new FormaPagamentoDto()
            {
                Codigo = source.CODIGO,
                Descricao = source.DESCRICAO,
                Ativo = source.ATIVO == 1,
                CodigoFiscal = source.CODIGOFISCAL,
                Online = source.ONLINE == 1,
                Sistema = null,
                CodigoCredenciadoraCartao = source.CODIGOCREDENCIADORACARTAO
            };

            // Sistema stays null when the column is null; otherwise, like Ativo and Online, only
            // the value 1 gives true, so 0, 2 or any other number gives false.
            if (source.SISTEMA != null)
                result.Sistema = source.SISTEMA.Value == 1;

            return result;
        }

        public static void Map(this FormaPagamentoDto source, FORMASPAGAMENTO dest)
        {
            source.CopyPropertiesTo(dest);
           
        }
    }
}
