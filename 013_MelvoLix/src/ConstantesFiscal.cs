namespace MelvoLix
{
    /// <summary>
    /// Both values are 14-digit CNPJ strings without punctuation; as const they compile into
    /// callers, so changing them needs rebuilding dependents.
    /// </summary>
    public static class ConstantesFiscal
    {
        /// <summary>
        /// CNPJ do desenvolvedor do software
        /// </summary>
        public const string CNPJGalroNix = "11222333000181";
        /// <summary>
        /// CNPJ a ser utilizado para integração no ambiente de homologação do Emulador do SAT-SP. O CNPJ deverá conter as mesmas informações da configuração do SAT na transação de troca de código de ativação.
        /// </summary>
        public const string CNPJClienteEmuladorSATSP = "11111111111111";
    }
}
