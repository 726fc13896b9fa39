/*
 * Holds a single Intervalo<DateTime> range in Invervalo, which is null until assigned.
 */
using CALVONO.Common;
using System;

namespace Consumer.ServiceAbstractions.Services.Crm.Dashboard
{
    public class ResumoCampanhaParam
    {
        public Intervalo<DateTime> Invervalo { get; set; }
    }
}
