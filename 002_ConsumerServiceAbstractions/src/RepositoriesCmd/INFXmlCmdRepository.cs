/*
 * Finds NF XML generation records, either several by file-name prefixes or one by file name.
 */
using System.Collections.Generic;
using Consumer.ServiceAbstractions.Services.Fiscal.NFXmlModels;

namespace Consumer.ServiceAbstractions.RepositoriesCmd
{
    public interface INFXmlCmdRepository
    {
        IEnumerable<NFXmlRegistroGeracao> ListarRegistroGeracaoPorPrefixo(IEnumerable<string> prefixosNomeArquivo);

        NFXmlRegistroGeracao SelecionarRegistroGeracao(string nomeArquivo);
    }
}
