// Stand-in for the game's server, which is outside code and can't be had here. It answers each
// POST to its root on 127.0.0.1:<port> with a JSON-RPC 2.0 reply: "echo" returns its params, any
// other method gets -32601, a body that is not JSON gets -32700; any other path gets 404.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;

var listener = new HttpListener();
listener.Prefixes.Add($"http://127.0.0.1:{args[0]}/");
listener.Start();
Console.WriteLine("listening");

while (true)
{
    var context = listener.GetContext();
    using (var response = context.Response)
    {
        if (context.Request.Url.AbsolutePath != "/")
        {
            response.StatusCode = 404;
            continue;
        }

        var reply = new JsonObject { ["jsonrpc"] = "2.0" };
        try
        {
            var body = new StreamReader(context.Request.InputStream).ReadToEnd();
            var request = JsonNode.Parse(body);
            reply["id"] = request["id"]?.DeepClone();
            if ((string)request["method"] == "echo")
            {
                reply["result"] = request["params"]?.DeepClone();
            }
            else
            {
                reply["error"] = new JsonObject { ["code"] = -32601, ["message"] = "Method not found" };
            }
        }
        catch (Exception)
        {
            // Not JSON, or not a JSON object.
            reply["id"] = null;
            reply["error"] = new JsonObject { ["code"] = -32700, ["message"] = "Parse error" };
        }

        var data = Encoding.UTF8.GetBytes(reply.ToJsonString());
        try
        {
            response.ContentType = "application/json";
            response.OutputStream.Write(data, 0, data.Length);
        }
        catch (ObjectDisposedException)
        {
            // HttpListener has answered this request itself, such as a POST with no length (411).
        }
    }
}
