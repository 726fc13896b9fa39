using System;
using CALVONO.Consumer.Data.Entities;
using CALVONO.Gestor.Dto;
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services.Configuracoes.ConfiguracaoTextoModels;
using Consumer.ServiceAbstractions.Services.Licenca;
using Consumer.ServiceAbstractions.Services.Licenca.LicencaModels;
using Consumer.Utils.Extensions.Logging;
using Consumer.Utils.Extensions.Responses;
using Newtonsoft.Json;

namespace Consumer.Services.V20.Licenca
{
    /// <summary>
    /// Local storage of the licence package as received from the licence manager (KEYDATA) and of
    /// the marketplace credentials. The package is only kept and handed back; reading and checking
    /// it is the licence manager's job.
    /// </summary>
    public class LicencaService : ServiceUnit, ILicencaService
    {
        /// <summary>
        /// The marketplace credentials saved in the text settings; null data when none are saved.
        /// </summary>
        public SingleResponse<MeldaniaAuthDto> RetornarMeldaNiaAuth()
        {
            try
            {
                var resp = SrvFactory.CriarConfiguracaoTextoService(Options).SelecionarValor(ConfiguracoesTexto.MeldaniaAuthID);
                resp.ThrowWhenFalse();

                var auth = string.IsNullOrWhiteSpace(resp.Model) ? null : JsonConvert.DeserializeObject<MeldaniaAuthDto>(resp.Model);
                return new SingleResponse<MeldaniaAuthDto>(auth);
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);
                return ex.Response.ToSingleResponse<MeldaniaAuthDto>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<MeldaniaAuthDto>(ex);
            }
        }

        /// <summary>
        /// The package stored on this installation; null data when none is stored.
        /// </summary>
        public SingleResponse<SPackage> RetornaPacoteLocal()
        {
            try
            {
                var chave = Options.Unit.KeyData.GetFirst();
                var pacote = string.IsNullOrWhiteSpace(chave?.SSC) ? null : JsonConvert.DeserializeObject<SPackage>(chave.SSC);
                return new SingleResponse<SPackage>(pacote);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<SPackage>(ex);
            }
        }

        /// <summary>
        /// Replaces the stored package with the given one.
        /// </summary>
        public IExecutionResponse SalvarPacote(SPackage pkg)
        {
            try
            {
                if (pkg == null)
                    throw new ArgumentNullException(nameof(pkg));

                Options.Unit.KeyData.Limpar();
                Options.Unit.KeyData.Inserir(new KEYDATA
                {
                    SSC = JsonConvert.SerializeObject(pkg),
                    UPD = Options.CmdUnit.DbCmd.ObterDataHora()
                });
                return new ExecutionResponse();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ExecutionResponse(ex);
            }
        }

        public IExecutionResponse LimparChaves()
        {
            try
            {
                Options.Unit.KeyData.Limpar();
                return new ExecutionResponse();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ExecutionResponse(ex);
            }
        }
    }
}
