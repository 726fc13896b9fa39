/*
 * Builds the download, help and installer addresses the program uses as static string properties
 * that are recomputed on each read; nothing is fetched here. Most are composed from Site or
 * UrlBase, so changing either moves every address built on it, while the GitHub-hosted Firebird 4
 * installers and the TeamViewer link stand alone. The Firebird 4 installers come in Win32/x64
 * pairs for the caller to choose from, whereas InstaladorFirebirdCustom picks its own variant by
 * operating system.
 */
using System;

namespace Consumer.Common
{
    public class DownloadHelper
    {
        /// <summary>
        /// Host name without a scheme, so UrlAjuda and UrlDownload, which append to it directly,
        /// also come back without one, whereas UrlPrimeirosPassos prefixes https.
        /// </summary>
        public static string Site => "loja-pdv.example";

        public static string UrlAjuda
        {
            get
            {
                return Site + "/help-chat.html";
            }
        }

        public static string UrlDownload
        {
            get
            {
                return Site + "/download-sucesso";
            }
        }

        public static string UrlPrimeirosPassos
        {
            get
            {
                return $"https://{Site}/primeiros-passos";
            }
        }

        /// <summary>
        /// UrlBase carries the scheme, so every address built from it is absolute.
        /// </summary>
        public static string UrlBase
        {
            get
            {
                return "https://files.loja-pdv.example/public";
            }
        }
        public static string UrlSetup
        {
            get
            {
                return UrlBase + "/setup";
            }
        }

        /// <summary>
        /// Gera o nome do arquivo de instalação conforme a versão informada
        /// </summary>
        /// <param name="versao"></param>
        /// <returns></returns>
        public static string ObterSetupPorVersao(string versao)
        {
            // versao is inserted verbatim: "1.2.3" gives .../setup/Setup-Consumer-1.2.3.exe, and
            // null or empty leaves Setup-Consumer-.exe.
            return $@"{UrlSetup}/Setup-Consumer-{versao}.exe";
        }

        /// <summary>
        /// Retorna a URL base para baixar os arquivos do Firebird
        /// </summary>
        public static string UrlFirebird
        {
            get
            {
                return UrlBase + "/firebird";
            }
        }
        public static string InstaladorFirebirdCustom
        {
            get
            {
                string fileToDownload = "";

                // Tests the operating system's bitness, not the process's, so a 32-bit process on
                // 64-bit Windows still gets the x64 archive.
                if (Environment.Is64BitOperatingSystem)
                {
                    fileToDownload = UrlFirebird + "/Firebird-2.5.6.27020-0_x64.zip";
                }
                else
                {
                    fileToDownload = UrlFirebird + "/Firebird-2.5.6.27020-0_Win32.zip";
                }

                return fileToDownload;
            }
        }

        #region FIREBIRD 4 - RELEASES DO GITHUB
        /// <summary>
        /// The release tag is fixed in this path and the version is repeated in the two file names
        /// below, so moving to another release means editing both places together.
        /// </summary>
        public static string UrlFirebirdGit
        {
            get
            {
                return "https://github.com/FirebirdSQL/firebird/releases/download/v4.0.2";
            }
        }

        public static string InstaladorFirebird4Url86
        {
            get
            {
                return $@"{UrlFirebirdGit}/Firebird-4.0.2.2816-0-Win32.exe";
            }
        }

        public static string InstaladorFirebird4Url64
        {
            get
            {
                return $@"{UrlFirebirdGit}/Firebird-4.0.2.2816-0-x64.exe";
            }
        }
        #endregion


        #region FIREBIRD 4 - RELEASES CONSUMER

        /// <summary>
        /// Uses the same installer file names as the GitHub pair above, but served from UrlFirebird
        /// instead.
        /// </summary>
        public static string InstaladorFirebird4Url86Consumer
        {
            get
            {
                return UrlFirebird + "/Firebird-4.0.2.2816-0-Win32.exe";
            }
        }

        public static string InstaladorFirebird4Url64Consumer
        {
            get
            {
                return UrlFirebird + "/Firebird-4.0.2.2816-0-x64.exe";
            }
        }
        /// <summary>
        /// Zip packages rather than executables, one per architecture.
        /// </summary>
        public static string InstaladorFirebird4UrlExclusivo86
        {
            get
            {
                return UrlFirebird + "/Firebird-Consumer4-Win32.zip";
            }
        }

        public static string InstaladorFirebird4UrlExclusivo64
        {
            get
            {
                return UrlFirebird + "/Firebird-Consumer4-Win64.zip";
            }
        }
        #endregion

        public static string UrlNeverstop
        {
            get
            {
                return UrlBase + "/neverstop";
            }
        }

        public static string InstaladorNeverStop
        {
            get
            {
                return $@"{UrlNeverstop}/ns.zip";
            }
        }

        /// <summary>
        /// An absolute address that does not depend on Site or UrlBase.
        /// </summary>
        public static string InstaladorTeamViewer
        {
            get
            {
                return "https://get.teamviewer.com/consumer";
            }
        }

        /// <summary>
        /// The four WhatsApp resources share the whatsapp folder under UrlBase.
        /// </summary>
        public static string UrlWhatsAppBot
        {
            get
            {
                return UrlBase + "/whatsapp/wa.js";
            }
        }

        public static string UrlWhatsAppWeb
        {
            get
            {
                return UrlBase + "/whatsapp/web.whatsapp.html";
            }
        }

        public static string UrlWhatsAppBotPrompt
        {
            get
            {
                return UrlBase + "/whatsapp/prompt.txt";
            }
        }

        public static string UrlWhatsAudioProcessing
        {
            get
            {
                return UrlBase + "/whatsapp/audio_processing.zip";
            }
        }

        public static string UrlComponentesFiscalTS
        {
            get { return UrlBase + "/componente"; }
        }

        /// <summary>
        /// The NFC-e and NF-e file names embed a version number, while the CFe-SAT one has none.
        /// </summary>
        public static string InstaladorComponenteFiscalNFCeTS
        {
            get
            {
                return $@"{UrlComponentesFiscalTS}/setup_nfce_11.1.7.40.zip";
            }
        }

        public static string InstaladorComponenteFiscalNFeTS
        {
            get
            {
                return $@"{UrlComponentesFiscalTS}/setup_nfe_14.1.6.114.zip";
            }
        }

        public static string InstaladorComponenteFiscalCFeSatTS
        {
            get
            {
                return $@"{UrlComponentesFiscalTS}/setup_cfesat.zip";
            }
        }
    }

}
