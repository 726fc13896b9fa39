/*
 * Customer listing query: include-deleted and include-tags flags, the filter kind, tag and search
 * text, and a nullable row limit.
 */
namespace Consumer.ServiceAbstractions.Services.Credenciais.ContatoModels
{
    public class ListagemClienteParam
    {
        public bool ExibirExcluidos { get; set; }
        public TipoFiltroCliente Filtro { get; set; }
        public bool IncluirTags { get; set; }
        public int? Limit { get; set; }
        public string TagFiltro { get; set; }
        public string TermoPesquisa { get; set; }
    }
}
