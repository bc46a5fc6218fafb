/*
 * Serializes a JSON-RPC 2.0 call with its method, optional params and id.
 */
using Newtonsoft.Json;

namespace ObteDor.LanveVel.Network.JsonRpc
{
    public class JsonRpcRequest
    {
        [JsonProperty("jsonrpc")]
        public string JsonRpc { get; set; } = "2.0";

        [JsonProperty("method")]
        public string Method { get; set; }

        /// <summary>
        /// Null params are left out rather than written as null.
        /// </summary>
        [JsonProperty("params", NullValueHandling = NullValueHandling.Ignore)]
        public object Params { get; set; }

        [JsonProperty("id")]
        public int Id { get; set; }
    }
}
