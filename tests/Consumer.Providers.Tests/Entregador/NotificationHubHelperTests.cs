/*
 * Checks that starting the notification hub connects to /tracking with a WebSocket upgrade that
 * carries the token, either as a Bearer header or as an access_token query value. When the
 * loopback server does not accept the upgrade, StartAsync must report failure and leave StartedAt
 * null.
 */
using System.Threading.Tasks;
using EntregadorApi;
using Xunit;
using Tests.Shared;

namespace Consumer.Providers.Tests.Entregador
{
    public class NotificationHubHelperTests
    {
        [Fact]
        public async Task Start_opens_tracking_hub_with_token_and_reports_a_refused_upgrade()
        {
            using (var server = new LoopbackServer())
            {
                var logger = new MemoryLogger();
                var hub = EntregadorFactory.CreateNotificationHubHelper(logger, new RequestAddress { BaseAdress = server.BaseAddress + "/" }, () => Task.FromResult("hub-tok"));

                var response = await hub.StartAsync();

                var sent = server.Single();
                Assert.Equal("GET", sent.Method);
                Assert.Equal("/tracking", sent.Path);
                Assert.Equal("websocket", sent.Header("Upgrade")?.ToLowerInvariant());
                Assert.True(sent.Header("Authorization") == "Bearer hub-tok" || sent.Query.Contains("access_token=hub-tok"), "token not sent");
                Assert.False(response.Success);
                Assert.Null(hub.StartedAt);
            }
        }
    }
}
