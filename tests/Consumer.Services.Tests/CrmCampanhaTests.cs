/*
 * Saves CRM campaigns through the campaign service and checks them both through the service and
 * directly in CRMCAMPANHA. The constructor seeds the status, type and channel lookup rows that
 * give the listing its names. Because it uses UPDATE OR INSERT ... MATCHING (CODIGO), running it
 * again for each test instance adds no duplicates. Campanha builds an active campaign of the given
 * type on channel 1 with a default message.
 */
using System;
using System.Linq;
using Consumer.ServiceAbstractions.Services.Crm.Campanhas;
using Consumer.ServiceAbstractions.Services.Crm.StatusCampanha;
using Consumer.ServiceAbstractions.Services.Crm.TipoCampanha;
using Xunit;

namespace Consumer.Services.Tests
{
    /// <summary>CRM campaigns: saving, reading, listing and their status.</summary>
    [Collection(ServicosCollection.Name)]
    public class CrmCampanhaTests
    {
        private readonly ServicosFixture _db;

        public CrmCampanhaTests(ServicosFixture db)
        {
            _db = db;
            // The names the campaign list shows.
            foreach (CampanhaStatus status in Enum.GetValues(typeof(CampanhaStatus)))
                _db.Sql("UPDATE OR INSERT INTO CRMSTATUSCAMPANHA (CODIGO, NOME) VALUES (@p0, @p1) MATCHING (CODIGO)", (short)status, status.ToString());
            // Type names, like status names, are the enum member names, which is why the listing
            // shows "Reativacao" and "Ativa".
            foreach (TiposCampanha tipo in Enum.GetValues(typeof(TiposCampanha)))
                _db.Sql("UPDATE OR INSERT INTO CRMTIPOCAMPANHA (CODIGO, NOME) VALUES (@p0, @p1) MATCHING (CODIGO)", (short)tipo, tipo.ToString());
            _db.Sql("UPDATE OR INSERT INTO CANALENVIO (CODIGO, NOME) VALUES (1, 'WhatsApp') MATCHING (CODIGO)");
        }

        /// <summary>
        /// CodigoCanalEnvio 1 is the WhatsApp row seeded in the constructor; every campaign built
        /// here starts as Ativa.
        /// </summary>
        private static CampanhaDto Campanha(string nome, TiposCampanha tipo, string mensagem = "Olá {nome}!") => new CampanhaDto
        {
            Nome = nome, Mensagem = mensagem, CodigoTipoCampanha = (short)tipo, CodigoCanalEnvio = 1,
            CodigoStatusCampanha = (short)CampanhaStatus.Ativa, InicioEm = new DateTime(2031, 1, 1),
        };

        [Fact]
        public void Grava_le_lista_e_conclui_a_campanha()
        {
            using (var fabrica = _db.Fabrica())
            {
                var servico = fabrica.CriarCrmCampanhaService(null);
                // Salvar returns the new code as a nullable; Value unwraps it for the later
                // lookups.
                var codigo = _db.Ok(servico.Salvar(Campanha("Volte 1001", TiposCampanha.Reativacao))).Model.Value;
                Assert.Equal("Olá {nome}!", _db.Ok(servico.Selecionar(codigo)).Model.Mensagem);
                var listada = _db.Ok(servico.Listar()).Model.Single(c => c.Codigo == codigo);
                Assert.Equal(("Volte 1001", "WhatsApp", "Reativacao", "Ativa"), (listada.Nome, listada.NomeCanalEnvio, listada.NomeTipoCampanha, listada.NomeStatusCampanha));

                _db.Ok(servico.AlterarStatus(codigo, CampanhaStatus.Concluida));
                // Concluida is stored as status code 3, and the change also stamps TERMINOEM; the
                // query only counts the row when both hold.
                Assert.Equal(3, Convert.ToInt32(_db.Sql("SELECT CODIGOCRMSTATUSCAMPANHA FROM CRMCAMPANHA WHERE CODIGO = @p0 AND TERMINOEM IS NOT NULL", codigo)));
                Assert.DoesNotContain(_db.Ok(servico.Listar()).Model, c => c.Codigo == codigo); // active ones only
            }
        }

        [Fact]
        public void Recusa_campanha_sem_mensagem_segunda_ativa_do_mesmo_tipo_e_campanha_desconhecida()
        {
            using (var fabrica = _db.Fabrica())
            {
                var servico = fabrica.CriarCrmCampanhaService(null);
                // A null message is refused, and the count shows that nothing was inserted under
                // that name.
                Assert.False(servico.Salvar(Campanha("Sem texto 1002", TiposCampanha.Avaliacao, mensagem: null)).Success);
                Assert.Equal(0, Convert.ToInt32(_db.Sql("SELECT COUNT(*) FROM CRMCAMPANHA WHERE NOME = 'Sem texto 1002'")));

                var ativa = Campanha("Avalie 1002", TiposCampanha.Avaliacao);
                ativa.Codigo = _db.Ok(servico.Salvar(ativa)).Model.Value;
                // A second campaign of a type that already has an active one is refused with this
                // exact message; ativa passes once its Codigo is filled in from Salvar.
                Assert.Equal("Não é possível ativar duas campanhas do mesmo tipo.", servico.Validar(Campanha("Outra 1002", TiposCampanha.Avaliacao)).Message);
                _db.Ok(servico.Validar(ativa)); // the campaign itself may be saved again

                // An unknown campaign code makes the status change fail.
                Assert.False(servico.AlterarStatus(-1002, CampanhaStatus.Pausada).Success);
            }
        }
    }
}
