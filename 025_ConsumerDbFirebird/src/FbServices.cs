namespace Consumer.Db.Firebird
{
    /// <summary>
    /// Nomes dos serviços firebirds instalados no windows.
    /// </summary>
    public static class FbServicos
    {
        /// <summary>
        /// Serviço default relacionado a configuração de instância de firebird default na máquina.
        /// </summary>
        public static string Default
        {
            // Windows service name of the default instance.
            get { return "FirebirdServerDefaultInstance"; }
        }

        /// <summary>
        /// Serviço default relacionado a configuração de instância no padrão FirebirdConsumer.
        /// </summary>
        public static string Consumer
        {
            // Windows service name of the FirebirdConsumer instance.
            get { return "FirebirdServerFirebirdConsumer"; }
        }
    }

    /// <summary>
    /// Server architecture names as text.
    /// </summary>
    public static class FbServerModes
    {
        public static string Classic
        {
            get { return "Classic"; }
        }

        public static string Super
        {
            get { return "Super"; }
        }
    }

    /// <summary>
    /// Character set names; the casing differs between the two values.
    /// </summary>
    public static class FbCharSets
    {
        public static string Iso
        {
            get { return "ISO8859_1"; }
        }

        public static string Utf8
        {
            get { return "utf8"; }
        }
    }
}
