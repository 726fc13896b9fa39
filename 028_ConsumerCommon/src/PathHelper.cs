using System;
using System.Diagnostics;
using System.IO;

namespace Consumer.Common
{
    /// <summary>
    /// Local folders and files used by the system. Most are under AppDataFolder, while the site and
    /// fiscal component paths are fixed absolute Windows paths.
    /// </summary>
    public class PathHelper
    {
        /// <summary>
        /// Retorna o caminho da pasta Program Files
        /// </summary>
        public static string ProgramFiles
        {
            // Expanded on every read. In a 32-bit process on 64-bit Windows this gives the x86
            // folder, which is why ProgramFilesW6432 exists.
            get { return Environment.ExpandEnvironmentVariables("%ProgramFiles%"); }
        }

        /// <summary>
        /// Retorna o caminho da pasta Program Files (x86)
        /// </summary>
        public static string ProgramFilesx86
        {
            get { return Environment.ExpandEnvironmentVariables("%ProgramFiles(x86)%"); }
        }

        /// <summary>
        /// %ProgramW6432% always points at the 64-bit Program Files folder, whatever the bitness of
        /// the process.
        /// </summary>
        public static string ProgramFilesW6432
        {
            get { return Environment.ExpandEnvironmentVariables("%ProgramW6432%"); }
        }

        /// <summary>
        /// Pasta atual da aplicacao
        /// </summary>
        public static string AppFolder
        {
            get
            {
                // Depends on the process working directory, which can differ from the folder
                // holding the executable.
                return Environment.CurrentDirectory;
            }
        }

        /// <summary>
        /// Pasta AppData para armazenar informacoes relativas da aplicacao, nao do Windows
        /// </summary>
        public static string AppDataFolder
        {
            get
            {
                // Per-user local AppData, so each Windows user gets separate database, log and
                // config locations.
                return Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\CALVONO Tecnologia\CreateInstall";
            }
        }

        /// <summary>
        /// Local onde ficam armazenados todos os backups criados antes dos updates.
        /// </summary>
        public static string PastaBackupsUpdate => Path.Combine(AppDataFolder, "Bkps", "Updates");

        /// <summary>
        /// Pasta de Logs do sistema
        /// </summary>
        public static string LogFolder =>
            Path.Combine(AppDataFolder, @"Logs");

        /// <summary>
        /// Pasta de Logs fiscais do sistema
        /// </summary>
        public static string LogFolderFiscal =>
            Path.Combine(LogFolder, @"Fiscal");

        /// <summary>
        /// Pasta automatica de backups do sistema
        /// </summary>
        public static string AutomaticBackupFolder => Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\Consumer\backups_automaticos\";

        /// <summary>
        /// Local onde o usuario ira armazenar o DB
        /// </summary>
        public static string ArquivoBD { get { return AppDataFolder + @"\CONSUMER.FDB"; } }

        /// <summary>
        /// Arquivo da Configuracao do Servidor do Firebird
        /// </summary>
        public static string ArquivoConfigServidor { get { return AppDataFolder + @"\version"; } }

        /// <summary>
        /// Arquivo de controle dos DBs que foram instalados no template durante a 
        /// instalacao do Servidor do Firebird
        /// </summary>
        public static string ArquivoInstalacaoFirebird { get { return AppDataFolder + @"\fbinstall.json"; } }

        /// <summary>
        /// Arquivo do Cliente do Firebird
        /// </summary>
        public static string ArquivoConfigCliente { get { return AppDataFolder + @"\fbconfig"; } }

        /// <summary>
        /// Pasta da validação de backup
        /// </summary>
        public static string InternalBackupValidationFolder()
        {
            var folder = Path.Combine(AppDataFolder, "Bkps", "ValTmp");
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }
            return folder;
        }

        /// <summary>
        /// Resolves through the x86 Program Files special folder and ends with a separator, so the
        /// caller can append a file name directly.
        /// </summary>
        public static string PastaArquivos { get { return Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86) + @"\CALVONO Tecnologia\Consumer\Arquivos\"; } }

        /// <summary>
        /// Pasta de processamento de arquivos de audio.
        /// </summary>
        public static string PastaProcessadorAudio => Path.Combine(AppDataFolder, "Audio");

        public static string PathInstaladorFirebird
        {
            get
            {
                var caminho = PastaArquivos;

                return Path.Combine(caminho, "WindowsApp.InstaladorFirebird.exe");
            }
        }

        /// <summary>
        /// Under a debugger this uses the installed folder (see ObterCaminhoApp), not the build
        /// output.
        /// </summary>
        public static string PathUtilitarioFirebird => Path.Combine(ObterCaminhoApp(), "UtilitarioFirebirdConsumer.exe");

        /// <summary>
        /// Pasta de instalacao de consumer-mobile no servidor do Consumer
        /// </summary>
        public static string CaminhoMobile { get { return @"C:\Sites\ComandaMobile"; } }

        /// <summary>
        /// Pasta padrao para gravar as imagens dos produtos para a consumer-mobile
        /// </summary>
        public static string CaminhoFotosMobile { get { return CaminhoMobile + @"\Content\Images\Cardapio"; } }

        /// <summary>
        /// Caminho da foto padrao do produto para producao para a consumer-mobile
        /// </summary>
        public static string FotoPadraoProduto
        {
            get
            {
                return Path.Combine(CaminhoFotosMobile, "0.png");
            }
        }

        /// <summary>
        /// Pasta padrao para gravar as imagens customizadas de logos para uso do motoboy envio whatsapp na consumer-mobile
        /// </summary>
        public static string CaminhoLogosDeliveryCustom => Path.Combine(AppDataFolder, "dclogo");

        /// <summary>
        /// Pasta de instalacao do novo frontend dos totens
        /// </summary>
        public static string CaminhoTotem { get { return @"C:\Sites\Totem"; } }

        /// <summary>
        /// Pasta padrao para gravar as imagens dos produtos para a consumer-totem-new
        /// </summary>
        public static string CaminhoFotosTotem { get { return CaminhoTotem + @"\images\showing"; } }

        /// <summary>
        /// Pasta padrao para gravar os arquivos das videos/imagens dos sliders para a consumer-totem-new
        /// </summary>
        public static string CaminhoFotosSlidersTotem { get { return CaminhoTotem + @"\images\showing\slides"; } }

        /// <summary>
        /// Pasta de instalacao da ConsumerApi
        /// </summary>
        public static string CaminhoConsumerApi { get { return @"C:\Sites\ConsumerApi\publish"; } }

        /// <summary>
        /// Pasta de logs da ConsumerApi
        /// </summary>
        public static string CaminhoLogsConsumerApi { get { return @"C:\Sites\ConsumerApi\logs"; } }

        /// <summary>
        /// Creates the totem site folder and its image and slider subfolders if they are missing;
        /// the calls are in parent-to-child order.
        /// </summary>
        public static void TotemValidationFolder()
        {
            if (!System.IO.Directory.Exists(CaminhoTotem))
            {
                System.IO.Directory.CreateDirectory(CaminhoTotem);
            }

            if (!System.IO.Directory.Exists(CaminhoFotosTotem))
            {
                System.IO.Directory.CreateDirectory(CaminhoFotosTotem);
            }

            if (!System.IO.Directory.Exists(CaminhoFotosSlidersTotem))
            {
                System.IO.Directory.CreateDirectory(CaminhoFotosSlidersTotem);
            }
        }

        //ACBR
        public static string ArquivoIniBalancaACBr { get { return AppDataFolder + @"\ACBrLib.ini"; } }

        public static string ArquivoLogBalancaACBr { get { return AppDataFolder + @"\ACBrBal.log.txt"; } }

        public static string CaminhoInstalacaoComponenteFiscalNFCe =>
            @"C:\Program Files\GalroNix\NFCe";

        public static string CaminhoDllComponenteFiscalNFCe =>
            @"C:\Windows\System32\NFCeX.ocx";

        public static string CaminhoInstalacaoComponenteFiscalNFe =>
            @"C:\Program Files\GalroNix\NFe";

        public static string CaminhoDllComponenteFiscalNFe =>
            @"C:\Windows\System32\NFeX.dll";

        public static string CaminhoInstalacaoTefHubElgin =>
            @"C:\Elgin\TEF";

        public static string CaminhoLogsTefHubElgin =>
            Path.Combine(CaminhoInstalacaoTefHubElgin, "log");

        /// <summary>
        /// Uses the application base directory normally. Under a debugger it uses the installed
        /// folder, chosen by process bitness.
        /// </summary>
        public static string ObterCaminhoApp()
        {
            string caminho;

            if (!Debugger.IsAttached)
            {
                caminho = AppContext.BaseDirectory;
            }
            else
            {
                caminho = Path.Combine(Environment.Is64BitProcess ? ProgramFiles : ProgramFilesx86, @"CALVONO Tecnologia\Consumer\Arquivos");
            }

            return caminho;
        }

        /// <summary>
        /// Only under a debugger: walks up from the current directory to the nearest parent folder
        /// named "PDV". Returns null when not debugging or when no such folder exists. The current
        /// directory itself is never checked, only its parents.
        /// </summary>
        public static string ObterCaminhoRaizAppDebug()
        {
            string caminho = null;

            if (!Debugger.IsAttached)
            {
                return caminho;
            }

            DirectoryInfo directoryInfo;
            var diretorioAtual = Directory.GetCurrentDirectory();
            do
            {
                directoryInfo = Directory.GetParent(diretorioAtual);

                if (directoryInfo == null)
                {
                    return caminho;
                }

                diretorioAtual = directoryInfo.FullName;
            }
            while (directoryInfo.Name != "PDV");

            caminho = diretorioAtual;

            return caminho;
        }

        /// <summary>
        /// Like ObterCaminhoApp, but under a debugger it picks the x86 folder by operating system
        /// bitness, for 32-bit components.
        /// </summary>
        public static string ObterCaminhoApp32()
        {
            string caminho;

            if (!Debugger.IsAttached)
            {
                caminho = AppContext.BaseDirectory;
            }
            else
            {
                caminho = Path.Combine(Environment.Is64BitOperatingSystem ? ProgramFilesx86 : ProgramFiles, @"CALVONO Tecnologia\Consumer\Arquivos");
            }
            return caminho;
        }

        public static string LogFolderFiscalNFCe =>
        Path.Combine(LogFolderFiscal, "LogsNFCe");

        public static string LogFolderFiscalNFe =>
        Path.Combine(LogFolderFiscal, "LogsNFe");

        public static string XMLDestinatarioNFCeFolder =>
        Path.Combine(AppDataFolder, "XMLDestinatarioNFCe");

        public static string XMLDestinatarioNFeFolder =>
        Path.Combine(AppDataFolder, "XMLDestinatarioNFe");

        public static string FolderXmlNF =>
            Path.Combine(AppDataFolder, "NF_XML");

        //debug

        public static string ArquivoDebugConfigFiscal { get { return AppDataFolder + @"\debugfiscal"; } }

        /// <summary>
        /// Returns false if either path is null or blank. Both paths are made absolute, trailing
        /// separators are removed, and case is ignored, so "C:\A\" equals "c:\a". GetFullPath can
        /// throw on invalid path characters.
        /// </summary>
        public static bool PathsAreEqual(string path1, string path2)
        {
            if (string.IsNullOrWhiteSpace(path1) || string.IsNullOrWhiteSpace(path2))
            {
                return false;
            }

            path1 = Path.GetFullPath(path1).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            path2 = Path.GetFullPath(path2).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);

            return string.Equals(path1, path2, StringComparison.OrdinalIgnoreCase);
        }
    }
}
