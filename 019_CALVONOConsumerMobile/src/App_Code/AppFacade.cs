/*
 * Central factory for the mobile app's infrastructure: it takes the assembly version, the
 * connection string from ConfiguracaoConexao and a logger from MobileLogging, and combines them
 * into database settings, ConsumerContext instances and service factories or creators. Each
 * factory method builds a new object on every call. Service factories are tagged with
 * OrigemOperacao.Mobile. The parameterless overloads derive their settings or context from
 * ConnectionString, while the other overloads let a caller pass one it already holds so several
 * services can share it.
 */
using System;
using System.Reflection;
using Consumer.Common.Db;
using Consumer.CommonObjects.Logging;
using Consumer.ServiceAbstractions.Services;
using Consumer.ServiceAbstractions.Services.All;
using Consumer.Services;
using CALVONO.Common.Extensions;
using CALVONO.Consumer.Data.Context;
using CALVONO.Consumer.Mobile.Helpers;

namespace CALVONO.Consumer.Mobile.App_Code
{
    internal static class AppFacade
    {
        public static Version VersaoSistema
        {
            get { return Assembly.GetExecutingAssembly().GetName().Version; }
        }

        public static string VersaoSistemaResumido
        {
            get { return VersionExtensions.ObterVersaoResumida(VersaoSistema); }
        }

        public static string ConnectionString
        {
            get { return ConfiguracaoConexao.ConnectionString; }
        }

        public static ILogger Logger
        {
            get
            {
                // Not cached: every read of Logger calls MobileLogging.CreateMobile again.
                return MobileLogging.CreateMobile();
            }
        }

        public static DbAccessSettings CreateDbSettings()
        {
            // Database logging is switched off for every settings object built here, including the
            // one used by the parameterless CriarServiceFactory.
            return new DbAccessSettings(ConnectionString) { WriteLog = false };
        }

        public static ConsumerContext CriarContexto()
        {
            return new ConsumerContext(ConnectionString);
        }

        public static ConsumerContext CriarContexto(bool carregamentoLento)
        {
            return new ConsumerContext(ConnectionString)
            {
                Configuration = { LazyLoadingEnabled = carregamentoLento },
            };
        }

        public static IServiceFactory CriarServiceFactory()
        {
            var dbSettings = CreateDbSettings();
            IServiceFactory fac = new ServiceFactory(Logger, dbSettings);
            fac.OrigemOperacao = OrigemOperacao.Mobile;
            return fac;
        }

        public static IServiceFactory CriarServiceFactory(DbAccessSettings dbSettings)
        {
            IServiceFactory fac = new ServiceFactory(Logger, dbSettings);
            fac.OrigemOperacao = OrigemOperacao.Mobile;
            return fac;
        }

        public static ServiceCreator CriarServiceCreator()
        {
            var ctx = CriarContexto();
            return new ServiceCreator(Logger, ctx);
        }

        public static ServiceCreator CriarServiceCreator(ConsumerContext ctx)
        {
            return new ServiceCreator(Logger, ctx);
        }
    }
}
