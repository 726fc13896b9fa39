/*
 * Batch request that takes one required principal contact code and a list of secondary codes. The
 * list is not initialized, and both user codes are nullable.
 */
using System;
using System.Collections.Generic;

namespace Consumer.ServiceAbstractions.Services.Clientes.Models
{
    public class ClienteUnificacaoLoteRequest
    {
        public Int32 CodigoContatoPrincipal { get; set; }
        public List<Int32> CodigosContatoSecundarios { get; set; }
        public Int32? CodigoUsuarioLogado { get; set; }
        public Int32? CodigoUsuarioAutorizou { get; set; }
        public String Observacao { get; set; }
    }
}
