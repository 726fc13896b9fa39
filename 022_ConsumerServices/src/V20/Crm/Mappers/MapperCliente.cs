/*
 * Converts CRM client rows to a model and to a DTO, and copies a DTO back onto a row. The model
 * mixes the row's order and message statistics with the name and mobile phone of the linked
 * CLIENTE record. The DTO holds only the row's own eleven columns, including the preferred product
 * code and order totals that the model lacks. MapDto and the reverse Map cover the same columns,
 * so a read-modify-write through the DTO preserves them.
 */
using CALVONO.Consumer.Data.Entities;
using Consumer.ServiceAbstractions.Services.Crm.Clientes;

namespace Consumer.Services.V20.Crm.Mappers
{
    public static class MapperCliente
    {
        /// <summary>
        /// CLIENTE must be loaded. Telefone is taken only from FONECELULAR, unlike the
        /// campaign-recipient mapping, which prefers FONEPRINCIPAL.
        /// </summary>
        public static CrmClienteModel Map(this CRMCLIENTE source)
        {
            return new CrmClienteModel
            {
                Codigo = source.CODIGO,
                AtualizadoEm = source.ATUALIZADOEM,
                UltimaMensagemEm = source.ULTIMAMENSAGEMEM,
                BloqueioMensagemEm = source.BLOQUEIOMENSAGEMEM,
                UltimoPedidoEm = source.ULTIMOPEDIDOEM,
                QuantidadePedido = source.QUANTIDADEPEDIDO,
                ValorTicketMedio = source.VALORTICKETMEDIO,
                MediaDiasEntrePedido = source.MEDIADIASENTREPEDIDO,
                Nome = source.CLIENTE.NOME,
                Telefone = source.CLIENTE.FONECELULAR,
            };
        }

        public static CrmClienteDto MapDto(this CRMCLIENTE source)
        {
            return new CrmClienteDto
            {
                Codigo = source.CODIGO,
                AtualizadoEm = source.ATUALIZADOEM,
                UltimaMensagemEm = source.ULTIMAMENSAGEMEM,
                BloqueioMensagemEm = source.BLOQUEIOMENSAGEMEM,
                UltimoPedidoEm = source.ULTIMOPEDIDOEM,
                QuantidadePedido = source.QUANTIDADEPEDIDO,
                ValorTicketMedio = source.VALORTICKETMEDIO,
                MediaDiasEntrePedido = source.MEDIADIASENTREPEDIDO,
                CodigoProdutoDetalhePreferido = source.CODIGOPRODUTODETALHEPREFERIDO,
                QuantidadeTotalPedido = source.QUANTIDADETOTALPEDIDO,
                ValorTotalPedido = source.VALORTOTALPEDIDO,
            };
        }

        /// <summary>
        /// Overwrites all eleven columns on the existing row in place, CODIGO included; the linked
        /// CLIENTE is not touched.
        /// </summary>
        public static void Map(this CrmClienteDto source, CRMCLIENTE dest)
        {
            dest.CODIGO = source.Codigo;
            dest.ATUALIZADOEM = source.AtualizadoEm;
            dest.ULTIMAMENSAGEMEM = source.UltimaMensagemEm;
            dest.BLOQUEIOMENSAGEMEM = source.BloqueioMensagemEm;
            dest.ULTIMOPEDIDOEM = source.UltimoPedidoEm;
            dest.QUANTIDADEPEDIDO = source.QuantidadePedido;
            dest.VALORTICKETMEDIO = source.ValorTicketMedio;
            dest.MEDIADIASENTREPEDIDO = source.MediaDiasEntrePedido;
            dest.CODIGOPRODUTODETALHEPREFERIDO = source.CodigoProdutoDetalhePreferido;
            dest.QUANTIDADETOTALPEDIDO = source.QuantidadeTotalPedido;
            dest.VALORTOTALPEDIDO = source.ValorTotalPedido;
        }
    }
}
