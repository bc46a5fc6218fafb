/*
 * Maps a JSON-RPC reply's error member: its integer code and message text.
 */
using Newtonsoft.Json;

namespace ObteDor.LanveVel.Network.JsonRpc
{
    public class JsonRpcError
    {
        [JsonProperty("code")]
        public int Code { get; set; }

        [JsonProperty("message")]
        public string Message { get; set; }
    }
}
