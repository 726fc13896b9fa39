namespace Consumer.Db.Firebird
{
    /// <summary>
    /// Fixed names and credentials shared by the connection code.
    /// </summary>
    public class FbConstantes
    {
        public static string Database
        {
            get { return "CONSUMER.FDB"; }
        }

        public static string FbUser
        {
            get { return "sysdba"; }
        }

        public static string FbPass
        {
            get { return "masterkey"; }
        }

        /// <summary>
        /// Alternative password that the connection strings built in this file never use.
        /// </summary>
        public static string FbPassModificado
        {
            get { return "CHANGE_ME_MODIFIED_PASSWORD"; }
        }

        /// <summary>
        /// Senha firebird da instalação do FirebirdConsumer.
        /// </summary>
        public static string FbPassFirebirdConsumer
        {
            get { return "CHANGE_ME_INSTANCE_PASSWORD"; }
        }

        /// <summary>
        /// Porta firebird default instalado com o Consumer.
        /// </summary>
        public static int PortaFirebirdDefault
        {
            // Default Firebird port, used by the Default installation.
            get { return 3050; }
        }

        /// <summary>
        /// Porta firebird utilizada em conjunto com a instalação do FirebirdConsumer.
        /// </summary>
        public static int PortaFirebirdConsumer
        {
            // Separate port so the FirebirdConsumer installation can run next to a default server.
            get { return 3059; }
        }

        public static string ProviderName
        {
            get { return "FirebirdSql.Data.FirebirdClient"; }
        }
    }
}
