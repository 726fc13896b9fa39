using System;
using System.Collections.Generic;
using System.IO;
using CALVONO.Common;
using Consumer.CommonObjects;
using Consumer.CommonObjects.Logging;
using EntregadorApi;
using Xunit;
using Tests.Shared;

namespace Consumer.Providers.Tests.Entregador
{
    [CollectionDefinition("Entregador")]
    public class EntregadorCollection : ICollectionFixture<EntregadorServer>
    {
    }

    /// <summary>
    /// One loopback server for every test of the Entregador client: the client's HttpClient is
    /// static and takes its base address once, from its own settings (sandbox mode plus the local
    /// file "CALVONO Tecnologia/CreateInstall/entregadorApi.config" under LocalApplicationData,
    /// which Mono takes from XDG_DATA_HOME).
    /// </summary>
    public sealed class EntregadorServer : IDisposable
    {
        public LoopbackServer Server { get; } = new LoopbackServer();

        public string DataHome { get; } = Path.Combine(Path.GetTempPath(), "entregador-tests-" + Guid.NewGuid().ToString("N"));

        public EntregadorServer()
        {
            var previousSandbox = Sandbox.IsSandbox;
            var previousDataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
            try
            {
                Sandbox.IsSandbox = true;
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", DataHome);
                WriteSandboxAddress(Server.BaseAddress + "/");

                var baseAddress = EntregadorApiHelper.ApiHttpClient.BaseAddress.ToString();
                if (baseAddress != Server.BaseAddress + "/")
                    throw new InvalidOperationException("Entregador client did not take the loopback address: " + baseAddress);
            }
            finally
            {
                Sandbox.IsSandbox = previousSandbox;
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", previousDataHome);
            }
        }

        /// <summary>Writes the local sandbox address file under <see cref="DataHome"/>.</summary>
        public void WriteSandboxAddress(string content)
        {
            var folder = Path.Combine(DataHome, "CALVONO Tecnologia", "CreateInstall");
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "entregadorApi.config"), content);
        }

        /// <summary>Forgets the requests of earlier tests.</summary>
        public LoopbackServer Fresh()
        {
            lock (Server.Requests) Server.Requests.Clear();
            return Server;
        }

        public void Dispose()
        {
            Server.Dispose();
            try { Directory.Delete(DataHome, true); } catch (Exception) { }
        }
    }

    /// <summary>Keeps what the client logs.</summary>
    public class MemoryLogger : ILogger
    {
        public List<(EntryStatus Status, string Message)> Entries { get; } = new List<(EntryStatus, string)>();

        public void WriteLog(EntryStatus status, string source, string message, Exception exception = null, string user = null)
        {
            lock (Entries) Entries.Add((status, message));
        }
    }
}
