/*
 * Carries both units of work, database settings and an AllowDisconnect flag; Disconnect and
 * RefreshConnection return bool, while Prepare returns nothing.
 */
namespace Consumer.ServiceAbstractions.Services
{
    public interface IUnitOptions
    {
        IConsumerUnitOfWork Unit { get; set; }
        IConsumerCmdUnitOfWork CmdUnit { get; set; }
        bool AllowDisconnect { get; }
        DbAccessSettings DbSettings { get; }

        void Prepare();
        bool Disconnect();
        bool RefreshConnection();

    }
}
