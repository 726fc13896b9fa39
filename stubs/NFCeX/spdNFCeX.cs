// Stands in for spdNFCeX, the vendor's NFC-e component (NFCeX.ocx). It holds the settings the
// project gives it and contacts no server: every call that would go to the tax authority returns
// the plain answer "not sent, no server" (cStat 8880) in the component's XML reply format. It has
// no certificate store, no DANFE printer and no PDF writer.
using System;
using System.Globalization;
using System.Security;
using System.Text;

namespace NFCeX
{
    public class spdNFCeX : IspdNFCeX
    {
        private const string MotivoSemServidor = "Componente fiscal substituto: nada foi enviado, não há servidor.";

        public string DiretorioTemplates { get; set; }
        public string DiretorioEsquemas { get; set; }
        public string DiretorioLogErro { get; set; }
        public string DiretorioLog { get; set; }
        public string DiretorioXmlDestinatario { get; set; }
        public string DiretorioLicense { get; set; }
        public string ArquivoServidoresHom { get; set; }
        public string ArquivoServidoresProd { get; set; }
        public bool AtualizarArquivoServidores { get; set; }
        public string ModeloDanfce { get; set; }
        public string HttpLibs { get; set; }
        public int TimeOut { get; set; }
        public string NomeCertificado { get; set; }
        public string CNPJ { get; set; }
        public string UF { get; set; }
        public AmbienteKindNFCe Ambiente { get; set; } = AmbienteKindNFCe.akHomologacao;
        public string IdTokenNFCe { get; set; }
        public string TokenNFCe { get; set; }
        public string LogotipoEmitente { get; set; }
        public int QtdeCopias { get; set; }
        public bool ExibirDetalhamento { get; set; }
        public bool ExibirAcrescimoEDesconto { get; set; }
        public string ParamsAvancados { get; set; }
        public bool AnexarDAMFCEPDF { get; set; }

        /// <summary>Version of the stand-in, not of any vendor release.</summary>
        public string Versao => "0.0.0.0";

        public void ConfigurarSoftwareHouse(string cnpj, string token) { }

        public void SaveConfig(string arquivo) { }

        public void LoadConfig(string arquivo) { }

        /// <summary>No certificate store: the list is empty.</summary>
        public string ListarCertificados(string separador) => "";

        public string StatusDoServico() => SemServidor("retConsStatServ", null);

        /// <summary>
        /// Plain conversion: the TX2 lines are wrapped, one per element, in an XML document. It is no
        /// NFC-e layout and carries no access key.
        /// </summary>
        public string ConverterLoteParaXml(string lote, LayoutConv layout, string versaoEsquema)
        {
            var xml = new StringBuilder("<NFCeSubstituto versao=\"" + SecurityElement.Escape(versaoEsquema ?? "") + "\">");
            foreach (var linha in (lote ?? "").Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries))
                xml.Append("<linha>").Append(SecurityElement.Escape(linha)).Append("</linha>");
            return xml.Append("</NFCeSubstituto>").ToString();
        }

        /// <summary>Without a certificate nothing is signed: the XML comes back as it went in.</summary>
        public string AssinarNota(string xml) => xml;

        string IspdNFCeX.EnviarNFSincrono(string numeroLote, string xmlNota, bool compactar) => SemServidor("retEnviNFe", null);

        string IspdNFCeX.GerarXMLEnvioDestinatario(string chave, string envio, string consulta, string arquivoDestino)
        {
            throw new InvalidOperationException("Componente fiscal substituto: não há nota autorizada para gerar o XML do destinatário.");
        }

        public string ConsultarRecibo(string recibo) => SemServidor("retConsReciNFe", null);

        public string ConsultarNF(string chave) => SemServidor("retConsSitNFe", chave);

        public string CancelarNF(string chave, string protocolo, string justificativa, string dataHoraEvento, int sequenciaEvento, string fusoHorario, string numeroLote)
            => SemServidor("retEnvEvento", chave);

        public string InutilizarNF(string numeroLote, string ano, string cnpj, string modelo, string serie, string numeroInicial, string numeroFinal, string justificativa)
            => SemServidor("retInutNFe", null);

        /// <summary>
        /// The voiding id of the NF-e layout, worked out locally: "ID" + UF code + year (2) + CNPJ (14)
        /// + model (2) + series (3) + first number (9) + last number (9).
        /// </summary>
        public string CalculaChaveInutilizacao(string ano, string cnpj, string modelo, string serie, string numeroInicial, string numeroFinal)
        {
            var a = Convert.ToInt32(ano, CultureInfo.InvariantCulture) % 100;
            return "ID" + CodigosUF.Codigo(UF) + a.ToString("D2") + cnpj +
                   Convert.ToInt32(modelo).ToString("D2") + Convert.ToInt32(serie).ToString("D3") +
                   Convert.ToInt32(numeroInicial).ToString("D9") + Convert.ToInt32(numeroFinal).ToString("D9");
        }

        public void ImprimirDanfce(string numeroLote, string xml, string url, string impressora) => SemImpressao();

        public void ExportarDanfce(string numeroLote, string xml, string url, int tipo, string arquivo) => SemImpressao();

        public void VisualizarDanfce(string numeroLote, string xml, string url) => SemImpressao();

        public void EnviarNotaDestinatario(string chave, string assunto, string texto)
        {
            throw new InvalidOperationException("Componente fiscal substituto: não envia e-mail.");
        }

        private static void SemImpressao()
        {
            throw new InvalidOperationException("Componente fiscal substituto: não imprime nem gera DANFCE.");
        }

        private static string SemServidor(string raiz, string chave)
        {
            return "<" + raiz + ">" + (string.IsNullOrEmpty(chave) ? "" : "<chNFe>" + SecurityElement.Escape(chave) + "</chNFe>") +
                   "<cStat>8880</cStat><xMotivo>" + MotivoSemServidor + "</xMotivo></" + raiz + ">";
        }
    }
}
