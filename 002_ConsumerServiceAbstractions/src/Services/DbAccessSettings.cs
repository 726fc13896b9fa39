/*
 * Holds database access settings: a connection string and a logging flag.
 */
namespace Consumer.ServiceAbstractions.Services
{
    public class DbAccessSettings
    {
        public string ConnectionString { get; set; }
        public bool WriteLog { get; set; } 
    }
}
