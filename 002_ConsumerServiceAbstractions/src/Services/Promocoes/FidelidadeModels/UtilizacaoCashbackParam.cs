/*
 * Wraps a list of integer codes for a cashback use request.
 */
using System.Collections.Generic;

namespace Consumer.ServiceAbstractions.Services.Promocoes.FidelidadeModels
{
    public class UtilizacaoCashbackParam
    {
        public List<int> Lista { get; set; }
    }
}
