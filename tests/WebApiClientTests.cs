/*
 * Integration tests run WebApiClient and WebApiClientFactory against a server process started
 * through StubServerProcess. xUnit creates a new class instance for each test, so the field
 * initializer starts a server for every test and Dispose kills it. The tests cover one-shot
 * ConnectAndRequest, connection state, raw send and receive, typed and untyped requests, and
 * failures against an unreachable or stopped server.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using ObteDor.LanveVel.Network.JsonRpc;
using Xunit;

namespace ObteDor.LanveVel.Engine.Network.Tests
{
    public class WebApiClientTests : IDisposable
    {
        private readonly StubServerProcess server = new StubServerProcess();

        /// <summary>
        /// Builds an echo call whose reply result equals these params.
        /// </summary>
        private static JsonRpcRequest Echo(object parameters) => new JsonRpcRequest { Method = "echo", Params = parameters };

        private async Task<WebApiClient> Connected()
        {
            var client = new WebApiClient();
            await client.ConnectAsync(server.Address);
            return client;
        }

        public void Dispose() => server.Dispose();

        [Fact]
        public async Task ConnectAndRequestReturnsTypedReply()
        {
            var response = await Echo(new[] { 1, 2 }).ConnectAndRequest<int[]>(server.Address);

            Assert.Equal(new[] { 1, 2 }, response.Result);
            // Echo leaves Id at 0, yet the reply is expected to carry id 1.
            Assert.Equal(1, response.Id);
        }

        [Fact]
        public async Task ConnectAndRequestFailsOnRefusedAddressOrHttpError()
        {
            // Stopping the server first makes its address refuse connections.
            server.Dispose();
            var refused = await Assert.ThrowsAsync<ApiClientException>(() => Echo(1).ConnectAndRequest<int>(server.Address));
            Assert.Equal("open channel failed", refused.Message);

            using var other = new StubServerProcess();
            // A live server answers this path with 404, so the request reaches HTTP but still
            // fails.
            var missing = other.Address + "missing";
            var failed = await Assert.ThrowsAsync<ApiClientException>(() => Echo(1).ConnectAndRequest<int>(missing));
            Assert.StartsWith($"Cannot connect to server {missing}", failed.Message);
        }

        [Fact]
        public async Task ConnectSetsAndCloseClearsIsConnected()
        {
            using var client = await Connected();
            Assert.True(client.IsConnected);

            await client.CloseAsync();
            Assert.False(client.IsConnected);
        }

        [Fact]
        public async Task ReceiveTakesTheReplyToASendOnce()
        {
            using var client = await Connected();
            // The é checks that UTF-8 text survives the round trip.
            await client.SendAsync("{\"method\":\"echo\",\"params\":\"é\",\"id\":7}", Encoding.UTF8);

            var reply = JObject.Parse(Encoding.UTF8.GetString(await client.ReceiveAsync()));
            Assert.Equal("é", (string)reply["result"]);
            Assert.Equal(7, (int)reply["id"]);
            // A second receive without another send yields null.
            Assert.Null(await client.ReceiveAsync());
        }

        [Fact]
        public async Task RequestReturnsTypedUntypedAndErrorReplies()
        {
            using var client = await Connected();
            var typed = await client.RequestAsync<string>(Echo("text"));
            // An anonymous object's result comes back untyped as a JObject.
            var untyped = await client.RequestAsync(Echo(new { a = "b" }));
            // With no params member, an unknown method gets the -32601 error.
            var error = await client.RequestAsync(new JsonRpcRequest { Method = "missing" });

            Assert.Equal("text", typed.Result);
            Assert.Equal("b", (string)((JObject)untyped.Result)["a"]);
            Assert.Equal(-32601, error.Error.Code);
            Assert.Equal("Method not found", error.Error.Message);
        }

        [Fact]
        public async Task SendAfterServerStoppedFails()
        {
            using var client = await Connected();
            // Killing the server after connecting makes the next send fail, and that failure is
            // expected to clear IsConnected.
            server.Dispose();

            await Assert.ThrowsAsync<ApiClientException>(() => client.SendAsync("{}", Encoding.UTF8));
            Assert.False(client.IsConnected);
        }

        [Fact]
        public async Task FactoryProducesNewClientEachTime()
        {
            using var factory = new WebApiClientFactory();
            var first = factory.Produce();
            await first.ConnectAsync(server.Address);

            // Produce is called again without connecting, and the first client must stay
            // connected.
            Assert.NotSame(first, factory.Produce());
            Assert.True(first.IsConnected);
        }
    }
}
