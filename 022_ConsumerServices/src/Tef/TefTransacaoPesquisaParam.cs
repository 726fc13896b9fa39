/*
 * Search input for transactions: a DateTime interval plus free-text content.
 */
using System;
using CALVONO.Common;

namespace Consumer.Services.Tef
{
    public class TefTransacaoPesquisaParam
    {
        public Intervalo<DateTime> Periodo { get; set; }
        public string Conteudo { get; set; }
    }
}
