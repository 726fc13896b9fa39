namespace Consumer.Services.Fiscal
{
    /// <summary>
    /// Technical contact (group ZD) of the electronic invoices. The rules per state are those of
    /// the fiscal component; the contact data is fixed.
    /// </summary>
    public static class ResponsavelTecnicoService
    {
        public static CYSAREX.Componente.Fiscal.UFResponsavelTecnico VerificarObrigatoriedadeResponsavel(string uf)
            => CYSAREX.Componente.Fiscal.ResponsavelTecnicoService.VerificarObrigatoriedadeResponsavel(uf);

        /// <summary>
        /// The software house's own data; idCSRT is left null (it is set by state where needed).
        /// </summary>
        public static ResponsavelTecnico ObterResponsavelTecnico()
        {
            return new ResponsavelTecnico
            {
                Cnpj = "00000000000000",
                NomeContato = "RESPONSAVEL TECNICO",
                Email = "suporte@softwarehouse.example",
                Fone = "0000000000"
            };
        }

        /// <summary>
        /// The fiscal component maker's data, used while debugging; its CSRT id is "03", as in the
        /// component's debug token.
        /// </summary>
        public static ResponsavelTecnico ObterResponsavelTecnicoTS()
        {
            return new ResponsavelTecnico
            {
                Cnpj = "00000000000000",
                NomeContato = "RESPONSAVEL TECNICO COMPONENTE",
                Email = "suporte@componente-fiscal.example",
                Fone = "0000000000",
                idCSRT = "03"
            };
        }
    }
}
