/*
 * Exercises the merchant provider client against a loopback HTTP server whose base address is used
 * for the merchants, polling and catalog addresses. Each service gets its own path prefix, so the
 * recorded path shows which one was called. Each test queues replies, which are served in the
 * order queued, makes one or more calls, and then checks method, path, query, Authorization header
 * and body next to the parsed response. A bare BaseService subclass covers the shared request
 * pipeline directly. The tests also cover GET fields sent in the query string, retry of a server
 * error on GET but not on POST, error envelopes turned into ErrorMessage, and a call without a
 * token refused before anything is sent.
 */
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Consumer.Core.Providers.Customizations;
using Consumer.Providers.Application.Models;
using Consumer.Providers.Application.Services;
using MeldaNia.Provider;
using MeldaNia.Provider.Models.Catalog;
using MeldaNia.Provider.Models.CatalogAdmin;
using MeldaNia.Provider.Models.Merchants;
using MeldaNia.Provider.Models.Polling;
using GetMerchantRequest = MeldaNia.Provider.Models.Merchants.GetMerchantRequest;
using Xunit;
using Tests.Shared;

namespace Consumer.Providers.Tests
{
    public class MeldaNiaClientTests
    {
        /// <summary>
        /// Merchants sit at the server root, polling under /polling-api and catalog under /api/v1.
        /// The expected paths below start with these prefixes.
        /// </summary>
        private static IMeldaNiaClient Client(LoopbackServer server) =>
            MeldaNiaClient.CreateClient(new MeldaNiaSettings
            {
                MerchantsApiAddress = server.BaseAddress,
                PollingApiAddress = server.BaseAddress + "/polling-api",
                CatalogApiAddress = server.BaseAddress + "/api/v1",
                CatalogApiVersion = CatalogApiVersion.V1
            });

        [Fact]
        public async Task Get_merchant_sends_bearer_get_and_reads_merchant()
        {
            using (var server = new LoopbackServer())
            {
                server.Reply(200, "{\"id\":\"m1\",\"name\":\"Pizzaria da Ana\",\"orderingMethod\":\"WhatsApp\",\"theme\":{\"mode\":\"dark\",\"primaryColor\":\"#aa0000\"}}");

                var response = await Client(server).Merchants.GetAsync(new GetMerchantRequest("tok-1", "m1"));

                var sent = server.Single();
                Assert.Equal("GET", sent.Method);
                Assert.Equal("/merchants/m1", sent.Path);
                Assert.Equal("Bearer tok-1", sent.Header("Authorization"));
                // The merchant id is sent twice, once as a path segment and again as the
                // merchantId query field.
                Assert.Equal("?merchantId=m1", sent.Query);

                Assert.False(response.HasError());
                Assert.Equal("Pizzaria da Ana", response.Name);
                // The string "WhatsApp" in the body is read into the MerchantOrderingMethod enum
                // value, and the nested theme object into Theme.
                Assert.Equal(MerchantOrderingMethod.WhatsApp, response.OrderingMethod);
                Assert.Equal("#aa0000", response.Theme.PrimaryColor);
            }
        }

        [Fact]
        public async Task Customer_address_with_id_is_updated_with_put_and_without_id_created_with_post()
        {
            using (var server = new LoopbackServer())
            {
                // Two replies queued in order: 200 for the first call (the update) and 201 for the
                // second (the create).
                server.Reply(200, "{\"addressId\":9,\"street\":\"Rua A\"}").Reply(201, "{\"addressId\":10,\"street\":\"Rua B\"}");
                var client = Client(server);

                // AddressId 9 is set, so the call becomes PUT /customers/5/addresses/9. The second
                // address has no id and goes as POST to /customers/5/addresses.
                var updated = await client.Merchants.AddOrUpdateCustomerAddressAsync(
                    new AddOrUpdateCustomerAddressRequest("tok-1", 5, new MerchantCustomerAddress { AddressId = 9, Street = "Rua A", Number = "10" }));
                var created = await client.Merchants.AddOrUpdateCustomerAddressAsync(
                    new AddOrUpdateCustomerAddressRequest("tok-1", 5, new MerchantCustomerAddress { Street = "Rua B" }));

                Assert.Equal("PUT", server.Requests[0].Method);
                Assert.Equal("/customers/5/addresses/9", server.Requests[0].Path);
                Assert.Contains("\"street\":\"Rua A\"", server.Requests[0].Body);
                Assert.Equal("POST", server.Requests[1].Method);
                Assert.Equal("/customers/5/addresses", server.Requests[1].Path);
                Assert.Equal(9, updated.AddressId);
                Assert.Equal(10, created.AddressId);
                // The 201 status of the second reply is carried into the response's StatusCode.
                Assert.Equal(HttpStatusCode.Created, created.StatusCode);
            }
        }

        [Fact]
        public async Task Catalog_publish_posts_items_under_the_versioned_address()
        {
            // No reply is queued here, yet the test expects the loopback server's default answer
            // to give a response without error.
            using (var server = new LoopbackServer())
            {
                var items = new[] { new MerchantItem { Name = "Pizza Grande", SalePrice = 59.9m } };

                // The arguments true and 1 are expected in the body as isLastRequest and
                // totalItems; the item list is serialized alongside them.
                var response = await Client(server).Catalog.PublishAsync(new PublishRequest("tok-1", items, false, true, 1));

                var sent = server.Single();
                Assert.Equal("POST", sent.Method);
                Assert.Equal("/api/v1/items/publish", sent.Path);
                Assert.Equal("Bearer tok-1", sent.Header("Authorization"));
                Assert.Contains("\"isLastRequest\":true", sent.Body);
                Assert.Contains("\"totalItems\":1", sent.Body);
                Assert.Contains("\"name\":\"Pizza Grande\"", sent.Body);
                Assert.False(response.HasError());
            }
        }

        [Fact]
        public async Task Catalog_item_is_read_from_merchant_and_item_path()
        {
            using (var server = new LoopbackServer())
            {
                var id = Guid.NewGuid();
                server.Reply(200, "{\"id\":\"" + id + "\",\"name\":\"Pizza Grande\",\"salePrice\":59.9}");

                // The constructor takes the item id before the merchant id, but the path puts the
                // merchant first: /items/m1/{id}.
                var response = await Client(server).Catalog.GetAsync(new GetMerchantItemRequest("tok-1", id.ToString(), "m1"));

                var sent = server.Single();
                Assert.Equal("GET", sent.Method);
                Assert.Equal("/api/v1/items/m1/" + id, sent.Path);
                Assert.Equal(id, response.Id);
                Assert.Equal("Pizza Grande", response.Name);
                // The JSON number 59.9 is read into a decimal SalePrice.
                Assert.Equal(59.9m, response.SalePrice);
            }
        }

        [Fact]
        public async Task Catalog_get_with_json_content_sends_fields_as_query_not_json()
        {
            using (var server = new LoopbackServer())
            {
                server.Reply(200, "{\"images\":[]}");

                var response = await Client(server).Catalog.GetItemsImagesByMerchantAsync(new GetMerchantItemsImagesRequest("tok-1", "m1"));

                var sent = server.Single();
                Assert.Equal("GET", sent.Method);
                Assert.Equal("/api/v1/items/images", sent.Path);
                // The field goes to the query string with its name lowercased (merchantid), not
                // into a JSON body.
                Assert.Equal("?merchantid=m1", sent.Query);
                Assert.False(response.HasError());
            }
        }

        /// <summary>
        /// A GET request with no content type and no fields, used to drive the pipeline with
        /// nothing but a URL.
        /// </summary>
        private sealed class PlainGetRequest : Request
        {
            public PlainGetRequest() { Method = RequestMethod.GET; }
        }

        /// <summary>
        /// A BaseService built from a stock HTTP client factory and a null logger, so RequestAsync
        /// can be called without any provider client around it.
        /// </summary>
        private sealed class PlainService : BaseService
        {
            public PlainService() : base(new CustomHttpClientFactory(), new CustomNullLogger<PlainService>()) { }
        }

        [Fact]
        public async Task Get_without_content_type_is_sent_to_its_address_as_it_is()
        {
            using (var server = new LoopbackServer())
            {
                server.Reply(200, "{}");

                // The full URL, query included, is given as ResourceUrl. The asserts check that
                // path and query arrive exactly as written.
                var response = await new PlainService().RequestAsync<PlainGetRequest, Response>(
                    new PlainGetRequest { ResourceUrl = server.BaseAddress + "/merchants/m1?full=true" });

                var sent = server.Single();
                Assert.Equal("GET", sent.Method);
                Assert.Equal("/merchants/m1", sent.Path);
                Assert.Equal("?full=true", sent.Query);
                Assert.False(response.HasError());
            }
        }

        [Fact]
        public async Task Catalog_admin_list_sends_fields_in_query_string()
        {
            using (var server = new LoopbackServer())
            {
                var merchantId = Guid.NewGuid();
                server.Reply(200, "{\"items\":[{\"id\":\"" + Guid.NewGuid() + "\",\"name\":\"Grande\",\"acronym\":\"G\"}],\"page\":2,\"pageSize\":10,\"total\":11}");

                var response = await Client(server).CatalogAdmin.GetSizesAsync(new GetSizesRequest("tok-1", merchantId) { Page = 2, PageSize = 10 });

                var sent = server.Single();
                Assert.Equal("GET", sent.Method);
                // The sizes path is expected under /api/v2, even though the configured catalog
                // address ends in /api/v1, followed by the merchant Guid.
                Assert.Equal("/api/v2/sizes/" + merchantId, sent.Path);
                Assert.Contains("page=2", sent.Query);
                // Page and PageSize go to the query with lowercased names: page=2 and pagesize=10.
                Assert.Contains("pagesize=10", sent.Query);
                Assert.Equal("G", response.Items.Single().Acronym);
                // Total 11 over page size 10 is read from the body as given; no paging is computed
                // client-side.
                Assert.Equal(11, response.Total);
            }
        }

        [Fact]
        public async Task Polling_reads_order_package_and_acknowledges_it()
        {
            using (var server = new LoopbackServer())
            {
                var orderId = Guid.NewGuid().ToString();
                // The first reply is the order package for the polling GET; the second, an empty
                // object, answers the acknowledgement.
                server.Reply(200, "{\"pollingPackageId\":\"pk-1\",\"orders\":[{\"id\":\"" + orderId + "\",\"status\":0}]}")
                      .Reply(200, "{}");
                var client = Client(server);

                var package = await client.Polling.PollingAsync(new SendPollingMerchantRequest("tok-1"));
                // The package id read from the first response, "pk-1", is what the acknowledgement
                // sends back.
                var ack = await client.Polling.PollingAckAsync(new SendPollingAckMerchantRequest("tok-1") { PollingPackageId = package.PollingPackageId });

                Assert.Equal("GET", server.Requests[0].Method);
                Assert.Equal("/polling-api/polling", server.Requests[0].Path);
                Assert.Equal("Bearer tok-1", server.Requests[0].Header("Authorization"));
                Assert.Equal(orderId, package.Orders.Single().Id);
                // The numeric status 0 in the body is read as PollingOrderStatus.Pending.
                Assert.Equal(PollingOrderStatus.Pending, package.Orders.Single().Status);

                Assert.Equal("POST", server.Requests[1].Method);
                Assert.Equal("/polling-api/polling/ack", server.Requests[1].Path);
                // The acknowledgement body is exactly the one field, with nothing else serialized.
                Assert.Equal("{\"pollingPackageId\":\"pk-1\"}", server.Requests[1].Body);
                Assert.False(ack.HasError());
            }
        }

        [Fact]
        public async Task Error_envelope_becomes_error_message()
        {
            using (var server = new LoopbackServer())
            {
                server.Reply(404, "{\"statusCode\":404,\"message\":\"Estabelecimento não encontrado\"}");

                var response = await Client(server).Merchants.GetAsync(new GetMerchantRequest("tok-1", "nao-existe"));

                Assert.Single(server.Requests); // 4xx is not retried
                Assert.True(response.HasError());
                Assert.Equal(HttpStatusCode.NotFound, response.StatusCode);
                Assert.Equal("Estabelecimento não encontrado", response.ErrorMessage);
            }
        }

        [Fact]
        public async Task Server_error_on_get_is_retried()
        {
            using (var server = new LoopbackServer())
            {
                // A 503 plain-text reply is followed by a 200. The GET is sent again and the
                // second reply's body becomes the response.
                server.Reply(503, "indisponível", "text/plain").Reply(200, "{\"id\":\"m1\",\"name\":\"Pizzaria da Ana\"}");

                var response = await Client(server).Merchants.GetAsync(new GetMerchantRequest("tok-1", "m1"));

                Assert.Equal(2, server.Requests.Count);
                Assert.False(response.HasError());
                Assert.Equal("Pizzaria da Ana", response.Name);
            }
        }

        [Fact]
        public async Task Server_error_on_post_is_not_retried()
        {
            using (var server = new LoopbackServer())
            {
                // A 500 with a plain-text body; since the call is a POST, no second attempt is
                // made.
                server.Reply(500, "falha interna", "text/plain");

                var response = await Client(server).Catalog.PublishAsync(new PublishRequest("tok-1", new MerchantItem[0], true, true, 0));

                Assert.Single(server.Requests);
                Assert.True(response.HasError());
                Assert.Equal(HttpStatusCode.InternalServerError, response.StatusCode);
                // A non-JSON error body is kept as the error message text.
                Assert.Equal("falha interna", response.ErrorMessage);
            }
        }

        [Fact]
        public async Task Request_without_token_is_refused_before_sending()
        {
            using (var server = new LoopbackServer())
            {
                // A null token raises UnauthorizedAccessException, and the empty request list
                // shows nothing was sent.
                await Assert.ThrowsAsync<UnauthorizedAccessException>(() => Client(server).Merchants.GetAsync(new GetMerchantRequest(null, "m1")));
                Assert.Empty(server.Requests);
            }
        }
    }
}
