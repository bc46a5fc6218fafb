using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using ObteDor.LanveVel.Network.JsonRpc;
using Xunit;

namespace ObteDor.LanveVel.Engine.Network.Tests
{
    public class WebApiClientTests
    {
        private static JsonRpcRequest Echo(object parameters) => new JsonRpcRequest { Method = "echo", Params = parameters };

        private static async Task<WebApiClient> ConnectedClient(StubServerProcess server)
        {
            var client = new WebApiClient();
            await client.ConnectAsync(server.Address);
            return client;
        }

        [Fact]
        public async Task ConnectAndRequestReturnsTypedReply()
        {
            using (var server = new StubServerProcess())
            {
                var response = await Echo(new[] { 1, 2 }).ConnectAndRequest<int[]>(server.Address);

                Assert.Equal(new[] { 1, 2 }, response.Result);
                Assert.Equal(1, response.Id);
            }
        }

        [Fact]
        public async Task ConnectAndRequestFailsWhenNothingListens()
        {
            var address = $"http://127.0.0.1:{StubServerProcess.FreePort()}/";

            var ex = await Assert.ThrowsAsync<ApiClientException>(() => Echo(1).ConnectAndRequest<int>(address));

            Assert.Equal("open channel failed", ex.Message);
        }

        [Fact]
        public async Task ConnectAndRequestFailsOnHttpError()
        {
            using (var server = new StubServerProcess())
            {
                var address = server.Address + "missing";

                var ex = await Assert.ThrowsAsync<ApiClientException>(() => Echo(1).ConnectAndRequest<int>(address));

                Assert.StartsWith($"Cannot connect to server {address}", ex.Message);
            }
        }

        [Fact]
        public async Task ConnectSetsAndCloseClearsIsConnected()
        {
            using (var server = new StubServerProcess())
            using (var client = await ConnectedClient(server))
            {
                Assert.True(client.IsConnected);

                await client.CloseAsync();

                Assert.False(client.IsConnected);
            }
        }

        [Fact]
        public async Task ReceiveTakesTheReplyToASendOnce()
        {
            using (var server = new StubServerProcess())
            using (var client = await ConnectedClient(server))
            {
                await client.SendAsync("{\"jsonrpc\":\"2.0\",\"method\":\"echo\",\"params\":\"é\",\"id\":7}", Encoding.UTF8);

                var reply = JObject.Parse(Encoding.UTF8.GetString(await client.ReceiveAsync()));
                Assert.Equal("é", (string)reply["result"]);
                Assert.Equal(7, (int)reply["id"]);
                Assert.Null(await client.ReceiveAsync());
            }
        }

        [Fact]
        public async Task RequestReturnsTypedAndUntypedReplies()
        {
            using (var server = new StubServerProcess())
            using (var client = await ConnectedClient(server))
            {
                var typed = await client.RequestAsync<string>(Echo("text"));
                var untyped = await client.RequestAsync(Echo(new { a = "b" }));

                Assert.Equal("text", typed.Result);
                Assert.Equal("b", (string)((JObject)untyped.Result)["a"]);
            }
        }

        [Fact]
        public async Task RequestCarriesErrorReply()
        {
            using (var server = new StubServerProcess())
            using (var client = await ConnectedClient(server))
            {
                var response = await client.RequestAsync(new JsonRpcRequest { Method = "missing" });

                Assert.Null(response.Result);
                Assert.Equal(-32601, response.Error.Code);
                Assert.Equal("Method not found", response.Error.Message);
            }
        }

        [Fact]
        public async Task SendAfterServerStoppedFails()
        {
            WebApiClient client;
            using (var server = new StubServerProcess())
            {
                client = await ConnectedClient(server);
            }

            await Assert.ThrowsAsync<ApiClientException>(() => client.SendAsync("{}", Encoding.UTF8));

            Assert.False(client.IsConnected);
        }

        [Fact]
        public async Task FactoryProducesNewClientEachTime()
        {
            using (var server = new StubServerProcess())
            using (var factory = new WebApiClientFactory())
            {
                var first = factory.Produce();
                var second = factory.Produce();
                await first.ConnectAsync(server.Address);

                Assert.NotSame(first, second);
                Assert.True(first.IsConnected);
                Assert.False(second.IsConnected);
            }
        }
    }
}
