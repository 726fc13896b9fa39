namespace Consumer.Services
{
    /// <summary>
    /// What every service offers: the initialization hook run once its dependencies are set.
    /// </summary>
    public interface IServiceBase
    {
        void Inicializar();
    }
}
