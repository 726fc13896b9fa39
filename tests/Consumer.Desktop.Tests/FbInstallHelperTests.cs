/*
 * Checks that FbInstallHelper writes, reads and deletes the Firebird install record, and that it
 * refuses a record without an instance. Each test points XDG_DATA_HOME at a fresh temporary folder
 * and restores it in Dispose, so the record lands under that folder, as the first assertion
 * checks. A second Gravar replaces the first.
 */
using System;
using System.IO;
using Consumer.Common;
using Consumer.Db.Firebird;
using Consumer.Utils.WindowsDesktop.Db;
using Xunit;

namespace Consumer.Desktop.Tests
{
    /// <summary>
    /// The record of the installed Firebird instance (fbinstall.json in the app data folder), written for
    /// this machine's Firebird, a server of its own: the Default instance.
    /// </summary>
    public class FbInstallHelperTests : IDisposable
    {
        /// <summary>
        /// A new GUID per instance gives each test its own folder, since xUnit creates a class
        /// instance per test.
        /// </summary>
        private readonly string dados = Path.Combine(Path.GetTempPath(), "fbinstall-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Saved so Dispose can put back the earlier value, even when it was null.
        /// </summary>
        private readonly string dadosAnteriores = Environment.GetEnvironmentVariable("XDG_DATA_HOME");

        public FbInstallHelperTests()
        {
            // Mono takes the local app data folder from XDG_DATA_HOME, so the test writes in a folder of its own.
            Directory.CreateDirectory(dados);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", dados);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", dadosAnteriores);
            // The recursive delete also removes the record and any folders created under it.
            Directory.Delete(dados, true);
        }

        [Fact]
        public void Grava_le_e_exclui_o_registro_da_instalacao()
        {
            Assert.StartsWith(dados, PathHelper.ArquivoInstalacaoFirebird);
            Assert.False(FbInstallHelper.Ler().Success);

            Assert.True(FbInstallHelper.Gravar(InstanciasFirebird.FirebirdConsumer).Success);
            Assert.True(FbInstallHelper.Gravar(InstanciasFirebird.Default).Success);

            var lido = FbInstallHelper.Ler();
            Assert.True(lido.Success, lido.Message);
            Assert.Equal(InstanciasFirebird.Default, lido.Model.Instancia);
            // InstaladoEm is stamped when the record is written, so it must lie within a minute of
            // now.
            Assert.True((DateTime.Now - lido.Model.InstaladoEm).TotalMinutes < 1);
            // The instance is stored by its enum name, not by number.
            Assert.Contains("\"Default\"", File.ReadAllText(PathHelper.ArquivoInstalacaoFirebird));

            Assert.True(FbInstallHelper.Excluir().Success);
            Assert.False(File.Exists(PathHelper.ArquivoInstalacaoFirebird));
            // Deleting a record that is already gone still succeeds.
            Assert.True(FbInstallHelper.Excluir().Success);
        }

        [Fact]
        public void Arquivo_sem_instancia_e_recusado()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(PathHelper.ArquivoInstalacaoFirebird));
            File.WriteAllText(PathHelper.ArquivoInstalacaoFirebird, "{ \"InstaladoEm\": \"2026-12-13T10:00:00\" }");
            Assert.False(FbInstallHelper.Ler().Success);

            // A JSON null document is refused like a record with no instance.
            File.WriteAllText(PathHelper.ArquivoInstalacaoFirebird, "null");
            Assert.False(FbInstallHelper.Ler().Success);
        }
    }
}
