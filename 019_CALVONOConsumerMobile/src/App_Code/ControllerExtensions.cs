/*
 * Session-based timing helpers for MVC controllers. LogExecution stores the current time under a
 * key. LogLastExecution later reads that key and logs the elapsed milliseconds together with the
 * user and the request's user agent. ExecutadoRecentemente reads the same kind of entry to tell
 * whether an action ran within a given number of seconds. The stored value must convert to
 * DateTime; if it doesn't, LogLastExecution logs nothing and ExecutadoRecentemente returns false.
 */
using System;
using System.Web.Mvc;
using Consumer.Utils.Extensions.Logging;

namespace CALVONO.Consumer.Mobile.App_Code
{
    public static class ControllerExtensions
    {
        /// <summary>
        ///     Exibe o nome do controller anterior e o tempo levado de um controller para outro.
        /// </summary>
        public static void LogLastExecution(this Controller self, string name, AppUserComanda user)
        {
            // Stays -1 when nothing is stored under name, so a call without an earlier
            // LogExecution logs "ms: -1".
            int milisegundos = -1;

            if (AppFacade.Logger == null)
                return;

            var previousTime = self.Session[name];

            if (previousTime != null)
            {
                try
                {
                    var prev = Convert.ToDateTime(previousTime);
                    milisegundos = (int)(DateTime.Now - prev).TotalMilliseconds;
                }
                catch (Exception)
                {
                    return;
                }
            }

            // A request without a User-Agent header is logged with the text "desconhecido".
            var dispositivo = self.Request.UserAgent ?? "desconhecido";

            var message = string.Format("Exec {0}: {1} - {2} > ms: {3} - Dispositivo: {4}", name, user.CodigoContato, user.Nome, milisegundos, dispositivo);

            try
            {
                AppFacade.Logger.WriteInfo(message);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        ///     Grava o tempo em que o controller foi acessado
        /// </summary>
        public static void LogExecution(this Controller self, string name)
        {
            self.Session[name] = DateTime.Now;
        }

        /// <summary>
        ///     Verifica se a ação foi executada há alguns segundos
        /// </summary>
        public static bool ExecutadoRecentemente(this Controller self, string chave, int segundos)
        {
            var reg = self.Session[chave];

            if (reg == null)
                return false;

            DateTime dtReg;
            try
            {
                dtReg = Convert.ToDateTime(reg);
            }
            catch (Exception)
            {
                return false;
            }
            // The limit is inclusive: a time stored 10 seconds ago with segundos = 10 gives true,
            // and 11 seconds ago gives false.
            return (DateTime.Now - dtReg).TotalSeconds <= segundos;
        }
    }
}
