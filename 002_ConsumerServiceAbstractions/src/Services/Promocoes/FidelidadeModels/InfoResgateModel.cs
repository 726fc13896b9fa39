/*
 * Redemption check result; Permite is set by the constructor, and CodigoCliente through its
 * setter.
 */
namespace Consumer.ServiceAbstractions.Services.Promocoes.FidelidadeModels
{
    public class InfoResgateModel
    {
        public InfoResgateModel(bool permite)
        {
            Permite = permite;
        }

        public int CodigoCliente { get; set; }
        public bool Permite { get; set; }
    }
}
