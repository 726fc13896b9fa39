/*
 * Reads entries back from the text-file provider and checks filtering, for both plain and JSON
 * content. Each test writes entries through Logger, rewrites one line's year in the file by hand,
 * and calls Select with a date range, a maximum count and an optional status. The JSON test also
 * checks that ClearDataBefore leaves the file starting as a JSON list. Each instance owns a temp
 * folder, created in the constructor and deleted in Dispose.
 */
using System;
using System.IO;
using System.Linq;
using Consumer.CommonObjects;
using Consumer.Logs.LogProvider;
using Consumer.Logs.Text;
using Xunit;

namespace Consumer.Base.Tests.Logs
{
    public class TextFileLogSelectTests : IDisposable
    {
        private readonly string pasta = Path.Combine(Path.GetTempPath(), "consumer-logs-" + Guid.NewGuid().ToString("N"));

        public TextFileLogSelectTests() => Directory.CreateDirectory(pasta);

        public void Dispose() => Directory.Delete(pasta, true);

        [Theory]
        [InlineData(TextContentTypes.Plain)]
        [InlineData(TextContentTypes.Json)]
        public void Select_ReadsEntriesBackAndFiltersByDate(TextContentTypes tipo)
        {
            var provider = new TextFileLogProvider(new TextFileLoggerSettings("app", "app", pasta) { ContentType = tipo });
            // The lower bound is taken a second early, so entries written right after are not
            // placed before it by timestamps kept only to whole seconds.
            var antes = DateTime.Now.AddSeconds(-1);
            Exception erro;
            // Throwing and catching gives the exception a stack trace before it is logged.
            try { throw new InvalidOperationException("falhou"); } catch (Exception ex) { erro = ex; }

            provider.Logger.WriteLog(EntryStatus.Information, "Caixa", "caixa aberto", null, null);
            provider.Logger.WriteLog(EntryStatus.Alert, "Pedido", "pedido 10 atrasado", null, null);
            provider.Logger.WriteLog(EntryStatus.Exception, "Pedido", "pedido 10 não fechou", erro, "maria");
            // The first entry is moved back to 2020, so that the date filter has one to leave out.
            var linhas = File.ReadAllLines(provider.FileNamePath);
            int i = Array.FindIndex(linhas, l => l.Contains("caixa aberto"));
            // Replacing the current year followed by a dash changes only that line's date, and the
            // whole file is written back.
            linhas[i] = linhas[i].Replace(DateTime.Now.ToString("yyyy-"), "2020-");
            File.WriteAllLines(provider.FileNamePath, linhas);

            var todos = provider.Select(DateTime.MinValue, DateTime.MaxValue, 10, null).Model;
            // Entries come back in file order, with status, source and message read correctly in
            // either format.
            Assert.Equal(new[] { EntryStatus.Information, EntryStatus.Alert, EntryStatus.Exception }, todos.Select(e => e.Status).ToArray());
            Assert.Equal(new[] { "Caixa", "Pedido", "Pedido" }, todos.Select(e => e.Source).ToArray());
            Assert.Equal(new[] { "caixa aberto", "pedido 10 atrasado", "pedido 10 não fechou" }, todos.Select(e => e.Message).ToArray());
            // The edited year is what comes back, so Select takes the date from the file contents.
            Assert.Equal(2020, todos[0].OcccuredAt.Year);
            Assert.InRange(todos[2].OcccuredAt, antes, DateTime.Now);
            // Exception holds text containing the original message, and the user is kept.
            Assert.Contains("falhou", todos[2].Exception);
            Assert.Equal("maria", todos[2].User);
            // A maximum of 1 returns one entry out of the three.
            Assert.Single(provider.Select(DateTime.MinValue, DateTime.MaxValue, 1, null).Model);

            // Starting today, the 2020 entry is left out and the other two keep their order.
            var recentes = provider.Select(DateTime.Today, DateTime.Now.AddMinutes(1), 10, null).Model;
            Assert.Equal(new[] { "pedido 10 atrasado", "pedido 10 não fechou" }, recentes.Select(e => e.Message).ToArray());
        }

        [Fact]
        public void Json_SelectFiltersByStatus_AndClearDataBeforeKeepsTheList()
        {
            var provider = new TextFileLogProvider(new TextFileLoggerSettings("app", "app", pasta) { ContentType = TextContentTypes.Json });
            // Two entries share the Exception status and one of them is later moved to 2020, so
            // the status filter and the date cut each act on a different pair.
            provider.Logger.WriteLog(EntryStatus.Exception, "Caixa", "caixa antigo", null, null);
            provider.Logger.WriteLog(EntryStatus.Information, "Pedido", "pedido 10 aberto", null, null);
            provider.Logger.WriteLog(EntryStatus.Exception, "Pedido", "pedido 10 não fechou", null, null);
            var linhas = File.ReadAllLines(provider.FileNamePath);
            int i = Array.FindIndex(linhas, l => l.Contains("caixa antigo"));
            linhas[i] = linhas[i].Replace(DateTime.Now.ToString("yyyy-"), "2020-");
            File.WriteAllLines(provider.FileNamePath, linhas);

            // Over the full date range the status filter returns both Exception entries, old and
            // new.
            var erros = provider.Select(DateTime.MinValue, DateTime.MaxValue, 10, EntryStatus.Exception).Model;
            Assert.Equal(new[] { "caixa antigo", "pedido 10 não fechou" }, erros.Select(e => e.Message).ToArray());

            // Cutting at today removes only the 2020 entry.
            var resposta = provider.ClearDataBefore(DateTime.Today);

            Assert.Equal(ProviderStatusOptions.Success, resposta.Model.StatusOption);
            // The file still opens with [, so what is left stays readable as a list, and Select
            // finds the two recent entries.
            Assert.Equal("[", File.ReadLines(provider.FileNamePath).First());
            var restantes = provider.Select(DateTime.MinValue, DateTime.MaxValue, 10, null).Model;
            Assert.Equal(new[] { "pedido 10 aberto", "pedido 10 não fechou" }, restantes.Select(e => e.Message).ToArray());
        }
    }
}
