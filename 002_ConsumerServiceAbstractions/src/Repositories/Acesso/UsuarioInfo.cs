namespace Consumer.ServiceAbstractions.Repositories.Acesso
{
    /// <summary>
    /// User row read from vwUsuarios: Tipo "Administrador" passes every permission check, and
    /// Ativo "N" marks an inactive user.
    /// </summary>
    public class UsuarioInfo
    {
        public int Codigo { get; set; }

        public string Tipo { get; set; }

        public string Ativo { get; set; }
    }
}
