/*
 * Extension methods over IApiClient that turn a string or a JSON-RPC request into bytes and send
 * them. The request methods serialize with Newtonsoft.Json as UTF-8, await the send, then read
 * exactly one reply and deserialize it. The send must finish before the receive, because a client
 * such as WebApiClient only has the reply once its send has completed.
 */
using Newtonsoft.Json;
using System;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using ObteDor.LanveVel.Network.JsonRpc;

namespace ObteDor.LanveVel.Engine.Network
{
    public static class RequestHelper
    {
        public static async Task SendAsync(this IApiClient client, string message, Encoding encoding = null, CancellationToken cancellationToken = default)
        {
            // A null encoding falls back to UTF-8.
            encoding = encoding ?? Encoding.UTF8;
            ArraySegment<byte> requestMessageData = new ArraySegment<byte>(encoding.GetBytes(message));

            await client.SendAsync(requestMessageData, cancellationToken);
        }

        public static async Task<JsonRpcResponse<T>> RequestAsync<T>(this IApiClient client, JsonRpcRequest request, T schema = default)
        {
            return await RequestAsyncInternal<JsonRpcResponse<T>>(client, request);
        }

        /// <summary>
        /// Send request
        /// </summary>
        public static async Task<JsonRpcResponse> RequestAsync(this IApiClient client, JsonRpcRequest request)
        {
            return await RequestAsyncInternal<JsonRpcResponse>(client, request);
        }

        private static async Task<T> RequestAsyncInternal<T>(this IApiClient client, JsonRpcRequest request)
        {
            var encoding = Encoding.UTF8;
            // The id is always set to 1 before serialization, replacing any id the caller set.
            request.Id = 1;
            var requestData = JsonConvert.SerializeObject(request);
            var requestMessageData = new ArraySegment<byte>(encoding.GetBytes(requestData));

            await client.SendAsync(requestMessageData);
            // Reads the single reply produced by the send above.
            var message = await client.ReceiveAsync();

            return JsonConvert.DeserializeObject<T>(encoding.GetString(message));
        }
    }
}
