    /*
     * Builds parameterized SQL commands that summarize one client's non-deleted orders from
     * PEDIDOS. Each method returns a new SqlCmd with its values bound as named parameters, for the
     * caller to run. The two methods share no state and can be called in any order.
     */
    using Consumer.Abstractions.Data.Sql;
    using CALVONO.Common.Data.Command.Sql;

    namespace Consumer.Services.Infra.RepositoriesCmd.Queries
    {
        public static class ConsolidadoQuery
        {
            public static ISqlCmd CreateSelecaoInfoGeralPedido(int codCliente)
            {
                // Aggregates over every non-deleted order of the client. With no matching order
                // the single result row still comes back, with a count of 0 and null date and sum.
                var abc = new SqlCmd(@"
                select 
                    max(p.DATAABERTURA) as UltimoPedidoEm,
                    count(p.CODIGO) as QtdPedidos,
                    sum(p.ValorTotal) as ValorTotal
                from PEDIDOS p 
                where 
                    CODIGOCONTATOCLIENTE = @CodigoCliente and
                    DATADELETE is null;");

                abc.Parameters.Add(new SqlCmdParam("@CodigoCliente", codCliente));

                return abc;
            }

            public static ISqlCmd CreateSelecaoConsolidadoPedido(int codCliente, System.DateTime inicioEm)
            {
                // The CTE takes the orders since inicioEm and gives each one its day gap to the
                // previous order in that same window, because LAG runs after the WHERE. The first
                // order in the window gets no gap even if older orders exist. With a single order
                // every gap is null, so the count is 1 and the average gap is null.
                var abc = new System.Text.StringBuilder();
                abc.AppendLine(@"with PedidoInfo as ");
                abc.AppendLine(@"( ");
                abc.AppendLine(@"  select ");
                // LAG orders by date, then CODIGO, and yields null for the first order, which AVG
                // ignores, e.g. orders on day 1 and day 11 average 10 days.
                abc.AppendLine(@"    datediff(day, lag(p.DATAABERTURA) over (order by p.DATAABERTURA, p.CODIGO), p.DATAABERTURA) as DiasEntrePedido, ");
                abc.AppendLine(@"    p.VALORTOTAL ");
                abc.AppendLine(@"  from PEDIDOS p ");
                abc.AppendLine(@"  where ");
                abc.AppendLine(@"    CODIGOCONTATOCLIENTE = @CodigoCliente and ");
                abc.AppendLine(@"    p.DATAABERTURA >= @InicioEm and ");
                abc.AppendLine(@"    p.DATADELETE is null ");
                abc.AppendLine(@") ");
                abc.AppendLine(@"select ");
                abc.AppendLine(@"  count(1) as QuantidadePedido, ");
                abc.AppendLine(@"  avg(DiasEntrePedido) as MediaDiasEntrePedido, ");
                abc.AppendLine(@"  avg(VALORTOTAL) as ValorTicketMedio ");
                abc.AppendLine(@"from PedidoInfo ");

                var query = new SqlCmd(abc.ToString());

                query.Parameters.Add(new SqlCmdParam("@CodigoCliente", codCliente));
                query.Parameters.Add(new SqlCmdParam("@InicioEm", inicioEm));

                return query;
            }
        }

    }
