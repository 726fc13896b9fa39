/*
 * Drives the Graph API client for WhatsApp messaging and templates against a loopback server. The
 * client's GraphApiAddress is set to that server plus a version segment. Sending a message reports
 * failure inside its returned response. Template listing, creation and upload instead raise
 * MetaApiException, which carries the status and either the parsed error object or the raw body.
 * Listing keeps following the paging next link across pages. Sample upload is a two-step exchange:
 * an upload session is opened first, and its id becomes the path of the byte transfer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using MetaCloud.Api.Exceptions;
using MetaCloud.Api.Models;
using MetaCloud.Api.Models.Request;
using MetaCloud.Api.Services;
using Xunit;
using Tests.Shared;

namespace Consumer.Providers.Tests
{
    public class MetaCloudApiTests
    {
        /// <summary>
        /// Token, phone number id and business account id. The phone number id shapes the message
        /// path, and the account id shapes the template paths. The trailing slash on the address is
        /// kept so those paths append directly after the version segment.
        /// </summary>
        private static MetaCloudApi Client(LoopbackServer server) =>
            new MetaCloudApi("meta-tok", "PHONE1", "WABA1") { GraphApiAddress = server.BaseAddress + "/v24.0/" };

        /// <summary>
        /// A template message to one number. The BrazilianPortuguese enum value is expected to
        /// serialize as the code "pt_BR" in the body.
        /// </summary>
        private static WhatsAppMessageRequest Message() => new WhatsAppMessageRequest
        {
            To = "5511999990000",
            Template = new WhatsAppTemplateRequest { Name = "pedido_saiu", Language = new WhatsAppTemplateLanguage { Code = TemplateLanguage.BrazilianPortuguese } }
        };

        [Fact]
        public async Task Send_message_posts_template_message_and_reads_message_id()
        {
            using (var server = new LoopbackServer())
            {
                server.Reply(200, "{\"messaging_product\":\"whatsapp\",\"contacts\":[{\"input\":\"5511999990000\",\"wa_id\":\"5511999990000\"}],\"messages\":[{\"id\":\"wamid.1\"}]}");

                var response = await Client(server).SendMessageAsync(Message(), CancellationToken.None);

                var sent = server.Single();
                Assert.Equal("POST", sent.Method);
                Assert.Equal("/v24.0/PHONE1/messages", sent.Path);
                Assert.Equal("Bearer meta-tok", sent.Header("Authorization"));
                Assert.StartsWith("application/json", sent.ContentType);
                // The body always names the messaging product, even though the request object
                // leaves it unset.
                Assert.Contains("\"messaging_product\":\"whatsapp\"", sent.Body);
                Assert.Contains("\"to\":\"5511999990000\"", sent.Body);
                Assert.Contains("\"template\":{\"name\":\"pedido_saiu\",\"language\":{\"code\":\"pt_BR\"}}", sent.Body);

                Assert.True(response.Success);
                Assert.Equal("wamid.1", response.Messages.Single().Id);
            }
        }

        [Fact]
        public async Task Client_from_token_and_phone_number_id_sends_to_that_number()
        {
            using (var server = new LoopbackServer())
            {
                server.Reply(200, "{\"messages\":[{\"id\":\"wamid.2\"}]}");

                // The two-argument constructor, with no business account id, still sends messages
                // to that phone number's path.
                await new MetaCloudApi("meta-tok", "PHONE1") { GraphApiAddress = server.BaseAddress + "/v24.0/" }.SendMessageAsync(Message(), CancellationToken.None);

                Assert.Equal("/v24.0/PHONE1/messages", server.Single().Path);
            }
        }

        [Fact]
        public async Task Send_message_failure_is_returned_not_thrown()
        {
            using (var server = new LoopbackServer())
            {
                server.Reply(400, "{\"error\":{\"message\":\"Recipient not in allowed list\",\"code\":131030}}");

                var response = await Client(server).SendMessageAsync(Message(), CancellationToken.None);

                // A 400 reply does not throw. Success is false, StatusCode holds the status as the
                // string "400", and Error includes the error message.
                Assert.False(response.Success);
                Assert.Equal("400", response.StatusCode);
                Assert.Contains("Recipient not in allowed list", response.Error);
            }
        }

        [Fact]
        public async Task Templates_are_listed_across_pages()
        {
            using (var server = new LoopbackServer())
            {
                // Reply built from a function of the incoming request. The first page's next link
                // points back at the loopback server with an after cursor.
                server.Reply(r => (200, "{\"data\":[{\"id\":\"t1\",\"name\":\"boas_vindas\",\"status\":\"APPROVED\"}]," +
                                        "\"paging\":{\"next\":\"" + server.BaseAddress + "/v24.0/WABA1/message_templates?after=c1\"}}", "application/json"))
                      .Reply(200, "{\"data\":[{\"id\":\"t2\",\"name\":\"pedido_saiu\",\"status\":\"PENDING\"}]}");

                var response = await Client(server).GetAllTemplatesAsync(CancellationToken.None);

                Assert.Equal(2, server.Requests.Count);
                Assert.Equal("GET", server.Requests[0].Method);
                Assert.Equal("/v24.0/WABA1/message_templates", server.Requests[0].Path);
                // The first page asks for up to 100 templates with only the id, name and status
                // fields.
                Assert.Contains("limit=100", server.Requests[0].Query);
                Assert.Contains("fields=id,name,status", server.Requests[0].Query);
                Assert.Equal("Bearer meta-tok", server.Requests[0].Header("Authorization"));
                // The next link is requested as given: the second query carries only the cursor,
                // without limit or fields added again.
                Assert.Equal("?after=c1", server.Requests[1].Query);

                Assert.Equal(new[] { "t1", "t2" }, response.Templates.Select(t => t.Id));
                // Of t1 (APPROVED) and t2 (PENDING), only t1 passes the approved filter.
                Assert.Equal("boas_vindas", response.GetApprovedTemplates().Single().Name);
            }
        }

        [Fact]
        public async Task Create_template_posts_definition_and_reads_id()
        {
            using (var server = new LoopbackServer())
            {
                server.Reply(200, "{\"id\":\"t9\",\"status\":\"PENDING\",\"category\":\"UTILITY\"}");
                var request = new CreateTemplateRequest
                {
                    Name = "pedido_saiu",
                    Language = TemplateLanguage.BrazilianPortuguese,
                    Category = TemplateCategory.Utility,
                    Components = new List<CreateTemplateComponent> { new CreateTemplateComponent { Type = TemplateComponentType.Body, Text = "Seu pedido saiu" } }
                };

                var response = await Client(server).CreateTemplateAsync(request, CancellationToken.None);

                var sent = server.Single();
                Assert.Equal("POST", sent.Method);
                Assert.Equal("/v24.0/WABA1/message_templates", sent.Path);
                // The category and component type enums are written as upper-case strings, UTILITY
                // and BODY.
                Assert.Contains("\"category\":\"UTILITY\"", sent.Body);
                Assert.Contains("\"components\":[{\"type\":\"BODY\",\"text\":\"Seu pedido saiu\"}]", sent.Body);
                Assert.Equal("t9", response.Id);
                Assert.Equal("PENDING", response.Status);
            }
        }

        [Fact]
        public async Task Template_error_throws_with_meta_error()
        {
            using (var server = new LoopbackServer())
            {
                // Error envelope whose code, error_subcode and message are expected on ex.Error.
                server.Reply(400, "{\"error\":{\"message\":\"Invalid parameter\",\"type\":\"OAuthException\",\"code\":100,\"error_subcode\":2388023,\"fbtrace_id\":\"Ab1\"}}");

                var ex = await Assert.ThrowsAsync<MetaApiException>(() =>
                    Client(server).CreateTemplateAsync(new CreateTemplateRequest { Name = "x" }, CancellationToken.None));

                Assert.Equal(HttpStatusCode.BadRequest, ex.StatusCode);
                // Code 100 and subcode 2388023 are read as numbers from the envelope.
                Assert.Equal(100, ex.Error.Code);
                Assert.Equal(2388023, ex.Error.ErrorSubcode);
                Assert.Equal("Invalid parameter", ex.Error.Message);
            }
        }

        [Fact]
        public async Task Non_json_error_keeps_raw_body()
        {
            using (var server = new LoopbackServer())
            {
                // A plain-text 502 cannot be parsed as an error envelope.
                server.Reply(502, "Bad Gateway", "text/plain");

                var ex = await Assert.ThrowsAsync<MetaApiException>(() => Client(server).GetAllTemplatesAsync(CancellationToken.None));

                Assert.Null(ex.Error);
                Assert.Equal("Bad Gateway", ex.ResponseBody);
                // The exception message still names the status code 502, even though Error is
                // null.
                Assert.Contains("502", ex.Message);
            }
        }

        [Fact]
        public async Task Template_sample_upload_opens_session_then_sends_bytes_with_oauth()
        {
            using (var server = new LoopbackServer())
            {
                // The first reply opens the upload session and yields its id "upload:abc"; the
                // second returns the handle "HANDLE-1" in field h.
                server.Reply(200, "{\"id\":\"upload:abc\"}").Reply(200, "{\"h\":\"HANDLE-1\"}");
                var bytes = Encoding.ASCII.GetBytes("PNGDATA");

                var handle = await Client(server).UploadTemplateSampleAsync("APP1", bytes, "image/png", "foto 1.png", CancellationToken.None);

                Assert.Equal("HANDLE-1", handle);
                Assert.Equal("POST", server.Requests[0].Method);
                Assert.Equal("/v24.0/APP1/uploads", server.Requests[0].Path);
                // file_length is the byte count: "PNGDATA" is 7 ASCII characters, so 7. The MIME
                // type is URL-encoded, with the slash becoming %2F.
                Assert.Contains("file_length=7", server.Requests[0].Query);
                Assert.Contains("file_type=image%2Fpng", server.Requests[0].Query);
                Assert.Equal("Bearer meta-tok", server.Requests[0].Header("Authorization"));
                // The session id is appended to the versioned address as the path of the byte
                // transfer.
                Assert.Equal("/v24.0/upload:abc", server.Requests[1].Path);
                // The transfer uses the OAuth scheme with the same token, not Bearer, and starts
                // at offset 0.
                Assert.Equal("OAuth meta-tok", server.Requests[1].Header("Authorization"));
                Assert.Equal("0", server.Requests[1].Header("file_offset"));
                Assert.Equal("PNGDATA", server.Requests[1].Body);
            }
        }
    }
}
