/*
 * Computes the figures of a delivery dashboard for a date range: order cards with per-channel
 * shares, the split by payment method, activity by weekday and by two-hour slot, preparation and
 * delivery times, and rankings of products and customers. Each query is a Firebird SQL string over
 * PEDIDOS joined to DELIVERY. Every query takes the same optional filters for order source and
 * delivery type, runs through the inherited Db context, and its rows are then aggregated in memory
 * with LINQ. The temporal and delivery-time methods pass one loaded list to private Processar
 * helpers, and each helper fills its own part of a single result panel. The product and customer
 * rankings keep their loaded rows in instance fields, so one service instance reuses those rows
 * across calls until a reload is forced.
 */
namespace Consumer.Services.Financeiro
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity;
    using System.Globalization;
    using System.Linq;
    using FirebirdSql.Data.FirebirdClient;

    using Consumer.ServiceAbstractions.Services.Financas.MeuDelivery;

    using CALVONO.Common;

    /// <summary>
    /// Every query goes through Db.Database.SqlQuery, which maps result columns onto the properties
    /// of the named row type by name.
    /// </summary>
    public class MeuDeliveryService : ServiceContext
    {
        /// <summary>
        /// Product rows cached by GetRankingProdutos; null until the first load, and replaced only
        /// when that method finds it null or is called with forcarAtualizacao.
        /// </summary>
        private List<ProdutoVenda> produtos;
        /// <summary>
        /// Customer rows cached by GetRankingClientes, under the same reload rule as produtos.
        /// </summary>
        private List<ClienteInfo> clientes;

        public MeuDeliveryService()
        {

        }

        /// <summary>
        /// Loads one row per delivery order opened in the range, cancelled ones included. Counts,
        /// billed value, discounts and average ticket come from the non-cancelled rows, while the
        /// cancelled count comes from the rest.
        /// </summary>
        public CardsPainel GetCards(DateTime dataInicial, DateTime dataFinal, short? provider, EntregaTipos? tipoentrega)
        {
            CardsPainel resultado = new CardsPainel();
            // PROVIDER labels each order with the hub provider name, and falls back to a fixed
            // label from CODIGOPEDIDOORIGEM when there is none. Origins 5 and 6 that have a
            // PEDIDOUTM row get their own label, so MeldaNia orders split into two channels.
            string query = @"
                select 
                    P.CODIGO, P.VALORTOTAL,
                    case
                        when P.CODIGOPEDIDOORIGEM in (5,6) and PUT.SOURCE is not null then 'MeldaNia Marketplace'
                        else 
                            trim(coalesce(DHP.NAME, case when P.CODIGOPEDIDOORIGEM in (5,6) then 'MeldaNia' else 'Venda Direta' end))
                    end as PROVIDER,
                    P.TOTALDESCONTO,
                    case 
                        when P.DATADELETE is not null then 1 else 0 
                    end as CANCELADO
                from PEDIDOS P
                inner join DELIVERY D on P.CODIGO = D.CODIGOPEDIDO
                left join ORDERINTEGRATIONLOCALLINK OILL on OILL.LOCALORDERID = P.CODIGO
                left join ORDERINTEGRATION OI on OI.ID = OILL.ORDERINTEGRATIONID
                left join DELIVERYHUBPROVIDER DHP on DHP.ID = OI.PROVIDERORIGIN
                left join PEDIDOUTM PUT on PUT.CODIGOPEDIDO = P.CODIGO
                where 
                    P.DATAABERTURA between @dataInicial and @dataFinal";

            // Both bounds go into BETWEEN, so orders opened exactly at dataInicial or dataFinal
            // are included; a dataFinal at midnight leaves out the rest of that day.
            var parameters = new List<FbParameter>
            {
                new FbParameter("@dataInicial", dataInicial),
                new FbParameter("@dataFinal", dataFinal)
            };

            // Provider 0 keeps orders with origin 1 and provider 6 keeps origins 5 and 6, neither
            // needing a parameter. Any other value is matched against the integration record's
            // PROVIDERORIGIN, so that branch drops orders with no integration link, because the
            // left-joined OI columns are null for them.
            if (provider != null)
            {
                switch (provider)
                {
                    case 0: // Venda Direta
                        query += " AND P.CODIGOPEDIDOORIGEM = 1";
                        break;
                    case 6: // MeldaNia todos os tipos
                        query += " AND P.CODIGOPEDIDOORIGEM IN (5,6)";
                        break;
                    default: // Outros delivery
                        query += " AND OI.PROVIDERORIGIN = @provider";
                        parameters.Add(new FbParameter("@provider", provider));
                        break;
                }
            }

            // The enum is cast to short before binding, so its numeric value is what gets compared
            // with CODIGOTIPOENTREGA.
            if (tipoentrega.HasValue)
            {
                query += " AND D.CODIGOTIPOENTREGA = @tipoEntrega";
                parameters.Add(new FbParameter("@tipoEntrega", (short)tipoentrega));
            }

            // CANCELADO is the 1/0 flag built in the SQL from DATADELETE, and it is read below
            // through Cancelado.
            List<PedidoDelivery> pedidos = this.Db.Database.SqlQuery<PedidoDelivery>(query, parameters.ToArray()).ToList();

            // With no rows the panel is returned as created, and nothing in it is set here.
            if (!pedidos.Any())
            {
                return resultado;
            }

            // Cancelled orders stay in pedidos only for the cancelled count; every other figure
            // below uses this filtered list.
            List<PedidoDelivery> pedidosValidos = pedidos.Where(p => !p.Cancelado).ToList();

            // Null totals count as zero, so an order without VALORTOTAL still adds to the order
            // count but not to the billed value.
            decimal valorTotalFaturado = pedidosValidos.Sum(p => p.ValorTotal.GetValueOrDefault());
            int totalPedidos = pedidosValidos.Count;

            resultado.QtdePedidosDelivery = totalPedidos;
            resultado.ValorTotalFaturado = valorTotalFaturado;
            resultado.QtdePedidosCancelados = pedidos.Count(p => p.Cancelado);
            // Discounts are summed over the same non-cancelled orders, with null treated as zero.
            resultado.TotalDescontos = pedidos.Where(p => !p.Cancelado).Sum(p => p.TotalDesconto.GetValueOrDefault());

            // Groups valid orders by channel label. For example, with 1000 billed over 40 orders,
            // a channel with 10 orders worth 250 gets PercentualValor 25 and PercentualQuantidade
            // 25. The zero guards avoid a division by zero when every valid order has a zero or
            // null total.
            var porCanal = pedidosValidos
                .GroupBy(p => p.Provider)
                .Select(g => new
                {
                    Canal = g.Key,
                    Info = new CanalInfo
                    {
                        QuantidadePedidos = g.Count(),
                        ValorTotal = g.Sum(p => p.ValorTotal),
                        PercentualValor = valorTotalFaturado > 0
                            ? (g.Sum(p => p.ValorTotal.GetValueOrDefault()) / valorTotalFaturado) * 100
                            : 0,
                        PercentualQuantidade = totalPedidos > 0
                            ? ((decimal)g.Count() / totalPedidos) * 100
                            : 0
                    }
                })
                .OrderByDescending(x => x.Info.ValorTotal);

            // Keys are the grouped labels, so they are unique, and the SQL always yields a
            // non-null label because both CASE branches end in a fixed text.
            resultado.PedidosPorCanal = porCanal.ToDictionary(x => x.Canal, x => x.Info);
            // Example: 1000 billed over 40 valid orders gives a ticket of 25; when every order is
            // cancelled it stays 0.
            resultado.TicketMedio = totalPedidos > 0 ? valorTotalFaturado / totalPedidos : 0;

            return resultado;
        }

        /// <summary>
        /// Totals payments per payment method for the delivery orders in the range and gives each
        /// method its share of the grand total. Amounts come from PAGAMENTOS rows, so an order paid
        /// with two methods adds to both. Deleted orders and deleted payments are left out in the
        /// SQL.
        /// </summary>
        public FormaPagamentoPainel GetFormaPagamento(
            DateTime dataInicial, 
            DateTime dataFinal, 
            short? provider, 
            EntregaTipos? tipoentrega
        )
        {
            // Scale that turns a fraction into a percentage.
            int porcentagemBase = 100; 
            string query = @"SELECT SUM(PG.VALOR) AS VALORTOTAL, 
                                  FP.DESCRICAO AS FORMAPAGAMENTO
                             FROM PEDIDOS P
                             JOIN DELIVERY D ON P.CODIGO = D.CODIGOPEDIDO
                             LEFT JOIN ORDERINTEGRATIONLOCALLINK OILL ON OILL.LOCALORDERID = P.CODIGO
                             LEFT JOIN ORDERINTEGRATION OI ON OI.ID = OILL.ORDERINTEGRATIONID
                             JOIN PAGAMENTOS PG ON PG.CODIGOPEDIDO = P.CODIGO
                             JOIN FORMASPAGAMENTO FP ON FP.CODIGO = PG.CODIGOFORMAPAGAMENTO
                            WHERE P.DATAABERTURA BETWEEN @dataInicial AND @dataFinal
                              AND P.DATADELETE IS NULL
                              AND PG.DATADELETE IS NULL";

            var parameters = new List<FbParameter>
            {
                new FbParameter("@dataInicial", dataInicial),
                new FbParameter("@dataFinal", dataFinal)
            };

            // Same source filter as in GetCards; the @provider parameter is added only in the
            // default branch, because only that branch refers to it.
            if (provider != null)
            {
                switch (provider)
                {
                    case 0: // Venda Direta
                        query += " AND P.CODIGOPEDIDOORIGEM = 1";
                        break;
                    case 6: // MeldaNia todos os tipos
                        query += " AND P.CODIGOPEDIDOORIGEM IN (5,6)";
                        break;
                    default: // Outros delivery
                        query += " AND OI.PROVIDERORIGIN = @provider";
                        parameters.Add(new FbParameter("@provider", provider));
                        break;
                }
            }

            if (tipoentrega.HasValue)
            {
                query += " AND D.CODIGOTIPOENTREGA = @tipoEntrega";
                parameters.Add(new FbParameter("@tipoEntrega", (short)tipoentrega));
            }

            // GROUP BY and ORDER BY are appended last so that every optional filter lands in the
            // WHERE clause first.
            query += " GROUP BY FP.DESCRICAO ";
            query += " ORDER BY VALORTOTAL DESC";

            // One row per payment description, already sorted from the largest total down.
            List<FormaPagamentoResult> formasPagamento = this.Db.Database.SqlQuery<FormaPagamentoResult>(query, parameters.ToArray()).ToList();

            // Sum over nullable decimals skips nulls and gives 0 for no rows, so an empty result
            // yields a panel with a total of 0 and no details.
            decimal? valorTotalGeral = formasPagamento.Sum(r => r.ValorTotal);

            FormaPagamentoPainel resultado = new FormaPagamentoPainel
            {
                ValorTotalGeral = valorTotalGeral
            };

            foreach (var forma in formasPagamento)
            {
                // Example: totals of 300 and 100 make a grand total of 400, so the first method
                // gets 300 / 400 * 100 = 75 and the second 25. A grand total of 0 sets every share
                // to 0.
                decimal? percentualValor = valorTotalGeral > 0 ? (forma.ValorTotal.GetValueOrDefault() / valorTotalGeral) * porcentagemBase : 0;

                // Add throws on a repeated key; descriptions are unique here because the SQL
                // groups by them.
                resultado.DetalhesPorFormaPagamento.Add(forma.FormaPagamento, new FormaPagamentoInfo
                {
                    ValorTotal = forma.ValorTotal,
                    PercentualValor = percentualValor
                });
            }

            return resultado;
        }

        /// <summary>
        /// Loads the non-deleted delivery orders of the range and fills the weekday figures before
        /// the time-slot figures. The order matters because ProcessarHorarios reads
        /// TotalDiasComVendas, which ProcessarDiaSemana sets.
        /// </summary>
        public AnaliseTemporalPainel GetAnaliseTemporal(DateTime dataInicial, DateTime dataFinal, short? provider, EntregaTipos? tipoentrega)
        {
            AnaliseTemporalPainel resultado = new AnaliseTemporalPainel();
            List<PedidoHorario> pedidos = ObterPedidosCompletos(dataInicial, dataFinal, provider, tipoentrega);

            // Returning early leaves every figure at its default, so neither helper runs on an
            // empty list.
            if (!pedidos.Any())
            {
                return resultado;
            }

            ProcessarDiaSemana(pedidos, resultado);
            ProcessarHorarios(pedidos, resultado);

            return resultado;
        }

        /// <summary>
        /// Returns one row per order, with a weekday label and a two-hour slot worked out in SQL,
        /// after the same source and delivery-type filters used by the other queries.
        /// </summary>
        private List<PedidoHorario> ObterPedidosCompletos(DateTime dataInicial, DateTime dataFinal, short? provider, EntregaTipos? tipoentrega)
        {
            // Firebird's WEEKDAY extract counts Sunday as 0, and the CASE turns each number into a
            // Portuguese label that matches the keys of the order table in ProcessarDiaSemana.
            // HORAFIM is always HORAINICIO plus 2.
            string query = @"SELECT P.CODIGO,
                                  P.VALORTOTAL,
                                  P.DATAABERTURA AS DATA,
                                  CASE EXTRACT(WEEKDAY FROM P.DATAABERTURA)
                                    WHEN 0 THEN 'Domingo'
                                    WHEN 1 THEN 'Segunda'
                                    WHEN 2 THEN 'Terça'
                                    WHEN 3 THEN 'Quarta'
                                    WHEN 4 THEN 'Quinta'
                                    WHEN 5 THEN 'Sexta'
                                    WHEN 6 THEN 'Sábado'
                                  END AS NOMEDIA,
                                  FLOOR(EXTRACT(HOUR FROM P.DATAABERTURA)/2*2) AS HORAINICIO,
                                  FLOOR(EXTRACT(HOUR FROM P.DATAABERTURA)/2*2)+2 AS HORAFIM                      
                             FROM PEDIDOS P
                             JOIN DELIVERY D ON P.CODIGO = D.CODIGOPEDIDO
                             LEFT JOIN ORDERINTEGRATIONLOCALLINK OILL ON OILL.LOCALORDERID = P.CODIGO
                             LEFT JOIN ORDERINTEGRATION OI ON OI.ID = OILL.ORDERINTEGRATIONID
                            WHERE P.DATAABERTURA BETWEEN @dataInicial AND @dataFinal
                              AND P.DATADELETE IS NULL";

            var parameters = new List<FbParameter>
            {
                new FbParameter("@dataInicial", dataInicial),
                new FbParameter("@dataFinal", dataFinal)
            };

            if (provider != null)
            {
                switch (provider)
                {
                    case 0: // Venda Direta
                        query += " AND P.CODIGOPEDIDOORIGEM = 1";
                        break;
                    case 6: // MeldaNia todos os tipos
                        query += " AND P.CODIGOPEDIDOORIGEM IN (5,6)";
                        break;
                    default: // Outros delivery
                        query += " AND OI.PROVIDERORIGIN = @provider";
                        parameters.Add(new FbParameter("@provider", provider));
                        break;
                }
            }

            if (tipoentrega.HasValue)
            {
                query += " AND D.CODIGOTIPOENTREGA = @tipoEntrega";
                parameters.Add(new FbParameter("@tipoEntrega", (short)tipoentrega));
            }

            var pedidos = this.Db.Database.SqlQuery<PedidoHorario>(query, parameters.ToArray()).ToList();

            // Normalises each row before grouping. A missing label falls back to a weekday name
            // taken from the date, HoraInicio is clamped to 0 through 22, and HoraFim is clamped
            // to 2 through 24.
            foreach (var pedido in pedidos)
            {
                // The pt-BR full weekday name is lowercase and longer than the SQL labels, so a
                // name from this fallback finds no entry in the weekday order table and sorts last
                // there.
                pedido.NomeDia = pedido.NomeDia ?? pedido.Data.ToString("dddd", new CultureInfo("pt-BR"));
                pedido.HoraInicio = pedido.HoraInicio < 0 ? 0 : pedido.HoraInicio > 22 ? 22 : pedido.HoraInicio;
                pedido.HoraFim = pedido.HoraFim < 2 ? 2 : pedido.HoraFim > 24 ? 24 : pedido.HoraFim;
            }
            return pedidos;
        }

        /// <summary>
        /// Sets the overall totals, builds one entry per weekday label in Monday-to-Sunday order,
        /// and picks the day with the most orders. TotalDiasComVendas counts distinct calendar
        /// dates, so two orders on the same date count once.
        /// </summary>
        internal static void ProcessarDiaSemana(List<PedidoHorario> pedidos, AnaliseTemporalPainel resultado)
        {
            resultado.TotalGeralPedidos = pedidos.Count;
            resultado.TotalGeralValor = pedidos.Sum(p => p.ValorTotal);
            resultado.TotalDiasComVendas = pedidos.Select(p => p.Data.Date).Distinct().Count();

            // Fixed sort positions for the labels the SQL produces; a label not found here gets
            // int.MaxValue and sorts after Sunday.
            Dictionary<string, int> ordemDias = new Dictionary<string, int>
            {
                { "Segunda", 1 },
                { "Terça", 2 },
                { "Quarta", 3 },
                { "Quinta", 4 },
                { "Sexta", 5 },
                { "Sábado", 6 },
                { "Domingo", 7 }
            };

            // DiasComPedido counts distinct dates per label; for example, 12 Friday orders spread
            // over 3 Fridays give TotalPedidos 12 and DiasComPedido 3. The key is trimmed only for
            // the lookup, and the stored NomeDia keeps its original text.
            List<(string NomeDia, int OrderDia, int TotalPedidos, decimal? ValorTotal, int DiasComPedido)> porDia = pedidos
                .GroupBy(p => p.NomeDia ?? string.Empty)
                .Select(g => (
                    NomeDia: g.Key,
                    OrderDia: ordemDias.TryGetValue(g.Key.Trim(), out int ordem) ? ordem : int.MaxValue,
                    TotalPedidos: g.Count(),
                    ValorTotal: g.Sum(p => p.ValorTotal),
                    DiasComPedido: g.Select(p => p.Data.Date).Distinct().Count()
                ))
                .OrderBy(d => d.OrderDia)
                .ToList();

            // Empty only when pedidos is empty, since every order falls into some group.
            if (!porDia.Any())
            {
                return;
            }

            foreach (var item in porDia)
            {
                // Indexer assignment, so a repeated key would overwrite the entry instead of
                // throwing.
                resultado.PedidosPorDia[item.NomeDia] = new DiaSemanaInfo
                {
                    OrderDia = item.OrderDia,
                    TotalPedidos = item.TotalPedidos,
                    ValorTotal = item.ValorTotal,
                    DiasComVendas = item.DiasComPedido
                };
            }

            // Melhor Dia
            var melhorDia = porDia.OrderByDescending(p => p.TotalPedidos).First();
            // melhorDia is the first entry after a stable descending sort by order count over the
            // week-ordered list, so on a tie the day earlier in the Monday-to-Sunday order is
            // kept.
            resultado.MelhorDia = new MelhorDiaInfo
            {
                Dia = melhorDia.NomeDia,
                TotalPedidos = melhorDia.TotalPedidos,
                TotalValor = melhorDia.ValorTotal,
                DiasComIncidencia = melhorDia.DiasComPedido
            };
        }

        /// <summary>
        /// Groups orders by two-hour slot, works out per-slot averages over the days that had
        /// orders in that slot, and picks the busiest slot. The incidence percentage needs
        /// TotalDiasComVendas, which ProcessarDiaSemana has already set on the same panel.
        /// </summary>
        private void ProcessarHorarios(List<PedidoHorario> pedidos, AnaliseTemporalPainel resultado)
        {
            if (pedidos == null || pedidos.Count == 0)
            {
                return;
            }

            // Keys are zero-padded; for example, start 8 and end 10 give "08-10". Because of the
            // padding, sorting the strings puts the slots in hour order.
            var porHorario = pedidos
                .Where(p => p.HoraInicio >= 0 && p.HoraFim <= 24)
                .GroupBy(p => string.Format("{0:00}-{1:00}", p.HoraInicio, p.HoraFim))
                .Select(g => (
                    FaixaHoraria: g.Key,
                    TotalPedidos: g.Count(),
                    ValorTotal: g.Sum(p => p.ValorTotal),
                    DiasComPedido: g.Select(p => p.Data.Date).Distinct().Count()
                ))
                .OrderBy(h => h.FaixaHoraria)
                .ToList();

            if (!porHorario.Any())
            {
                return;
            }

            foreach (var item in porHorario)
            {
                // Averages are per day with orders in this slot, not per day in the range. For
                // example, 30 orders worth 900 over 10 such days give MediaPedidos 3 and
                // MediaValor 90.
                resultado.PedidosPorHorario[item.FaixaHoraria] = new HorarioInfo
                {
                    TotalPedidos = item.TotalPedidos,
                    ValorTotal = item.ValorTotal,
                    DiasComVendas = item.DiasComPedido,
                    MediaPedidos = item.DiasComPedido > 0
                            ? (decimal)item.TotalPedidos / item.DiasComPedido
                            : 0,
                    MediaValor = item.DiasComPedido > 0
                            ? item.ValorTotal.GetValueOrDefault() / item.DiasComPedido
                            : 0
                };
            }

            // Melhor Horário
            var melhorHorario = porHorario.OrderByDescending(p => p.TotalPedidos).First();
            // Picks the slot with the most orders, and a tie goes to the earliest slot because the
            // sort is stable over the hour-ordered list. PercentualIncidencia compares the slot's
            // days with all days that had any sale; 10 of 20 days gives 50.
            resultado.MelhorHorario = new MelhorHorarioInfo
            {
                FaixaHoraria = melhorHorario.FaixaHoraria,
                TotalPedidos = melhorHorario.TotalPedidos,
                TotalValor = melhorHorario.ValorTotal,
                DiasComIncidencia = melhorHorario.DiasComPedido,
                PercentualIncidencia = resultado.TotalDiasComVendas > 0
                    ? ((decimal)melhorHorario.DiasComPedido / resultado.TotalDiasComVendas) * 100 : 0,
                MediaPedidosPorDia = melhorHorario.DiasComPedido > 0
                    ? (decimal)melhorHorario.TotalPedidos / melhorHorario.DiasComPedido : 0
            };
        }

        /// <summary>
        /// Loads order timestamps and fee data once and passes the same list to four helpers. Each
        /// helper fills its own part of the panel, and none depends on another's results.
        /// </summary>
        public TempoEntregaPainel GetTempoEntrega(DateTime dataInicial, DateTime dataFinal, short? provider, EntregaTipos? tipoentrega)
        {
            TempoEntregaPainel resultado = new TempoEntregaPainel();
            List<PedidoTempoEntrega> pedidos = ObterPedidosComTempos(dataInicial, dataFinal, provider, tipoentrega);

            if (pedidos == null || !pedidos.Any())
            {
                return resultado;
            }

            ProcessarTemposPreparo(pedidos, resultado);            
            ProcessarEntregadores(pedidos, resultado);
            ProcessarModalidades(pedidos, resultado);
            ProcessarRegioes(pedidos, resultado);

            return resultado;
        }

        /// <summary>
        /// Returns one row per non-deleted delivery order with its kitchen and dispatch timestamps,
        /// the collaborator name used as the courier, the delivery-fee description, and the order
        /// and fee values.
        /// </summary>
        private List<PedidoTempoEntrega> ObterPedidosComTempos(DateTime dataInicial, DateTime dataFinal, short? provider, EntregaTipos? tipoentrega)
        {
            // When the collaborator or fee row is missing, the query gives the fixed labels 'Sem
            // entregador' and 'Sem taxa', so those columns never arrive as null from SQL.
            string query = @"SELECT P.CODIGO, 
                                  COALESCE(C.NOME, 'Sem entregador') AS ENTREGADOR,
                                  P.DATAABERTURA,
                                  D.PREPAROINICIADOEM, 
                                  D.PRONTOPARARETIRADAEM, 
                                  D.SAIUENTREGAEM, 
                                  D.ENTREGUEEM,
                                  P.DATAFECHAMENTO,
                                  COALESCE(D.CODIGOTIPOENTREGA, 1) AS CODIGOTIPOENTREGA, -- 1 = DeliveryEntregarNoEndereco, mesma convenção de MapperDelivery
                                  D.CODIGOTAXAENTREGA,
                                  COALESCE(T.DESCRICAO, 'Sem taxa') AS DESCRICAOTAXAENTREGA,
                                  P.VALORENTREGA,
                                  P.VALORTOTAL
                             FROM PEDIDOS P
                             JOIN DELIVERY D ON P.CODIGO = D.CODIGOPEDIDO
                             LEFT JOIN ORDERINTEGRATIONLOCALLINK OILL ON OILL.LOCALORDERID = P.CODIGO
                             LEFT JOIN ORDERINTEGRATION OI ON OI.ID = OILL.ORDERINTEGRATIONID
                             LEFT JOIN CONTATOS C ON C.CODIGO = P.CODIGOCOLABORADOR
                             LEFT JOIN TAXAENTREGA T ON T.CODIGO = D.CODIGOTAXAENTREGA
                            WHERE P.DATAABERTURA BETWEEN @dataInicial AND @dataFinal
                              AND P.DATADELETE IS NULL";

            var parameters = new List<FbParameter>
            {
                new FbParameter("@dataInicial", dataInicial),
                new FbParameter("@dataFinal", dataFinal)
            };

            if (provider != null)
            {
                switch (provider)
                {
                    case 0: // Venda Direta
                        query += " AND P.CODIGOPEDIDOORIGEM = 1";
                        break;
                    case 6: // MeldaNia todos os tipos
                        query += " AND P.CODIGOPEDIDOORIGEM IN (5,6)";
                        break;
                    default: // Outros delivery
                        query += " AND OI.PROVIDERORIGIN = @provider";
                        parameters.Add(new FbParameter("@provider", provider));
                        break;
                }
            }

            if (tipoentrega.HasValue)
            {
                query += " AND D.CODIGOTIPOENTREGA = @tipoEntrega";
                parameters.Add(new FbParameter("@tipoEntrega", (short)tipoentrega));
            }

            return this.Db.Database.SqlQuery<PedidoTempoEntrega>(query, parameters.ToArray()).ToList();
        }

        /// <summary>
        /// Works out four averages in seconds: opening to start of preparation, preparation time,
        /// courier travel time, and opening to hand-over. Intervals that are zero or negative are
        /// dropped before averaging, and an average with no samples is 0.
        /// </summary>
        private void ProcessarTemposPreparo(List<PedidoTempoEntrega> pedidos, TempoEntregaPainel resultado)
        {
            // Proccessa tempo até preparar
            List<PedidoTempoEntrega> pedidosComPreparo = pedidos.Where(p => p.PreparoIniciadoEm != null).ToList();
            // Example: an order opened at 12:00:00 whose preparation started at 12:05:00 gives 300
            // seconds.
            var temposPreparo = pedidosComPreparo.Where(p => p.PreparoIniciadoEm != null)
                .Select(p => (p.PreparoIniciadoEm.Value - p.DataAbertura.Value).TotalSeconds)
                .Where(t => t > 0)
                .ToList();

            resultado.TempoMedioAtePreparo = temposPreparo.Any() ? Helper.ToInt32(temposPreparo.Average()) : 0;

            // Proccessa tempo de preparo (preparo + retirada para retirada, preparo + entrega para retirar no endereco)
            List<double> temposPreparoRetirada = new List<double>();
            // Codes 2 and 3 count as pickup, and their preparation ends at ProntoParaRetiradaEm.
            // Any other code ends preparation when the order leaves for delivery, at
            // SaiuEntregaEm. An order missing the matching end time adds nothing.
            foreach (var pedido in pedidosComPreparo)
            {
                bool retirada = pedido.CodigoTipoEntrega == 2 || pedido.CodigoTipoEntrega == 3;
                if (retirada && pedido.ProntoParaRetiradaEm != null)
                {
                    if (pedido.PreparoIniciadoEm != null)
                    {
                        double tempoSegundos = (pedido.ProntoParaRetiradaEm.Value - pedido.PreparoIniciadoEm.Value).TotalSeconds;
                        if (tempoSegundos > 0)
                        {
                            temposPreparoRetirada.Add(tempoSegundos);
                        }
                    }
                }
                else if (!retirada && pedido.SaiuEntregaEm != null)
                {
                    if (pedido.PreparoIniciadoEm != null)
                    {
                        double tempoSegundos = (pedido.SaiuEntregaEm.Value  - pedido.PreparoIniciadoEm.Value).TotalSeconds;
                        if (tempoSegundos > 0)
                        {
                            temposPreparoRetirada.Add(tempoSegundos);
                        }
                    }
                }
            }

            // Pickup and delivery preparation times are averaged together into one figure.
            resultado.TempoMedioPreparo = temposPreparoRetirada.Any() ? Helper.ToInt32(temposPreparoRetirada.Average()) : 0;

            // Proccessa tempo de entrega (soment para quem não é retirada por se tratar de uma ação que o cliente controla)
            var temposEntrega = pedidos
                .Where(p => p.CodigoTipoEntrega == (short)EntregaTipos.DeliveryEntregarNoEndereco
                         && p.SaiuEntregaEm != null
                         && p.EntregueEm != null)
                .Select(p => (p.EntregueEm.Value - p.SaiuEntregaEm.Value).TotalSeconds)
                .Where(t => t > 0)
                .ToList();

            // temposEntrega holds only orders of the DeliveryEntregarNoEndereco type that have
            // both dispatch and delivered times, and it measures from SaiuEntregaEm to EntregueEm.
            resultado.TempoMedioEntrega = temposEntrega.Any() ? Helper.ToInt32(temposEntrega.Average()) : 0;

            // Proccessa tempo de entrega total (da abertura até a entrega ou retirada)
            var temposTotal = pedidosComPreparo
                .Where(p => p.EntregueEm != null || p.ProntoParaRetiradaEm != null)
                .Select(p => ((p.EntregueEm ?? p.ProntoParaRetiradaEm ?? DateTime.Now) - p.DataAbertura.Value).TotalSeconds)
                .Where(t => t > 0)
                .ToList();

            // temposTotal uses only orders whose preparation started, and it ends at EntregueEm
            // when that is set, otherwise at ProntoParaRetiradaEm. For example, an order opened at
            // 19:00 and delivered at 19:45 gives 2700 seconds.
            resultado.TempoMedioTotal = temposTotal.Any() ? Helper.ToInt32(temposTotal.Average()) : 0;
        }

        /// <summary>
        /// Groups all loaded orders by courier name, with counts and summed order values; Sum skips
        /// null totals.
        /// </summary>
        private void ProcessarEntregadores(List<PedidoTempoEntrega> pedidos, TempoEntregaPainel resultado)
        {
            resultado.PedidosPorEntregador = pedidos.GroupBy(p => p.Entregador ?? "Sem entregador")
                .ToDictionary(g => g.Key, g => new EntregadorInfo
                {
                    QuantidadePedidos = g.Count(),
                    ValorTotal = g.Sum(p => p.ValorTotal)
                });
        }

        /// <summary>
        /// Keys come from the description of the EntregaTipos value of each code, and a missing
        /// code was already read as 1 by the COALESCE in the query. Null order totals count as zero
        /// in the average but are skipped in the sums.
        /// </summary>
        private void ProcessarModalidades(List<PedidoTempoEntrega> pedidos, TempoEntregaPainel resultado)
        {
            resultado.PedidosPorModalidade = pedidos
                .GroupBy(p => p.CodigoTipoEntrega)
                .ToDictionary(g => EnumHelper.GetDescription((EntregaTipos)g.Key), g => new ModalidadeInfo
                {
                    QuantidadePedidos = g.Count(),
                    ValorTotal = g.Sum(p => p.ValorTotal),
                    MediaValorPedido = g.Average(p => p.ValorTotal.GetValueOrDefault()),
                    TotalTaxaEntrega = g.Sum(p => p.ValorEntrega)
                });
        }

        /// <summary>
        /// Regions are the delivery-fee descriptions, so fee codes that share a description fall
        /// into one region. Null order values and null fees count as zero in the averages; fees of
        /// 5, null and 7 average 4.
        /// </summary>
        private void ProcessarRegioes(List<PedidoTempoEntrega> pedidos, TempoEntregaPainel resultado)
        {
            resultado.PedidosPorRegiao = pedidos.GroupBy(p => p.DescricaoTaxaEntrega)
                .ToDictionary(g => g.Key, g => new RegiaoInfo
                {
                    QuantidadePedidos = g.Count(),
                    ValorTotal = g.Sum(p => p.ValorTotal),
                    MediaValorPedido = g.Average(p => p.ValorTotal.GetValueOrDefault()),
                    MediaTaxaEntrega = g.Average(p => p.ValorEntrega.GetValueOrDefault()),
                    TotalTaxaEntrega = g.Sum(p => p.ValorEntrega)
                });
        }

        /// <summary>
        /// Ranks sold products from the cached list: an optional category filter, then ordering by
        /// quantity, by net profit or by margin, keeping quantidadeTop entries. The overall
        /// indicators use the whole filtered list, not only the top entries.
        /// </summary>
        public RankingProdutosPainel GetRankingProdutos(
            DateTime dataInicio,
            DateTime dataFim,
            int? provider,
            EntregaTipos? tipoEntrega,
            OrdenacaoProdutos ordenacao,
            int? categoria,
            int quantidadeTop,
            bool forcarAtualizacao)
        {
            var resultado = new RankingProdutosPainel();

            // The cached list is reused while it exists, so new dates, provider or delivery type
            // reach the query only when forcarAtualizacao is true or the field is still null.
            if (this.produtos == null || forcarAtualizacao)
            {
                this.produtos = this.ObterDadosProdutosVendidos(dataInicio, dataFim, provider, tipoEntrega);
            }

            if (!this.produtos.Any())
            {
                return resultado;
            }

            var query = this.produtos.AsQueryable();

            // A null categoria compares as false, so null or 0 means every category.
            if (categoria > 0)
            {
                query = query.Where(p => p.CodigoCategoria == categoria);
            }

            // The profit and margin rankings keep only products whose cost price is above 0; with
            // a cost of 0 the SQL margin works out to 100. The default ranking by quantity keeps
            // every product.
            switch (ordenacao)
            {
                case OrdenacaoProdutos.PorLucroAcumulado:
                    resultado.TopProdutos = query.Where(p => p.PrecoCusto > 0).OrderByDescending(p => p.LucroLiquido).Take(quantidadeTop).ToList();
                    break;
                case OrdenacaoProdutos.PorMargem:
                    resultado.TopProdutos = query.Where(p => p.PrecoCusto > 0).OrderByDescending(p => p.MargemLucro).Take(quantidadeTop).ToList();
                    break;
                default:
                    resultado.TopProdutos = query.OrderByDescending(p => p.QuantidadeVendida).Take(quantidadeTop).ToList();
                    break;
            }

            // Calcular indicadores gerais
            resultado.ValorTotalVendido = query.Select(p => p.QuantidadeVendida * p.PrecoVenda).DefaultIfEmpty(0).Sum();
            // ValorTotalVendido above multiplies quantity by the catalog sale price, not by the
            // unit values charged. DefaultIfEmpty(0) turns an empty category into 0 for these
            // sums.
            resultado.LucroTotal = query.Select(p => p.LucroLiquido).DefaultIfEmpty(0).Sum();
            // A plain average of per-product margins among products with a cost price, not
            // weighted by sales: margins of 40 and 20 average 30 whatever the quantities.
            resultado.MargemMedia = query.Where(p => p.PrecoCusto > 0).Select(p => p.MargemLucro).DefaultIfEmpty(0).Average();

            return resultado;
        }

        /// <summary>
        /// Builds one UNION ALL query over order items. The first branch reads items through their
        /// product detail row, the second reads items joined straight to the product, and the outer
        /// select groups the rows by product, detail, category, name, cost and price.
        /// </summary>
        private List<ProdutoVenda> ObterDadosProdutosVendidos(
            DateTime dataInicio,
            DateTime dataFim,
            int? provider,
            EntregaTipos? tipoEntrega)
        {
            // MargemLucro compares catalog sale and cost prices weighted by quantity; 10 units at
            // price 20 and cost 12 give (200 - 120) / 200 * 100 = 40.00. LucroBruto is quantity
            // times the unit value charged, and LucroLiquido subtracts the item's own cost,
            // falling back to the catalog cost and then to 0.
            var query = @"
        SELECT
            p.Codigo,
            p.CodigoProdutoDetalhe,
            p.CodigoCategoria,
            p.Nome,
            p.PrecoCusto,
            p.PrecoVenda,
            COALESCE(SUM(p.QuantidadeVendida), 0) AS QuantidadeVendida,
            COALESCE(SUM(p.LucroBruto), 0) AS LucroBruto,
            COALESCE(SUM(p.LucroLiquido), 0) AS LucroLiquido,
            CAST(
                COALESCE(
                    CASE
                        WHEN SUM(p.QuantidadeVendida * p.PrecoVenda) > 0
                        THEN (SUM(p.QuantidadeVendida * p.PrecoVenda) - SUM(p.QuantidadeVendida * p.PrecoCusto)) /
                             NULLIF(SUM(p.QuantidadeVendida * p.PrecoVenda), 0) * 100
                        ELSE 0
                    END
                , 0) AS NUMERIC(18,2)
            ) AS MargemLucro
        FROM (
            -- Subconsulta de produtos com detalhe
            SELECT
                PRODUTOS.CODIGO AS Codigo,
                PRODUTODETALHE.CODIGO AS CodigoProdutoDetalhe,
                COALESCE(PRODUTOS.CODIGOETIQUETA, 0) AS CodigoCategoria,
                IIF(PRODUTOTAMANHO.CODIGO > 0,
                    PRODUTOS.NOME || ' ' || COALESCE(PRODUTOTAMANHO.DESCRICAO, ''),
                    PRODUTOS.NOME) AS Nome,
                COALESCE(PRODUTODETALHE.PRECOCUSTO, 0) AS PRECOCUSTO,
                COALESCE(PRODUTODETALHE.PRECOVENDA, 0) AS PRECOVENDA,
                COALESCE(ItensPedido.Quantidade, 0) AS QuantidadeVendida,
                COALESCE(ItensPedido.Quantidade, 0) * COALESCE(ItensPedido.ValorUnitario, 0) AS LucroBruto,
                COALESCE(ItensPedido.Quantidade, 0) *
                    (COALESCE(ItensPedido.ValorUnitario, 0)
                     - COALESCE(ItensPedido.PrecoCusto, PRODUTODETALHE.PRECOCUSTO, 0)) AS LucroLiquido
            FROM ITENSPEDIDO
            JOIN PEDIDOS P ON P.CODIGO = ITENSPEDIDO.CODIGOPEDIDO
            JOIN DELIVERY D ON P.CODIGO = D.CODIGOPEDIDO
            LEFT JOIN ORDERINTEGRATIONLOCALLINK OILL ON OILL.LOCALORDERID = P.CODIGO
            LEFT JOIN ORDERINTEGRATION OI ON OI.ID = OILL.ORDERINTEGRATIONID
            JOIN PRODUTODETALHE ON PRODUTODETALHE.CODIGO = ITENSPEDIDO.CODIGOPRODUTODETALHE
            LEFT JOIN PRODUTOTAMANHO ON PRODUTOTAMANHO.CODIGO = PRODUTODETALHE.CODIGOPRODUTOTAMANHO
            JOIN PRODUTOS ON PRODUTODETALHE.CODIGOPRODUTO = PRODUTOS.CODIGO
            WHERE ITENSPEDIDO.DATADELETE IS NULL 
              AND ITENSPEDIDO.QUANTIDADE > 0
              AND P.DATADELETE IS NULL 
              AND PRODUTOS.CODIGOPRODUTOTIPO IN (1,5)
              AND P.DataAbertura BETWEEN @dataInicio AND @dataFim";

            // Both branches of the UNION use these two date parameters.
            var parameters = new List<FbParameter>
            {
                new FbParameter("@dataInicio", dataInicio),
                new FbParameter("@dataFim", dataFim)
            };

            // Filters are appended here, before the UNION ALL text is added, so they land in the
            // first branch's WHERE clause.
            if (provider != null)
            {
                switch (provider.Value)
                {
                    case 0:
                        query += " AND P.CODIGOPEDIDOORIGEM = 1"; // Venda direta
                        break;
                    case 6:
                        query += " AND P.CODIGOPEDIDOORIGEM IN (5,6)"; // MeldaNia todos os tipos
                        break;
                    default:
                        query += " AND OI.PROVIDERORIGIN = @provider"; // Outros delivery
                        parameters.Add(new FbParameter("@provider", provider.Value));
                        break;
                }
            }

            if (tipoEntrega.HasValue)
            {
                query += " AND D.CODIGOTIPOENTREGA = @tipoEntrega";
                parameters.Add(new FbParameter("@tipoEntrega", (short)tipoEntrega.Value));
            }

            // Rows from this branch carry CodigoProdutoDetalhe 0, take cost and price from
            // PRODUTOS, and have no size suffix on the name.
            query += @"
            UNION ALL
            
            -- Subconsulta de produtos sem detalhe
            SELECT
                PRODUTOS.CODIGO AS Codigo,
                0 AS CodigoProdutoDetalhe,
                COALESCE(PRODUTOS.CODIGOETIQUETA, 0) AS CodigoCategoria,
                PRODUTOS.NOME,
                COALESCE(PRODUTOS.PRECOCUSTO, 0) AS PRECOCUSTO,
                COALESCE(PRODUTOS.PRECOVENDA, 0) AS PRECOVENDA,
                COALESCE(ItensPedido.Quantidade, 0) AS QuantidadeVendida,
                COALESCE(ItensPedido.Quantidade, 0) * COALESCE(ItensPedido.ValorUnitario, 0) AS LucroBruto,
                COALESCE(ItensPedido.Quantidade, 0) *
                    (COALESCE(ItensPedido.ValorUnitario, 0)
                     - COALESCE(ItensPedido.PrecoCusto, PRODUTOS.PRECOCUSTO, 0)) AS LucroLiquido
            FROM ITENSPEDIDO
            JOIN PEDIDOS P ON P.CODIGO = ITENSPEDIDO.CODIGOPEDIDO
            JOIN DELIVERY D ON P.CODIGO = D.CODIGOPEDIDO
            LEFT JOIN ORDERINTEGRATIONLOCALLINK OILL ON OILL.LOCALORDERID = P.CODIGO
            LEFT JOIN ORDERINTEGRATION OI ON OI.ID = OILL.ORDERINTEGRATIONID
            JOIN PRODUTOS ON ITENSPEDIDO.CODIGOPRODUTO = PRODUTOS.CODIGO
            WHERE ITENSPEDIDO.DATADELETE IS NULL 
              AND ITENSPEDIDO.QUANTIDADE > 0
              AND P.DATADELETE IS NULL 
              AND PRODUTOS.CODIGOPRODUTOTIPO IN (1,5)
              AND P.DataAbertura BETWEEN @dataInicio AND @dataFim";

            // The filters are repeated for the second branch without adding parameters again; the
            // text refers to the @provider and @tipoEntrega names already in the list.
            if (provider != null)
            {
                switch (provider.Value)
                {
                    case 0:
                        query += " AND P.CODIGOPEDIDOORIGEM = 1";
                        break;
                    case 6:
                        query += " AND P.CODIGOPEDIDOORIGEM IN (5,6)";
                        break;
                    default:
                        query += " AND OI.PROVIDERORIGIN = @provider";
                        break;
                }
            }

            if (tipoEntrega.HasValue)
            {
                query += " AND D.CODIGOTIPOENTREGA = @tipoEntrega";
            }

            // Closes the derived table and groups it; rows from either branch are summed together
            // only when all six grouped columns match.
            query += @") p
                GROUP BY 
                    p.Codigo, p.CodigoProdutoDetalhe, p.CodigoCategoria, p.Nome, p.PrecoCusto, p.PrecoVenda";

            // Rows are read as ProdutoVendaRaw and converted one by one with ToProdutoVenda.
            var produtos = this.Db.Database.SqlQuery<ProdutoVendaRaw>(query, parameters.ToArray()).ToList();

            return produtos.Select(r => r.ToProdutoVenda()).ToList();
        }

        /// <summary>
        /// Ranks customers from the cached list by average ticket or by order count, and counts the
        /// customers first registered within the range. The list is reloaded only when the field is
        /// null or forcarAtualizacao is true.
        /// </summary>
        public RankingClientesPainel GetRankingClientes(
            DateTime dataInicio,
            DateTime dataFim,
            int? provider,
            EntregaTipos? tipoEntrega,
            OrdenacaoClientes ordenacao,
            int quantidadeTop,
            bool forcarAtualizacao)
        {
            var resultado = new RankingClientesPainel();

            if (this.clientes == null || forcarAtualizacao)
            {
                this.clientes = ObterDadosClientes(dataInicio, dataFim, provider, tipoEntrega);
            }

            if (!this.clientes.Any())
            {
                return resultado;
            }

            var query = this.clientes.AsQueryable();

            query = ordenacao == OrdenacaoClientes.PorTicketMedio
                ? query.OrderByDescending(p => p.TicketMedio)
                : query.OrderByDescending(p => p.Quantidade);

            resultado.TopClientes = query.Take(quantidadeTop).ToList();
            // ClientesNovos counts every cached customer, not only the top ones, against the dates
            // of this call. A customer without DATAINSERT was given the query date as
            // registration, so that customer counts as new whenever the range covers that day.
            resultado.ClientesNovos = query.Count(p => p.Cadastro >= dataInicio && p.Cadastro <= dataFim);

            return resultado;
        }
        /// <summary>
        /// Aggregates the non-deleted delivery orders of each contact into total value, order
        /// count, average ticket and the opening time of the last order.
        /// </summary>
        private List<ClienteInfo> ObterDadosClientes(
            DateTime dataInicio,
            DateTime dataFim,
            int? provider,
            EntregaTipos? tipoEntrega)
        {
            // TICKETMEDIO is total over count; 3 orders totaling 150 give 50. NULLIF turns a zero
            // count into NULL, so no division by zero happens.
            var query = @"
        SELECT DELIVERY.CODIGOCONTATO, CONTATOS.NOME, COALESCE(CONTATOS.DATAINSERT, CURRENT_DATE) AS CADASTRO,
               COALESCE(SUM(PEDIDOS.VALORTOTAL), 0) AS VALORTOTAL, COUNT(PEDIDOS.CODIGO) AS QUANTIDADE,
               COALESCE(SUM(PEDIDOS.VALORTOTAL), 0) / NULLIF(COUNT(PEDIDOS.CODIGO), 0) AS TICKETMEDIO,
               MAX(pedidos.DATAABERTURA) as UltimaCompra
        FROM PEDIDOS
        JOIN DELIVERY ON PEDIDOS.CODIGO = DELIVERY.CODIGOPEDIDO
        JOIN CONTATOS ON CONTATOS.CODIGO = DELIVERY.CODIGOCONTATO
        LEFT JOIN ORDERINTEGRATIONLOCALLINK ON ORDERINTEGRATIONLOCALLINK.LOCALORDERID = PEDIDOS.CODIGO
        LEFT JOIN ORDERINTEGRATION ON ORDERINTEGRATION.ID = ORDERINTEGRATIONLOCALLINK.ORDERINTEGRATIONID
        LEFT JOIN DELIVERYHUBPROVIDER ON DELIVERYHUBPROVIDER.ID = ORDERINTEGRATION.PROVIDERORIGIN
        WHERE PEDIDOS.DATADELETE IS NULL
        AND PEDIDOS.DATAABERTURA BETWEEN @dataInicio AND @dataFim";

            var parameters = new List<FbParameter>
            {
                new FbParameter("@dataInicio", dataInicio),
                new FbParameter("@dataFim", dataFim)
            };

            // Same provider rule as the other queries, written with full table names because this
            // query uses no aliases.
            if (provider != null)
            {
                switch (provider.Value)
                {
                    case 0:
                        query += " AND PEDIDOS.CODIGOPEDIDOORIGEM = 1"; // Venda direta
                        break;
                    case 6:
                        query += " AND PEDIDOS.CODIGOPEDIDOORIGEM IN (5,6)";
                        break;
                    default:
                        query += " AND ORDERINTEGRATION.PROVIDERORIGIN = @provider";
                        parameters.Add(new FbParameter("@provider", provider.Value));
                        break;
                }
            }

            if (tipoEntrega.HasValue)
            {
                query += " AND DELIVERY.CODIGOTIPOENTREGA = @tipoEntrega";
                parameters.Add(new FbParameter("@tipoEntrega", (short)tipoEntrega.Value));
            }

            // Grouping by contact code, name and registration gives one row per customer, as long
            // as a contact has a single name and registration date.
            query += @" GROUP BY DELIVERY.CODIGOCONTATO, CONTATOS.NOME, CADASTRO";

            var clientes = this.Db.Database.SqlQuery<ClienteInfoRaw>(query, parameters.ToArray()).ToList();

            // Each raw row is converted with ToClienteInfo before the list is returned for
            // caching.
            return clientes.Select(r => r.ToClienteInfo()).ToList();
        }
    }
}
