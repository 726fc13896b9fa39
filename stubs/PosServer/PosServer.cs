// Stand-in for the server side of the restaurant's desktop POS, a Windows program that is no part of
// this code. The Mobile app (019) and the ComandaApp API (024) leave their orders to it. As the POS does,
// and only through the project's own code, it creates the parameter rows and registers this machine's
// station at start, then every few seconds totals the orders the waiters sent (tag M-NV / M-P2 -> M-P)
// and "prints" the kitchen items of the open orders: their lines go to one text file per order in a
// folder standing in for the kitchen printer, and the items are marked printed (IMPRESSO = 'S').
// Usage: mono PosServer.exe [printer folder (default ./impressora)] [seconds between rounds (default 3)];
// the connection string comes from ConnectionStrings__FirebirdConnection.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Threading;
using CALVONO.Common;
using CALVONO.Consumer.Data.DbClient;
using CALVONO.Consumer.Data.Enumeradores;
using Consumer.Common.Db;
using Consumer.Common.Logs;
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services.All;
using Consumer.ServiceAbstractions.Services.Pedidos.VendaModels;
using Consumer.Services;
using Consumer.Services.V20;

namespace PosServer
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            var conexao = Environment.GetEnvironmentVariable("ConnectionStrings__FirebirdConnection");
            var pasta = Path.GetFullPath(args.Length > 0 ? args[0] : "impressora");
            var intervalo = TimeSpan.FromSeconds(args.Length > 1 ? int.Parse(args[1]) : 3);
            Directory.CreateDirectory(pasta);

            var logger = AppLogging.CreateConsumer(null);
            var settings = new DbAccessSettings(conexao) { WriteLog = false };
            ConfiguracaoFlyweight.Initialize(logger, settings);

            using (var factory = new ServiceFactory(logger, settings))
            {
                if (!Escrever("Parâmetros", factory.CriarConfiguracaoService().CriarParametros()))
                    return 1;
                var estacao = factory.CriarEstacaoService(null).SelecionarOuCadastrar(Helper.NomeEstacao);
                if (!Escrever("Estação", estacao))
                    return 1;
                Console.WriteLine("Estação {0} ({1}); impressora de cozinha: {2}", estacao.Model, Helper.NomeEstacao, pasta);

                var vendaHub = factory.CriarVendaHubService();
                var processamento = new ProcessamentoMobileParam
                {
                    NomeEstacao = Helper.NomeEstacao,
                    OrigemOperacao = OrigemOperacao.Desktop,
                    Quantidade = 50,
                    Tags = new[] { PedidoTagEnum.Mobile_NaoValidado, PedidoTagEnum.Mobile_ProcessadoComNovosItensInseridos }
                };
                while (true)
                {
                    var processados = vendaHub.ProcessarPedidosMobilePorTag(processamento);
                    if (Escrever("Pedidos mobile", processados))
                        foreach (var codigo in processados.Model)
                            Console.WriteLine("Pedido {0} processado", codigo);
                    try
                    {
                        ImprimirCozinha(conexao, pasta);
                    }
                    catch (Exception ex)
                    {
                        Console.Error.WriteLine("Impressão de cozinha: {0}", ex.Message);
                    }
                    Thread.Sleep(intervalo);
                }
            }
        }

        /// <summary>Writes the kitchen items still to print of each open order to its file, then marks them printed.</summary>
        private static void ImprimirCozinha(string conexao, string pasta)
        {
            // The POS keeps the word for its tables ("Mesa" or "Comanda") where 010's order titles read it.
            clsParametros.MesaOuComandaDescricao = ConfiguracaoFlyweight.GetCupomConfig().MesaOuComandaDescricao;
            foreach (DataRow pedido in new clsPedidos(conexao).ListarPedidosAbertos().Rows)
            {
                var codigo = Convert.ToInt32(pedido["Codigo"]);
                var itens = new clsItensPedido(conexao);
                var pendentes = itens.ListarTodos(codigo, true, false);
                if (pendentes.Rows.Count == 0)
                    continue;

                var linhas = new List<string> { string.Format("=== {0} - pedido {1} - {2:dd/MM/yyyy HH:mm:ss}", pedido["TituloPedido"], codigo, DateTime.Now) };
                // The items the API and the services save carry their observations as plain text, which
                // FormatarDescricaoProdutoNew reads (ListarTodosNew, which uses it, cannot filter the printed
                // ones here: its CodigoPedidoOrigem is ambiguous between ItensPedido and Pedidos).
                foreach (DataRow item in pendentes.Rows)
                    linhas.Add(string.Format("{0:0.###} x {1}  [{2}]", item["Quantidade"],
                        itens.FormatarDescricaoProdutoNew(item["Detalhes"].ToString(), item["Nome"].ToString(), false, true), item["DescricaoCozinha"]));
                File.AppendAllLines(Path.Combine(pasta, "pedido-" + codigo + ".txt"), linhas);

                foreach (DataRow item in pendentes.Rows)
                    itens.AlterarItemImpresso(Convert.ToInt32(item["Codigo"]), "S");
                Console.WriteLine("Pedido {0}: {1} item(ns) impresso(s) na cozinha", codigo, pendentes.Rows.Count);
            }
        }

        private static bool Escrever(string titulo, IExecutionResponse resposta)
        {
            if (!resposta.Success)
                Console.Error.WriteLine("{0}: {1}", titulo, resposta.ErrorMessage ?? resposta.Message ?? resposta.Exception?.Message);
            return resposta.Success;
        }
    }
}
