/*
 * Turns the locally stored licence package into a decrypted full signature. ObterAssinatura asks
 * the factory's licence service for the local package, checks the response and hands its model to
 * ConverterPacoteAssinatura. That method builds a licence manager from the SecurityKeys values and
 * decrypts the package. Failures are logged and returned as a response instead of thrown.
 * CriarAssinatura runs the same conversion for a package the caller already holds.
 */
using Consumer.CommonObjects;
using Consumer.CommonObjects.Logging;
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services;
using Consumer.Utils.Extensions.Logging;
using Consumer.Utils.Extensions.Responses;
using CALVONO.Common;
using CALVONO.Gestor.Dto;
using CALVONO.Gestor.Services;
using System;

namespace Consumer.Utils.WindowsDesktop.Licences
{
    public class LicenceService
    {

        #region Métodos Públicos

        #region CriarGerenciadorLicenca
        public static GerenciadorDeLicenca CriarGerenciadorLicenca()
        {
            // A new manager is built from the fixed SecurityKeys values on each call, so no
            // instance is shared between callers.
            return new GerenciadorDeLicenca(SecurityKeys.K1, SecurityKeys.K2, SecurityKeys.K3
                , SecurityKeys.DelimitadorEsquerda, SecurityKeys.DelimitadorDireita, "");
        }
        #endregion

        #region ConverterPacoteAssinatura

        private static AssinaturaCompletaDto ConverterPacoteAssinatura(SPackage pkg)
        {
            AssinaturaCompletaDto assinatura = null;

            if (pkg == null)
                return assinatura;

            var gerenciadorLicenca = CriarGerenciadorLicenca();
            // The package is decrypted together with its own SContainer.BRK value; a null package
            // returned null above.
            assinatura = gerenciadorLicenca.ObterLicencaDescriptografada(pkg, pkg.SContainer.BRK);

            return assinatura;
        }

        #endregion

        #region CriarAssinatura
        
        /// <summary>
        /// Constrói a assinatura a partir de um pacote já obtido, sem dependência de transporte.
        /// </summary>
        public static AssinaturaCompletaDto CriarAssinatura(SPackage pkg)
        {
            if (pkg == null)
                return null;

            return ConverterPacoteAssinatura(pkg);
        }

        #endregion

        #region ObterAssinatura
        public static SingleResponse<AssinaturaCompletaDto> ObterAssinatura(ServiceAbstractions.Services.IServiceFactory factory)
        {
            SingleResponse<AssinaturaCompletaDto> assinatura;

            try
            {
                var response = factory.CriarLicencaService(null).RetornaPacoteLocal();
                response.ThrowWhenFalse();
                
                // A response that passed the check can still lack a package. That case is logged
                // and returned with a message and no signature instead of being converted.
                if (response.Model == null)
                {
                    factory.Logger?.WriteError("Não foi possível determinar o conteudo do pacote.");

                    assinatura = new SingleResponse<AssinaturaCompletaDto>(true, $"Não foi possível obter a assinatura Premium do Consumer.");
                    return assinatura;
                }

                assinatura = new SingleResponse<AssinaturaCompletaDto>(ConverterPacoteAssinatura(response.Model));
            }
            catch (ResponseException exe)
            {
                // The exception carries a response, which is logged and then converted into the
                // result type.
                factory.Logger?.WriteResponse(exe.Response);
                assinatura = exe.Response.ToSingleResponse<AssinaturaCompletaDto>();
            }
            catch(RuleValidationException ex)
            {
                factory.Logger?.WriteError(ex.Message);
                assinatura = new SingleResponse<AssinaturaCompletaDto>(ex);
            }
            catch (Exception ex)
            {
                // Other exceptions are logged in full, but the caller sees only a generic message.
                factory.Logger?.WriteException(ex);
                assinatura = new SingleResponse<AssinaturaCompletaDto>(false, $"Ocorreu um erro ao obter assinatura.");
            }

            return assinatura;
        }
        #endregion

        #endregion

    }
}
