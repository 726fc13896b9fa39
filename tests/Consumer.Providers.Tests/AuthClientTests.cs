/*
 * Checks the auth client against a local loopback HTTP server. Each test queues canned replies,
 * calls a client whose settings point at that server, then reads back the recorded requests and
 * the parsed response. Sign-in and refresh are checked for method, path, headers and JSON body. A
 * refused status or an address with nothing listening comes back as a response carrying an error,
 * not as an exception. The one exception is a refresh with no token, which throws before any
 * request is made.
 */
using System;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Consumer.Auth.Provider;
using Consumer.Auth.Provider.Models.Auth;
using Xunit;
using Tests.Shared;

namespace Consumer.Providers.Tests
{
    public class AuthClientTests
    {
        /// <summary>
        /// Builds a new client per call from settings whose AuthApiAddress is the server's base
        /// address, so every request lands on the loopback server and can be read back there.
        /// </summary>
        private static IAuthClient Client(LoopbackServer server) =>
            AuthClient.CreateClient(new AuthSettings { AuthApiAddress = server.BaseAddress });

        // Unsigned JWT (header.payload.) carrying the claims the base service reads.
        private static string Jwt(string payloadJson)
        {
            // Base64url form: padding is dropped and '+' and '/' become '-' and '_', the encoding
            // JWT segments use.
            string B64(string s) => Convert.ToBase64String(Encoding.UTF8.GetBytes(s)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
            // The header names no signing algorithm, so nothing follows the final dot and the
            // signature segment stays empty.
            return B64("{\"alg\":\"none\",\"typ\":\"JWT\"}") + "." + B64(payloadJson) + ".";
        }

        [Fact]
        public async Task Authenticate_posts_credentials_and_reads_tokens()
        {
            using (var server = new LoopbackServer())
            {
                // Canned reply for the next request; the fields asserted on the response below are
                // read from this body.
                server.Reply(200, "{\"userId\":\"u1\",\"tokenType\":\"Bearer\",\"accessToken\":\"acc-1\",\"accessTokenExpiresIn\":3600,\"refreshToken\":\"ref-1\",\"refreshTokenExpiresIn\":86400,\"createdAt\":\"2024-05-01T10:00:00Z\"}");

                var response = await Client(server).Auth.AuthenticateAsync(new AuthenticateCredentialsRequest("ana", "s3cret", 7, "db1"));

                var sent = server.Single();
                Assert.Equal("POST", sent.Method);
                Assert.Equal("/auth", sent.Path);
                Assert.StartsWith("application/json", sent.ContentType);
                Assert.Equal("application/json", sent.Header("Accept"));
                Assert.Contains("provider-client.example", sent.Header("User-Agent"));
                Assert.Contains("\"userName\":\"ana\"", sent.Body);
                Assert.Contains("\"password\":\"s3cret\"", sent.Body);
                // Customer id 7 and database id "db1" from the request constructor go nested under
                // extraData, not at the top level of the body.
                Assert.Contains("\"extraData\":{\"customerId\":7,\"databaseId\":\"db1\"}", sent.Body);

                Assert.False(response.HasError());
                Assert.Equal(HttpStatusCode.OK, response.StatusCode);
                Assert.Equal("acc-1", response.AccessToken);
                Assert.Equal("ref-1", response.RefreshToken);
                Assert.Equal(3600, response.AccessTokenExpiresIn);
                Assert.Equal("u1", response.UserId);
            }
        }

        [Fact]
        public async Task Refresh_sends_refresh_token_as_bearer_with_derived_header()
        {
            using (var server = new LoopbackServer())
            {
                server.Reply(200, "{\"accessToken\":\"acc-2\",\"refreshToken\":\"ref-2\"}");
                // The payload carries sub 42 and TokenType App. The expected X-Requested-With
                // value id.app.42 pairs these two claims, with the type lowercased.
                var refreshToken = Jwt("{\"sub\":\"42\",\"TokenType\":\"App\",\"exp\":4102444800}");

                var response = await Client(server).Auth.RefreshTokenAsync(new RefreshCredentialsRequest(refreshToken));

                var sent = server.Single();
                Assert.Equal("POST", sent.Method);
                Assert.Equal("/auth/refresh", sent.Path);
                // The refresh token itself, not an access token, is the bearer credential of the
                // refresh call.
                Assert.Equal("Bearer " + refreshToken, sent.Header("Authorization"));
                Assert.Equal("id.app.42", sent.Header("X-Requested-With"));
                Assert.Equal("acc-2", response.AccessToken);
                Assert.Equal("ref-2", response.RefreshToken);
            }
        }

        [Fact]
        public async Task Refresh_without_token_is_refused_before_sending()
        {
            using (var server = new LoopbackServer())
            {
                // A null refresh token raises UnauthorizedAccessException, and the empty request
                // list below shows nothing reached the server.
                await Assert.ThrowsAsync<UnauthorizedAccessException>(() => Client(server).Auth.RefreshTokenAsync(new RefreshCredentialsRequest(null)));
                Assert.Empty(server.Requests);
            }
        }

        [Fact]
        public async Task Rejected_credentials_come_back_as_error_response()
        {
            using (var server = new LoopbackServer())
            {
                // Error envelope with statusCode and message; its message field is expected back
                // as ErrorMessage.
                server.Reply(401, "{\"statusCode\":401,\"message\":\"Usuário ou senha inválidos\"}");

                var response = await Client(server).Auth.AuthenticateAsync(new AuthenticateCredentialsRequest("ana", "errada"));

                Assert.Single(server.Requests); // a POST is not retried
                Assert.True(response.HasError());
                Assert.Equal(HttpStatusCode.Unauthorized, response.StatusCode);
                Assert.Equal("Usuário ou senha inválidos", response.ErrorMessage);
                Assert.Null(response.AccessToken);
            }
        }

        [Fact]
        public async Task Unreachable_server_comes_back_as_error_response()
        {
            string address;
            using (var server = new LoopbackServer()) address = server.BaseAddress;   // closed again: nothing answers there

            var response = await AuthClient.CreateClient(new AuthSettings { AuthApiAddress = address }).Auth.AuthenticateAsync(new AuthenticateCredentialsRequest("ana", "s3cret"));

            // The connection failure is not thrown: it comes back as a response with an error and
            // a non-empty message.
            Assert.True(response.HasError());
            Assert.NotEmpty(response.ErrorMessage);
            Assert.Null(response.AccessToken);
        }
    }
}
