/*
 * Holds the server name, database, credentials, port, pooling flag and server path used to build
 * and test Firebird connections.
 */
namespace Consumer.Db.Firebird
{
    public class FbSettings
    {
        public string NomeServer { get; set; }

        public string DatabaseName { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }

        public bool UsePool { get; set; }

        public string PathServer { get; set; }

        public int Port { get; set; }
    }
}
