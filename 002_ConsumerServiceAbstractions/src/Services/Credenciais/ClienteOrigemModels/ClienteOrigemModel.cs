/*
 * Code and description pair. The Key attribute marks Codigo as the primary key for consumers that
 * read data annotations.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;

namespace Consumer.ServiceAbstractions.Services.Credenciais.ClienteOrigemModels
{
    public class ClienteOrigemModel
    {
        [Key]
        public int Codigo { get; set; }
        public string Descricao { get; set; }

    }
}
