/*
 * Builds NFC-e reply XML with a chosen status and reads it through two small subclasses of the
 * project's reply readers. The tests then pass the read fields to CupomFiscalHelper, which maps
 * them to a note situation. The reply reader returns a four-item array in the order protocol,
 * access key, status code and reason, and the tests index into it by position. The file also
 * covers unreadable input, pipe-separated service replies and a full component run whose emit,
 * cancel and query replies carry codes the helpers treat as not authorized.
 */
using System.Collections.Generic;
using CALVONO.Common.Fiscal;
using Consumer.CommonObjects.Responses;
using CYSAREX.Componente.Fiscal;
using CYSAREX.Componente.Fiscal.NFCe;
using MelvoLix;
using NFCeDataSetX;
using NFCeX;
using Xunit;

namespace Consumer.Fiscal.Tests
{
    public class RetornoComponenteTests
    {
        /// <summary>
        /// Access key written into the chNFe of every built reply; tests compare it with position 1
        /// of the read fields.
        /// </summary>
        private const string Chave = "35240511222333000181650010000000421123456788";

        // Synchronous send reply: the lot status (104) first, the note's protocol after it.
        private static string RetornoEnvio(string cStat, string xMotivo, string nProt) =>
            "<retEnviNFe xmlns=\"http://www.portalfiscal.inf.br/nfe\" versao=\"4.00\"><tpAmb>2</tpAmb><cStat>104</cStat><xMotivo>Lote processado</xMotivo>" +
            "<protNFe versao=\"4.00\"><infProt><tpAmb>2</tpAmb><chNFe>" + Chave + "</chNFe><dhRecbto>2024-05-10T14:30:05-03:00</dhRecbto>" +
            (nProt == null ? "" : "<nProt>" + nProt + "</nProt>") + "<cStat>" + cStat + "</cStat><xMotivo>" + xMotivo + "</xMotivo></infProt></protNFe></retEnviNFe>";

        /// <summary>The project's reading of a component reply, as its NFC-e service subclasses it.</summary>
        private class Tratamento : ComponenteTratamentoRetorno
        {
            /// <summary>
            /// Only the reply text is supplied, and the first base argument is null, so the reading
            /// under test works from the message alone.
            /// </summary>
            public Tratamento(string mensagem) : base(null, mensagem) { }
            /// <summary>
            /// Wraps the inherited TratarRetornoComponente so the tests can call it. Model comes
            /// back as protocol, key, status and reason.
            /// </summary>
            public SingleResponse<string[]> Tratar() => TratarRetornoComponente();
        }

        /// <summary>
        /// Gives access to RetornaCodigoStatusSefaz, which returns the status code and reason that
        /// count for a reply.
        /// </summary>
        private class Leitor : ComponenteBase
        {
            public Leitor() : base(null) { }
            public string[] Status(string xml) => RetornaCodigoStatusSefaz(xml);
        }

        [Fact]
        public void AuthorizedReply_GivesProtocolKeyAndAuthorizedState()
        {
            var xml = RetornoEnvio("100", "Autorizado o uso da NF-e", "135240000000001");

            var campos = new Tratamento(xml).Tratar();

            Assert.True(campos.Success);
            // Full order of the read array: protocol, key, status, reason. Positions 2 and 3 feed
            // the helpers below.
            Assert.Equal(new[] { "135240000000001", Chave, "100", "Autorizado o uso da NF-e" }, campos.Model);
            // VerificarAutorizacao takes the status as an int, the reason from position 3 and the
            // document model. Here 100 gives Autorizada.
            Assert.Equal(SituacoesNFCe.Autorizada, CupomFiscalHelper.VerificarAutorizacao(100, campos.Model[3], ModelosDocumentoFiscal.NFCe));
            Assert.Equal("AUTORIZADA", CupomFiscalHelper.RetornarSituacaoNF(campos.Model[2], campos.Model[3]));
            // The reader skips the lot status 104 that comes first and returns the note's 100 with
            // its reason.
            Assert.Equal(new[] { "100", "Autorizado o uso da NF-e" }, new Leitor().Status(xml));
        }

        [Fact]
        public void RejectedReply_GivesTheRejectionAndRejectedState()
        {
            var xml = RetornoEnvio("225", "Rejeição: Falha no Schema XML do lote de NFe", null);

            var campos = new Tratamento(xml).Tratar();

            // A rejection is still a successfully read reply. Success reports the reading, not the
            // authorization.
            Assert.True(campos.Success);
            // No nProt element is written, so the protocol position holds an empty string rather
            // than null.
            Assert.Equal("", campos.Model[0]);
            Assert.Equal("225", campos.Model[2]);
            Assert.Equal(SituacoesNFCe.Rejeitada, CupomFiscalHelper.VerificarAutorizacao(225, campos.Model[3], ModelosDocumentoFiscal.NFCe));
            var situacao = CupomFiscalHelper.RetornarSituacaoNF(campos.Model[2], campos.Model[3]);
            Assert.Equal("REJEITADA", situacao);
            // The text situation round-trips: REJEITADA from RetornarSituacaoNF maps back to
            // Rejeitada through VerificarSituacao.
            Assert.Equal(SituacoesNFCe.Rejeitada, CupomFiscalHelper.VerificarSituacao(situacao));

            // A cancellation event: the lot code 128 gives way to the event's status.
            Assert.Equal("135", new Leitor().Status("<retEnvEvento><cStat>128</cStat><xMotivo>Lote de evento processado</xMotivo><retEvento><infEvento><cStat>135</cStat><xMotivo>Evento registrado e vinculado a NF-e</xMotivo></infEvento></retEvento></retEnvEvento>")[0]);
        }

        [Fact]
        public void UnreadableReplies_AreFailures()
        {
            // Empty text and non-XML text both fail to read.
            Assert.False(new Tratamento("").Tratar().Success);
            Assert.False(new Tratamento("não é xml").Tratar().Success);
            // Well-formed XML is not enough: a status of 0 is read as a failure.
            Assert.False(new Tratamento("<retEnv><cStat>0</cStat><xMotivo>x</xMotivo></retEnv>").Tratar().Success);
            // Status 999 with the reason Exception also fails.
            Assert.False(new Tratamento("<retEnv><cStat>999</cStat><xMotivo>Exception</xMotivo></retEnv>").Tratar().Success);

            // Pipe-separated replies of the service DLL: EXCEPTION|type|message, or values under a header.
            var erro = new RetornoConsulta();
            // An EXCEPTION reply returns false and splits into TipoErro, the second piece, and
            // Mensagem, the third piece.
            Assert.False(erro.TratarRetorno("EXCEPTION|Certificado|Certificado vencido"));
            Assert.Equal("Certificado", erro.TipoErro);
            Assert.Equal("Certificado vencido", erro.Mensagem);

            var consulta = new RetornoConsulta();
            // Each comma-separated header name pairs with the value at the same position. The
            // space after each comma is dropped, as the key situacao shows.
            Assert.True(consulta.TratarRetorno("100|AUTORIZADA|" + Chave, "cStat, situacao, chave"));
            Assert.Equal(new KeyValuePair<string, string>("situacao", "AUTORIZADA"), consulta.CamposValores[1]);
        }

        [Fact]
        public void StandIn_SendsNothing_AndTheProjectReadsItAsNotAuthorized()
        {
            // Component built over new spdNFCeX and spdNFCeDataSetX objects with a digits-only
            // CNPJ; the second constructor argument is null.
            var componente = new ComponenteNFCe(new ParametroServicoComponenteNFCe
            {
                NFCe = new spdNFCeX(),
                NFCeDataSet = new spdNFCeDataSetX(),
                CnpjConsumer = "11222333000181"
            }, null);
            // Settings read by Inicializar: the CNPJ has punctuation, Ambiente is 2, and
            // contingency is off.
            var config = new Dictionary<string, string>
            {
                { "ModeloImpressaoNFCe", null }, { "HttpLibsRecursos", "" }, { "TimeOut", "30" }, { "NomeCertificado", "" },
                { "CNPJ", "11.222.333/0001-81" }, { "UF", "SP" }, { "Ambiente", "2" }, { "CscId", "1" }, { "CscToken", "T" },
                { "DiretorioXmlDestinatarioNFCe", "" }, { "DiretorioLogoNFCe", "" }, { "QtdeCopiasNFCe", "1" },
                { "ExibirDetalhesNFCe", "0" }, { "ExibirDescAcresItemNFCe", "0" }, { "ExibirQrCodeLateralNFCe", "0" },
                { "MargemEsquerdaNFCe", "0" }, { "MargemTopoNFCe", "0" }, { "EmitirNFCeEmContingencia", "0" }
            };
            Assert.True(componente.Inicializar(config).Success);
            // Inicializar strips the CNPJ punctuation, and Ambiente 2 becomes akHomologacao.
            Assert.Equal("11222333000181", componente.NFCe.CNPJ);
            Assert.Equal(AmbienteKindNFCe.akHomologacao, componente.NFCe.Ambiente);

            // A minimal tx2 body with contingency not allowed. The reply model is then read with
            // the same Tratamento used for built replies.
            var emissao = componente.EmitirNFCe(new ParamEmissaoNFCe { Conteudotx2 = "INCLUIR\r\nmod_B06=65\r\nSALVAR\r\n", PermitirContingencia = false });
            var campos = new Tratamento(emissao.Model).Tratar();

            Assert.True(campos.Success);
            Assert.Equal("8880", campos.Model[2]);
            // The emission reply carries code 8880, which VerificarAutorizacao classes as
            // Rejeitada, so the sale counts as not authorized.
            Assert.Equal(SituacoesNFCe.Rejeitada, CupomFiscalHelper.VerificarAutorizacao(8880, campos.Model[3], ModelosDocumentoFiscal.NFCe));

            // Cancel and query replies are checked as raw XML: 8880 for the cancellation, 7777 for
            // the query.
            Assert.Contains("<cStat>8880</cStat>", componente.CancelarNFCe(new CancelamentoParam { Chave = Chave, Protocolo = "1", Justificativa = "Teste de cancelamento" }).Model);
            Assert.Contains("<cStat>7777</cStat>", componente.ConsultarNFCe("123").Model);

            var localizacao = componente.LocalizarChaveNaSefaz(new ComposicaoChaveAcessoParam
            {
                DataEmissao = new System.DateTime(2024, 5, 10), CnpjEmitente = "11222333000181", Serie = 1, Numero = 42, TipoEmissao = 1, CodigoNumerico = 12345678
            });
            // Locating a key composed from emission data ends as FalhaNaConsulta rather than in a
            // found or not-found situation.
            Assert.Equal(SituacoesLocalizacaoChave.FalhaNaConsulta, localizacao.Situacao);
        }
    }
}
