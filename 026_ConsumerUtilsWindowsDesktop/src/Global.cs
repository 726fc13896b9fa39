/*
 * Produces a stable identity for the machine from three values: the volume serial of drive C:, the
 * processor ID and the main network MAC address. Each value is kept as a one-line, encrypted,
 * hidden file in AppDataFolder, so it survives when the hardware query fails. For disk and
 * processor the live query comes first and the file is the fallback; for the MAC address the file
 * comes first, and the live query is used only when no readable file exists. When neither yields a
 * value, a new GUID is generated and written, so later calls read the same GUID back.
 * GetMachineInfo runs the three ObterGravar methods in that order and gathers their results.
 */
using System;
using System.IO;
using CALVONO.Common;
using CALVONO.Gestor.Services;
using System.Threading;
using CALVONO.Client.CommConnectors;
using Consumer.CommonObjects;
using Consumer.CommonObjects.Responses;
using Consumer.Utils.Extensions.Logging;
using Consumer.Utils.Extensions.Responses;
using Consumer.CommonObjects.Logging;

namespace Consumer.Utils.WindowsDesktop
{
    public class Global
    {
        /// <summary>
        /// File names inside AppDataFolder for the cached disk, processor and MAC values; they are
        /// also the codes GetMensagemDetalheInternal uses to pick the component.
        /// </summary>
        private const string ARQUIVO_HD = "h";
        private const string ARQUIVO_CPU = "c";
        private const string ARQUIVO_MACADDRESS = "m";
        private ILogger logger;

        /// <summary>
        /// Folder of the cached files, read on every call; paths are built by plain concatenation
        /// with a backslash, e.g. &lt;AppDataFolder&gt;\h for the disk serial, so changing it
        /// redirects all later reads and writes.
        /// </summary>
        public string AppDataFolder { get; set; }

        public Global(ILogger logger, string appDataFolder)
        {
            this.logger = logger;
            this.AppDataFolder = appDataFolder;
        }

        /// <summary>
        /// Builds a Portuguese message saying WMI could not identify a component and advising a
        /// Windows restart or repair; the component phrase comes from the file-name code, and any
        /// other code leaves "?" in the sentence.
        /// </summary>
        private static string GetMensagemDetalheInternal(string tipoHardware)
        {
            string componente = "?";
            if (tipoHardware == ARQUIVO_HD)
            {
                componente = "da unidade de armazenamento";
            }
            else if (tipoHardware == ARQUIVO_CPU)
            {
                componente = "da unidade de processamento";
            }
            else if (tipoHardware == ARQUIVO_MACADDRESS)
            {
                componente = "da placa de rede";
            }
            return "Erro de WMI: Não foi possível detectar a identificação física " + componente + " do computador. Por favor, tente reiniciar o Windows." + Environment.NewLine +
                "Caso essa mensagem persista, pode ser necessário restaurar ou reinstalar o Windows para correção." + Environment.NewLine +
                "É recomendada a análise por um técnico de informática local." + Environment.NewLine +
                "O sistema pode não funcionar como esperado enquanto esse erro estiver ocorrendo no Windows. ";
        }

        /// <summary>
        /// Returns the decrypted first line of the cached file, or null when the file does not
        /// exist or when reading or decrypting throws; every exception is logged and swallowed, so
        /// callers only ever see null.
        /// </summary>
        private string LerArquivoTextoWmi(string tipoHardware)
        {
            string identificacao = null;

            string pathFile = AppDataFolder + @"\" + tipoHardware;
            if (!File.Exists(pathFile))
            {
                return identificacao;
            }

            try
            {
                string identificacaoCriptografada;
                using (StreamReader sr = new StreamReader(pathFile))
                {
                    // Only the first line is read, matching the single WriteLine in
                    // GravarArquivoTextoWmi.
                    identificacaoCriptografada = sr.ReadLine();
                }
                // These CryptoLegado arguments must stay identical to the ones in
                // GravarArquivoTextoWmi for a written value to read back.
                identificacao = new CryptoLegado("CHAVE_PLACEHOLDER", SecurityKeys.K2, SecurityKeys.K3, SecurityKeys.DelimitadorEsquerda, SecurityKeys.DelimitadorDireita)
                    .Desencriptar(identificacaoCriptografada);
            }
            catch (FormatException fex)
            {
                this.logger?.WriteException(fex);
            }
            catch (Exception ex)
            {
                this.logger?.WriteException(ex);
            }

            return identificacao;
        }

        /// <summary>
        /// Encrypts the value and writes it as the only line of a hidden file, returning true only
        /// after a completed write; a missing folder, an empty encryption result or any error other
        /// than IOException returns false after logging.
        /// </summary>
        private bool GravarArquivoTextoWmi(string tipoHardware, string identificacao)
        {
            bool sucesso = false;

            if (!Directory.Exists(AppDataFolder))
            {
                this.logger?.WriteAlert("Diretório inexistente: " + AppDataFolder);
                return sucesso;
            }

            string pathFile = AppDataFolder + @"\" + tipoHardware;
            try
            {
                // The old file is removed first because an earlier write left it hidden, and
                // opening a hidden file with the truncating mode StreamWriter uses fails on
                // Windows; a failed delete is only logged and the write is still tried.
                if (File.Exists(pathFile))
                {
                    File.Delete(pathFile);
                }
            }
            catch (IOException ioex)
            {
                this.logger?.WriteException(ioex);
            }
            catch (Exception ex)
            {
                this.logger?.WriteException(ex);
            }

            try
            {
                string identificacaoCriptografada = new CryptoLegado("CHAVE_PLACEHOLDER", SecurityKeys.K2, SecurityKeys.K3, SecurityKeys.DelimitadorEsquerda, SecurityKeys.DelimitadorDireita)
                    .Encriptar(identificacao);
                // An empty ciphertext is raised as a plain Exception that the outer catch logs, so
                // the method returns false without writing anything.
                if (String.IsNullOrEmpty(identificacaoCriptografada))
                {
                    throw new Exception("Não foi possível gravar a identificação do hardware '" + tipoHardware + "': " + identificacao);
                }
                // Up to three write attempts: only IOException counts as a failed attempt and
                // waits 5 seconds before the next, so a persistent lock costs about 10 seconds
                // before false is returned; other exceptions skip the retries and reach the outer
                // catch.
                int tentativaGravacao = 0;
                do
                {
                    if (tentativaGravacao >= 3)
                    {
                        break;
                    }

                    if (tentativaGravacao > 0)
                    {
                        Thread.Sleep(TimeSpan.FromSeconds(5));
                    }

                    try
                    {
                        using (StreamWriter sw = new StreamWriter(pathFile, false))
                        {
                            sw.WriteLine(identificacaoCriptografada);
                            sw.Close();
                        }
                        // The file is hidden only after the write; since sucesso is set after this
                        // call, an IOException here is retried like a failed write.
                        File.SetAttributes(pathFile, FileAttributes.Hidden);

                        sucesso = true;
                    }
                    catch (IOException ioex)
                    {
                        this.logger?.WriteException(ioex);
                        tentativaGravacao++;
                    }
                }
                while (!sucesso);
            }
            catch (Exception ex)
            {
                this.logger?.WriteException(ex);
            }

            return sucesso;
        }

        /// <summary>
        /// Deletes the cached file with up to three attempts on IOException, returning false when
        /// the file is missing or every attempt fails; other exceptions are not caught here and
        /// leave the method.
        /// </summary>
        private bool RemoverArquivoTextoWmi(string tipoHardware)
        {
            bool sucesso = false;

            string pathFile = AppDataFolder + @"\" + tipoHardware;
            if (!File.Exists(pathFile))
            {
                this.logger?.WriteAlert("Arquivo inexistente: " + pathFile);
                return sucesso;
            }

            int tentativa = 0;
            do
            {
                if (tentativa >= 3)
                {
                    break;
                }

                if (tentativa > 0)
                {
                    Thread.Sleep(TimeSpan.FromSeconds(5));
                }

                try
                {
                    File.Delete(pathFile);

                    this.logger?.WriteAlert("Remoção do arquivo '" + pathFile + "'");
                    sucesso = true;
                }
                catch (IOException ioex)
                {
                    this.logger?.WriteException(ioex);
                    tentativa++;
                }

                // This pause runs after every attempt, success included, so a first-try delete
                // takes 5 seconds and three failures take about 25 seconds in total.
                Thread.Sleep(TimeSpan.FromSeconds(5));
            }
            while (!sucesso);

            return sucesso;
        }

        /// <summary>
        /// Returns the disk serial in a SingleResponse, or a failed response carrying the message
        /// when no value is available or it cannot be saved.
        /// </summary>
        public SingleResponse<string> ObterGravarSerialHD()
        {
            SingleResponse<string> response;

            string serialHD = String.Empty;
            bool gravarArq = true;
            try
            {
                // A WMI error or any other exception is only logged; serialHD stays empty and the
                // cached file is tried next.
                serialHD = HardwareManagement.GetSerialHD();
            }
            catch (System.Management.ManagementException mex)
            {
                this.logger?.WriteError(mex.Message);
            }
            catch (Exception ex)
            {
                this.logger?.WriteException(ex);
            }

            // A value read from the file is not written again, while a live serial or a new GUID
            // is rewritten on every call, so the file holds the latest value. Example: WMI fails
            // and no file exists, so a GUID is written, and the next call with WMI still failing
            // reads that GUID back.
            if (String.IsNullOrEmpty(serialHD))
            {
                try
                {
                    serialHD = LerArquivoTextoWmi(ARQUIVO_HD);
                    if (String.IsNullOrEmpty(serialHD))
                    {
                        serialHD = Guid.NewGuid().ToString();
                    }
                    else
                    {
                        gravarArq = false;
                    }
                }
                catch (Exception ex)
                {
                    this.logger?.WriteException(ex);
                    if (!RemoverArquivoTextoWmi(ARQUIVO_HD))
                    {
                        this.logger?.WriteAlert("Não foi possível remover o arquivo: " + ARQUIVO_HD);
                    }
                }
            }

            try
            {
                if (String.IsNullOrEmpty(serialHD))
                {
                    throw new RuleValidationException("Serial HD vazio!");
                }

                // A failed save fails the whole call even though serialHD holds a usable value.
                if (gravarArq && !GravarArquivoTextoWmi(ARQUIVO_HD, serialHD))
                {
                    throw new RuleValidationException("Não foi possível gravar o arquivo: " + ARQUIVO_HD);
                }

                response = new SingleResponse<string>(serialHD);
            }
            catch (RuleValidationException rex)
            {
                this.logger?.WriteError(rex.Message);
                // Only RuleValidationException becomes a failed response here; the message is also
                // logged as an error.
                response = new SingleResponse<string>(false, rex.Message);
            }

            return response;
        }

        /// <summary>
        /// Same flow as ObterGravarSerialHD, using the processor ID and the processor file.
        /// </summary>
        public SingleResponse<string> ObterGravarSerialCPU()
        {
            SingleResponse<string> response;

            string serialCPU = String.Empty;
            bool gravarArq = true;
            try
            {
                serialCPU = HardwareManagement.GetSerialCPUInternal();
            }
            catch (System.Management.ManagementException mex)
            {
                this.logger?.WriteError(mex.Message);
            }
            catch (Exception ex)
            {
                this.logger?.WriteException(ex);
            }

            if (String.IsNullOrEmpty(serialCPU))
            {
                try
                {
                    serialCPU = LerArquivoTextoWmi(ARQUIVO_CPU);
                    if (String.IsNullOrEmpty(serialCPU))
                    {
                        serialCPU = Guid.NewGuid().ToString();
                    }
                    else
                    {
                        gravarArq = false;
                    }
                }
                catch (Exception ex)
                {
                    this.logger?.WriteException(ex);
                    if (!RemoverArquivoTextoWmi(ARQUIVO_CPU))
                    {
                        this.logger?.WriteAlert("Não foi possível remover o arquivo: " + ARQUIVO_CPU);
                    }
                }
            }

            try
            {
                if (String.IsNullOrEmpty(serialCPU))
                {
                    throw new RuleValidationException("Serial CPU vazio!");
                }

                if (gravarArq && !GravarArquivoTextoWmi(ARQUIVO_CPU, serialCPU))
                {
                    throw new RuleValidationException("Não foi possível gravar o arquivo: " + ARQUIVO_CPU);
                }

                response = new SingleResponse<string>(serialCPU);
            }
            catch (RuleValidationException rex)
            {
                this.logger?.WriteError(rex.Message);
                response = new SingleResponse<string>(false, rex.Message);
            }

            return response;
        }

        /// <summary>
        /// Unlike the disk and processor methods, the cached file is read first, and the adapters
        /// are queried only when no value is stored. Once a MAC or GUID is saved, it keeps being
        /// returned even if the adapters change, until that file is removed.
        /// </summary>
        public SingleResponse<string> ObterGravarMacAddress()
        {
            SingleResponse<string> response;
            string macAddress = String.Empty;
            bool gravarArq = true;
            try
            {
                macAddress = LerArquivoTextoWmi(ARQUIVO_MACADDRESS);
            }
            catch (System.Management.ManagementException mex)
            {
                this.logger?.WriteError(mex.Message);
            }
            catch (Exception ex)
            {
                this.logger?.WriteException(ex);
                if (!RemoverArquivoTextoWmi(ARQUIVO_MACADDRESS))
                {
                    this.logger?.WriteAlert("Não foi possível remover o arquivo: " + ARQUIVO_MACADDRESS);
                }
            }

            if (String.IsNullOrEmpty(macAddress))
            {
                try
                {
                    macAddress = HardwareManagement.GetMacAddressPrincipal();                    
                }
                catch (Exception ex)
                {
                    this.logger?.WriteException(ex);
                }

                // Reached when no Ethernet or Wi-Fi interface yields an address or the lookup
                // threw; the generated GUID is logged.
                if (String.IsNullOrEmpty(macAddress))
                {
                    macAddress = Guid.NewGuid().ToString();

                    this.logger?.WriteAlert("Não foi possível obter os detalhes do MAC Adress. Foi criado o GUID: " + macAddress);
                }                    
            }
            else
            {
                // A stored value is returned without rewriting the file.
                gravarArq = false;
            }

            try
            {
                if (String.IsNullOrEmpty(macAddress))
                {
                    throw new RuleValidationException("MAC Address vazio!");
                }

                if (gravarArq && !GravarArquivoTextoWmi(ARQUIVO_MACADDRESS, macAddress))
                {
                    throw new RuleValidationException("Não foi possível gravar o arquivo: " + ARQUIVO_MACADDRESS);
                }

                response = new SingleResponse<string>(macAddress);
            }
            catch (RuleValidationException rex)
            {
                this.logger?.WriteError(rex.Message);
                response = new SingleResponse<string>(false, rex.Message);
            }

            return response;
        }

        /// <summary>
        /// Collects the disk, processor and MAC values in that order, passing each response to
        /// ThrowWhenFalse before copying its Model. Each step may write its file and wait several
        /// seconds on failed writes, so this call can block.
        /// </summary>
        public MachineInfo GetMachineInfo()
        {
            MachineInfo machineInfo = new MachineInfo();

            SingleResponse<string> response = ObterGravarSerialHD();
            response.ThrowWhenFalse();

            machineInfo.SerialHD = response.Model;

            response = ObterGravarSerialCPU();
            response.ThrowWhenFalse();

            machineInfo.SerialCPU = response.Model;

            response = ObterGravarMacAddress();
            response.ThrowWhenFalse();

            machineInfo.MacAddress = response.Model;

            // Logs the three values joined by hyphens when any of them is empty.
            if (String.IsNullOrEmpty(machineInfo.SerialHD) || String.IsNullOrEmpty(machineInfo.SerialCPU) || String.IsNullOrEmpty(machineInfo.MacAddress))
            {
                this.logger?.WriteAlert("MachineInfo: " + machineInfo.SerialHD + "-" + machineInfo.SerialCPU + "-" + machineInfo.MacAddress);
            }

            return machineInfo;
        }
    }
}
