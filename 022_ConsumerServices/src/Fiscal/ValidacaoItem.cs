namespace Consumer.Services.Fiscal
{
    /// <summary>One validation finding: the area (screen, product...), an optional identifier and the message.</summary>
    public class ValidacaoItem
    {
        public string Area { get; set; }
        public string Identificador { get; set; }
        public string Mensagem { get; set; }

        public ValidacaoItem() { }

        public ValidacaoItem(string area, string mensagem)
        {
            Area = area;
            Mensagem = mensagem;
        }

        public override string ToString()
            => string.IsNullOrEmpty(Identificador) ? $"{Area}: {Mensagem}" : $"{Area} ({Identificador}): {Mensagem}";
    }
}
