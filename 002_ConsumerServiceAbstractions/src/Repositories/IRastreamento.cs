namespace Consumer.ServiceAbstractions.Repositories
{
    /// <summary>
    /// Controls whether the last-change tracking data is kept when an entity is updated.
    /// </summary>
    public interface IRastreamento
    {
        /// <summary>
        /// Indica se as informações de ultima alteração são mantidas ao alterar um entidade
        /// <para>P.S.: por padrão sempre é LIGADO</para>
        /// </summary>
        bool ManterVinculo { get; set; }
    }
}
