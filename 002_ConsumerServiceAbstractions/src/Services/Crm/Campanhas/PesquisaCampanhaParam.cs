/*
 * Search filter whose defaults select Ativa status with start and end validation turned on.
 * TiposCampanha stays null unless assigned, and OrdenarPorInicio defaults to false.
 */
using Consumer.ServiceAbstractions.Services.Crm.StatusCampanha;
using Consumer.ServiceAbstractions.Services.Crm.TipoCampanha;


namespace Consumer.ServiceAbstractions.Services.Crm.Campanhas
{
    public class PesquisaCampanhaParam
    {
        public TiposCampanha[] TiposCampanha { get; set; }
        public CampanhaStatus Status { get; set; } = CampanhaStatus.Ativa;
        public bool ValidarInicioTermino { get; set; } = true;
        public bool OrdenarPorInicio { get; set; }
    }
}
