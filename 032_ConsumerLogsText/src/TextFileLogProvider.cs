using Consumer.Common;
using Consumer.CommonObjects;
using Consumer.CommonObjects.Logging;
using Consumer.CommonObjects.Responses;
using Consumer.Logs.LogProvider;
using Consumer.Logs.Text.Extensions;
using Consumer.Logs.Text.Formatters;
using CALVONO.Common;
using CALVONO.Common.Extensions;
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;

namespace Consumer.Logs.Text
{
    /// <summary>
    /// Writes entries to one current file, chosen by the settings, and serializes all file access
    /// on the sincronia lock.
    /// </summary>
    public class TextFileLogProvider : ILogProvider<ILogEntry>
    {
        #region PROPERTIES

        private readonly TextFileLoggerSettings settings;
        /// <summary>
        /// Pause between write attempts, so that a file briefly held by another process can be
        /// released.
        /// </summary>
        private static readonly TimeSpan EsperaEntreTentativas = TimeSpan.FromMilliseconds(10);
        /// <summary>
        /// Maximum number of attempts per entry; after the last IOException the response carries
        /// that exception.
        /// </summary>
        private const int TentativasEscrita = 3;


        /// <summary>Nome de arquivo gerado.</summary>
        public string FileNamePath { get; private set; } = null;

        /// <summary>Manter a data do arquivo para compara em todas as adições de logs.</summary>
        public DateTime CreatedAt { get; private set; }

        /// <summary>
        /// Stays null when ContentType is neither Plain nor Json; Insert then fails with an
        /// exception caught inside Insert.
        /// </summary>
        public ILogFormatter<string> Formatter { get; private set; }

        /// <summary>Objeto de travamento de várias threads ao mesmo tempo.</summary>
        private readonly object sincronia = new object();

        /// <summary>Controlar somente renovações em intervalos de tempo.</summary>
        public VerificadorIntervalo Verificador { get; private set; } = new VerificadorIntervalo(TimeSpan.FromMinutes(5));

        #endregion PROPERTIES

        #region CONSTRUTOR    

        /// <summary>Criar o provedor de log com o formatador conforme o tipo de conteúdo.</summary>
        public TextFileLogProvider
            (TextFileLoggerSettings settings)
        {
            // The formatter is chosen once here, so changing ContentType on the settings later
            // does not change the format.
            this.settings = settings;
            if (settings.ContentType == TextContentTypes.Plain)
            {
                Formatter = new RecordPlainTextFormatter();
            }
            else if (settings.ContentType == TextContentTypes.Json)
            {
                Formatter = new RecordJsonFormatter();
            }
        }

        #endregion CONSTRUTOR

        #region METHODS

        /// <summary>Descobrir a data corrente</summary>
        private void UpdateCreatedAt()
        {
            CreatedAt = DateTime.Now;
        }

        /// <summary>Gravar o texto no caminho e no nome do arquivo informado.</summary>
        private void WriteFile(string path, string content)
        {
            // Opens in append mode with UTF-8, creating the file if it is missing; the file is
            // closed after each line.
            using (var sw = new StreamWriter(path, true, Encoding.UTF8))
            {
                sw.WriteLine(content);
            }
        }

        /// <summary>Escrever itens de inicio de arquivo. Hoje somente em Json.</summary>
        private void WriteStartFile()
        {
            if (settings.ContentType == TextContentTypes.Json)
            {
                // Only the opening bracket is written; each JSON record ends with a comma and no
                // closing bracket is written here.
                WriteFile(FileNamePath, "[");
            }
        }

        /// <summary>Escrever os strings de da parte inicial do texto informado no arquivo informado.</summary>
        private void WriteInitialContent()
        {
            if (settings.FileSettings?.InitialContent != null)
            {
                // Initial content goes through the same formatter, so in Plain mode it is a dated
                // line that Select and ClearDataBefore can parse.
                string initialContent = Formatter.Format(EntryStatus.Other, "Start", settings.FileSettings.InitialContent, null, null);
                WriteFile(FileNamePath, initialContent);
            }
        }

        /// <summary>Copiar o arquivo atual para outro nome com sufixo incremental. 
        /// Caso o nome sufixo incremental já exista, este é incrementado para o próximo que 
        /// ainda não exista.</summary>
        private bool RenameFile()
        {
            bool hasSaved = false;
            string path = Path.GetDirectoryName(FileNamePath);
            string fileName = Path.GetFileNameWithoutExtension(FileNamePath);
            string extension = Path.GetExtension(FileNamePath);

            // Suffixes run from 001 to 999; when all exist, nothing is moved and false is
            // returned.
            for (int i = 1; i < 1000; i++)
            {
                // For example, i = 7 yields "007", giving "name_007.txt".
                string suffix = i.PreencherComZerosEsquerda(3);
                string newFileName = fileName + "_" + suffix + extension;
                string newPath = Path.Combine(path, newFileName);
                if (!File.Exists(newPath))
                {
                    try
                    {
                        File.Move(FileNamePath, newPath);
                        hasSaved = true;
                    }
                    catch (IOException)
                    {
                        // If the target now exists, another process took that name, so the next
                        // suffix is tried; otherwise the move itself failed.
                        if (!File.Exists(newPath))
                        {
                            break;
                        }
                        continue;
                    }
                    catch (Exception) { }
                    break;
                }
            }
            return hasSaved;
        }

        /// <summary>Criar log no caso de algum erro nem a própria app pode registrar.
        /// Assim evitamos dados sem rastro.</summary> 
        private void LogException(Exception ex)
        {
            // Fallback file in the same directory as the log, shared by every provider writing
            // there.
            string fileProvider = $"{nameof(TextFileLogProvider)}.txt";
            string path = Path.GetDirectoryName(FileNamePath);
            string fileName = Path.GetFileNameWithoutExtension(FileNamePath);

            string filePath = Path.Combine(path, fileProvider);
            try
            {
                // Errors while writing this fallback file are swallowed so that logging never
                // throws from here.
                string message = $"[{DateTime.Now.ToStringUniversal()}] {fileName}: {ex.Message}";
                WriteFile(filePath, message);
            }
            catch { }
        }

        /// <summary>Ler a entrada de uma linha pelo formatador; null para as linhas sem entrada.</summary>
        private ILogEntry TransformLine(string line)
        {
            try
            {
                return Formatter.Transform(line);
            }
            catch (Exception)
            {
                return null;
            }
        }

        #endregion METHODS

        #region INSERSIONS

        /// <summary>
        /// Must be called under sincronia. Chooses the file name, renames the file when it is
        /// oversized, and writes header lines when the file is new.
        /// </summary>
        private ProviderPreparationStatus PrepareInternal()
        {
            var statusPreparation = ProviderPreparationStatus.Success;
            bool hasSaved = false;
            var fileOld = FileNamePath;

            UpdateCreatedAt();
            // Names with One and Momentum are computed only once, so a Momentum file keeps its
            // first timestamp until it is renamed.
            if (FileNamePath == null || settings.Occurrence == FileOccurrences.Daily || settings.Occurrence == FileOccurrences.Monthly)
            {
                FileNamePath = settings.GetFileName(CreatedAt);
            }

            //Evitar a solicitação constante em muitas iterações de loops vão bem no período de 5 minutos.
            if (Verificador.Verificar())
            {
                if (settings.FileSettings?.MaxSizeInMb.HasValue == true)
                {
                    if (TextFileLogProviderExtensions.CheckMaxSize(FileNamePath, settings.FileSettings.MaxSizeInMb.Value))
                    {
                        // After the rename, FileNamePath no longer exists, so the next write
                        // starts a new file under the same name.
                        hasSaved = RenameFile();
                    }
                }
                Verificador.Atualizar();
            }

            // Não somente faz sentido verificar se deu certo, mas se não existe mesmo.
            if (!hasSaved)
            {
                // A file that is missing also counts as new, so a file deleted by ClearData gets
                // its header again.
                hasSaved = !File.Exists(FileNamePath);
            }

            // Criar o arquivo por isso precisamos controlar que é novo pelo nome do arquivo também.
            if (hasSaved)
            {
                WriteStartFile();
                WriteInitialContent();
                statusPreparation = ProviderPreparationStatus.Success;
            }
            else if (fileOld != FileNamePath)
            {
                WriteInitialContent();
            }
            return statusPreparation;
        }

        /// <summary>O logger deste provedor (o mesmo que <see cref="GetLogger"/> devolve).</summary>
        public ILogger Logger => GetLogger();

        /// <summary>Retorna um objeto ILogger não nulo caso o arquivo foi localizado no caminho definido.</summary>
        public ILogger GetLogger()
        {
            // Returns null when preparation throws; the error then goes only to the fallback file.
            ILogger response = null;
            try
            {
                lock (sincronia)
                {
                    PrepareInternal();
                }
                response = new TextFileLogger(this);
            }
            catch (Exception ex)
            {
                LogException(ex);
            }
            return response;
        }

        /// <summary>Preparar o arquivo para gravar os dados com testes de tamanho e novos arquivos.</summary>
        public SingleResponse<ProviderPreparationStatus> Prepare()
        {
            SingleResponse<ProviderPreparationStatus> result;
            try
            {
                ProviderPreparationStatus response;
                lock (sincronia)
                {
                    response = PrepareInternal();
                }
                result = new SingleResponse<ProviderPreparationStatus>(response);
            }
            catch (Exception ex)
            {
                result = new SingleResponse<ProviderPreparationStatus>(ex);
                // The error response replaces the model with Error, so callers can tell this
                // case apart from Success.
                result.Model = ProviderPreparationStatus.Error;
            }
            return result;
        }

        /// <summary>Apagar o arquivo atual.</summary> 
        public SingleResponse<LogProviderInfo> ClearData()
        {
            SingleResponse<LogProviderInfo> response;
            var info = new LogProviderInfo();
            try
            {
                lock (sincronia)
                {
                    // Only the current file is deleted; renamed files with a numbered suffix are
                    // kept.
                    if (File.Exists(FileNamePath))
                    {
                        File.Delete(FileNamePath);
                    }
                }
                info.StatusOption = ProviderStatusOptions.Success;
                response = new SingleResponse<LogProviderInfo>(info);
            }
            catch (Exception ex)
            {
                info.StatusOption = ProviderStatusOptions.ClearError;
                info.Message = ex.GetInnerMostExceptionMessage();
                response = new SingleResponse<LogProviderInfo>(ex);
            }
            if (response.Model == null)
            {
                response.Model = info;
            }
            return response;
        }

        /// <summary>Remover do arquivo os registros anteriores à data informada.</summary>
        public SingleResponse<LogProviderInfo> ClearDataBefore(DateTime start)
        {
            SingleResponse<LogProviderInfo> response;
            var info = new LogProviderInfo();
            try
            {
                lock (sincronia)
                {
                    var tempFile = Path.GetTempFileName();
                    // Lines that hold no entry (such as the opening bracket of a JSON list) are
                    // kept, so the file still reads back.
                    var lines = File.ReadLines(FileNamePath)
                        .Where(r => { var item = TransformLine(r); return item == null || item.OcccuredAt >= start; });
                    File.WriteAllLines(tempFile, lines);
                    // Delete then Move leaves a short gap in which the log file does not exist.
                    File.Delete(FileNamePath);
                    File.Move(tempFile, FileNamePath);
                }
                info.StatusOption = ProviderStatusOptions.Success;
                response = new SingleResponse<LogProviderInfo>(info);
            }
            catch (Exception ex)
            {
                info.StatusOption = ProviderStatusOptions.ClearError;
                info.Message = ex.GetInnerMostExceptionMessage();
                response = new SingleResponse<LogProviderInfo>(ex);
            }
            if (response.Model == null)
            {
                response.Model = info;
            }
            return response;
        }

        /// <summary>Inserir registros de Logs.</summary> 
        public IExecutionResponse Insert(EntryStatus status, string source, string message, Exception exception, string user)
        {
            ExecutionResponse response = null;
            try
            {
                // Formatting happens outside the lock, so the timestamp of the entry is taken
                // before waiting for other writers.
                string content = Formatter.Format(status, source, message, exception, user);

                lock (sincronia)
                {
                    for (int tentativa = 1; tentativa <= TentativasEscrita; tentativa++)
                    {
                        try
                        {
                            // Preparation is repeated on every attempt, so a rename or a date
                            // change is picked up before each write.
                            PrepareInternal();
                            using (var sw = new StreamWriter(FileNamePath, true, Encoding.UTF8))
                            {
                                sw.WriteLine(content);
                            }
                            response = new ExecutionResponse();
                            break;
                        }
                        catch (IOException ioex)
                        {
                            response = new ExecutionResponse(ioex);
                            // A missing directory or a path that is too long will not resolve on
                            // retry, so the loop stops at once.
                            if (ioex is DirectoryNotFoundException || ioex is PathTooLongException)
                            {
                                break;
                            }
                            if (tentativa < TentativasEscrita)
                            {
                                Thread.Sleep(EsperaEntreTentativas);
                            }
                        }
                    }
                } //lock
            }
            catch (Exception ex)
            {
                response = new ExecutionResponse(ex);
            }
            return response;
        }

        #endregion INSERSIONS

        #region SELECTIONS

        /// <summary>Procura por logs no arquivo.</summary>
        public ListResponse<ILogEntry> Select(DateTime start, DateTime end, int rowCount, EntryStatus? status)
        {
            ListResponse<ILogEntry> response = null;
            var lst = new System.Collections.Generic.List<ILogEntry>();

            try
            {
                // No lock is taken here, so a rename or a cleanup can run while the file is being
                // read.
                // Each line is read back by the formatter before its date is compared, so lines
                // that hold no entry (such as the brackets of a JSON list) are skipped and rowCount
                // counts entries only.
                var lines = File.ReadLines(FileNamePath).TakeWhile(r => lst.Count < rowCount);
                foreach (var line in lines)
                {
                    ILogEntry item = TransformLine(line);
                    if (item != null && item.OcccuredAt >= start && item.OcccuredAt <= end && (!status.HasValue || item.Status == status.Value))
                    {
                        lst.Add(item);
                    }
                }
                response = new ListResponse<ILogEntry>(lst);
            }
            catch (Exception ex)
            {
                response = new ListResponse<ILogEntry>(false, ex.GetInnerMostExceptionMessage());
            }
            return response;
        }

        #endregion SELECTIONS
    }
}
