using System.Collections.Generic;
using System.Globalization;
using System.Security;
using System.Text;
using CALVONO.Common;
using CALVONO.Consumer.Data.Entities;

namespace Consumer.Services.Fiscal.NFCe
{
    /// <summary>
    /// XML requests to the MF-e payment integrator (component VFP-e): the request code as
    /// identifier, the validator access key in the constructor and the method's parameters.
    /// </summary>
    public class GeradorSatMFeComplementar
    {
        private static string Valor(decimal valor) => valor.ToString("0.00", CultureInfo.InvariantCulture);

        /// <summary>Values are escaped, except those already given as CDATA.</summary>
        private static string Montar(int identificador, string metodo, string chaveAcessoValidador, IEnumerable<KeyValuePair<string, string>> parametros)
        {
            string Parametro(string nome, string valor)
                => $"<Parametro><Nome>{nome}</Nome><Valor>{(valor != null && valor.StartsWith("<![CDATA[") ? valor : SecurityElement.Escape(valor ?? ""))}</Valor></Parametro>";

            var xml = new StringBuilder("<?xml version=\"1.0\" encoding=\"utf-8\"?><Integrador>");
            xml.Append($"<Identificador><Valor>{identificador}</Valor></Identificador>");
            xml.Append($"<Componente Nome=\"VFP-e\"><Metodo Nome=\"{metodo}\">");
            xml.Append("<Construtor><Parametros>").Append(Parametro("chaveAcessoValidador", chaveAcessoValidador)).Append("</Parametros></Construtor>");
            xml.Append("<Parametros>");
            foreach (var p in parametros)
                xml.Append(Parametro(p.Key, p.Value));
            xml.Append("</Parametros></Metodo></Componente></Integrador>");
            return xml.ToString();
        }

        /// <summary>
        /// Payment request to the validator. The POS serial is the one noted in OBSERVACAO
        /// ("SerialPOS", homologation) or else the POS's own serial number.
        /// </summary>
        public string GerarDadosEnvioPagamento(CONFIG config, CONFIGNFCE confignfce, SOLICPAGAMENTOFISCAL solicpgto, PEDIDOS pedido, POS pos, CREDENCIADORACARTAO credenciadora)
        {
            return Montar(solicpgto.CODIGO, "EnviarPagamento", confignfce.CHAVEACESSOVALIDADOR, new Dictionary<string, string>
            {
                ["ChaveRequisicao"] = credenciadora.CHAVEREQUISICAO,
                ["Estabelecimento"] = credenciadora.CODIGOESTABELECIMENTO,
                ["SerialPOS"] = new ChaveValor(solicpgto.OBSERVACAO).Obter("SerialPOS") ?? pos.NUMEROSERIE,
                ["CNPJ"] = Helper.RetornaNumerosApenas(config.CNPJ),
                ["IcmsBase"] = Valor(solicpgto.VALORICMS),
                ["ValorTotalVenda"] = Valor(solicpgto.VALOR),
                ["HabilitarMultiplosPagamentos"] = "true",
                ["HabilitarControleAntiFraude"] = "false",
                ["CodigoMoeda"] = "BRL",
                ["EmitirCupomNFCE"] = "false",
                ["OrigemPagamento"] = $"Pedido {pedido.CODIGO}"
            });
        }

        /// <summary>Status of the payment in the validator's queue (the id it returned for the request).</summary>
        public string GerarDadosVerificacaoStatusValidador(CONFIG config, CONFIGNFCE confignfce, SOLICPAGAMENTOFISCAL solicpgto)
        {
            return Montar(solicpgto.CODIGO, "VerificarStatusValidador", confignfce.CHAVEACESSOVALIDADOR, new Dictionary<string, string>
            {
                ["idFila"] = (solicpgto.IDPAGAMENTO ?? solicpgto.IDPAGAMENTOLOCAL).ToString(),
                ["cnpj"] = Helper.RetornaNumerosApenas(config.CNPJ)
            });
        }

        /// <summary>Fiscal answer of a paid request: the issued note and its printout (CDATA).</summary>
        public string GerarDadosRespostaFiscal(CONFIG config, CONFIGNFCE confignfce, SOLICPAGAMENTOFISCAL solicpgto, NFCE nfce, CREDENCIADORACARTAO credenciadora, PAGAMENTOS pgto, string danfe)
        {
            return Montar(solicpgto.CODIGO, "RespostaFiscal", confignfce.CHAVEACESSOVALIDADOR, new Dictionary<string, string>
            {
                ["idFila"] = (solicpgto.IDPAGAMENTO ?? solicpgto.IDPAGAMENTOLOCAL).ToString(),
                ["chaveAcesso"] = nfce.CHAVEACESSO,
                ["nsu"] = pgto.NSUTRANSACAO?.ToString(),
                ["numerodeAprovacao"] = pgto.NUMEROAUTORIZACAOCARTAO,
                ["bandeira"] = pgto.BANDEIRAMFE,
                ["adquirente"] = credenciadora.NOME,
                ["cnpj"] = Helper.RetornaNumerosApenas(config.CNPJ),
                ["impressaoFiscal"] = danfe,
                ["numeroDocumento"] = nfce.NUMERO.ToString()
            });
        }
    }
}
