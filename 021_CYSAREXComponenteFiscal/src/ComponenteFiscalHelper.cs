/*
 * Checks on disk whether the NFCe and NFe fiscal components are installed, creates each installed
 * component's objects once, and keeps them in static fields for the rest of the program.
 * ComponenteFiscalHelper.Inicializar runs each installation check and then that component's own
 * Inicializar. Each component class has its own initialized flag, so a repeated call changes
 * nothing. Disponivel tells callers whether an instance is ready. Errors are written to the
 * logger, when one is given, and never rethrown.
 */
using System;
using System.IO;
using Consumer.CommonObjects.Logging;
using Consumer.Common;
using Consumer.Utils.Extensions.Logging;

namespace CYSAREX.Componente.Fiscal
{
    public static class ComponenteFiscalHelper
    {
        /// <summary>
        /// Written only by Inicializar. If a disk check throws, the field keeps its previous value.
        /// </summary>
        public static bool componenteFiscalNFCeInstalado;
        public static bool componenteFiscalNFeInstalado;

        public static void Inicializar(ILogger logger, string cnpjConsumer)
        {
            try
            {
                componenteFiscalNFCeInstalado = VerificaComponenteNFCeInstalado();
                if (componenteFiscalNFCeInstalado)
                {
                    ComponenteFiscalNFCeTS.Inicializar(logger);
                
                }

                componenteFiscalNFeInstalado = VerificaComponenteNFeInstalado();
                if (componenteFiscalNFeInstalado)
                {
                    ComponenteFiscalNFeTS.Inicializar(logger, cnpjConsumer);

                }
            }
            catch (Exception ex)
            {
                // Reached only when a disk check throws, because each component's Inicializar
                // catches its own errors. If the NFCe check fails, the NFe step is skipped as
                // well.
                string msg = "Ocorreu um erro ao verificar instalação e tentar instanciar os componentes fiscais CYSAREX." + Environment.NewLine + ex.Message;
                if (logger != null)
                    logger.WriteError(msg);
            }
        }
        /// <summary>
        /// All three conditions must hold: the folder exists, it holds at least one file directly
        /// (subfolders don't count), and the DLL file exists.
        /// </summary>
        public static bool VerificaComponenteNFCeInstalado()
        {
            if (!Directory.Exists(PathHelper.CaminhoInstalacaoComponenteFiscalNFCe))
                return false;

            if (Directory.GetFiles(PathHelper.CaminhoInstalacaoComponenteFiscalNFCe).Length == 0)
                return false;

            if (!File.Exists(PathHelper.CaminhoDllComponenteFiscalNFCe))
                return false;

            return true;
        }

        public static bool VerificaComponenteNFeInstalado()
        {
            if (!Directory.Exists(PathHelper.CaminhoInstalacaoComponenteFiscalNFe))
                return false;

            if (Directory.GetFiles(PathHelper.CaminhoInstalacaoComponenteFiscalNFe).Length == 0)
                return false;

            if (!File.Exists(PathHelper.CaminhoDllComponenteFiscalNFe))
                return false;

            return true;
        }
    }

    public static class ComponenteFiscalNFCeTS
    {
        public static NFCeX.spdNFCeX NFCe;
        public static NFCeDataSetX.spdNFCeDataSetX NFCeDataSet;

        /// <summary>
        /// True only after a run of Inicializar reaches its end. A failed run leaves the flag
        /// false, so a later call tries again.
        /// </summary>
        public static bool Disponivel { get { return NFCeInicializado && NFCe != null; } }

        public static bool NFCeInicializado = false;
        public static string versaoComponenteNFCe = "";
        public static void Inicializar(ILogger logger)
        {
            try
            {
                // When a retry follows a failed attempt, the instances from that attempt are
                // replaced with new ones.
                if (NFCeInicializado)
                    return;

                if (logger != null)
                    logger.WriteInfo("Instanciando o componente NFCe");

                NFCe = new NFCeX.spdNFCeX();
                NFCeDataSet = new NFCeDataSetX.spdNFCeDataSetX();
                // The result of ListarCertificados is discarded. If the call throws, the catch
                // runs and NFCeInicializado stays false.
                NFCe.ListarCertificados("|");

                versaoComponenteNFCe = NFCe.Versao;

                NFCeInicializado = true;
            }
            catch (Exception ex)
            {
                string msg = "Ocorreu um erro ao tentar instanciar o componente fiscal NFCe." + Environment.NewLine + ex.Message;
                if (logger != null)
                    logger.WriteError(msg);
            }
        }
    }

    public static class ComponenteFiscalNFeTS
    {
        public static NFeX.spdNFeX NFe;
        public static NFeDataSetX.spdNFeDataSetX NFeDataSet;

        public static bool Disponivel { get { return NFeInicializado && NFe != null; } }

        public static bool NFeInicializado = false;
        public static string versaoComponenteNFe = "";
        public static void Inicializar(ILogger logger, string cnpjConsumer)
        {
            try
            {
                if (NFeInicializado)
                    return;

                if (logger != null)
                    logger.WriteInfo("Instanciando o componente NFe");

                NFe = new NFeX.spdNFeX();
                NFeDataSet = new NFeDataSetX.spdNFeDataSetX();
                if (VersaoHomologada(NFe.Versao))
                    NFe.ConfigurarSoftwareHouse(cnpjConsumer, "SOFTWARE_HOUSE_TOKEN_PLACEHOLDER");

                versaoComponenteNFe = NFe.Versao;

                NFeInicializado = true;
            }
            catch (Exception ex)
            {
                string msg = "Ocorreu um erro ao tentar instanciar o componente fiscal NFe." + Environment.NewLine + ex.Message;
                if (logger != null)
                    logger.WriteError(msg);
            }
        }

        public static bool VersaoHomologada(string versaoInstalada)
        {
            var versaoMinimaHomologada = new Version("13.1.94.75");

            return new Version(versaoInstalada) >= versaoMinimaHomologada;
        }
    }
}
