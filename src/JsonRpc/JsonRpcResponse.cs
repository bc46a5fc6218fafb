namespace ObteDor.LanveVel.Network.JsonRpc
{
    /// <summary>
    /// A JSON-RPC 2.0 reply with an untyped result.
    /// </summary>
    public class JsonRpcResponse : JsonRpcResponse<object>
    {
    }
}
