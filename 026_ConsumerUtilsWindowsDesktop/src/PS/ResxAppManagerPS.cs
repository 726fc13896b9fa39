/*
 * Names the PowerShell scripts embedded as manifest resources and loads one by name. The
 * properties only return resource names. GetResourceContent reads the named resource from the
 * entry assembly and passes its text through PSScriptTokens.Resolve, so callers receive scripts
 * with the share credential tokens already filled in.
 */
using System;
using System.IO;
using System.Reflection;
using Consumer.Utils.WindowsDesktop.PS;

namespace Consumer.Utils.WindowsDesktop.PS
{
    public class ResxAppManagerPS
    {
        #region Scripts de compartilhamento PowerShell

        public static string ResxPSComandaCompartilhaPastaFotos
        {
            get { return "WindowsApp.Produtos.Scripts.CompartilhaPastaFotos.ps1"; }
        }

        public static string ResxPSComandaCopiaFotosServidor
        {
            get { return "WindowsApp.Produtos.Scripts.CopiaFotosServidor.ps1"; }
        }

        public static string ResxPSCriaUsuarioWindows
        {
            get { return "WindowsApp.Produtos.Scripts.CriaUsuarioWindows.ps1"; }
        }

        public static string ResxPSTotemCompartilhaPastas
        {
            get { return "WindowsApp.Totem.Scripts.CompartilhaPastas.ps1"; }
        }

        public static string ResxPSTotemCopiaPastas
        {
            get { return "WindowsApp.Totem.Scripts.CopiaPastas.ps1"; }
        }

        public static string ResxPSTotemCopiaPastasServidor
        {
            get { return "WindowsApp.Totem.Scripts.CopiaPastasServidor.ps1"; }
        }

        public static string ResxPSTotemCriarAtalho
        {
            get { return "WindowsApp.Totem.Scripts.CriarAtalhoTotem.ps1"; }
        }

        public static string ResxPSFiscalCompartilhaPastaXmls
        {
            get { return "WindowsApp.Fiscal.Scripts.CompartilhaPastaXmlsFiscal.ps1"; }
        }

        public static string GetResourceContent(string resxName)
        {
            string content = null;
            // The lookup uses the entry assembly, the running executable, not this library's
            // assembly, and the name must match exactly.
            Stream stream = Assembly.GetEntryAssembly().GetManifestResourceStream(resxName);

            if (stream == null)
            {
                throw new InvalidOperationException($"Recurso de script PowerShell não encontrado: {resxName}.");
            }

            // This StreamReader overload still honours a byte order mark, so Encoding.Default
            // applies only to resources that have none.
            using (StreamReader sr = new StreamReader(stream, System.Text.Encoding.Default))
            {
                content = sr.ReadToEnd();
            }

            // Resolve throws when an upper-case double-brace token remains, so a script with an
            // unknown placeholder never reaches the caller.
            return PSScriptTokens.Resolve(content);
        }
        #endregion
    }
}
