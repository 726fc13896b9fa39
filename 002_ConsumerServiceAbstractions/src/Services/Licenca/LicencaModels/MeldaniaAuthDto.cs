namespace Consumer.ServiceAbstractions.Services.Licenca.LicencaModels
{
    /// <summary>
    /// Login data sent to authenticate with MeldaNia for a managing client.
    /// </summary>
    public class MeldaniaAuthDto
    {
        public int CodigoClienteGestor { get; set; }

        public string Usuario { get; set; }

        public string Senha { get; set; }
    }
}
