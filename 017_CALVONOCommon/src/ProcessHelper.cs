using System.Diagnostics;

namespace CALVONO.Common
{
    /// <summary>
    /// Looks up and ends local processes by name (the name without ".exe", as Process.ProcessName gives it).
    /// </summary>
    public static class ProcessHelper
    {
        public static bool RetornaStatusProcesso(string nomeProcesso)
        {
            return Process.GetProcessesByName(nomeProcesso).Length > 0;
        }

        public static void EncerrarProcesso(string nomeProcesso)
        {
            foreach (var processo in Process.GetProcessesByName(nomeProcesso))
                processo.Kill();
        }

        /// <summary>
        /// Ends every process of that name and waits up to the given milliseconds for each to exit.
        /// </summary>
        public static void EncerrarProcessoWaitForExit(string nomeProcesso, int milissegundos)
        {
            foreach (var processo in Process.GetProcessesByName(nomeProcesso))
            {
                processo.Kill();
                processo.WaitForExit(milissegundos);
            }
        }
    }
}
