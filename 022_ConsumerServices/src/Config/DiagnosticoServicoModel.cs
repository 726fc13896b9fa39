namespace Consumer.Services.Config
{
    /// <summary>
    /// Result of one diagnostic run of IDiagnosticoServicoService (no implementation or caller
    /// reads its contents yet).
    /// </summary>
    public class DiagnosticoServicoModel
    {
    }
}
