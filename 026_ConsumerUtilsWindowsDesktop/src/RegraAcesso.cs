using System.Security.AccessControl;

namespace Consumer.Utils.WindowsDesktop
{
    /// <summary>
    /// Uma regra de segurança de arquivo conforme aparece na aba Segurança de uma pasta do Windows: a conta, os
    /// direitos, se é Permitir ou Negar e como a herança se aplica.
    /// </summary>
    /// <remarks>
    /// Fica desacoplada da forma de leitura (<see cref="DirectorySecurity"/>) de propósito, para a decisão de acesso
    /// poder ser exercitada nos testes de unidade sem ligar em uma pasta real — e sem correr o risco de alterar a
    /// permissão de verdade durante uma bateria de testes.
    /// </remarks>
    public sealed class RegraAcesso
    {
        public RegraAcesso(string sid, string identidade, FileSystemRights direitos, bool permitir,
            bool herdada, bool aplicaAPasta = true)
        {
            Sid = sid;
            Identidade = identidade;
            Direitos = direitos;
            Permitir = permitir;
            Herdada = herdada;
            // Defaults to true, so rules built without this argument take part in the folder
            // decision.
            AplicaAPasta = aplicaAPasta;
        }

        /// <summary>
        /// Compared with the token SIDs without case sensitivity; a null value never matches.
        /// </summary>
        public string Sid { get; }

        public string Identidade { get; }

        public FileSystemRights Direitos { get; }

        public bool Permitir { get; }

        /// <summary>
        /// Informational only; Avaliar treats inherited and explicit rules the same way.
        /// </summary>
        public bool Herdada { get; }

        /// <summary>Se a regra de fato atinge a pasta em si (e não só os arquivos e subpastas que herdam dela).</summary>
        public bool AplicaAPasta { get; }
    }
}
