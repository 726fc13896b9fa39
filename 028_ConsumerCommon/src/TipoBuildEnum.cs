namespace Consumer.Common
{
    /// <summary>
    /// How this installation was built and runs. A standalone install is <see cref="Local"/>; a
    /// network install is either the server or a client station (each known under several names,
    /// which are the same value). The remaining members name product builds.
    /// </summary>
    public enum TipoBuildEnum
    {
        Local = 0,

        RedeServidor = 1,
        Server = RedeServidor,
        Servidor = RedeServidor,

        RedeCliente = 2,
        Client = RedeCliente,
        Cliente = RedeCliente,
        Workstation = RedeCliente,
        Estacao = RedeCliente,

        AppWeb = 3,
        Full = 4,
        TAS = 5,
        Erp = 6,
        BuildQualeVikCliente = 7,
    }
}
