using Newtonsoft.Json;

namespace ObteDor.LanveVel.Network.JsonRpc
{
    /// <summary>
    /// A JSON-RPC 2.0 reply: a result of type T, or an error.
    /// </summary>
    public class JsonRpcResponse<T>
    {
        [JsonProperty("jsonrpc")]
        public string JsonRpc { get; set; }

        [JsonProperty("result")]
        public T Result { get; set; }

        [JsonProperty("error")]
        public JsonRpcError Error { get; set; }

        /// <summary>
        /// Null in a reply to a request that could not be parsed.
        /// </summary>
        [JsonProperty("id")]
        public int? Id { get; set; }
    }
}
