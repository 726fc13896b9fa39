namespace Consumer.Services.Fiscal
{
    /// <summary>Texts the tax authority requires in notes issued in homologation.</summary>
    public static class ConstantesNF
    {
        public const string NFeAmbienteHomologacao = "NF-E EMITIDA EM AMBIENTE DE HOMOLOGACAO - SEM VALOR FISCAL";
        public const string NotaFiscalAmbienteHomologacao = "NOTA FISCAL EMITIDA EM AMBIENTE DE HOMOLOGACAO - SEM VALOR FISCAL";
    }

    /// <summary>How the relieved ICMS is calculated (CONFIGNFCE.FORMACALCICMSDESON); "" = not applicable.</summary>
    public static class ConstantesICMSDeson
    {
        public const string BaseSimples = "BaseSimples";
        public const string BasePorDentro = "BasePorDentro";
    }

    /// <summary>DANFCE templates of the fiscal component (the "ModeloImpressaoNFCe" station setting).</summary>
    public static class ModeloImpressaoNFCe
    {
        public const string Retrato = "retrato.rtm";
        public const string RetratoTexto = "retratotexto.rtm";
        public const string Retrato58mm = "retrato58mm.rtm";
        public const string RetratoA4 = "retratoa4.rtm";
    }

    /// <summary>HTTP libraries the fiscal component can use (the "HttpLibsRecursos" station setting).</summary>
    public static class RecursosHttpLibsNF
    {
        public const string WininetSBB = "WininetSBB";
        public const string Wininet = "Wininet";
        public const string SBB = "SBB";
    }

    /// <summary>Time-outs of the fiscal component in milliseconds ("0" = the component's default).</summary>
    public static class TimeOutComponenteNF
    {
        public const string Zero = "0";
        public const string TresMil = "3000";
        public const string SeisMil = "6000";
    }
}
