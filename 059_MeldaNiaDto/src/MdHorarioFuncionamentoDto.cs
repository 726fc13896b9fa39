using System;

namespace MeldaNia.Dto
{
    /// <summary>
    /// One opening period of the online menu: day of the week (0 = Sunday) and time range; a
    /// deleted period has DataDelete set.
    /// </summary>
    public class MdHorarioFuncionamentoDto
    {
        public int DiaSemana { get; set; }
        public TimeSpan HorarioInicio { get; set; }
        public TimeSpan HorarioFim { get; set; }
        public DateTime? DataDelete { get; set; }
    }
}
