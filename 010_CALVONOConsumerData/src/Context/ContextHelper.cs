/*
 * Builds Firebird connection strings from a server, database path, instance name and pool flag.
 * The instance text is parsed into InstanciasFirebird. The environment FbConfigHelper returns for
 * it is then overwritten with the given values and handed to FbConnectionBuilder.
 */
using System;
using Consumer.Db.Firebird;
using Consumer.Db.Firebird.FireBirdv2;
using Consumer.Utils.Extensions.Responses;

namespace CALVONO.Consumer.Data.Context
{
    public class ContextHelper
    {
        public static bool InstanciaReconhecida(string valor)
        {
            return TentarObterInstancia(valor, out _);
        }

        private static bool TentarObterInstancia(string valor, out InstanciasFirebird instancia)
        {
            // Names match case-insensitively. TryParse also accepts numeric strings, so IsDefined
            // rejects numbers that name no member.
            return Enum.TryParse(valor, ignoreCase: true, out instancia)
                   && Enum.IsDefined(typeof(InstanciasFirebird), instancia);
        }

        public static string MontarConnString(string server, string database, string instance, bool usePool)
        {
            if (!TentarObterInstancia(instance, out var tipoInstancia))
            {
                // An unrecognized instance yields null instead of throwing, so callers must check
                // the result.
                return null;
            }

            var response = FbConfigHelper.RetornarAmbienteRedeServidor(tipoInstancia);
            response.ThrowWhenFalse();

            var ambiente = response.Model;
            ambiente.Settings.NomeServer = server;
            ambiente.Settings.PathServer = database;
            // PathServer keeps only the folder. If the path ends with the configured DatabaseName,
            // that suffix is cut off: "C:\dados\BANCO.FDB" with DatabaseName "BANCO.FDB" becomes
            // "C:\dados\".
            if (ambiente.Settings.PathServer.EndsWith(ambiente.Settings.DatabaseName,
                    StringComparison.OrdinalIgnoreCase))
            {
                ambiente.Settings.PathServer = ambiente.Settings.PathServer
                    .Substring(0, ambiente.Settings.PathServer.Length - ambiente.Settings.DatabaseName.Length);
            }

            ambiente.Settings.UsePool = usePool;

            return FbConnectionBuilder.GetConnectionString(ambiente);
        }
    }
}
