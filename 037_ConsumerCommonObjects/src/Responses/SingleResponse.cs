using System;

namespace Consumer.CommonObjects.Responses
{
    /// <summary>
    /// Resposta que carrega um dado (<see cref="Model"/>). Criada com o dado é sucesso.
    /// </summary>
    public class SingleResponse<T> : ExecutionResponse
    {
        public T Model { get; set; }

        public SingleResponse()
        {
        }

        public SingleResponse(T model)
        {
            Model = model;
        }

        public SingleResponse(bool success, string message) : base(success, message)
        {
        }

        public SingleResponse(bool success, string message, T model) : base(success, message)
        {
            Model = model;
        }

        public SingleResponse(Exception exception, string message = null) : base(exception, message)
        {
        }
    }
}
