/*
 * Same code and description shape as ProdutoPersonalizadoDto.
 */
namespace Consumer.ServiceAbstractions.Services.Produtos.ProdutoPersonalizadoModels
{
    public class ProdutoPersonalizadoInfo
    {
        public int Codigo { get; set; }
        public string Descricao { get; set; }
    }
}
