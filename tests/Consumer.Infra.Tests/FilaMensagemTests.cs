/*
 * Adds FILAMENSAGEM rows through the EF unit and reads them back with SelecionarResumos. That
 * method groups a tag's messages by queue name and counts, per queue, all messages, those whose
 * withdrawal count passes the given limit and those already expired. An optional list of queue
 * names narrows the result, and a name with no messages produces no summary.
 */
using System;
using System.Linq;
using CALVONO.Consumer.Data.Entities;
using Xunit;

namespace Consumer.Infra.Tests
{
    /// <summary>The message queue: entries written through EF, summarised by the command repository.</summary>
    [Collection(InfraCollection.Name)]
    public class FilaMensagemTests
    {
        private readonly InfraFixture _db;
        public FilaMensagemTests(InfraFixture db) { _db = db; }

        /// <summary>
        /// Each entry gets a new GUID id, so every call adds a distinct row.
        /// </summary>
        private static FILAMENSAGEM Mensagem(string fila, string tag, int retiradas, DateTime inserida, DateTime? expira) => new FILAMENSAGEM
        {
            ID = Guid.NewGuid().ToString(), NOME = fila, TAG = tag, NUMERORETIRADA = retiradas, INSERIDAEM = inserida, EXPIRAEM = expira, MENSAGEM = "{}",
        };

        [Fact]
        public void Resume_as_filas_da_tag_com_retiradas_excedentes_e_expiradas()
        {
            var agora = DateTime.Now;
            using (var unidade = _db.Unidade())
            {
                unidade.Unit.FilaMensagem.Add(Mensagem("pedidos", "t707", 0, agora.AddMinutes(-10), agora.AddDays(1)));
                unidade.Unit.FilaMensagem.Add(Mensagem("pedidos", "t707", 5, agora.AddMinutes(-5), agora.AddDays(-1)));
                unidade.Unit.FilaMensagem.Add(Mensagem("status", "t707", 1, agora.AddMinutes(-1), null));
                // Same queue name but another tag, so its 9 withdrawals never reach the t707
                // summaries.
                unidade.Unit.FilaMensagem.Add(Mensagem("pedidos", "outra", 9, agora, null));

                // With limit 3, pedidos has two rows. Only the row with 5 withdrawals exceeds 3,
                // and only that row expired a day ago, so both of those counts are 1.
                var todas = unidade.CmdUnit.FilaMensagem.SelecionarResumos("t707", null, 3).OrderBy(r => r.Fila).ToList();
                Assert.Equal(new[] { "pedidos", "status" }, todas.Select(r => r.Fila));
                Assert.Equal(2, todas[0].Quantidade);
                Assert.Equal(1, todas[0].QtdRetiradaExcedente);
                Assert.Equal(1, todas[0].QtdExpirada);
                Assert.Equal(0, todas[1].QtdExpirada); // a null expiry never expires

                // A filter name with no rows is ignored rather than returned with zero counts.
                var soStatus = unidade.CmdUnit.FilaMensagem.SelecionarResumos("t707", new[] { "status", "inexistente" }, 3);
                Assert.Equal("status", Assert.Single(soStatus).Fila);
                // A tag with no rows gives an empty result.
                Assert.Empty(unidade.CmdUnit.FilaMensagem.SelecionarResumos("sem mensagens", null, 3));
            }
        }
    }
}
