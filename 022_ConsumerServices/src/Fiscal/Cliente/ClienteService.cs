using System;
using Consumer.CommonObjects.Logging;
using CALVONO.Common;
using CALVONO.Common.Fiscal;
using CALVONO.Consumer.Data.Context;

namespace Consumer.Services.Cliente
{
    /// <summary>The document a customer is identified by on a note, with its RG/IE.</summary>
    public class DocumentoCliente
    {
        public TiposDocumentoDestinatario TipoDocumento { get; set; }
        public string Cpf { get; set; }
        public string Cnpj { get; set; }
        public string Estrangeiro { get; set; }
        public string Rg { get; set; }
        public string IE { get; set; }
    }

    /// <summary>Legacy customer service over the caller's context, used by the fiscal services.</summary>
    public class ClienteService : ServiceContext
    {
        public ClienteService() { }

        public ClienteService(ILogger logger, ConsumerContext context) : base(logger, context) { }

        /// <summary>
        /// Reads CNPJOUCPF/RGOUIE of the contact; the stored document type wins, otherwise 11 digits
        /// mean CPF and 14 mean CNPJ. An unknown contact or document gives type Nenhum.
        /// </summary>
        public DocumentoCliente ObterDocumentoCliente(int codContato)
        {
            var doc = new DocumentoCliente { TipoDocumento = TiposDocumentoDestinatario.Nenhum };
            var contato = Db.CONTATOS.Find(codContato);
            if (contato == null || string.IsNullOrWhiteSpace(contato.CNPJOUCPF))
                return doc;

            var digitos = Helper.SelecionarDigitosNumericos(contato.CNPJOUCPF) ?? "";
            var tipo = contato.CODIGOTIPODOCUMENTODESTINATARIO.HasValue
                ? (TiposDocumentoDestinatario)contato.CODIGOTIPODOCUMENTODESTINATARIO.Value
                : digitos.Length == 11 ? TiposDocumentoDestinatario.Cpf
                : digitos.Length == 14 ? TiposDocumentoDestinatario.Cnpj
                : TiposDocumentoDestinatario.Nenhum;

            doc.TipoDocumento = tipo;
            switch (tipo)
            {
                case TiposDocumentoDestinatario.Cpf: doc.Cpf = digitos; doc.Rg = contato.RGOUIE; break;
                case TiposDocumentoDestinatario.Cnpj: doc.Cnpj = digitos; doc.IE = contato.RGOUIE; break;
                case TiposDocumentoDestinatario.IdentificacaoEstrangeira: doc.Estrangeiro = contato.CNPJOUCPF.Trim(); break;
            }
            return doc;
        }
    }
}
