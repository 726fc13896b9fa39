using System;
using CALVONO.Consumer.Data.Entities;
using Consumer.Abstractions.Data.V2.Repositories.Crud;

namespace Consumer.ServiceAbstractions.Repositories
{
    /// <summary>
    /// Repository for CRMCAMPANHAIMAGEM keyed by int: the image and uploaded media of a campaign.
    /// </summary>
    public interface ICrmCampanhaImagemRepository : ICrudRepository<CRMCAMPANHAIMAGEM, int>
    {
        CRMCAMPANHAIMAGEM SelecionarPorCampanha(int codCampanha, bool track = false);

        /// <summary>Only the media columns, detached; null when the campaign has no image.</summary>
        CRMCAMPANHAIMAGEM SelecionarMidiaPorCampanha(int codCampanha);

        /// <summary>Records the uploaded media id and time; returns the rows changed.</summary>
        int AtualizarMidia(int codCampanha, string mediaId, DateTime enviadaEm);
    }
}
