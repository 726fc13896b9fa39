using System;
using System.Collections.Generic;
using System.Linq;

namespace Consumer.CommonObjects.Responses
{
    /// <summary>
    /// Resposta que carrega uma lista (<see cref="Model"/>). Criada com a lista é sucesso; a lista
    /// nunca é nula.
    /// </summary>
    public class ListResponse<T> : ExecutionResponse
    {
        private List<T> model;

        public List<T> Model
        {
            get => model ?? (model = new List<T>());
            set => model = value;
        }

        public ListResponse()
        {
        }

        public ListResponse(IEnumerable<T> model)
        {
            Model = model?.ToList();
        }

        public ListResponse(bool success, string message) : base(success, message)
        {
        }

        public ListResponse(bool success, string message, IEnumerable<T> model) : base(success, message)
        {
            Model = model?.ToList();
        }

        public ListResponse(Exception exception, string message = null) : base(exception, message)
        {
        }
    }
}
