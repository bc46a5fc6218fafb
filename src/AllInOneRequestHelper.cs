/*
 * Sends one JSON-RPC request through a new WebApiClient that is disposed when the call ends. It
 * connects first, then returns the typed reply. Any connect failure becomes an ApiClientException,
 * including a connect that returns quietly without setting IsConnected.
 */
using System;
using System.Threading.Tasks;
using ObteDor.LanveVel.Network.JsonRpc;

namespace ObteDor.LanveVel.Engine.Network
{
    /// <summary>
    /// Request Helper for simple client
    /// </summary>
    public static class AllInOneRequestHelper
    {
        public static async Task<JsonRpcResponse<T>> ConnectAndRequest<T>(this JsonRpcRequest request, string address)
        {
            using (var client = new WebApiClient())
            {
                try
                {
                    await client.ConnectAsync(address);
                }
                catch (ApiClientException ex)
                {
                    // The message is rewrapped to name the address, and the original exception is
                    // kept as the inner exception.
                    throw new ApiClientException($"Cannot connect to server {address}, due to {ex.Message}", ex);
                }

                // ConnectAsync returns without throwing for some refused or failed connections, so
                // this check turns those cases into an error.
                if (!client.IsConnected)
                {
                    throw new ApiClientException("open channel failed");
                }

                return await client.RequestAsync<T>(request);
            }
        }
    }
}
