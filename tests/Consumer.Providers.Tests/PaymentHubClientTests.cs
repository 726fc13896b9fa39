/*
 * Drives the PaymentHub client against a LoopbackServer that queues canned replies and records
 * every request it receives. Each test checks both sides: what the client sent (method, path,
 * query, headers, JSON body) and how the reply was turned into a response object. Covered are
 * payment creation, status check, lookup, cancel and the payment-method list. So are per-call
 * tokens on one shared client, error replies with a plain-text or empty body, and a request
 * refused before sending when tokens are missing.
 */
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Consumer.PaymentHub.Provider;
using Consumer.PaymentHub.Provider.Models;
using Consumer.PaymentHub.Provider.Models.Requests;
using Xunit;
using Tests.Shared;

namespace Consumer.Providers.Tests
{
    public class PaymentHubClientTests
    {
        /// <summary>
        /// Each client is built on the server's own base address, so every call lands on the
        /// loopback server and paths are asserted relative to it.
        /// </summary>
        private static IPaymentHubClient Client(LoopbackServer server) => PaymentHubClient.CreateClient(server.BaseAddress);

        [Fact]
        public async Task Create_payment_posts_json_with_token_headers_and_reads_pix_data()
        {
            using (var server = new LoopbackServer())
            {
                // Reply queues a status and body, which the server returns to the next request it
                // receives.
                server.Reply(201, "{\"id\":55,\"referenceId\":\"ref-1\",\"status\":\"Pending\",\"paymentMethodName\":\"Pix\"," +
                                  "\"details\":{\"authorizationCode\":\"A1\",\"amount\":12.5,\"pix\":{\"pixId\":\"E2E1\",\"pixTransactionId\":\"tx1\",\"pixImageInBase64\":\"aW1n\"}}}");

                // The positional arguments are method id 3, reference, amount 12.5, user token and
                // app token. The asserts below find each one in the body or the headers.
                var request = new CreatePaymentRequest(3, "ref-1", 12.5m, "user-tok", "app-tok")
                {
                    Description = "Pedido 10",
                    Customer = new Customer { Name = "Ana", Email = "ana@example.com", Document = "12345678909" }
                };
                var response = await Client(server).Payments.CreateAsync(request);

                var sent = server.Single();
                Assert.Equal("POST", sent.Method);
                Assert.Equal("/payments", sent.Path);
                // Both tokens travel as headers rather than in the JSON body.
                Assert.Equal("user-tok", sent.Header("X-USER-TOKEN"));
                Assert.Equal("app-tok", sent.Header("X-APP-TOKEN"));
                Assert.StartsWith("application/json", sent.ContentType);
                // Property names are sent in camelCase and the amount keeps its decimal form 12.5.
                Assert.Contains("\"paymentMethodId\":3", sent.Body);
                Assert.Contains("\"amount\":12.5", sent.Body);
                Assert.Contains("\"customer\":{\"name\":\"Ana\",\"email\":\"ana@example.com\",\"document\":\"12345678909\"}", sent.Body);
                // resourceUrl was never set, and it is left out of the body entirely.
                Assert.DoesNotContain("resourceUrl", sent.Body);

                Assert.False(response.HasError());
                // 201 counts as success, and the status code is kept on the response.
                Assert.Equal(HttpStatusCode.Created, response.StatusCode);
                Assert.Equal(55, response.Id);
                Assert.Equal("Pending", response.Status);
                Assert.Equal("A1", response.Details.AuthorizationCode);
                // The nested details and pix objects map onto Details and Details.Pix.
                Assert.Equal("E2E1", response.Details.Pix.PixId);
                Assert.Equal("aW1n", response.Details.Pix.PixImageInBase64);
            }
        }

        [Fact]
        public async Task Check_status_posts_payment_id_and_reads_status()
        {
            using (var server = new LoopbackServer())
            {
                server.Reply(200, "{\"id\":55,\"status\":\"Confirmed\"}");

                // The status check is a POST that carries the id in the body, not in the path.
                var response = await Client(server).Payments.CheckStatusAsync(new CheckPaymentStatusRequest("55", "user-tok", "app-tok"));

                var sent = server.Single();
                Assert.Equal("POST", sent.Method);
                Assert.Equal("/payments/check-status", sent.Path);
                Assert.Contains("\"paymentId\":\"55\"", sent.Body);
                Assert.Equal("Confirmed", response.Status);
            }
        }

        [Fact]
        public async Task Get_payment_by_id_uses_the_id_in_the_path()
        {
            using (var server = new LoopbackServer())
            {
                server.Reply(200, "{\"id\":55,\"status\":\"Canceled\",\"referenceId\":\"ref-1\"}");

                // Lookup is a GET with no body; the id goes into the path instead.
                var response = await Client(server).Payments.GetByIdAsync(new GetPaymentRequest("55", "user-tok", "app-tok"));

                var sent = server.Single();
                Assert.Equal("GET", sent.Method);
                Assert.Equal("/payments/55", sent.Path);
                Assert.Equal("", sent.Body);
                Assert.Equal("Canceled", response.Status);
                Assert.Equal("ref-1", response.ReferenceId);
            }
        }

        [Fact]
        public async Task Payment_methods_filter_goes_in_query_and_array_body_becomes_the_list()
        {
            using (var server = new LoopbackServer())
            {
                server.Reply(200, "[{\"id\":3,\"name\":\"Pix\",\"provider\":\"pagseguro\",\"type\":\"pix\",\"enabled\":true},{\"id\":4,\"name\":\"Pix 2\",\"type\":\"pix\"}]");

                // Provider and Type go into the query string. enabled=true appears although it is
                // not set here, so the request supplies it by default.
                var request = new UserPaymentMethodsRequest("user-tok", "app-tok") { Provider = "PagSeguro", Type = "pix" };
                var response = await Client(server).PaymentMethods.GetByUserAsync(request);

                var sent = server.Single();
                Assert.Equal("GET", sent.Method);
                Assert.Equal("/payment-methods", sent.Path);
                // The query builder lowercases keys and true/false, not text.
                Assert.Equal("?provider=PagSeguro&type=pix&enabled=true", sent.Query);

                Assert.False(response.HasError());
                // A top-level JSON array becomes the response list itself. The second element
                // lacks some fields and still parses.
                Assert.Equal(2, response.Count);
                Assert.Equal(3, response.First().Id);
                Assert.Equal("pagseguro", response.First().Provider);
            }
        }

        [Fact]
        public async Task Each_call_on_one_client_carries_only_its_own_tokens()
        {
            using (var server = new LoopbackServer())
            {
                // Two replies are queued in order: the list answers the first call and the payment
                // the second.
                server.Reply(200, "[{\"id\":3}]").Reply(200, "{\"id\":56}");
                var client = Client(server);

                await client.PaymentMethods.GetByUserAsync(new UserPaymentMethodsRequest("user-a", "app-tok"));
                await client.Payments.CreateAsync(new CreatePaymentRequest(3, "ref-3", 5m, "user-b", "app-tok"));

                // No token carries over between calls on the shared client; each request sends the
                // one held by its own request object.
                Assert.Equal("user-a", server.Requests[0].Header("X-USER-TOKEN"));
                Assert.Equal("user-b", server.Requests[1].Header("X-USER-TOKEN"));
                Assert.Equal("app-tok", server.Requests[1].Header("X-APP-TOKEN"));
                // The create request also asks for JSON through the Accept header.
                Assert.Equal("application/json", server.Requests[1].Header("Accept"));
            }
        }

        [Fact]
        public async Task Plain_text_error_is_kept_as_error_message()
        {
            using (var server = new LoopbackServer())
            {
                // A 422 with a text body that is not JSON: the raw text is kept as ErrorMessage
                // instead of failing to parse.
                server.Reply(422, "saldo insuficiente", "text/plain");

                var response = await Client(server).Payments.CreateAsync(new CreatePaymentRequest(3, "ref-2", 1m, "user-tok", "app-tok"));

                // Only one request is recorded, so the error status is not retried.
                Assert.Single(server.Requests);
                Assert.True(response.HasError());
                Assert.Equal((HttpStatusCode)422, response.StatusCode);
                Assert.Equal("saldo insuficiente", response.ErrorMessage);
            }
        }

        [Fact]
        public async Task Empty_error_body_gets_the_hub_message()
        {
            using (var server = new LoopbackServer())
            {
                // A 500 with an empty body leads the client to fill in its own fixed message.
                server.Reply(500, "");

                var response = await Client(server).Payments.CancelAsync(new CancelPaymentRequest("55", "user-tok", "app-tok"));

                // Cancel posts to its own path under /payments.
                Assert.Equal("/payments/cancel", server.Single().Path);
                Assert.True(response.HasError());
                Assert.Equal(HttpStatusCode.InternalServerError, response.StatusCode);
                Assert.Equal("Não foi possível realizar a operação no Consumer PaymentHub.", response.ErrorMessage);
            }
        }

        [Fact]
        public async Task Request_without_tokens_is_refused_before_sending()
        {
            using (var server = new LoopbackServer())
            {
                // Null tokens make CreateAsync throw, and the empty request list proves nothing
                // reached the server.
                await Assert.ThrowsAsync<UnauthorizedAccessException>(() => Client(server).Payments.CreateAsync(new CreatePaymentRequest(3, "r", 1m, null, null)));
                Assert.Empty(server.Requests);
            }
        }
    }
}
