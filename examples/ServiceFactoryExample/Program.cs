using System;
using Consumer.Common.Db;
using Consumer.Common.Logs;
using Consumer.CommonObjects.Responses;
using Consumer.Services;
using Consumer.Services.V20;

namespace ServiceFactoryExample
{
    /// <summary>
    /// Creates the services' ServiceFactory on the Firebird database, as the POS does, and calls
    /// a configuration service and a cash service. The connection string comes from the first
    /// argument or from ConnectionStrings__FirebirdConnection; the user code from the second
    /// argument (default 1).
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            var connectionString = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("ConnectionStrings__FirebirdConnection");
            var codUsuario = args.Length > 1 ? int.Parse(args[1]) : 1;

            var logger = AppLogging.CreateTest(null);
            var settings = new DbAccessSettings(connectionString) { WriteLog = false };
            // The POS hands the services' shared settings cache the same logger and database at start.
            ConfiguracaoFlyweight.Initialize(logger, settings);

            using (var factory = new ServiceFactory(logger, settings))
            {
                var estabelecimento = factory.CriarConfiguracaoService().RetornarConfigEstabelecimento();
                if (!Escrever("Configuração", estabelecimento))
                    return 1;
                Console.WriteLine("Estabelecimento: {0}", estabelecimento.Model.NomeEstabelecimento);

                var caixaService = factory.CriarCaixaService(null);
                var pedidosAbertos = caixaService.ContarPedidosAbertos();
                if (!Escrever("Pedidos abertos", pedidosAbertos))
                    return 1;
                Console.WriteLine("Pedidos abertos: {0}", pedidosAbertos.Model);

                var caixa = caixaService.SelecionarAberto(codUsuario);
                if (!Escrever("Caixa", caixa))
                    return 1;
                Console.WriteLine(caixa.Model == null
                    ? string.Format("Nenhum caixa aberto para o usuário {0}", codUsuario)
                    : string.Format("Caixa {0} aberto em {1:g}, saldo inicial {2:N2}", caixa.Model.Codigo, caixa.Model.DataAbertura, caixa.Model.SaldoInicial));
            }
            return 0;
        }

        private static bool Escrever(string titulo, IExecutionResponse resposta)
        {
            if (!resposta.Success)
                Console.Error.WriteLine("{0}: {1}", titulo, resposta.ErrorMessage ?? resposta.Message ?? resposta.Exception?.Message);
            return resposta.Success;
        }
    }
}
