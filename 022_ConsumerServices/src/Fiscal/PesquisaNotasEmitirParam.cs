/*
 * Search parameters: an Intervalo of nullable dates, created non-null by default, and an int Take.
 */
using CALVONO.Common;
using System;

namespace Consumer.Services.Fiscal
{
    public class PesquisaNotasEmitirParam
    {
        public Intervalo<DateTime?> Periodo { get; set; } = new Intervalo<DateTime?>();
        public int Take { get; set; }
    }
}
