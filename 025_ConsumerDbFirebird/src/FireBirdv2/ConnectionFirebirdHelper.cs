/*
 * Sets the client-server target and works out the state of the Firebird service for an
 * environment. SetConexaoClienteServidor tests the given host and path, picks the instance type,
 * and writes two configuration files through FbConfigHelper. The status methods combine a live
 * connection test with a Windows service lookup into an FbServiceStatus.
 * FbConnectionHelper.GetConnection uses VerificarServicoFirebird to decide whether that status
 * must be reloaded. Instance types map to service names the same way throughout: FirebirdConsumer
 * gives FbServicos.Consumer, and everything else gives FbServicos.Default.
 */
using Consumer.Abstractions.Services;
using Consumer.CommonObjects.Logging;
using Consumer.CommonObjects.Responses;
using Consumer.Utils.Extensions.Logging;
using Consumer.WindowsDesktop.Services;
using CALVONO.Common.Extensions;
using System;

namespace Consumer.Db.Firebird.FireBirdv2
{
    public class ConnectionFirebirdHelper
    {
        /// <summary>
        /// Mutates env in place. On a connection failure, host and path are blanked; on a later
        /// failure, the values already written stay set. With an instance given, only that instance
        /// is tested; otherwise both are tried.
        /// </summary>
        public static IExecutionResponse SetConexaoClienteServidor(ILogger logger, FbEnvironment env, string host, string path, InstanciasFirebird? instanciaInformada)
        {
            try
            {
                env.Settings.NomeServer = host;
                env.Settings.PathServer = path;

                if (instanciaInformada.HasValue)
                {
                    if (!FbConnectionHelper.TestarConexao(host, path, instanciaInformada.Value).Success)
                    {
                        env.Settings.PathServer = String.Empty;
                        env.Settings.NomeServer = String.Empty;
                        return new ExecutionResponse(false, "Nenhuma conexão encontrada");
                    }

                    env.Instance.InstanciaFirebird = instanciaInformada.Value;

                    // The version file is written for a Servidor build before the fbconfig file. A
                    // failure in the first step returns at once, so the second file is not
                    // touched.
                    IExecutionResponse setParamsResponse = FbConfigHelper.AlterarArquivoVersao(Common.TipoBuildEnum.Servidor, true, env.Instance.InstanciaFirebird);
                    if (logger != null)
                    {
                        logger.WriteResponse(setParamsResponse);
                    }

                    if (!setParamsResponse.Success)
                    {
                        return setParamsResponse;
                    }

                    // Any failure here is returned as is, and the version file already written is
                    // not undone.
                    setParamsResponse = FbConfigHelper.AlterarArquivoFbconfig(host, path);
                    if (logger != null)
                    {
                        logger.WriteResponse(setParamsResponse);
                    }

                    if (!setParamsResponse.Success)
                    {
                        return setParamsResponse;
                    }

                    return new ExecutionResponse(true, "Conexão definida com sucesso");
                }
                else
                {
                    // Both instances are tested. When both connect, Default is chosen, which is
                    // the opposite preference of
                    // FbConnectionHelper.VerificarTipoInstanciaFirebirdInstalada.
                    IExecutionResponse respostaDefault = FbConnectionHelper.TestarConexao(host, path, InstanciasFirebird.Default);
                    IExecutionResponse respostaFbConsumer = FbConnectionHelper.TestarConexao(host, path, InstanciasFirebird.FirebirdConsumer);

                    if (!respostaDefault.Success && !respostaFbConsumer.Success)
                    {
                        env.Settings.PathServer = String.Empty;
                        env.Settings.NomeServer = String.Empty;
                        return new ExecutionResponse(false, "Nenhuma conexão encontrada");
                    }
                    else
                    {
                        if (respostaDefault.Success)
                        {
                            env.Instance.InstanciaFirebird = InstanciasFirebird.Default;
                        }
                        else if (respostaFbConsumer.Success)
                        {
                            env.Instance.InstanciaFirebird = InstanciasFirebird.FirebirdConsumer;
                        }

                        IExecutionResponse setParamsResponse = FbConfigHelper.AlterarArquivoVersao(Common.TipoBuildEnum.Servidor, true, env.Instance.InstanciaFirebird);
                        if (logger != null)
                        {
                            logger.WriteResponse(setParamsResponse);
                        }

                        if (!setParamsResponse.Success)
                        {
                            return setParamsResponse;
                        }

                        setParamsResponse = FbConfigHelper.AlterarArquivoFbconfig(host, path);
                        if (logger != null)
                        {
                            logger.WriteResponse(setParamsResponse);
                        }

                        if (!setParamsResponse.Success)
                        {
                            return setParamsResponse;
                        }

                        return new ExecutionResponse(true, "Conexão definida com sucesso");

                    }
                }
            }
            catch (Exception ex)
            {
                if (logger != null)
                {
                    logger.WriteException(ex);
                }

                // Exceptions are logged and reduced to the message of the innermost exception;
                // settings changed before the throw are not restored.
                return new ExecutionResponse(false, "Exception: " + ex.GetInnerMostExceptionMessage());
            }
        }

        /// <summary>
        /// When the connection test succeeds, the service is assumed to exist and run, and all
        /// three flags are true with no Windows lookup. The status argument is only passed through
        /// to the connection test.
        /// </summary>
        public static SingleResponse<FbServiceStatus> CarregarParametrosStatusFirebirdServer(FbInstance instance, FbSettings settings, FbServiceStatus status)
        {
            try
            {
                bool isFirebirdServerAlready = false;
                bool isFirebirdServiceExists = true;
                bool isFirebirdServiceRunning = true;

                string serviceName = String.Empty;

                if (FbConnectionHelper.TestarConexao(instance, settings, status).Success)
                {
                    isFirebirdServerAlready = true;
                }

                // Only after a failed connection are the existence and running state read from the
                // Windows service matching the instance type.
                if (!isFirebirdServerAlready)
                {
                    isFirebirdServiceExists = false;
                    isFirebirdServiceRunning = false;

                    if (instance.InstanciaFirebird == InstanciasFirebird.FirebirdConsumer)
                    {
                        serviceName = FbServicos.Consumer;
                    }
                    else
                    {
                        serviceName = FbServicos.Default;
                    }

                    VerificacaoServicoViewModel resultadoWindows = GlobalService.VerificarServicoInstaladoWindows(serviceName);

                    isFirebirdServiceExists = resultadoWindows.Existe;
                    isFirebirdServiceRunning = resultadoWindows.EmExecucao;
                }

                FbServiceStatus statusModel = new FbServiceStatus();
                statusModel.IsFirebirdServerAlready = isFirebirdServerAlready;
                statusModel.IsFirebirdServiceExistis = isFirebirdServiceExists;
                statusModel.IsFirebirdServiceRuning = isFirebirdServiceRunning;

                return new SingleResponse<FbServiceStatus>(statusModel);
            }
            catch (Exception ex)
            {
                return new SingleResponse<FbServiceStatus>(false, "Exception: " + ex.GetInnerMostExceptionMessage());
            }
        }

        /// <summary>
        /// Returns true when there is no status yet. For Cliente and Workstation builds, it also
        /// returns true when the service exists but the server did not answer. Every other case,
        /// including a Servidor build with a status, returns false.
        /// </summary>
        public static bool VerificarServicoFirebird(FbInstance instance, FbServiceStatus status)
        {
            bool ehRealizarAtividadesInstacao = false;

            if (status == null)
            {
                ehRealizarAtividadesInstacao = true;
            }
            else if (instance.TipoBuild == Common.TipoBuildEnum.Cliente || instance.TipoBuild == Common.TipoBuildEnum.Workstation)
            {
                if (status.IsFirebirdServiceExistis && !status.IsFirebirdServerAlready)
                {
                    ehRealizarAtividadesInstacao = true;
                }
            }

            return ehRealizarAtividadesInstacao;
        }

        /// <summary>
        /// Any value other than FirebirdConsumer is looked up under the default service name.
        /// </summary>
        public static VerificacaoServicoViewModel VerificarServicoFirebirdInstalado(InstanciasFirebird instancia)
        {
            string nomeFirebirdPesquisa;

            if (instancia == InstanciasFirebird.FirebirdConsumer)
            {
                nomeFirebirdPesquisa = FbServicos.Consumer;
            }
            else
            {
                nomeFirebirdPesquisa = FbServicos.Default;
            }

            return GlobalService.VerificarServicoInstaladoWindows(nomeFirebirdPesquisa);
        }
    }
}
