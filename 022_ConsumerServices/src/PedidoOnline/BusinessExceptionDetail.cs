namespace Consumer.Services.PedidoOnline
{
    /// <summary>
    /// Detail of a business fault (FaultException&lt;BusinessExceptionDetail&gt;): the message
    /// meant for the user.
    /// </summary>
    public class BusinessExceptionDetail
    {
        public string Mensagem { get; set; }
    }
}
