namespace Consumer.CommonObjects.Resultados
{
    /// <summary>
    /// Resultado simples de uma operação de dispositivo/componente (impressão, exportação, envio):
    /// se deu certo, a mensagem ao usuário e o detalhe técnico.
    /// </summary>
    public class ResultadoOperacao
    {
        public bool Sucesso { get; set; }
        public string Mensagem { get; set; }
        /// <summary>Detalhe técnico do resultado ("Info: …").</summary>
        public string InfoDados { get; set; }

        public ResultadoOperacao(bool sucesso)
        {
            Sucesso = sucesso;
        }
    }
}
