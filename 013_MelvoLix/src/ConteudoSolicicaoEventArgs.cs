/*
 * EventArgs carrying one outgoing request's origin, URL, authorization and payload; ServicoTSBase
 * fills it before logging the request.
 */
using System;

namespace MelvoLix
{
    public class ConteudoSolicicaoEventArgs : EventArgs
    {
        public string Origem { get; set; }
        public string Url { get; set; }
        public string Autorizacao { get; set; }
        public string Dados { get; set; }
    }
}
