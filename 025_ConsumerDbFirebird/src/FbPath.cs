/*
 * Finds the directory holding the Firebird utilities for an instance type. It first asks WMI for
 * the Windows service registered for that instance and takes the directory of the service
 * executable. If that yields nothing, it probes fixed Program Files directories and picks the
 * first one that contains isql.exe. Every outcome can be logged when a logger is given, and the
 * method returns null when neither step finds a directory.
 */
using Consumer.Common;
using Consumer.CommonObjects.Logging;
using Consumer.Utils.Extensions.Logging;
using Consumer.WindowsDesktop.Services;
using System.Collections.Generic;
using System.IO;

namespace Consumer.Db.Firebird
{
    public static class FbPath
    {
        private const string ProgramFiles = @"c:\Program Files";

        private const string ProgramFilesx86 = @"c:\Program Files (x86)";

        private static string FbPathDefault25
        {
            get { return Path.Combine(ProgramFiles, "Firebird", "Firebird_2_5", "bin"); }
        }

        private static string FbPathDefault25x86
        {
            get { return Path.Combine(ProgramFilesx86, "Firebird", "Firebird_2_5", "bin"); }
        }

        private static string FbPathDefault40
        {
            get { return Path.Combine(ProgramFiles, "Firebird", "Firebird_4_0"); }
        }

        private static string FbPathDefault40x86
        {
            get { return Path.Combine(ProgramFilesx86, "Firebird", "Firebird_4_0"); }
        }

        private static string FbPathConsumer
        {
            get { return Path.Combine(ProgramFiles, "FirebirdConsumer"); }
        }

        private static string FbPathConsumerx86
        {
            get { return Path.Combine(ProgramFilesx86, "FirebirdConsumer"); }
        }

        /// <summary>
        /// The WMI step wins whenever it yields a non-empty path, and the directory scan is
        /// skipped. Only the FirebirdConsumer value maps to the Consumer service; any other value
        /// uses the default service name.
        /// </summary>
        public static string GetUtilitiesDirectory(ILogger logger, InstanciasFirebird instancia)
        {
            string result = null;

            string serviceName = FbServicos.Default;
            if (instancia == InstanciasFirebird.FirebirdConsumer)
            {
                serviceName = FbServicos.Consumer;
            }

            var wmiResponse = WmiServiceUtils.GetWindowsService(serviceName);
            // The path is extracted without quotes (enclose false); a failed extraction is logged
            // and leaves result null.
            if (wmiResponse.Success && wmiResponse.Model != null)
            {
                var wmiModel = wmiResponse.Model;
                if (wmiModel != null)
                {
                    var serverPath = FbUtils.ExtractServicePath(wmiModel.Path, false);
                    if (serverPath.Success)
                    {
                        result = serverPath.Model;
                    }
                    else if (logger != null)
                    {
                        logger.WriteResponse(serverPath);
                    }
                }
            }
            else if (!wmiResponse.Success)
            {
                if (logger != null)
                {
                    logger.WriteResponse(wmiResponse);
                }
            }
            else if (string.IsNullOrEmpty(result))
            {
                if (logger != null)
                {
                    logger.WriteError($"Não foi possível localizar o serviço {serviceName} através do WMI");
                }
            }

            if (!string.IsNullOrEmpty(result))
            {
                return result;
            }

            // The FirebirdConsumer instance is probed in its 64-bit then x86 directories. Default
            // replaces the list with the 4.0 directories first and the 2.5 directories after, each
            // 64-bit before x86.
            var caminhosIteracoes = new List<string>
            {
                FbPathConsumer,
                FbPathConsumerx86
            };

            if (instancia == InstanciasFirebird.Default)
            {
                caminhosIteracoes = new List<string>
                {
                    FbPathDefault40,
                    FbPathDefault40x86,
                    FbPathDefault25,
                    FbPathDefault25x86
                };
            }

            foreach (var item in caminhosIteracoes)
            {
                // isql.exe must sit directly in the candidate directory, which is why the 2.5
                // candidates point at their bin folder. Each directory that fails the check logs
                // an alert before the next one is tried.
                if (Directory.Exists(item) && File.Exists(Path.Combine(item, "isql.exe")))
                {
                    if (logger != null)
                    {
                        logger.WriteInfo($"Caminho do Firebird encontrado em: {item}");
                    }

                    result = item;
                    break;
                }

                if (logger != null)
                {
                    logger.WriteAlert($"Caminho do Firebird não encontrado: {item}.");
                }
            }

            return result;
        }
    }
}
