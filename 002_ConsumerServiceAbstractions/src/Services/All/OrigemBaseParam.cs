namespace Consumer.ServiceAbstractions.Services.All
{
    /// <summary>
    /// Base of the parameters that also carry where an operation came from: origin, station,
    /// kind of operation and the caller's label.
    /// </summary>
    public class OrigemBaseParam : BaseParam, IOrigemInfo
    {
        public OrigemOperacao OrigemOperacao { get; set; }

        public string NomeEstacao { get; set; }

        public TiposOperacao TipoOperacao { get; set; }

        public string RotuloOrigem { get; set; }
    }
}
