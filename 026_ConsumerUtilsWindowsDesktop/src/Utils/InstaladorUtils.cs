/*
 * Reports whether the process named WindowsApp.InstaladorFirebird is running. If the lookup
 * throws, the exception is logged and the process is treated as not running.
 */
using Consumer.Utils.Extensions.Logging;
using CALVONO.Common;
using System;

namespace Consumer.Utils.WindowsDesktop.Utils
{
    public static class InstaladorUtils
    {
        public static bool CheckInstaladorFbOpened(CommonObjects.Logging.ILogger logger)
        {
            bool opened = false;

            try
            {
                opened = ProcessHelper.RetornaStatusProcesso("WindowsApp.InstaladorFirebird");
            }
            catch (Exception ex)
            {
                logger?.WriteException(ex);
            }

            return opened;
        }
    }
}
