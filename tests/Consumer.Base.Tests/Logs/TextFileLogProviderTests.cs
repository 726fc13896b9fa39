/*
 * Exercises the text-file log provider on disk: plain and JSON formats, a header written once,
 * size-based rolling, date-based file names and trimming of old lines. Each test instance gets its
 * own temp folder, made in the constructor and removed in Dispose. Criar builds a provider named
 * app for that folder, so plain entries land in app.txt. The tests read the files directly to
 * check the layout.
 */
using System;
using System.IO;
using System.Linq;
using Consumer.CommonObjects;
using Consumer.Logs.LogProvider;
using Consumer.Logs.Text;
using Consumer.Logs.Text.Extensions;
using Consumer.Utils.Extensions.Logging;
using Xunit;

namespace Consumer.Base.Tests.Logs
{
    public class TextFileLogProviderTests : IDisposable
    {
        private readonly string pasta = Path.Combine(Path.GetTempPath(), "consumer-logs-" + Guid.NewGuid().ToString("N"));

        public TextFileLogProviderTests() => Directory.CreateDirectory(pasta);

        public void Dispose() => Directory.Delete(pasta, true);

        /// <summary>
        /// Only the content type and the optional file settings vary between tests.
        /// </summary>
        private TextFileLogProvider Criar(TextContentTypes tipo, TextFileSettings fileSettings = null)
            => new TextFileLogProvider(new TextFileLoggerSettings("app", "app", pasta) { ContentType = tipo, FileSettings = fileSettings });

        [Fact]
        public void PlainText_WritesHeaderOnceThenOneLinePerEntry()
        {
            // InitialContent is written as a first line, tagged Other and Start, ahead of any
            // entry.
            var provider = Criar(TextContentTypes.Plain, new TextFileSettings { InitialContent = "Versão: 1.0" });

            provider.GetLogger().WriteInfo("pedido 10 aberto");
            provider.Logger.WriteException(new InvalidOperationException("falhou"));

            // Three lines: the header plus one per entry, with fields separated by semicolons.
            var linhas = File.ReadAllLines(Path.Combine(pasta, "app.txt"));
            Assert.Equal(3, linhas.Length);
            Assert.Contains(";Other;Start;Versão: 1.0;", linhas[0]);
            Assert.Contains(";Information;", linhas[1]);
            // The calling test method name appears in the entry, taken from the call site that the
            // extension records.
            Assert.Contains(nameof(PlainText_WritesHeaderOnceThenOneLinePerEntry), linhas[1]);
            Assert.Contains(";pedido 10 aberto;", linhas[1]);
            Assert.Contains(";Exception;", linhas[2]);
            Assert.Contains("falhou", linhas[2]);
            // Each line starts with a 19-character timestamp such as 2020-01-01T10:00:00, which
            // has to parse as a date.
            Assert.True(DateTime.TryParse(linhas[1].Substring(0, 19), out _));
        }

        [Fact]
        public void Json_OpensListAndAppendsRecords()
        {
            var provider = Criar(TextContentTypes.Json);

            // Insert reports its outcome through the returned response.
            Assert.True(provider.Insert(EntryStatus.Alert, "origem", "mensagem", null, "joao").Success);

            // The JSON file opens with [ on its own line, and each record follows on one line with
            // a trailing comma, which is trimmed before parsing.
            var linhas = File.ReadAllLines(provider.FileNamePath);
            Assert.Equal("[", linhas[0]);
            var registro = Newtonsoft.Json.Linq.JObject.Parse(linhas[1].TrimEnd(','));
            // Record keys are PascalCase, and the status is written by name.
            Assert.Equal("Alert", (string)registro["Status"]);
            Assert.Equal("joao", (string)registro["User"]);
        }

        [Fact]
        public void OversizedFile_IsRolledToNumberedCopy()
        {
            string atual = Path.Combine(pasta, "app.txt");
            // The current file is 10 bytes over 1 MiB, so with MaxSizeInMb = 1 the next write has
            // to roll it, and app_001.txt already exists.
            File.WriteAllText(atual, new string('x', 1024 * 1024 + 10));
            File.WriteAllText(Path.Combine(pasta, "app_001.txt"), "rolado antes");
            var provider = Criar(TextContentTypes.Plain, new TextFileSettings { MaxSizeInMb = 1, InitialContent = "novo arquivo" });

            provider.Insert(EntryStatus.Information, "origem", "primeira", null, null);

            // The existing copy is left alone, and the oversized file moves to the next free
            // number, 002, at its original size. The new app.txt starts again with the header.
            Assert.Equal("rolado antes", File.ReadAllText(Path.Combine(pasta, "app_001.txt")));
            Assert.Equal(1024 * 1024 + 10, new FileInfo(Path.Combine(pasta, "app_002.txt")).Length);
            var linhas = File.ReadAllLines(atual);
            Assert.Equal(2, linhas.Length);
            Assert.Contains("novo arquivo", linhas[0]);
            Assert.Contains("primeira", linhas[1]);
        }

        [Fact]
        public void Occurrence_PutsDateInName()
        {
            var dia = new DateTime(2024, 3, 5, 14, 30, 0);
            // GetFileName appends .txt even when the name already has a dot. The occurrence sets
            // the date suffix: none by default, 2024-03-05 when daily, 2024-03 when monthly.
            var settings = new TextFileLoggerSettings("a", "Consumer.log", pasta);

            Assert.Equal(Path.Combine(pasta, "Consumer.log.txt"), settings.GetFileName(dia));
            settings.Occurrence = FileOccurrences.Daily;
            Assert.Equal(Path.Combine(pasta, "Consumer.log_2024-03-05.txt"), settings.GetFileName(dia));
            settings.Occurrence = FileOccurrences.Monthly;
            Assert.Equal(Path.Combine(pasta, "Consumer.log_2024-03.txt"), settings.GetFileName(dia));
        }

        [Fact]
        public void ClearDataBefore_KeepsOnlyNewerLines()
        {
            // Two lines in the plain layout, one dated 2020 and one dated 2030, so a cutoff in
            // 2025 splits them.
            File.WriteAllLines(Path.Combine(pasta, "app.txt"), new[]
            {
                "2020-01-01T10:00:00;Information;a;antiga;;;",
                "2030-01-01T10:00:00;Information;a;nova;;;"
            });
            var provider = Criar(TextContentTypes.Plain);
            // Prepare runs on a file written by hand, not by the provider.
            Assert.Equal(ProviderPreparationStatus.Success, provider.Prepare().Model);

            var resposta = provider.ClearDataBefore(new DateTime(2025, 1, 1));

            Assert.True(resposta.Success);
            // Besides Success, the model's StatusOption must report Success, and only the 2030
            // line may remain.
            Assert.Equal(ProviderStatusOptions.Success, resposta.Model.StatusOption);
            Assert.Contains("nova", File.ReadAllLines(provider.FileNamePath).Single());
        }
    }
}
