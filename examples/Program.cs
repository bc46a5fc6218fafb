// Sends one JSON-RPC request: dotnet run --project examples -- <address> <method> [json params]
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ObteDor.LanveVel.Engine.Network;
using ObteDor.LanveVel.Network.JsonRpc;

// Params stays null without a third argument, so the request JSON has no params member.
var request = new JsonRpcRequest { Method = args[1], Params = args.Length > 2 ? JToken.Parse(args[2]) : null };
try
{
    var response = await request.ConnectAndRequest<JToken>(args[0]);
    Console.WriteLine(response.Error == null
        ? response.Result?.ToString(Formatting.None)
        : $"error {response.Error.Code}: {response.Error.Message}");
}
catch (ApiClientException ex)
{
    Console.WriteLine(ex.Message);
    // Exit code 1 marks a failed connection or server failure; a JSON-RPC error reply still exits
    // 0.
    return 1;
}

return 0;
