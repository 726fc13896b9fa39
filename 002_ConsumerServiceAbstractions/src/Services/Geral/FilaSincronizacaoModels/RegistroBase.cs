using System;
using System.ComponentModel.DataAnnotations;

namespace Consumer.ServiceAbstractions.Services.Geral.FilaSincronizacaoModels
{
    /// <summary>
    /// Row to queue for the online catalog: table and GUID of the record; Momento, when given, is
    /// the queue time (otherwise the database clock is used).
    /// </summary>
    public class RegistroBase
    {
        [Required]
        [StringLength(50)]
        public string Tabela { get; set; }

        [Required]
        [StringLength(36)]
        public string Guid { get; set; }

        public DateTime? Momento { get; set; }

        public RegistroBase(string tabela, string guid, DateTime? momento = null)
        {
            Tabela = tabela;
            Guid = guid;
            Momento = momento;
        }
    }

    /// <summary>
    /// A new record: ObjetoAtual is its current state.
    /// </summary>
    public class RegistroInclusao<T> : RegistroBase
    {
        public T ObjetoAtual { get; set; }

        public RegistroInclusao(string tabela, string guid, T objetoAtual, DateTime? momento = null)
            : base(tabela, guid, momento)
        {
            ObjetoAtual = objetoAtual;
        }
    }

    /// <summary>
    /// A changed record: ObjetoAntes is the state before the change and ObjetoAtual the state after.
    /// </summary>
    public class RegistroAlteracao<T> : RegistroBase
    {
        public T ObjetoAntes { get; set; }
        public T ObjetoAtual { get; set; }

        public RegistroAlteracao(string tabela, string guid, T objetoAntes, T objetoAtual, DateTime? momento = null)
            : base(tabela, guid, momento)
        {
            ObjetoAntes = objetoAntes;
            ObjetoAtual = objetoAtual;
        }
    }
}
