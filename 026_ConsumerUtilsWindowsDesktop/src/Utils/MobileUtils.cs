/*
 * Controls the mobile site and its configuration file. IniciarPararComanda runs the
 * IniciarPararSite.ps1 script through PowerShell to start or stop the site, and
 * ExcluirArquivoComanda deletes the file at FbConfigMobile.Path. Both catch exceptions and return
 * them inside their response objects.
 */
using Consumer.Abstractions.Commands;
using Consumer.Common;
using Consumer.Common.Mobile;
using Consumer.CommonObjects.Responses;
using Newtonsoft.Json;
using System;
using System.IO;

namespace Consumer.Utils.WindowsDesktop.Utils
{
    public static class MobileUtils
    {
        public static SingleResponse<CommandResponse> IniciarPararComanda(ExecucaoComanda execucao)
        {
            SingleResponse<CommandResponse> response;
            try
            {
                bool iniciar = execucao == ExecucaoComanda.Iniciar;
                string powerShell = CommandHelper.GetPowerShellPath();
                string path32 = PathHelper.ObterCaminhoApp32();
                string scriptPath = Path.Combine(path32, "Mobile\\Scripts\\");

                // With a debugger attached, the scripts are read from a fixed development folder
                // instead of the installed app folder.
                if (System.Diagnostics.Debugger.IsAttached)
                {
                    scriptPath = @"D:\Git-Consumer\Source\Repos\Consumer-Git\PDV\WindowsApp\Mobile\Scripts\";
                }

                // The bool is written into the command as True or False. The script runs without a
                // profile and with the execution policy bypassed for that process.
                string arguments = $@"{powerShell} -noprofile -executionpolicy bypass -file ""{scriptPath}IniciarPararSite.ps1"" -Iniciar {iniciar}";
                var commandHelper = new CommandHelper();
                response = new SingleResponse<CommandResponse>(commandHelper.ExecuteCommandCmd(arguments, false));
            }
            catch (Exception ex)
            {
                response = new SingleResponse<CommandResponse>(ex);
            }

            return response;
        }

        public static IExecutionResponse ExcluirArquivoComanda()
        {
            ExecutionResponse response;
            try
            {
                // A missing file is not an error; the call still returns a plain success response.
                if (System.IO.File.Exists(FbConfigMobile.Path))
                {
                    System.IO.File.Delete(FbConfigMobile.Path);
                }

                response = new ExecutionResponse();
            }
            catch (Exception ex)
            {
                response = new ExecutionResponse(ex);
            }
            return response;

        }

    }
}
