/*
 * Enumerations for Brazilian fiscal documents: models, emission types, recipient documents, SEFAZ
 * and SAT return codes, environments, tax regimes and invoice actions. Most use short or byte as
 * their underlying type, and several reuse the same numbers under different names across enums.
 */
using System.ComponentModel;

namespace CALVONO.Common.Fiscal
{
    /// <summary>
    /// Values are the NF-e and NFC-e model numbers 55 and 65. ModelosDocumentoFiscal numbers the
    /// models from 0 instead, so the two cannot be cast into each other.
    /// </summary>
    public enum ModelosDocFiscal : short
    {
        [Description("NF-e emitida em substituição ao modelo 1 ou 1A")]
        NFe = 55,
        [Description("NFC-e, utilizada nas operações de venda no varejo")]
        NFCe = 65
    }

    public enum RetornosStatusSAT : short
    {
        Autorizado = 6000
    }

    /// <summary>
    /// No member is 0, and Reemissao is declared last with value 2, so declaration order does not
    /// follow the numbers.
    /// </summary>
    public enum TiposEmissaoNF : short
    {
        [Description("Emissão normal")]
        Normal = 1,
        [Description("Contingência off-line")]
        ContingenciaOffline = 9,
        [Description("Reemissão mantendo a numeração")]
        Reemissao = 2
    }

    /// <summary>
    /// Aliases share numbers, so Estrangeiro and EstrangeiroSemDocumento both become 3 and cannot
    /// be told apart once stored.
    /// </summary>
    public enum TiposDocumentoDestinatario : short
    {
        Nenhum = 0, // Identifica que o cliente não quer fornecer o CPF ou CNPJ para uma NFC-e (Não tem campo para isso)
        Cpf = 1,
        Cnpj = 2,
        IdentificacaoEstrangeira = 3,

        // Other name the callers use: no document given.
        NaoInformado = Nenhum,
        CPF = Cpf,
        CNPJ = Cnpj,
        Estrangeiro = IdentificacaoEstrangeira,
        EstrangeiroSemDocumento = IdentificacaoEstrangeira
    }

    /// <summary>
    /// The same numbers occur in SituacoesNFCe, where 7777 is named Inutilizada rather than
    /// ChaveInvalida.
    /// </summary>
    public enum CodigosControleInternoNF : short
    {
        ContingenciaOffline = 999,
        ChaveInvalida = 7777,
        SemRetornoSefaz = 8888
    }

    public enum BandeirasOperadora : short
    {
        [Description("Outros")]
        Outros = 99
    }

    /// <summary>
    /// Values run from 0 to 7 in declaration order, so inserting a member renumbers the later ones.
    /// Each Description holds the action's short code.
    /// </summary>
    public enum AcoesNF
    {
        [Description("ENV")]
        Enviar,
        [Description("CON")]
        Consultar,
        [Description("IMP")]
        Imprimir,
        [Description("CAN")]
        Cancelar,
        [Description("RES")]
        Resolver,
        [Description("REENV")]
        Reenviar,
        [Description("")]
        Nenhuma,
        [Description("XML")]
        FazerDownloadXML
    }

    /// <summary>
    /// Nenhum is 0 and the rest count up from 1 in declaration order, so pl_007a is 1 and pl_009 is
    /// 12. A new version added mid-list renumbers every version after it.
    /// </summary>
    public enum VersoesSchemaNFCe
    {
        Nenhum = 0,
        pl_007a,
        pl_008a,
        pl_008b,
        pl_008c,
        pl_008d,
        pl_008e,
        pl_008f,
        pl_008g,
        pl_008h,
        pl_008i,
        pl_008i1,
        pl_009
    }

    public enum TiposAmbiente : byte
    {
        [Description("Desenvolvimento/Testes")]
        Desenvolvimento = 0,
        [Description("Produção")]
        Producao = 1,
        [Description("Homologação")]
        Homologacao = 2
    }

    public enum RegimesTributarios : short
    {
        SimplesNacional = 1,
        SimplesNacionalExcessoSublimiteReceitaBruta = 2,
        RegimeNormal = 3,
        Mei = 4
    }

    /// <summary>
    /// Denial is spread over UsoDenegado, Denegada205 and Denegada301 to 303, so no single member
    /// covers every denied case.
    /// </summary>
    public enum RetornosStatusSefaz : short
    {
        /* Retorno de envio de NF normal */
        Autorizada = 100,
        Cancelada = 101,
        InutilizacaoHomologada = 102,
        LoteProcessado = 104,
        LoteEmProcessamento = 105,
        ServicoEmOperacao = 107,
        ServicoParalisadoMomentaneo = 108,
        ServicoParalisadoSemPrevisao = 109,
        UsoDenegado = 110,
        EventoRegistrado = 135,
        AutorizadaAtraso = 150,
        CancelamentoHomologadoForaPrazo = 151,
        DuplicidadeNFe = 204,
        Denegada205 = 205,
        NaoConstaNaBaseSefaz = 217,
        JaCancelada = 218,
        Denegada301 = 301,
        Denegada302 = 302,
        Denegada303 = 303,
        /* Resposta quando é solicitada uma consulta síncrona (retorno assíncrono no statusServico) */
        SolicitadaAssincronaLoteUnico = 452,
        /* Retorno de registro de evento que já foi registrado */
        EventoJaRegistrado = 573,
        /* Solicitada síncrona para estado que não suporta */
        SolicitadaSincronaUFSemSuporte = 776
    }

    public enum TiposIntegracaoPagamentoNF : short
    {
        [Description("Pagamento integrado com o sistema de automação da empresa (Ex.: equipamento TEF, Comércio Eletrônico)")]
        Integrado = 1,
        [Description("Pagamento não integrado com o sistema de automação da empresa (Ex.: equipamento POS)")]
        NaoIntegrado = 2
    }

    /// <summary>
    /// Rejeitada is 0, so an unset or default value reads as rejected.
    /// </summary>
    public enum SituacoesNFCe : short
    {
        Rejeitada = 0,
        Autorizada = 1,
        Cancelada = 2,
        Denegada = 3,
        ContingenciaOffline = 999,
        EventoRegistrado = 1000,
        Indefinida = 8888,
        Inutilizada = 7777
    }

    public enum ModelosDocumentoFiscal : short
    {
        [Description("NF-e")]
        NFe = 0,
        [Description("NFC-e")]
        NFCe = 1,
        [Description("CF-e S@T")]
        CFeSAT = 2,
        [Description("MF-e S@T")]
        MFeSAT = 3,
        [Description("CF-e S@T de cancelamento")]
        CFeCancelamentoSAT = 4
    }
}
