/*
 * Starts, stops and checks the Agent and Bot companion executables by process name.
 * GetAppInfoInternal maps each application to its process name, exe name and full path, and the
 * other methods build on it. The public methods wrap the private ones so that any exception is
 * logged rather than thrown. Starting is skipped under an attached debugger unless the caller opts
 * out, and the internal start, stop and check paths use the production location.
 */
using System;
using System.Diagnostics;
using System.IO;
using Consumer.CommonObjects.Logging;
using Consumer.Common;
using Consumer.Utils.Extensions.Logging;
using CALVONO.Common;
using System.Runtime.Versioning;

namespace Consumer.Utils.WindowsDesktop.Utils;

public static class AppUtils
{
    private static AppInfo GetAppInfoInternal(Aplicacoes aplicacao, bool production)
    {
        AppInfo info = null;

        switch (aplicacao)
        {
            case Aplicacoes.Agent:
                info = new AppInfo
                {
                    ProcessName = "ConsumerAgent",
                    ExeName = "ConsumerAgent.exe"
                };
                break;

            case Aplicacoes.Bot:
                info = new AppInfo
                {
                    ProcessName = "ConsumerBot",
                    ExeName = "ConsumerBot.exe"
                };
                break;
        }

        // Applications other than Agent and Bot get null. Callers here then fail on
        // info.ProcessName, and the public wrappers log that exception.
        if (info == null)
            return info;

        var path = PathHelper.ObterCaminhoApp32();

        // Outside production the exe comes from the project's debug build output; for example,
        // Agent resolves to the debug root plus ConsumerAgent\bin\Debug\ConsumerAgent.exe.
        if (!production)
        {
            path = PathHelper.ObterCaminhoRaizAppDebug();

            if (aplicacao == Aplicacoes.Agent)
                path = Path.Combine(path, "ConsumerAgent", "bin", "Debug");
            else if (aplicacao == Aplicacoes.Bot)
                path = Path.Combine(path, "ConsumerBot", "bin", "Debug");
        }

        info.ExePath = Path.Combine(path, info.ExeName);

        return info;
    }

    public static AppInfo GetAppInfo(Aplicacoes aplicacao)
        => GetAppInfoInternal(aplicacao, true);

    public static AppInfo GetAppInfo(Aplicacoes aplicacao, bool production)
        => GetAppInfoInternal(aplicacao, production);

    private static void CheckAndOpenInternal(Aplicacoes aplicacao, bool ignoreDebugMode)
    {
        if (Debugger.IsAttached && !ignoreDebugMode)
            return;

        var info = GetAppInfoInternal(aplicacao, true);

        // The exe is started only when no process with that name is running, so repeated calls do
        // not launch duplicates.
        if (!ProcessHelper.RetornaStatusProcesso(info.ProcessName))
            Process.Start(info.ExePath);
    }

    private static void CloseInternal(Aplicacoes aplicacao, bool waitForExit = false)
    {
        var info = GetAppInfoInternal(aplicacao, true);

        if (ProcessHelper.RetornaStatusProcesso(info.ProcessName))
        {
            // Without waitForExit the process is ended without waiting; with it, 10000 is passed
            // as the wait limit.
            if (!waitForExit)
                ProcessHelper.EncerrarProcesso(info.ProcessName);
            else
                ProcessHelper.EncerrarProcessoWaitForExit(info.ProcessName, 10000);
        }
    }

    public static void CheckAndOpenExe(ILogger logger, Aplicacoes aplicacao, bool ignoreDebugMode)
    {
        try
        {
            CheckAndOpenInternal(aplicacao, ignoreDebugMode);
        }
        catch (Exception ex)
        {
            logger?.WriteException(ex);
        }
    }

    public static void CloseExe(ILogger logger, Aplicacoes aplicacao, bool waitForExit = false)
    {
        try
        {
            CloseInternal(aplicacao, waitForExit);
        }
        catch (Exception ex)
        {
            logger?.WriteException(ex);
        }
    }

    public static void RestartExe(ILogger logger, Aplicacoes aplicacao)
    {
        bool validateDebugMode = false;

        try
        {
            CloseInternal(aplicacao, true);
            // validateDebugMode is false here, so under an attached debugger the app is closed but
            // not started again.
            CheckAndOpenInternal(aplicacao, validateDebugMode);
        }
        catch (Exception ex)
        {
            logger?.WriteException(ex);
        }
    }

    public static bool CheckRunning(ILogger logger, Aplicacoes aplicacao)
    {
        bool isRunning = false;

        try
        {
            var info = GetAppInfoInternal(aplicacao, true);

            // Any failure, including an unknown application, reads as not running.
            isRunning = ProcessHelper.RetornaStatusProcesso(info.ProcessName);
        }
        catch (Exception ex)
        {
            logger?.WriteException(ex);
        }

        return isRunning;
    }    

}
