/*
 * A customer filter option: description text plus its TipoFiltroCliente value.
 */
namespace Consumer.ServiceAbstractions.Services.Credenciais.ContatoModels
{
    public class FiltroClienteItem
    {
        public string Descricao { get; set; }
        public TipoFiltroCliente FiltroCliente { get; set; }
    }
}
