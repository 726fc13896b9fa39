/*
 * Runs external programs through Process, either through cmd.exe or through a chosen executable,
 * and gathers standard output, standard error and a trace of start, exit code and times into a
 * CommandResponse. Both public execution methods build a ProcessStartInfo and pass it to
 * ExecuteProcessInternal. That method owns the Process and waits for it to exit. When the streams
 * are redirected, it also waits until both stream readers have finished. ExecuteCommandCmd also
 * writes the results to whichever optional logger the constructor received. The static helpers
 * return the application folder, System32 and PowerShell paths.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using Consumer.Abstractions.Commands;
using Consumer.Utils.Extensions.Logging;
using CALVONO.Common;

namespace Consumer.Utils.WindowsDesktop
{
    public class CommandHelper : ICommandExecutor
    {
        #region Construtor

        public CommandHelper() { }

        public CommandHelper(ILogHelper log)
        {
            loghelper = log;
        }

        public CommandHelper(Consumer.CommonObjects.Logging.ILogger logger)
        {
            this.logger = logger;
        }
        #endregion

        #region Propriedades

        /// <summary>
        /// Each constructor sets at most one of these two loggers. With the parameterless
        /// constructor both stay null, and WriteLog then writes nothing.
        /// </summary>
        private readonly ILogHelper loghelper;
        private readonly Consumer.CommonObjects.Logging.ILogger logger;
     
        #endregion

        #region Métodos

        #region Private

        private void WriteLog(string content)
        {
            loghelper?.WriteLine(content);
            logger?.WriteInfo(content);
        }

        private void WriteLog(string[] contents)
        {
            loghelper?.WriteLines(contents);
            if (logger != null)
            {
                foreach (var content in contents)
                    logger.WriteInfo(content);
            }
        }

        private CommandResponse ExecuteProcessInternal(ProcessStartInfo psInfo, bool includeStartEndTime)
        {
            var cr = new CommandResponse
            {
                StartedAt = DateTime.Now,
            };
            // The count is two, one per stream: each handler signals once, when it receives null
            // Data, which marks the end of that stream.
            var countdownEvent = new CountdownEvent(2);
            var output = new StringBuilder();
            var error = new StringBuilder();
            var message = new StringBuilder();

            if (includeStartEndTime)
                message.AppendLine($"Início:{cr.StartedAt.ToString()}");

            using (var process = new Process())
            {
                process.StartInfo = psInfo;
                using (var outputWaitHandle = new AutoResetEvent(false))
                using (var errorWaitHandle = new AutoResetEvent(false))
                {
                    process.OutputDataReceived += (sender, e) =>
                    {
                        if (e.Data == null)
                        {
                            outputWaitHandle.Set();
                            countdownEvent.Signal();
                        }
                        else
                        {
                            // The data handlers run on thread-pool threads, so each append is done
                            // under a lock on its own buffer.
                            lock (output)
                            {
                                output.AppendLine(e.Data);
                            }
                        }
                    };
                    process.ErrorDataReceived += (sender, e) =>
                    {
                        if (e.Data == null)
                        {
                            errorWaitHandle.Set();
                            countdownEvent.Signal();
                        }
                        else
                        {
                            lock (error)
                            {
                                error.AppendLine(e.Data);
                            }
                        }
                    };

                    var started = process.Start();
                    message.AppendLine($"Iniciado: {started}");

                    // Both readers are started based only on the output flag. The public methods
                    // always set the two redirect flags to the same value. The elevated path has
                    // no redirection, so it skips BeginOutputReadLine, which cannot be used on a
                    // stream that was not redirected.
                    if (psInfo.RedirectStandardOutput)
                    {
                        process.BeginOutputReadLine();
                        process.BeginErrorReadLine();
                    }

                    process.WaitForExit();

                    if (psInfo.RedirectStandardOutput)
                    {
                        // Without these waits the last lines could still be in flight when the
                        // buffers are turned into strings below.
                        countdownEvent.Wait(); // Ensure all events have been processed
                        outputWaitHandle.WaitOne();
                        errorWaitHandle.WaitOne();
                    }

                    message.AppendLine($"HasExited: {process.HasExited}");
                    message.AppendLine($"ExitCode: {process.ExitCode}");
                    // The response's ExitCode and HasExited stay at their default values unless
                    // the process is reported as exited.
                    if (process.HasExited)
                    {
                        cr.ExitCode = process.ExitCode;
                        cr.HasExited = process.HasExited;
                    }

                    process.Close();
                }
            }

            cr.FinishedAt = DateTime.Now;
            if (includeStartEndTime)
                message.AppendLine($"Término:{cr.FinishedAt.ToString()}");

            cr.Output = output.ToString();
            cr.Error = error.ToString();
            cr.Message = message.ToString();

            return cr;
        }

        #endregion
        public CommandResponse ExecuteCommandCmd(string command, bool runAsAdmin = false)
        {
            // With /c, cmd runs the command and then terminates, so WaitForExit returns once the
            // command is done.
            var psInfo = new ProcessStartInfo("cmd.exe", $"/c {command}")
            {
                CreateNoWindow = true,
                UseShellExecute = runAsAdmin,
                RedirectStandardError = !runAsAdmin,
                RedirectStandardOutput = !runAsAdmin
            };
            // Verb only takes effect with UseShellExecute true, so elevation turns it on and
            // leaves the streams unredirected.
            if (runAsAdmin)
                psInfo.Verb = "runas";
            
            CommandResponse cr = ExecuteProcessInternal(psInfo, true);
            // When elevated, the streams are not redirected, so Output and Error are empty strings
            // and only Message has content.
            WriteLog(cr.Output);
            WriteLog(cr.Error);
            WriteLog(cr.Message);
            return cr;
        }

        public CommandResponse ExecuteCommand(string command, string app, CommandExecOptions options)
        {
            // An empty app falls back to cmd.exe. The command is then passed as cmd's raw
            // arguments, without /c.
            if (string.IsNullOrEmpty(app))
                app = "cmd.exe"; 

            // Null options count as not elevated, so both streams are redirected. Unlike
            // ExecuteCommandCmd, no start and end times are added and nothing is logged.
            var psInfo = new ProcessStartInfo(app, command)
            {
                CreateNoWindow = true,
                UseShellExecute = options?.RunAsAdmin == true,
                RedirectStandardError = options?.RunAsAdmin != true,
                RedirectStandardOutput = options?.RunAsAdmin != true
            };
            if (options?.RunAsAdmin == true)
                psInfo.Verb = "runas";

            var cr = ExecuteProcessInternal(psInfo, false);
            return cr;
        }
        
        public static string GetAppPath()
        {
            var appPath = AppDomain.CurrentDomain.BaseDirectory;
            // The trailing backslash lets callers append a file name directly.
            if (!appPath.EndsWith("\\"))
                appPath += "\\";

            return appPath;
        }

        /// <summary>
        /// Retorna o caminho da pasta System32. Quando a aplicação for 32 bits, e estiver rodando em um Windows de 64 bits, retorna o caminho da pasta "sysnative" onde estão os executáveis de 64 bits do windows - system32.
        /// </summary>
        /// <returns></returns>
        public static string GetSystem32Path()
        {
            var caminhoSystem32 = Path.Combine(Environment.ExpandEnvironmentVariables("%windir%"), "system32");
            // A 32-bit process on 64-bit Windows is redirected from system32 to SysWOW64; the
            // sysnative alias reaches the real 64-bit folder.
            if (Environment.Is64BitOperatingSystem && !Environment.Is64BitProcess)
                caminhoSystem32 = Path.Combine(Environment.ExpandEnvironmentVariables("%windir%"), "sysnative");

            return caminhoSystem32;
        }
        /// <summary>
        /// Retorna o caminho do do powershell 64bits. Caso o windows for 32bits, será retornado apenas "powershell.exe".
        /// </summary>
        /// <returns></returns>
        public static string GetPowerShellPath()
        {
            var caminho = Path.Combine(GetSystem32Path(), "WindowsPowerShell", "v1.0", "powershell.exe");
            // If the full path is missing, the bare name is left for the system to resolve through
            // PATH.
            if (!File.Exists(caminho))
                caminho = "powershell.exe";
            return caminho;
        }
        #endregion
    }
}
