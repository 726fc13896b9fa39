/*
 * Converts the order entity PEDIDOS into several view models and a DTO, and writes the DTO back
 * onto the entity. Map, MapPedidoVisao and MapPedidoResumo first let MapObject copy matching
 * properties and then call MapBase, so the shared fields are overwritten with derived values. The
 * mobile, history and list mappings skip MapBase and fill only their own fields. The reverse Map
 * copies properties generically before assigning renamed columns, so those explicit assignments
 * win.
 */
using Consumer.ServiceAbstractions.Services.Pedidos.PedidoModels;
using CALVONO.Common;
using CALVONO.Common.Extensions;
using CALVONO.Consumer.Data.Business;
using CALVONO.Consumer.Data.Entities;
using System.Collections.Generic;

namespace Consumer.Services.V20.Pedidos.Mappers
{
    public static class MapperPedido
    {
        /// <summary>
        /// Fills the fields common to every PedidoBase model: state, type, origin, situation,
        /// duration, dates and people names. It must run after MapObject so that its derived values
        /// replace the generically copied ones.
        /// </summary>
        private static void MapBase(PEDIDOS source, PedidoBase basePed)
        {
            basePed.Observacao = source.NOME;

            // An order counts as active only when it has neither a deletion date nor a closing
            // date.
            basePed.Ativo = source.DATADELETE.HasValue == false && source.DATAFECHAMENTO.HasValue == false;
            basePed.TipoEnum = PedidoFuncoes.RetornarTipo(source.NUMERO);
            basePed.OrigemEnum = (PedidoOrigens)source.CODIGOPEDIDOORIGEM;

            basePed.SituacaoEnum = PedidoFuncoes.RetornarSituacao(source);
            basePed.Duracao = PedidoFuncoes.CalcularDuracao(source);
            basePed.DuracaoTexto = PedidoFuncoes.RetornarDuracaoTexto(basePed.Duracao);

            basePed.AbertoEm = source.DATAABERTURA;
            basePed.FechadoEm = source.DATAFECHAMENTO;
            basePed.ExcluidoEm = source.DATADELETE;

            basePed.EmFechamento = source.CONTASOLICITADA == Consumer.CommonObjects.OpcoesSN.Sim;

            // Starts from Siglas.NaoDefinido and replaces it only when the related user or contact
            // row is loaded.
            basePed.NomeUsuarioCriador = Siglas.NaoDefinido;
            if (source.USUARIOCRIADOR != null)
                basePed.NomeUsuarioCriador = source.USUARIOCRIADOR.CONTATOS.NOME;

            basePed.NomeColaborador = Siglas.NaoDefinido;
            if (source.CONTATOSCOLABORADOR != null)
                basePed.NomeColaborador = source.CONTATOSCOLABORADOR.NOME;

            basePed.QuantidadePessoas = source.QUANTIDADEPESSOAS;
        }

        /// <summary>
        /// Produces a PedidoDto with totals, flags and versions on top of the shared fields. A null
        /// NOTAEMITIDA counts as no note issued, and null version numbers become 0.
        /// </summary>
        public static PedidoDto Map(this PEDIDOS source)
        {
            var result = source.MapObject<PedidoDto>();
            MapBase(source, result);

            result.ValorServico = source.TOTALSERVICO;
            result.ValorDesconto = source.TOTALDESCONTO;
            result.ValorDescontoIcmsDeson = source.TOTALDESCONTOICMSDESON;
            result.ValorTotalItens = source.VALORTOTALITENS;
            result.PossuiNotaEmitida = (source.NOTAEMITIDA ?? 0) == 1;
            result.SolicitouImpressao = source.IMPRESSAOSOLICITADA == Consumer.CommonObjects.OpcoesSN.Sim;
            result.VersaoRegistro = source.VERSAOREG ?? 0;
            result.VersaoSincronizada = source.VERSAOSINC ?? 0;

            // Delivery data, delivery group and client name are set only when the related rows are
            // present and otherwise keep whatever MapObject left.
            if (source.DELIVERY != null)
                result.DeliveryDto = MapperDelivery.Map(source.DELIVERY);

            if (source.PEDIDOGRUPOENTREGA != null)
                result.CodigoGrupoEntrega = source.PEDIDOGRUPOENTREGA.CODIGOGRUPOENTREGA;

            if (source.CONTATOS != null)
                result.NomeCliente = source.CONTATOS.NOME;

            return result;
        }

        /// <summary>
        /// CopyPropertiesTo runs first, and the assignments after it override it for columns whose
        /// names differ from the DTO's. They also turn booleans back into the stored forms: 1 or 0
        /// for the note flag and "S" or "N" text for the request flags.
        /// </summary>
        public static void Map(this PedidoDto source, PEDIDOS dest)
        {
            source.CopyPropertiesTo(dest);

            dest.CODIGOPEDIDOORIGEM = (int)source.OrigemEnum;
            dest.DATAABERTURA = source.AbertoEm;
            dest.DATAFECHAMENTO = source.FechadoEm;
            dest.DATADELETE = source.ExcluidoEm;
            dest.NOME = source.Observacao;
            dest.TOTALSERVICO = source.ValorServico;
            dest.TOTALDESCONTO = source.ValorDesconto;
            dest.NOTAEMITIDA = (short)(source.PossuiNotaEmitida ? 1 : 0);
            dest.CONTASOLICITADA = source.EmFechamento ? "S" : "N";
            dest.IMPRESSAOSOLICITADA = source.SolicitouImpressao ? "S" : "N";
            dest.CODIGOCONTATOCLIENTE = source.CodigoContatoCliente;
        }

        public static PedidoVisaoModel MapPedidoVisao(this PEDIDOS source)
        {
            var result = source.MapObject<PedidoVisaoModel>();
            MapBase(source, result);

            result.OrigemIntegracao = PedidoFuncoes.VerificarIntegracao(result.OrigemEnum);
            // Editable only while the situation is Aberto.
            result.Editavel = result.SituacaoEnum == PedidoSituacoes.Aberto;
            result.QuantidadePessoas = source.QUANTIDADEPESSOAS;

            // An order without a digital-menu row gets an empty password here. The mobile mapping
            // below yields null instead.
            result.CardapioDigitalSenha = source.PEDIDOCARDAPIO != null ? source.PEDIDOCARDAPIO.SENHA : "";

            return result;
        }

        /// <summary>
        /// Skips MapBase, so only the MapObject copy plus the observation, closing-request flag,
        /// password and client name/phone are set.
        /// </summary>
        public static PedidoMobileModel MapPedidoMobile(this PEDIDOS source)
        {
            var result = source.MapObject<PedidoMobileModel>();

            result.Observacao = source.NOME;
            result.EmFechamento = source.CONTASOLICITADA == Consumer.CommonObjects.OpcoesSN.Sim;
            result.CardapioDigitalSenha = source.PEDIDOCARDAPIO?.SENHA;

            if (source.CONTATOS != null)
                result.NomeTelefoneCliente = source.CONTATOS.NomeTelefone;

            return result;
        }

        public static PedidoResumoModel MapPedidoResumo(this PEDIDOS source)
        {
            var result = source.MapObject<PedidoResumoModel>();
            MapBase(source, result);
            result.Editavel = result.SituacaoEnum == PedidoSituacoes.Aberto;

            // When the copy left ValorTotal null, the entity's ValorFinal is used and Calculado is
            // set to false. Otherwise Calculado keeps its copied value.
            if (result.ValorTotal == null)
            {
                result.Calculado = false;
                result.ValorTotal = source.ValorFinal;
            }

            return result;
        }

        public static HistoricoPedidoModel MapPedidoHistorico(this PEDIDOS source)
        {
            var result = source.MapObject<HistoricoPedidoModel>();
            result.FechadoEm = source.DATAFECHAMENTO;

            return result;
        }

        /// <summary>
        /// Builds a client history line by hand, with null item, service and discount totals read
        /// as 0. TotalPagar = items + service + delivery - discount; for example 100 + 10 + 5 - 15
        /// = 100.
        /// </summary>
        public static PedidoHistoricoClienteModel MapPedidoHistoricoCliente(this PEDIDOS source)
        {
            decimal valorItens = source.VALORTOTALITENS ?? 0;
            decimal valorServico = source.TOTALSERVICO ?? 0;
            decimal valorDesconto = source.TOTALDESCONTO ?? 0;

            // The client name and phone are each taken from the credit contact first, then the
            // order contact, then the delivery record, else "Nao informado". Tipo follows NUMERO:
            // -2 Caixa, -1 Balcao, 0 Delivery, any other value including null Mesa/Comanda. Status
            // is FF when a credit contact exists, else FP if closed, else EA.
            var result = new PedidoHistoricoClienteModel
            {
                Codigo = source.CODIGO,
                Numero = source.NUMERO ?? 0,
                NomeColaborador = source.CONTATOSCOLABORADOR?.NOME ?? "Nao informado",
                NomeCliente = source.CONTATOSFIADO?.NOME ?? source.CONTATOS?.NOME ?? source.DELIVERY?.NOME ?? "Nao informado",
                Telefone = source.CONTATOSFIADO?.FONEPRINCIPAL ??
                   source.CONTATOS?.FONEPRINCIPAL ??
                   source.DELIVERY?.FONEPRINCIPAL ??
                   "Nao informado",
                ValorTotalItens = valorItens,
                TotalServico = valorServico,
                ValorEntrega = source.VALORENTREGA,
                TotalDesconto = valorDesconto,
                TotalPagar = valorItens + valorServico + source.VALORENTREGA - valorDesconto,
                DataAbertura = source.DATAABERTURA,
                DataFechamento = source.DATAFECHAMENTO,
                Nota = source.PEDIDOCARDAPIO?.NOTA,
                Tipo = (source.NUMERO == -2) ? "Caixa" : (source.NUMERO == -1) ? "Balcao" : (source.NUMERO == 0) ? "Delivery" : "Mesa/Comanda",
                Status = (source.CODIGOCONTATOFIADO != null) ? ("FF") : ((source.DATAFECHAMENTO != null) ? ("FP") : ("EA"))
            };

            return result;
        }

        /// <summary>
        /// Keeps only the order code and its number, with a null number becoming 0.
        /// </summary>
        public static ComandaInfo MapToComandaInfo(this PEDIDOS source)
        {
            var result = new ComandaInfo
            {
                CodigoPedido = source.CODIGO,
                NumeroComanda = source.NUMERO ?? 0,
            };

            return result;
        }

        /// <summary>
        /// Builds a light list entry in which a null VALORTOTAL becomes 0 and the type comes from
        /// NUMERO.
        /// </summary>
        public static PedidoListDto MapToPedidoListDto(this PEDIDOS source)
        {
            var result = new PedidoListDto
            {
                Codigo = source.CODIGO,
                Numero = null,
                Tipo = PedidoFuncoes.RetornarTipo(source.NUMERO),
                ContaSolicitada = source.CONTASOLICITADA == Consumer.CommonObjects.OpcoesSN.Sim,
                DataAbertura = source.DATAABERTURA,
                DataFechamento = source.DATAFECHAMENTO,
                Total = source.VALORTOTAL.GetValueOrDefault(),
                Observacao = source.NOME,
                NumeroMesa = source.NUMEROMESA,
            };

            if (source.CONTATOS != null)
                result.NomeCliente = source.CONTATOS.NOME;

            // Numero starts null and gets the order number only for comanda-type orders.
            if (result.Tipo == PedidosTipo.Comanda)
                result.Numero = source.NUMERO;

            return result;
        }
    }
}
