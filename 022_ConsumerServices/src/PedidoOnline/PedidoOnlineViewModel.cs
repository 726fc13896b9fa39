/*
 * Turns an online order's stored JSON and its origin into display values for an attendance queue:
 * short id, scheduled time, creation time, alert time and a markup description. Each derived
 * property parses Json again on every read, and the branch it takes depends on OrigemPedido, so
 * Json and OrigemPedido must be set before those properties are read. DescricaoFull calls
 * MontarDescricaoFull, which uses ShortId, DataAgendamento and AlertarAgendamento. When building
 * the text fails, it returns a simpler string and logs the failure once per origin and order code,
 * using a static dictionary shared by all instances. The other classes carry data for attending
 * orders, for logging, for provider identity and for orders grouped by area.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Consumer.Logs.Observability;
using Consumer.Services.Estoque;
using CALVONO.Common.Extensions;
using DeliveryIntegration.Domain.Models;
using DeliveryIntegration.Infra.CrossCutting.ExtensionMethods;
using MeldaNia.Dto;
using Newtonsoft.Json;

namespace Consumer.Services.PedidoOnline
{
    public class PedidoOnlineViewModel
    {
        /// <summary>
        /// Static, so one value serves every instance. It is the number of minutes subtracted from
        /// DataAgendamento to get the alert time for orders that are not from DeliveryHub. At its
        /// default of zero, the alert time equals the scheduled time.
        /// </summary>
        public static int TempoAntecedenciaParametro { get; set; }
        public string CodigoPedido { get; set; }

        public string ShortId
        {
            get
            {
                // Orders from any other origin get null here, which makes MontarDescricaoFull show
                // CodigoPedido instead.
                if (OrigemPedido == OrigemPedidoOnline.MeldaNia)
                {
                    // DesserializarPedidoMeldaNia parses Json again on every read, with no
                    // caching.
                    var pedido = PedidoOnlineDataService.DesserializarPedidoMeldaNia(Json, out _, out _);

                    return pedido?.ShortId?.ToUpper();
                }

                return null;
            }
        }

        public OrigemPedidoOnline OrigemPedido { get; set; }
        public string ProviderName { get; set; }
        public string Json { get; set; }
        public DateTime DataHoraPedido { get; set; }
        public string Status { get; set; } = "Novo";
        public string CancelamentoStatus { get; set; }
        public int? CodigoContato { get; set; }
        /// <summary>
        /// Any exception while parsing or reading the JSON is swallowed and yields null, the same
        /// result as empty Json or an origin with no branch.
        /// </summary>
        public DateTime? DataAgendamento
        {
            get
            {
                try
                {
                    if (!string.IsNullOrEmpty(Json))
                    {
                        if (OrigemPedido == OrigemPedidoOnline.MeldaNia)
                        {
                            var pedidoMeldania = JsonConvert.DeserializeObject<MdPedidoDto>(Json);

                            DateTime? dataHoraAgendado = pedidoMeldania.DataHoraAgendado;
                            if (dataHoraAgendado.HasValue)
                                dataHoraAgendado = new DateTime?(dataHoraAgendado.ToDateTime().FromBrasiliaTimeToLocal());
                            return dataHoraAgendado;
                        }

                        if (OrigemPedido == OrigemPedidoOnline.DeliveryHub)
                        {
                            var pedidoDeliveryHub = JsonConvert.DeserializeObject<PedidoModel>(Json);

                            // The schedule start is forced to UTC kind, whatever kind it was
                            // parsed with, and then converted to local time.
                            return pedidoDeliveryHub.Schedule is not null ?
                                DateTime.SpecifyKind(pedidoDeliveryHub.Schedule.DeliveryDateTimeStart, DateTimeKind.Utc).ToLocalTime() : null;
                        }
                    }
                }
                catch (Exception) { }
                return null;
            }
        }

        public DateTime? CreatedAt
        {
            get
            {
                try
                {
                    if (!string.IsNullOrEmpty(Json))
                    {
                        if (OrigemPedido == OrigemPedidoOnline.MeldaNia)
                        {
                            var pedidoMeldania = JsonConvert.DeserializeObject<MdPedidoDto>(Json);

                            // DataEfetuado is used when present and DataInsert otherwise, and
                            // either one is converted from Brasília time.
                            return pedidoMeldania.DataEfetuado.GetValueOrDefault(pedidoMeldania.DataInsert).FromBrasiliaTimeToLocal();
                        }

                        if (OrigemPedido == OrigemPedidoOnline.DeliveryHub)
                        {
                            var pedidoDeliveryHub = JsonConvert.DeserializeObject<PedidoModel>(Json);

                            // For Origin equal to 11, CreatedAt is returned as parsed. For any
                            // other origin it is marked as UTC and converted to local time.
                            return pedidoDeliveryHub.Origin == 11 ? pedidoDeliveryHub.CreatedAt : DateTime.SpecifyKind(pedidoDeliveryHub.CreatedAt, DateTimeKind.Utc).ToLocalTime();
                        }
                    }
                }
                catch (Exception) { }
                return null;
            }
        }

        public bool AlertarAgendamento
        {
            get
            {
                if (DataAlertaPedidoAgendado.HasValue)
                {
                    // Compares against local time, which matches the local-time conversions in
                    // DataAgendamento and DataAlertaPedidoAgendado.
                    return DateTime.Now >= DataAlertaPedidoAgendado.Value;
                }
                return false;
            }
        }

        /// <summary>
        /// Null whenever there is no schedule. For example, a non-DeliveryHub order scheduled for
        /// 19:00 with TempoAntecedenciaParametro set to 30 alerts from 18:30.
        /// </summary>
        public DateTime? DataAlertaPedidoAgendado
        {
            get
            {
                if (DataAgendamento.HasValue)
                {
                    // DeliveryHub orders use their own preparation start time, read as UTC and
                    // converted to local, in place of the lead-time rule. If that field is absent,
                    // the result is null even though the order is scheduled.
                    if (OrigemPedido == OrigemPedidoOnline.DeliveryHub && !string.IsNullOrEmpty(Json))
                    {
                        var dh = JsonConvert.DeserializeObject<PedidoModel>(Json);

                        return dh.PreparationStartDateTime is not null ? DateTime.SpecifyKind(dh.PreparationStartDateTime.Value, DateTimeKind.Utc).ToLocalTime() : null;
                    }
                    else
                    {
                        return DataAgendamento.Value.AddMinutes(-TempoAntecedenciaParametro);
                    }
                }

                return null;
            }
        }
        public string DescricaoFull
        {
            get
            {
                try
                {
                    return MontarDescricaoFull();
                }
                catch (Exception ex)
                {
                    RegistrarFalhaDescricao(ex);

                    // The fallback keeps the provider, status and order code, so the queue entry
                    // stays identifiable when the full text cannot be built.
                    return $"<b>{ProviderName}</b> {Status}\r\n<color='Gray'><size=7>{CodigoPedido}</size></color>";
                }
            }
        }

        private string MontarDescricaoFull()
        {
            string tempoEspera = "";
            string corEspera = "";

            string descricaoFull = "";

            string shortId = ShortId;

            // The MeldaNia short id is shown when there is one, and the order code otherwise.
            string idErp = string.IsNullOrEmpty(shortId) ? CodigoPedido : shortId;

            // Status "Disputa" is shown as "Negociação". A null Status stays null and prints as
            // empty.
            var status = Status?.Replace("Disputa", "Negociação");

            // The elapsed-time layout is used for unscheduled orders and for scheduled ones whose
            // alert moment has passed. A scheduled order that is not yet due shows only its
            // scheduled time.
            if (!DataAgendamento.HasValue || AlertarAgendamento)
            {
                // The wait is measured from DataHoraPedido, not from CreatedAt.
                TimeSpan tempoEsperaPedido = DateTime.Now.Subtract(DataHoraPedido);

                // The thresholds work out as follows: 45 seconds gives "Ha 1 min." in @Success, 5
                // minutes gives "Há 5 min." in @Warning, 20 minutes gives @Critical, and 1 h 15
                // min gives "Há 1 h. e 15 min.".
                if (tempoEsperaPedido.TotalSeconds < 30)
                {
                    tempoEspera = "Agora";
                    corEspera = "@Success";
                }
                else if (tempoEsperaPedido.TotalSeconds < 59)
                {
                    tempoEspera = "Ha 1 min.";
                    corEspera = "@Success";
                }
                else if (tempoEsperaPedido.TotalMinutes < 7)
                {
                    tempoEspera = "Há " + tempoEsperaPedido.Minutes + " min.";
                    corEspera = "@Warning";
                }
                else if (tempoEsperaPedido.TotalHours < 1)
                {
                    tempoEspera = "Há " + tempoEsperaPedido.Minutes + " min.";
                    corEspera = "@Critical";
                }
                else
                {
                    tempoEspera = "Há " + tempoEsperaPedido.Hours + " h. e " + tempoEsperaPedido.Minutes + " min.";

                    corEspera = "@Critical";
                }

                // The tags are markup for the display control: the bold provider name, the colored
                // wait time and, after the line break, the grey small id.
                descricaoFull = $"<b>{ProviderName}</b> {status} <color={corEspera}>({tempoEspera})</color>\r\n<color='Gray'><size=7>{idErp}</size></color>";

                // This only happens when a scheduled order has reached its alert time, so its
                // scheduled time is appended below the wait.
                if (DataAgendamento.HasValue)
                {
                    descricaoFull += $"</br><image=time2_16x16.png> Agendado: <b>{DataAgendamento.Value.ToString("g")}</b>";
                }
            }
            else
            {
                corEspera = "@Question";
                descricaoFull = $"<b>{ProviderName}</b> {status} | Agendado para:<color={corEspera}><b>{DataAgendamento.Value.ToString("g")}</b></color>\r\n<color='Gray'><size=7>{idErp}</size></color>";
            }

            return descricaoFull;
        }

        private void RegistrarFalhaDescricao(Exception ex)
        {
            // The key joins origin and order code so the same code coming from two origins is
            // tracked separately. An example key is "MeldaNia|123".
            var chaveFalha = OrigemPedido + "|" + CodigoPedido;

            // Registra a falha apenas uma vez por origem e pedido
            if (!_falhasDescricaoRegistradas.TryAdd(chaveFalha, 0))
                return;

            // The log records the length of the JSON rather than its content.
            CustomObservability.LogException(ex,
                "Falha ao montar a descrição do pedido na Fila de Atendimento (Origem={origem}, Provider={provider}, CodigoPedido={codigo}, Status={status}, TamanhoJson={tamanhoJson})",
                OrigemPedido, ProviderName, CodigoPedido, Status, Json?.Length);
        }

        /// <summary>
        /// Static and shared by every instance for the life of the process. Entries are only ever
        /// added, so each origin and code pair is logged once.
        /// </summary>
        private static readonly ConcurrentDictionary<string, byte> _falhasDescricaoRegistradas = new ConcurrentDictionary<string, byte>();

        public short ProviderId { get; set; }

        public string JsonOriginal { get; set; }

        public bool AutoAtender { get; set; }
    }

    /// <summary>
    /// Carries the outcome of attending one order. The item lists stay null until code fills them.
    /// CodigoPedidoIntegrado and PedidoCancelado can be set only from inside this assembly.
    /// </summary>
    public class PedidoOnlineAtenderViewModel
    {
        public PedidoOnlineViewModel PedidoOnline { get; set; } = null;
        public List<MdPedidoItemDto> ItensInvalidosMeldaNia { get; set; } = null;
        public List<ItemSemEstoque> ItensSemEstoque { get; set; } = null;
        public List<Item> ItensInvalidosDeliveryHub { get; set; } = null;
        public bool AbrirPedido { get; set; } = false;
        public int CodigoPedidoIntegrado { get; internal set; } = 0;
        public bool PedidoCancelado { get; internal set; } = false;
        public bool Entregar { get; set; }
        public bool IntegrarComoMesa { get; set; }
        public bool PedidoJaAceitoExternamente { get; set; } = false;
    }

    /// <summary>
    /// The shape of an order log record. Itens starts as an empty list, so callers can add items
    /// without a null check.
    /// </summary>
    class vmLogPedido
    {
        public string Origem { get; set; }
        public int CodigoPedido { get; set; }
        public string Status { get; set; }
        public string Maquina { get; set; }
        public string Versao { get; set; }

        public int QuantidadeItens { get; set; }
        public List<vmLogItem> Itens { get; set; } = new List<vmLogItem>();
    }

    class vmLogItem
    {
        public string Nome { get; set; }
        public int CodigoDetalhe { get; set; }
        public decimal? Quantidade { get; set; }
        public int QuantidadeComplementos { get; set; }
    }

    /// <summary>
    /// Identifies an order at its provider: merchant, original id, display id, CNPJ, and whether
    /// the order is cancelled or allows delivery.
    /// </summary>
    public class vmPedidoProvider
    {
        public string Provider { get; set; }
        public string CNPJ { get; set; }
        public string MerchantId { get; set; }
        public string OriginalId { get; set; }
        public string DisplayId { get; set; }
        public bool Cancelado { get; set; }
        public bool PermiteEntrega { get; set; }
    }

    /// <summary>
    /// Pairs an area with the orders listed under it.
    /// </summary>
    public class RetornoPedidosOnline
    {
        public AreaPedidoOnline Area { get; set; }
        public List<PedidoOnlineViewModel> Pedidos { get; set; }
    }
}
