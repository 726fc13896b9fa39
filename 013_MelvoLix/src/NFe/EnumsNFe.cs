namespace MelvoLix.NFe
{
    /// <summary>
    /// idDest (B11a): 1 internal, 2 interstate, 3 abroad.
    /// </summary>
    public enum IdentificadoresLocalDestinoOperacao : byte
    {
        OperacaoInterna = 1,
        OperacaoInterestadual = 2,
        OperacaoExterior = 3
    }

    /// <summary>
    /// tpImp (B21), the DANFE format: 1 portrait, 5 electronic NFC-e DANFE.
    /// </summary>
    public enum FormatosImpressaoDanfe : byte
    {
        DanfeNormalRetrato = 1,
        DanfeNfceEletronica = 5
    }

    /// <summary>
    /// finNFe (B25): 1 normal, 2 complementary, 3 adjustment, 4 return of goods.
    /// </summary>
    public enum FinalidadesEmissao : byte
    {
        Normal = 1,
        Complementar = 2,
        Ajuste = 3,
        Devolucao = 4
    }

    /// <summary>
    /// modFrete (X02); 9 means no transport.
    /// </summary>
    public enum ModalidadesFrete : byte
    {
        SemOcorrenciaTransporte = 9
    }
}
