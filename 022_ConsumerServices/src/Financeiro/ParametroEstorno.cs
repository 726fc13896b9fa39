/*
 * Groups the inputs for an estorno call: a user code, two removal flags that default to false, and
 * free-text origin and note.
 */
namespace Consumer.Services.Financeiro
{
    public class ParametroEstorno
    {
        public int CodigoUsuario { get; set; }
        public bool RemoverRecebimento { get; set; }
        public bool RemoverReferenciaPedidoEstorno { get; set; }
        public string Origem { get; set; }
        public string Observacao { get; set; }
    }
}
