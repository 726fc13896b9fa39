/*
 * Key and description pair used by IProdutoInfoService pick lists.
 */
namespace Consumer.ServiceAbstractions.Services.Produtos.ProdutoInfoModels
{
    public class ItemExibicaoInt32
    {
        public int Chave { get; set; }
        public string Descricao { get; set; }
    }
}
