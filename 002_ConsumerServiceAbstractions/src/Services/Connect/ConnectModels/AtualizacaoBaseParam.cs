/*
 * Pairs a nullable short Versao with a SomenteNulo flag. It is built empty or through the
 * two-argument constructor.
 */
namespace Consumer.ServiceAbstractions.Services.Connect.ConnectModels
{
    public class AtualizacaoBaseParam
    {
        public AtualizacaoBaseParam()
        {
        }

        public AtualizacaoBaseParam(short? versao, bool somenteNulo)
        {
            Versao = versao;
            SomenteNulo = somenteNulo;
        }

        public short? Versao { get; set; }
        public bool SomenteNulo { get; set; }
    }
}
