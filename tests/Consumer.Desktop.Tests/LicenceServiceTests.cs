/*
 * Gives LicenceService a mocked licence service whose local package is either present or failed,
 * and checks that no subscription comes back in either case. A failure keeps its message, and a
 * present package still gives failure with no model. CriarAssinatura maps null to null and throws
 * InvalidOperationException for an actual package.
 */
using System;
using CALVONO.Gestor.Dto;
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services;
using Consumer.ServiceAbstractions.Services.Licenca;
using Consumer.Utils.WindowsDesktop.Licences;
using Moq;
using Xunit;

namespace Consumer.Desktop.Tests
{
    /// <summary>The licence check stays in force: no package ever yields a subscription.</summary>
    public class LicenceServiceTests
    {
        /// <summary>
        /// The factory hands out the same mocked licence service for any unit options, and that
        /// service returns whatever response the test passes.
        /// </summary>
        private static IServiceFactory Fabrica(SingleResponse<SPackage> pacoteLocal)
        {
            var licencas = new Mock<ILicencaService>();
            licencas.Setup(l => l.RetornaPacoteLocal()).Returns(pacoteLocal);
            var fabrica = new Mock<IServiceFactory>();
            fabrica.Setup(f => f.CriarLicencaService(It.IsAny<IUnitOptions>())).Returns(licencas.Object);
            return fabrica.Object;
        }

        private static SPackage Pacote() => new SPackage { SContainer = new SContainer { BRK = "pacote-de-teste" } };

        [Fact]
        public void Pacote_local_nao_vira_assinatura()
        {
            var resposta = LicenceService.ObterAssinatura(Fabrica(new SingleResponse<SPackage>(Pacote())));

            Assert.False(resposta.Success);
            Assert.Null(resposta.Model);
        }

        [Fact]
        public void Falha_do_servico_de_licencas_volta_como_veio()
        {
            // A response built from false and a message is a failed lookup, and its message must
            // pass through unchanged.
            var resposta = LicenceService.ObterAssinatura(Fabrica(new SingleResponse<SPackage>(false, "Sem pacote")));

            Assert.False(resposta.Success);
            Assert.Null(resposta.Model);
            Assert.Equal("Sem pacote", resposta.Message);
        }

        [Fact]
        public void Gerenciador_de_licenca_recusa_o_pacote()
        {
            Assert.Null(LicenceService.CriarAssinatura(null));
            Assert.Throws<InvalidOperationException>(() => LicenceService.CriarAssinatura(Pacote()));
        }
    }
}
