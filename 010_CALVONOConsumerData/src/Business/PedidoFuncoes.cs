/*
 * Stateless static helpers that classify an order by type, origin and status, measure how long it
 * has been open, and render durations as short text. CalcularDuracao yields the TimeSpan that the
 * two text methods take, and RetornarOrigem yields the enum that VerificarIntegracao checks.
 */
using CALVONO.Common;
using CALVONO.Consumer.Data.Entities;
using System;

namespace CALVONO.Consumer.Data.Business
{
    public class PedidoFuncoes
    {
        /// <summary>
        /// Maps the number to an order type. -2 is the till, -1 is counter, 0 (or null) is
        /// delivery, and any other number is a table or tab.
        /// </summary>
        public static PedidosTipo RetornarTipo(int? numero)
        {
            switch (numero)
            {
                case -2:
                    return PedidosTipo.Caixa;
                case -1:
                    return PedidosTipo.Balcao;
                case null:
                case 0:
                    return PedidosTipo.Delivery;
                default:
                    return PedidosTipo.Mesa;
            }
        }
        public static PedidoOrigens RetornarOrigem(int codPedidoOrigem)
        {
            switch (codPedidoOrigem)
            {
                // Enum casts do not check range, so a code with no named member comes back as that
                // bare number, and VerificarIntegracao then gives false for it.
                default:
                    return (PedidoOrigens)codPedidoOrigem;
            }
        }
        public static PedidoSituacoes RetornarSituacao(PEDIDOS ped)
        {
            // The checks run in priority order. A deleted order is Excluido even when it is
            // closed. A closed order with CODIGOCONTATOFIADO set is Fiado, not Fechado. Aberto
            // needs all three fields to be null.
            PedidoSituacoes retorno = PedidoSituacoes.Aberto;
            if (ped.DATADELETE != null)
            {
                retorno = PedidoSituacoes.Excluido;
            }
            else if (ped.CODIGOCONTATOFIADO != null)
            {
                retorno = PedidoSituacoes.Fiado;
            }
            else if (ped.DATAFECHAMENTO != null)
            {
                retorno = PedidoSituacoes.Fechado;
            }
            return retorno;
        }
        public static TimeSpan CalcularDuracao(PEDIDOS ped)
        {
            // With no DATAFECHAMENTO the end point is the current local time, so an open order's
            // duration grows between calls.
            return (ped.DATAFECHAMENTO ?? DateTime.Now) - ped.DATAABERTURA;
        }
        public static string RetornarDuracaoTexto(TimeSpan duracao)
        {
            string retorno;
            // Each branch shows only the two largest units, taken from TimeSpan components: 45 s
            // gives "45s", 90 s gives "1m 30s", 3 h 5 min gives "3h 5m", and 26 h 30 min gives "1d
            // 2h", dropping the minutes.
            if (duracao < TimeSpan.FromMinutes(1))
            {
                retorno = duracao.ToString("s's'");
            }
            else if (duracao < TimeSpan.FromHours(1))
            {
                retorno = duracao.ToString(@"m'm 's's'");
            }
            else if (duracao < TimeSpan.FromDays(1))
            {
                retorno = duracao.ToString(@"h'h 'm'm'");
            }
            else
            {
                retorno = duracao.ToString(@"d'd 'h'h'");
            }
            return retorno;
        }
        public static string RetornarDuracaoTextoCupom(TimeSpan duracao)
        {
            // Colons become 'h' after formatting: 2 h 5 min goes from "02:05" to "02h05m", and 1
            // day 2 h 5 min goes from "1.02:05" to "1.02h05m".
            string formato = duracao.Days >= 1 ? @"d'.'hh':'mm" : @"hh':'mm";
            return duracao.ToString(formato).Replace(":", "h") + "m";
        }
        /// <summary>
        /// Verifica se o pedido está aberto/não excluído.
        /// </summary>
        public static bool VerificarAbertura(DateTime? dataFechamento, DateTime? dataExclusao)
        {
            bool retorno = true;
            if ((dataFechamento != null) || (dataExclusao != null))
            {
                retorno = false;
            }
            return retorno;
        }
        public static bool VerificarIntegracao(PedidoOrigens origem)
        {
            bool retorno = false;
            // Only these three origins count as integrations; any other value, named or not,
            // returns false.
            switch (origem)
            {
                case PedidoOrigens.iFood:
                case PedidoOrigens.Rappi:
                case PedidoOrigens.ClickRetire:
                    retorno = true;
                    break;
            }
            return retorno;
        }
    }
}
