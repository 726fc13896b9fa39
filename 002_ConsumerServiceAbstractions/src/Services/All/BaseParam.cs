namespace Consumer.ServiceAbstractions.Services.All
{
    /// <summary>
    /// Base of the service parameters: the user who asks for the operation.
    /// </summary>
    public class BaseParam
    {
        public int? CodigoUsuario { get; set; }
    }
}
