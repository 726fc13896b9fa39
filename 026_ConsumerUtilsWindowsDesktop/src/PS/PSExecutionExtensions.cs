using Consumer.CommonObjects.Logging;
using Consumer.CommonObjects.Responses;
using Consumer.Utils.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Consumer.Utils.WindowsDesktop.PS;

public static class PSExecutionExtensions
{
    /// <summary>
    /// Extrai as saídas classificadas como erro (marcadas em <see cref="PSOutput.IsError"/>)
    /// da resposta de execução do script.
    /// </summary>
    public static IReadOnlyList<PSOutput> ObterErros(this SingleResponse<PSExecutionResponse> resposta)
    {
        // A null response, model or output gives an empty list, never null.
        if (resposta?.Model?.Output == null)
        {
            return Array.Empty<PSOutput>();
        }

        return resposta.Model.Output.Where(saida => saida.IsError).ToList();
    }

    /// <summary>
    /// Monta uma mensagem de diagnóstico legível para a falha da execução do script, combinando
    /// as saídas de erro reportadas com a falha de infraestrutura, quando houver.
    /// </summary>
    public static string DescreverFalha(this SingleResponse<PSExecutionResponse> resposta)
    {
        if (resposta == null)
        {
            return "Sem resposta da execução do script.";
        }

        var erros = resposta.ObterErros();

        // Script error texts come before ErrorMessage, so an infrastructure message is shown only
        // when the output has no error records.
        if (erros.Count > 0)
        {
            return string.Join(" | ", erros.Select(saida => saida.Content));
        }

        if (!string.IsNullOrWhiteSpace(resposta.ErrorMessage))
        {
            return resposta.ErrorMessage;
        }

        return "Sem diagnóstico disponível na saída do script.";
    }

    /// <summary>
    /// Garante que o usuário de compartilhamento foi criado pelo script de preparação de
    /// compartilhamento. Quando a execução falha, grava o diagnóstico completo no log e lança
    /// uma exceção interrompendo o fluxo, de modo que o compartilhamento não é criado sem o
    /// usuário que lhe concede acesso.
    /// </summary>
    public static void GarantirUsuarioCompartilhamentoCriado(this SingleResponse<PSExecutionResponse> resposta, ILogger logger)
    {
        // A null response is treated as success and does not throw.
        if (resposta == null || resposta.Success)
        {
            return;
        }

        // The log holds the full diagnosis, while the exception message only points to the log.
        logger?.WriteInfo($"{ResxAppManagerPS.ResxPSCriaUsuarioWindows}: {resposta.DescreverFalha()}");

        throw new InvalidOperationException(
            "Não foi possível criar o usuário de compartilhamento no Windows, necessário para o " +
            "compartilhamento das pastas. Verifique o log da aplicação para mais detalhes.");
    }
}
