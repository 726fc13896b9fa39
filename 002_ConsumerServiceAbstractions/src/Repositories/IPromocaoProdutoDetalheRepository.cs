using System.Collections.Generic;
using Consumer.Abstractions.Data.V2.Repositories.Crud;
using CALVONO.Consumer.Data.Entities;

namespace Consumer.ServiceAbstractions.Repositories
{
    /// <summary>
    /// Repository for PROMOCAOPRODUTODETALHE keyed by int; it compares one promotion only against
    /// the codes it is given.
    /// </summary>
    public interface IPromocaoProdutoDetalheRepository : ICrudRepository<PROMOCAOPRODUTODETALHE, int>
    {
        /// <summary>
        /// Verificar se existem conflitos entre promoções
        /// </summary>
        /// <param name="codPromocao">Código da promoção a ser validada</param>
        /// <param name="outrasPromocoes">Códigos das promoções que serão utilizadas na comparação</param>
        bool VerificarConflitos(int codPromocao, IEnumerable<int> outrasPromocoes);
    }
}
