/*
 * Turns the validation results of any object into an IExecutionResponse and unwraps responses
 * carried by ResponseException. It also gives two yes/no checks on AssinaturaCompletaDto: whether
 * the client's e-mail belongs to one of two domains, and whether the subscription counts as free.
 */
using Consumer.CommonObjects.Responses;
using CALVONO.Common.Extensions;
using CALVONO.Gestor.Dto;
using System;
using System.Collections.Generic;
using System.Transactions;

namespace Consumer.Services
{
    public static class GeneralExtensions
    {
        public static IExecutionResponse GetValidationResponse(this Object self)
        {
            IExecutionResponse result;
            var erros = new List<String>();
            // Each validation result is reduced to its ToString text. No results yields a default
            // ExecutionResponse; one or more yields a failed response listing every message.
            foreach (var validacao in self.Validate(true))
            {
                var txtErro = validacao.ToString();
                erros.Add(txtErro);
            }
            if (erros.Count == 0)
                result = new ExecutionResponse();
            else result = new ExecutionResponse(false, "Existem validações") { ErrorMessages = erros };

            return result;
        }

        public static IExecutionResponse HandleResponseException(this Object self, ResponseException ex)
        {
            return ex.Response;
        }

        public static bool CheckConsumerLicence(this AssinaturaCompletaDto assinatura)
        {
            bool result = false;
            if (assinatura?.Cliente != null)
            {                
                // The "?? false" makes a null e-mail count as no match. EndsWith(string) is
                // case-sensitive, so an e-mail ending in an upper-case domain does not match.
                if (assinatura.Cliente.Email?.EndsWith("@softwarehouse.example") ?? false)
                    result = true;
                else if (assinatura.Cliente.Email?.EndsWith("@softwarehouse-mail.example") ?? false)
                    result = true;
            }
            return result;
        }

        public static bool CheckFreeSubscription(this AssinaturaCompletaDto assinatura)
        {
            // Starts at true, so a null subscription counts as free; only Gratuita equal to false
            // returns false.
            bool result = true;

            if (assinatura?.Gratuita == false)
                result = false;

            return result;
        }

    }
}
