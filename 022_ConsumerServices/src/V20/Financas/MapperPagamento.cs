/*
 * Maps PAGAMENTOS entities to PagamentoDto or PagamentoVisaoModel, and writes a PagamentoDto back
 * onto an entity. Each method runs the generic helper first and then sets fields by hand, so those
 * later assignments override whatever the helper wrote.
 */
using Consumer.ServiceAbstractions.Services.Financas.PagamentoModels;
using CALVONO.Common.Extensions;
using CALVONO.Consumer.Data.Entities;

namespace Consumer.Services.V20.Financas
{
    public static class MapperPagamento
    {
        public static PagamentoDto Map(this PAGAMENTOS source)
        {
            var dto = source.MapObject<PagamentoDto>();

            dto.Codigo = source.CODIGO;
            dto.CodigoCaixa = source.CODIGOCAIXA;
            // A payment with no CAIXA gets a null closing date and a null user name.
            dto.DataFechamentoCaixa = source.CAIXA?.DATAFECHAMENTO;
            dto.NomeUsuarioCaixa = source.CAIXA?.USUARIOS?.CONTATOS?.NOME;
            dto.FormaPagamento = source.FormaPagamentoOperadoraCartao;
            dto.ValorPago = source.VALOR;
            // Only ONLINE equal to 1 gives true; 0, any other value or a missing FORMASPAGAMENTO
            // give false.
            dto.Online = source.FORMASPAGAMENTO?.ONLINE == 1;
            return dto;
        }

        public static void Map(this PagamentoDto source, PAGAMENTOS dest)
        {
            source.CopyPropertiesTo(dest);
            // The keys are set after the copy, so they always hold the DTO values.
            dest.CODIGO = source.Codigo;
            dest.CODIGOCAIXA = source.CodigoCaixa;
        }

        public static PagamentoVisaoModel MapToPagamentoVisaoModel(this PAGAMENTOS source)
        {
            var dto = source.MapObject<PagamentoVisaoModel>();
            dto.Codigo = source.CODIGO;
            dto.CodigoFormaPagamento = source.CODIGOFORMAPAGAMENTO;
            dto.FormaPagamentoOperadoraCartao = source.FormaPagamentoOperadoraCartao;
            return dto;
        }
    }
}
