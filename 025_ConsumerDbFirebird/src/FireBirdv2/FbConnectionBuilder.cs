/*
 * Builds Firebird connection strings, either from FbInstance and FbSettings or from explicit
 * values, and edits existing strings. Every result passes through BuildConnectionInternal, which
 * appends collate=PT_BR. Each public method returns null on any exception instead of throwing. The
 * FbInstance overload uses the embedded server for Local builds, and it overwrites the caller's
 * settings password and port according to the Firebird instance.
 */
using Consumer.Common;
using FirebirdSql.Data.FirebirdClient;
using System;
using System.IO;
using System.Net;

namespace Consumer.Db.Firebird.FireBirdv2
{
    public class FbConnectionBuilder
    {
        #region Criar FbConnectionStringBuilder

        /// <summary>
        /// Uses the ISO charset, a 30-second connect timeout and a 120-second command timeout.
        /// Pooling ends up as settings.UsePool because that later assignment wins. The database
        /// path is PathServer combined with DatabaseName.
        /// </summary>
        private static FbConnectionStringBuilder CreateConnectionStringBuilderInternal(FbServerType serverType,
            FbSettings settings, Boolean compression = false)
        {
            var builder = new FbConnectionStringBuilder();
            builder.ServerType = serverType;
            builder.DataSource = settings.NomeServer;
            builder.UserID = settings.UserName;
            builder.Password = settings.Password;
            builder.Charset = FbCharSets.Iso;
            builder.Pooling = true;
            builder.ConnectionTimeout = 30;
            builder.CommandTimeout = 120;
            builder.Compression = compression;
            builder.Port = settings.Port;
            builder.Pooling = settings.UsePool;
            builder.Database = Path.Combine(settings.PathServer, settings.DatabaseName);

            return builder;
        }

        /// <summary>
        /// When defaultSrv is true the server type is Default, otherwise Embedded. The data source
        /// is always this machine's host name and the user is always FbUser. Pooling is true when
        /// usarPool is null. The port is set only when one is given, otherwise the builder keeps
        /// its own default. The caminho argument is the full database path.
        /// </summary>
        private static FbConnectionStringBuilder CreateConnectionStringBuilderInternal(Boolean defaultSrv, String senha,
            String caminho, int? porta, bool? usarPool, Boolean compression = false)
        {
            var server = defaultSrv ? FbServerType.Default : FbServerType.Embedded;
            var builder = new FbConnectionStringBuilder
            {
                ServerType = server,
                DataSource = Dns.GetHostName(),
                UserID = FbConstantes.FbUser,
                Password = senha,
                Charset = FbCharSets.Iso,
                Pooling = usarPool.GetValueOrDefault(true),
                ConnectionTimeout = 30,
                CommandTimeout = 120,
                Compression = compression
            };

            if (porta != null)
            {
                builder.Port = porta.Value;
            }

            builder.Database = caminho;
            return builder;
        }

        private static String BuildConnectionInternal(FbConnectionStringBuilder builder)
        {
            // The builder's text is a list of key=value pairs. A trailing separator is ensured so
            // the extra key does not merge into the last value.
            var connection = builder.ToString();
            if (!connection.EndsWith(";"))
            {
                connection = connection + ";";
            }

            // The collation is appended as raw text rather than through a builder property.
            connection = connection + "collate=PT_BR;";
            return connection;
        }

        #endregion

        public static String GetConnectionString(FbEnvironment env)
        {
            return GetConnectionString(env.Instance, env.Settings);
        }

        /// <summary>
        /// Mutates the settings object passed in, so any password or port set by the caller is
        /// replaced. For example, a FirebirdConsumer instance gets the consumer password and port,
        /// and every other instance gets the defaults.
        /// </summary>
        public static String GetConnectionString(FbInstance instance, FbSettings settings,
            Boolean compression = false)
        {
            try
            {
                var server = FbServerType.Default;
                if (instance.TipoBuild == TipoBuildEnum.Local)
                {
                    server = FbServerType.Embedded;
                }

                settings.Password = FbConstantes.FbPass;
                settings.Port = FbConstantes.PortaFirebirdDefault;

                if (instance.InstanciaFirebird == InstanciasFirebird.FirebirdConsumer)
                {
                    settings.Password = FbConstantes.FbPassFirebirdConsumer;
                    settings.Port = FbConstantes.PortaFirebirdConsumer;
                }

                var builder = CreateConnectionStringBuilderInternal(server, settings, compression);
                return BuildConnectionInternal(builder);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static String GetConnectionString(Boolean defaultSrv, String senha, String caminho, int? porta,
            Boolean? usarPool)
        {
            try
            {
                var builder = CreateConnectionStringBuilderInternal(defaultSrv, senha, caminho, porta, usarPool);
                return BuildConnectionInternal(builder);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Always uses the Default server type with pooling, on the local host. The password and
        /// port depend on the instance, as in the FbInstance overload.
        /// </summary>
        public static String GetConnectionString(InstanciasFirebird instancia, String caminho)
        {
            try
            {
                var senha = FbConstantes.FbPass;
                var porta = FbConstantes.PortaFirebirdDefault;

                if (instancia == InstanciasFirebird.FirebirdConsumer)
                {
                    senha = FbConstantes.FbPassFirebirdConsumer;
                    porta = FbConstantes.PortaFirebirdConsumer;
                }

                var builder = CreateConnectionStringBuilderInternal(true, senha, caminho, porta, true);
                return BuildConnectionInternal(builder);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Parses an existing string and rebuilds it with the new charset. A string that cannot be
        /// parsed gives null.
        /// </summary>
        public static String ChangeConnectionString(String sourceConnection, String charSet)
        {
            try
            {
                var builder = new FbConnectionStringBuilder(sourceConnection);
                builder.Charset = charSet;
                return BuildConnectionInternal(builder);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Same as the charset overload, but it toggles pooling instead.
        /// </summary>
        public static String ChangeConnectionString(String sourceConnection, Boolean pooling)
        {
            try
            {
                var builder = new FbConnectionStringBuilder(sourceConnection);
                builder.Pooling = pooling;
                return BuildConnectionInternal(builder);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
