/*
 * Describes one variable by its name, a description and an example value.
 */
namespace Consumer.ServiceAbstractions.Services.Crm.Campanhas
{
    public class CampanhaVariavelModel
    {
        public string Nome { get; set; }
        public string Descricao { get; set; }
        public string Exemplo { get; set; }
    }
}
