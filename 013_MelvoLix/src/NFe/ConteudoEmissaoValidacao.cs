/*
 * Checks a ConteudoEmissao against its own data-annotation attributes and turns any failures into
 * a failed ExecutionResponse that carries every message.
 */
using Consumer.CommonObjects.Responses;
using MelvoLix.NFe;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace MelvoLix
{
    public static class ConteudoEmissaoValidacao
    {
        /// <summary>Checks the content against its own annotations before it is turned into TX2.</summary>
        public static ExecutionResponse AutoValidar(this ConteudoEmissao conteudo)
        {
            var resultados = new List<ValidationResult>();
            // The final true makes the validator check every attribute on each property, not only
            // Required; failures gather in resultados.
            if (Validator.TryValidateObject(conteudo, new ValidationContext(conteudo), resultados, true))
                return new ExecutionResponse();
            var resp = new ExecutionResponse(false, "Conteúdo da nota fiscal inválido.");
            resp.ErrorMessages.AddRange(resultados.Select(r => r.ErrorMessage));
            return resp;
        }
    }
}
