/*
 * Converts customer contact rows (CONTATOS) to and from the customer models and DTO used by order
 * services, and works out the fiscal document type along the way. Both outward mappings run the
 * generic MapObject copy first, then set the fields whose names differ, and both call
 * SelecionarTipoDocumento. The reverse Map writes a DTO back into an existing entity. It turns
 * booleans into OpcoesSN values and stores a document type code only when a type is chosen.
 */
using Consumer.CommonObjects;
using Consumer.ServiceAbstractions.Services.Pedidos.ClienteModels;
using CALVONO.Common.Extensions;
using CALVONO.Consumer.Data.Entities;

namespace Consumer.Services.V20.Pedidos.Mappers
{
    public static class MapperCliente
    {
        /// <summary>
        /// Returns Estrangeiro whenever the stored code says so, whatever the document text is.
        /// Otherwise it infers the type from the length of what RetornarCnpjCpfSemMascara returns
        /// for CNPJOUCPF: 11 characters give Cpf, 14 give Cnpj, and an empty result or any other
        /// length, such as 12, gives Nenhum. Any other stored code is ignored and the type is
        /// recomputed.
        /// </summary>
        public static CALVONO.Common.Fiscal.TiposDocumentoDestinatario SelecionarTipoDocumento(CONTATOS source)
        {
            var tipoDoc = CALVONO.Common.Fiscal.TiposDocumentoDestinatario.Nenhum;

            if (source.CODIGOTIPODOCUMENTODESTINATARIO == (short)CALVONO.Common.Fiscal.TiposDocumentoDestinatario.Estrangeiro)
            {
                tipoDoc = CALVONO.Common.Fiscal.TiposDocumentoDestinatario.Estrangeiro;
                return tipoDoc;
            }


            var semMascara = source.CNPJOUCPF.RetornarCnpjCpfSemMascara();

            if (string.IsNullOrEmpty(semMascara))
                return tipoDoc;

            switch (semMascara.Length)
            {
                case 11:
                    tipoDoc = CALVONO.Common.Fiscal.TiposDocumentoDestinatario.Cpf;
                    break;
                case 14:
                    tipoDoc = CALVONO.Common.Fiscal.TiposDocumentoDestinatario.Cnpj;
                    break;
            }

            return tipoDoc;
        }

        public static ClienteModel Map(this CONTATOS source)
        {
            var dest = source.MapObject<ClienteModel>();
            dest.Telefone = source.FONEPRINCIPAL;
            dest.TelefoneCelular = source.FONECELULAR;
            dest.TelefoneRecado = source.FONERECADOS;
            dest.Documento = source.CNPJOUCPF;
            dest.TipoDocumento = SelecionarTipoDocumento(source);
            dest.ExcluidoEm = source.DATADELETE;

            // These flags are copied as stored, unlike MapDto, which turns the same columns into
            // booleans by comparing them with OpcoesSN.Sim.
            dest.ArquivarFiado = source.ARQUIVARFIADO;
            dest.BloquearVendaAposLimite = source.BLOQUEARVENDAAPOSLIMITE;
            dest.LimiteCreditoContaCorrente = source.LIMITECREDITOCONTACORRENTE;
            dest.SaldoAtualContaCorrente = source.SALDOATUALCONTACORRENTE;
            return dest;
        }

        public static ClienteTelefoneModel MapTelefone(this CONTATOS source)
        {
            var dest = source.MapObject<ClienteTelefoneModel>();
            return dest;
        }

        public static ClienteDto MapDto(this CONTATOS source)
        {
            var dest = source.MapObject<ClienteDto>();
            dest.Telefone = source.FONEPRINCIPAL;
            dest.TelefoneCelular = source.FONECELULAR;
            dest.TelefoneRecado = source.FONERECADOS;
            dest.Documento = source.CNPJOUCPF;
            dest.TipoDocumento = SelecionarTipoDocumento(source);
            dest.BloquearVendaLimite = source.BLOQUEARVENDAAPOSLIMITE == OpcoesSN.Sim;
            dest.FiadoArquivado = source.ARQUIVARFIADO == OpcoesSN.Sim;
            return dest;
        }

        public static void Map(this ClienteDto source, CONTATOS dest)
        {
            // The explicit assignments below run after the generic copy, so they decide the values
            // of these renamed columns.
            source.CopyPropertiesTo(dest);
            dest.FONEPRINCIPAL = source.Telefone;
            dest.FONECELULAR = source.TelefoneCelular;
            dest.FONERECADOS = source.TelefoneRecado;
            dest.CNPJOUCPF = source.Documento;
            // Cleared first so that a DTO with TipoDocumento Nenhum leaves no earlier code on the
            // entity; any other type is stored as its short value.
            dest.CODIGOTIPODOCUMENTODESTINATARIO = null;
            if (source.TipoDocumento != CALVONO.Common.Fiscal.TiposDocumentoDestinatario.Nenhum)
                dest.CODIGOTIPODOCUMENTODESTINATARIO = (short)source.TipoDocumento;

            dest.BLOQUEARVENDAAPOSLIMITE = source.BloquearVendaLimite ? OpcoesSN.Sim : OpcoesSN.Nao;
            dest.ARQUIVARFIADO = source.FiadoArquivado ? OpcoesSN.Sim : OpcoesSN.Nao;
        }
    }
}
