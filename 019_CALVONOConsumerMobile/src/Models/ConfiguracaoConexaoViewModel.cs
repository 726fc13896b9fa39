using System.ComponentModel.DataAnnotations;

namespace CALVONO.Consumer.Mobile.Models
{
    /// <summary>
    /// Tela de configuração da conexão com o banco (Home/Config). Uma instância vazia vale "Default".
    /// </summary>
    public class ConfiguracaoConexaoViewModel
    {
        [Required]
        public string Server { get; set; }

        [Required]
        public string Database { get; set; }

        public string Instance { get; set; }

        public bool UsePool { get; set; }
    }
}
