using Consumer.Abstractions.Services;
using System;
using System.Linq;
using System.ServiceProcess;

namespace Consumer.WindowsDesktop.Services
{
    /// <summary>
    /// Consultas ao gerenciador de serviços do Windows.
    /// </summary>
    public static class GlobalService
    {
        /// <summary>
        /// Procura o serviço pelo nome; quando o gerenciador de serviços não pode ser consultado
        /// (por exemplo fora do Windows), o serviço é dado como inexistente.
        /// </summary>
        public static VerificacaoServicoViewModel VerificarServicoInstaladoWindows(string nomeServico)
        {
            var resultado = new VerificacaoServicoViewModel();

            try
            {
                ServiceController servico = ServiceController.GetServices()
                    .FirstOrDefault(s => string.Equals(s.ServiceName, nomeServico, StringComparison.OrdinalIgnoreCase));

                if (servico != null)
                {
                    resultado.Existe = true;
                    resultado.EmExecucao = servico.Status == ServiceControllerStatus.Running;
                }
            }
            catch (Exception)
            {
                resultado.Existe = false;
                resultado.EmExecucao = false;
            }

            return resultado;
        }
    }
}
