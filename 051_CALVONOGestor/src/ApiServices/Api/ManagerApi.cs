namespace CALVONO.Gestor.ApiServices.Api
{
    /// <summary>
    /// Where the Gestor (licence manager) API is.
    /// </summary>
    public class ManagerApiOptions
    {
        public string BaseAddress { get; set; }
    }

    /// <summary>
    /// Stand-in for the client of the Gestor licence-manager API. The licence server is not part of
    /// this source and is never reached: the client only keeps its options and offers no call that
    /// could grant or confirm a licence.
    /// </summary>
    public class ManagerApi
    {
        public ManagerApiOptions Options { get; }

        public ManagerApi(ManagerApiOptions options)
        {
            Options = options;
        }

        /// <summary>The server's clock; null here, as the server is never reached.</summary>
        public System.Threading.Tasks.Task<System.DateTime?> GetCurrentDateTimeFromServerAsync()
        {
            return System.Threading.Tasks.Task.FromResult<System.DateTime?>(null);
        }
    }
}
