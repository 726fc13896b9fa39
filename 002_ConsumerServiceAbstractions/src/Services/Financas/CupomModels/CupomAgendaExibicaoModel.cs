    /*
     * Holds a coupon schedule entry in display form, keyed by Codigo: a weekday text plus start
     * and end times held as DateTime rather than TimeSpan.
     */
    using System;
    using System.ComponentModel.DataAnnotations;

namespace Consumer.ServiceAbstractions.Services.Financas.CupomModels
{
    public class CupomAgendaExibicaoModel
    {
        [Key]
        public int Codigo { get; set; }
        public string DiaSemanaExtenso { get; set; }
        public DateTime HoraInicioGridColumn { get; set; }
        public DateTime HoraFimGridColumn { get; set; }
    }
}
