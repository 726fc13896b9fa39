using System;
using System.Collections.Generic;

namespace Consumer.Services.Pedido
{
    /// <summary>
    /// Parameters of the courier change of a delivery order; PerguntaConfirmacao asks the user before the change goes on.
    /// </summary>
    public class AlteracaoEntregadorParam
    {
        public bool InsereMensagemMudancaEntregador { get; set; }
        public Func<bool> PerguntaConfirmacao { get; set; }
    }
}
